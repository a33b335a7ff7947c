/*
 * Plays the full game scene end to end with xUnit, one system per test: world building, bases,
 * construction, production, selection, movement, conquest, combat, fog, world destruction, end of
 * game, resources, sound, camera, and pausing and resetting. Each test calls Play.Load and lets
 * the game run with Program.Frames or Play.Seconds. It then reads players, cells and private
 * fields through the Play and Serialized helpers. Several tests wait three frames before reading
 * ownerships, by which point the first builders are established. Each test ends with
 * Play.NoExceptions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of the game scene, played through the example's scene.
/// </summary>
public class GameTests
{
    [Fact]
    public void World_IsBuiltAroundClusterCentres()
    {
        Play.Load();
        WorldController world = Play.World;

        // Seven cluster centres, each owning a radius-3 hexagon of 37 cells with no overlap, give
        // 7 × 37 = 259 cells, and every cell has its own pathfinding node.
        Assert.Equal(7, world.m_centerList.Count);
        Assert.Equal(7 * 37, world.HexCells.Count);
        Assert.Equal(world.HexCells.Count, world.m_staticTerrain.nodes_.Count);
        foreach (IntVector2 centre in world.m_centerList)
        {
            List<HexCell> cluster = world.GetHexCells(centre, world.m_hexGroupSize);
            Assert.IsType<Core>(world.GetHexCell(centre).GetCreatedBuilding());
            Assert.Single(cluster, cell => cell.GetCellType() == HexcellType.BuilderFactory);
            // Cells whose x or y offset from the centre is 3 must hold walls; a rim cell such as
            // offset (1, 2), where only the sum reaches 3, falls outside this filter.
            foreach (HexCell cell in cluster.Where(cell => Mathf.Abs(cell.Coordinate.x - centre.x) == 3 || Mathf.Abs(cell.Coordinate.y - centre.y) == 3))
                Assert.IsType<Wall>(cell.GetCreatedBuilding());
        }

        // A successful search between two far, opposite cells shows the clusters form one
        // connected map.
        HexCell from = Play.Cell(-7, 4);
        Assert.Equal(StaticTerrain<HexCell>.AStar_Result.AStar_Result_Succeeded, Play.Search(from, Play.Cell(7, -4)));

        // The centre cell gets frequency index 0 and the far cell a higher one.
        Assert.Equal(0, Play.Cell(0, 0).m_assignedFrequencyIndex);
        Assert.True(from.m_assignedFrequencyIndex > 0);
        Play.NoExceptions();
    }

    [Fact]
    public void Bases_AreClaimedByEachPlayersBuilder()
    {
        Play.Load();
        Program.Frames(3);

        List<IntVector2> bases = new List<IntVector2>();
        foreach (PlayerBase player in new[] { Play.Human, Play.Enemy })
        {
            // After three frames each player owns exactly one core, at level 1, on one of the
            // cluster centres, and its first builder is established.
            Core core = Play.Owned<Core>(player).Single();
            Assert.Equal(1, core.GetLevel());
            Assert.Contains(core.GetHexCoordinate(), Play.World.m_centerList);
            Assert.Equal(BuilderState.Established, Play.Owned<Builder>(player)[0].State);
            bases.Add(core.GetHexCoordinate());

            // Every other cell of the base cluster is energized and owned by the same player; only
            // level-1 buildings are checked against the player's colour for their cell type.
            foreach (HexCell cell in Play.World.GetHexCells(core.GetHexCoordinate(), 3).Where(cell => cell.GetCreatedBuilding() != core))
            {
                Assert.True(cell.IsEnergized());
                Assert.Same(player, cell.GetCreatedBuilding().GetPlayer());
                if (cell.GetCreatedBuilding().GetLevel() == 1)
                    Assert.Equal(player.GetBuildingColor(cell.GetCellType()), cell.TargetColor);
            }
        }
        Assert.NotEqual(bases[0], bases[1]);

        // The camera is centred over the human base in x and z; its height is not checked.
        Vector3 camera = GameLogic.m_instance.m_camera.transform.position;
        Vector3 human = Play.World.IntVectorToVector3(bases[0]);
        Assert.Equal(human.x, camera.x, 3);
        Assert.Equal(human.z, camera.z, 3);
        Play.NoExceptions();
    }

    [Fact]
    public void Construction_RaisesEnergizedBuildingsAndClosesWalls()
    {
        Play.Load();
        Program.Frames(3);
        PlayerController human = Play.Human;

        // Level-1 stats come from the stats table: 55 life, the same figure OwnershipsStats gives
        // for FactoryPulsar, and a cost of 2.
        Factory_Pulsar factory = Play.Owned<Factory_Pulsar>(human)[0];
        Assert.Equal(1, factory.GetLevel());
        Assert.Equal(55, factory.MaxLife);
        Assert.Equal(2, factory.Cost);
        Assert.False(factory.InConstruction);

        Wall wall = Play.Owned<Wall>(human).First(w => w.GetLevel() == 1);
        // From a neighbour of a level-1 wall that is not itself a wall, a search to the wall's
        // cell fails, so standing walls block paths.
        HexCell next = Play.World.GetHexCells(wall.GetHexCoordinate(), 1).First(cell => !(cell.GetCreatedBuilding() is Wall));
        Assert.Equal(StaticTerrain<HexCell>.AStar_Result.AStar_Result_Failed, Play.Search(next, wall.GetParentHexcell()));

        // The builder factory made its builder and turned into a wall.
        Assert.Equal(2, Play.Owned<Builder>(human).Count);
        // No Factory_Builder remains among the human's buildings.
        Assert.DoesNotContain(Play.Owned<Building>(human), building => building is Factory_Builder);
        Play.NoExceptions();
    }

    [Fact]
    public void Production_MakesUnitsUpToMaxAndSendsThemToTheRallyCell()
    {
        Play.Load();
        Program.Frames(3);
        Factory_Pulsar factory = Play.Owned<Factory_Pulsar>(Play.Human)[0];

        // Clicking the factory's cell selects it alone. Ordering a neighbour of the core that
        // holds neither the factory nor the core makes that cell the rally cell and shows the
        // spawn flag there.
        Play.Click(factory.GetParentHexcell());
        Assert.Equal(new Ownership[] { factory }, Play.Human.GetSelectedOwnerships());
        HexCell rally = Play.World.GetHexCells(Play.Owned<Core>(Play.Human)[0].GetHexCoordinate(), 1)
            .First(cell => cell != factory.GetParentHexcell() && !(cell.GetCreatedBuilding() is Core));
        Play.Order(rally);
        Assert.Same(rally, factory.m_SpawningHexCell);
        Assert.True(Play.Human.m_SpawnFlag.activeSelf);
        Assert.Equal(rally.Coordinate, Play.World.Vector3ToIntVector(Play.Human.m_SpawnFlag.transform.position));

        // The first unit appears between 4.5 s and 5.5 s after loading; m_activeUnits is private
        // and read through Serialized.Get.
        Play.Seconds(4.5f);
        Assert.Equal(0, factory.ActiveUnitCount);
        Play.Seconds(1);
        Assert.Equal(1, factory.ActiveUnitCount);
        Unit unit = Serialized.Get<List<Unit>>(factory, "m_activeUnits")[0];
        Assert.Same(factory, unit.SourceFactory);
        // Ten seconds later there is still one unit, the limit this test expects, and it has
        // walked to the rally cell.
        Play.Seconds(10);
        Assert.Equal(1, factory.ActiveUnitCount);
        Assert.Equal(rally.Coordinate, unit.GetHexCoordinate());
        Play.NoExceptions();
    }

    [Fact]
    public void Selection_ClicksBoxesAndExtendsWithShift()
    {
        Play.Load();
        Program.Frames(3);
        PlayerController human = Play.Human;
        Core core = Play.Owned<Core>(human)[0];

        Factory_Pulsar factory = Play.Owned<Factory_Pulsar>(human)[0];
        Play.Click(factory.GetParentHexcell());
        Assert.Equal(new Ownership[] { factory }, human.GetSelectedOwnerships());
        // Selecting the factory shows one slot per unit of its cost, two here; clicking the core's
        // cell selects the builder standing on it, which shows none.
        Assert.Equal(factory.Cost, Serialized.Get<List<GameObject>>(human, "m_slots").Count);
        Play.Click(core.GetParentHexcell());
        Assert.IsType<Builder>(human.GetSelectedOwnerships().Single());
        Assert.Empty(Serialized.Get<List<GameObject>>(human, "m_slots"));

        // By 5.5 s at least two fighters exist; a click selects a fighter alone and places the
        // selection marker at its position.
        Play.Seconds(5.5f);
        List<Fighter> fighters = Play.Owned<Fighter>(human);
        Play.Click(fighters[0].CurrentHexcell);
        Assert.Equal(new Ownership[] { fighters[0] }, human.GetSelectedOwnerships());
        Assert.True(fighters[0].m_feedbackSelection.activeSelf);
        Assert.Equal(fighters[0].transform.position, fighters[0].m_feedbackSelection.transform.position);
        // With Shift held, clicks add to the selection; clicking fighters[1] twice must still
        // leave each fighter listed once.
        Input.SetKey(KeyCode.LeftShift, true);
        Play.Click(fighters[1].CurrentHexcell);
        Play.Click(fighters[1].CurrentHexcell);
        Input.SetKey(KeyCode.LeftShift, false);
        Assert.Equal(new Ownership[] { fighters[0], fighters[1] }, human.GetSelectedOwnerships());

        // A 6 by 6 box dragged around the core selects every human unit, in the order Play.Owned
        // lists them, and no buildings.
        Play.Drag(core.transform.position - new Vector3(3, 0, 3), core.transform.position + new Vector3(3, 0, 3));
        Assert.Equal(Play.Owned<Unit>(human), human.GetSelectedOwnerships());
        Play.NoExceptions();
    }

    [Fact]
    public void MoveOrders_WalkAPathOfNeighboursAroundStandingWalls()
    {
        Play.Load();
        Play.Seconds(5.5f);
        Fighter unit = Play.Owned<Fighter>(Play.Human)[0];
        // After 5.5 s the fighters stand close enough that the separation vector is no longer
        // zero.
        Assert.NotEqual(new Vector3(), Serialized.Get<Vector3>(unit, "m_separationVector"));
        // Separation steers away from the neighbours.
        unit.UpdateFlocking();
        // Unit vectors pointing from each neighbour within radius 2 back to this unit are summed;
        // a positive dot product with the separation vector means both point the same broad way.
        Vector3 away = new Vector3();
        foreach (Unit other in Play.Human.GetUnitsInRadius(unit.transform.position, 2f).Where(other => other != unit))
            away += (unit.transform.position - other.transform.position).normalized;
        Vector3 separation = Serialized.Get<Vector3>(unit, "m_separationVector");
        Assert.True(away.x * separation.x + away.y * separation.y + away.z * separation.z > 0);

        Play.Click(unit.CurrentHexcell);
        HexCell target = Play.Cell(-1, 1);
        Play.Order(target);
        List<HexCell> path = new List<HexCell> { unit.CurrentHexcell };
        // Runs at most 600 frames, stopping once the unit has arrived and stands on the target; a
        // cell is recorded only when it differs from the last one.
        for (int frame = 0; frame < 600 && !(unit.ArrivedToTarget && unit.CurrentHexcell == target); frame++)
        {
            Program.Frames(1);
            if (unit.CurrentHexcell != path.Last())
                path.Add(unit.CurrentHexcell);
        }

        Assert.Same(target, path.Last());
        // Each recorded cell must be within one step of the previous one; only walls above level 0
        // are ruled out.
        for (int i = 1; i < path.Count; i++)
        {
            Assert.Contains(path[i], Play.World.GetHexCells(path[i - 1].Coordinate, 1));
            Assert.False(path[i].GetCreatedBuilding() is Wall && path[i].GetCreatedBuilding().GetLevel() > 0);
        }
        Play.NoExceptions();
    }

    [Fact]
    public void Conquest_ABuilderClaimsAFreeCoreThatCanBeClaimedAgainAfterItDies()
    {
        Play.Load();
        // After 200 frames the second builder, made by the builder factory, stands idle.
        Program.Frames(200);
        PlayerController human = Play.Human;
        Builder builder = Play.Owned<Builder>(human)[1];
        Assert.Equal(BuilderState.Idle, builder.State);
        // A far core: the path takes several frames to find.
        Core core = (Core)Play.Cell(-4, -3).GetCreatedBuilding();
        Assert.Null(core.GetPlayer());

        Play.Click(builder.GetHexcell());
        Play.Order(core.GetParentHexcell());
        // The order puts the builder into LookingForConquering at once; 30 s is allowed for the
        // path search and the walk.
        Assert.Equal(BuilderState.LookingForConquering, builder.State);
        Play.Seconds(30);
        Assert.Equal(BuilderState.Established, builder.State);
        Assert.Same(human, core.GetPlayer());
        Assert.Equal(1, core.GetLevel());
        // Once established, every other cell of the claimed cluster belongs to the human.
        List<HexCell> cluster = Play.World.GetHexCells(core.GetHexCoordinate(), 3);
        cluster.Remove(core.GetParentHexcell());
        Assert.All(cluster, cell => Assert.Same(human, cell.GetCreatedBuilding().GetPlayer()));

        // Damage equal to the core's life kills it: the core returns to level 0 with no owner and
        // leaves the human's ownerships, and its cluster loses power and owner.
        core.ApplyDamage(core.Life);
        Assert.Null(core.GetPlayer());
        Assert.Equal(0, core.GetLevel());
        Assert.DoesNotContain(core, human.Ownerships);
        Assert.All(cluster, cell => Assert.False(cell.IsEnergized()));
        Assert.All(cluster, cell => Assert.Null(cell.GetCreatedBuilding().GetPlayer()));

        // A new builder is placed as GameLogic places the first ones.
        Builder second = ((GameObject)Object.Instantiate(GameLogic.m_instance.m_possibleOwnerships[0])).GetComponent<Builder>();
        // The builder is parented under the player, placed on the core, and given its target with
        // OnAction, and only then handed to the player; half a second later it has reclaimed the
        // core at level 1.
        second.transform.parent = human.transform;
        second.transform.position = core.transform.position;
        second.OnAction(core.GetParentHexcell());
        human.GainOwnership(second);
        Play.Seconds(0.5f);
        Assert.Same(human, core.GetPlayer());
        Assert.Equal(1, core.GetLevel());
        Play.NoExceptions();
    }

    [Fact]
    public void Combat_PulsarsHitEveryEnemyInRangeAtTheAttackEventAndTheDeadDie()
    {
        Play.Load();
        Program.Frames(3);
        PlayerController human = Play.Human;
        Vector3 centre = Play.Owned<Core>(human)[0].transform.position;
        // A Pulsar on the core centre, a Stinger 0.5 to its left, and two enemy builders 0.5 away
        // along x and z, so both enemies are within the Pulsar's reach.
        Pulsar pulsar = Play.Spawn<Pulsar>(human);
        pulsar.transform.position = centre;
        Stinger stinger = Play.Spawn<Stinger>(human);
        stinger.transform.position = centre + new Vector3(-0.5f, 0, 0);
        List<Builder> enemies = new List<Builder>();
        foreach (Vector3 offset in new[] { new Vector3(0.5f, 0, 0), new Vector3(0, 0, 0.5f) })
        {
            Builder enemy = ((GameObject)Object.Instantiate(GameLogic.m_instance.m_possibleOwnerships[0])).GetComponent<Builder>();
            enemy.transform.parent = Play.Enemy.transform;
            enemy.transform.position = centre + offset;
            Play.Enemy.GainOwnership(enemy);
            enemies.Add(enemy);
        }

        Animation attack = Serialized.Get<GameObject>(pulsar, "m_graphicsObject").animation;
        // Damage does not land when the Pulsar's Attack animation starts. 0.45 s later each enemy
        // has gone from 30 to 20, so the hit comes at a point within the animation and reaches
        // every enemy in range.
        while (!attack.IsPlaying("Attack"))
            Program.Frames(1);
        Assert.All(enemies, enemy => Assert.Equal(30, enemy.Life));
        Play.Seconds(0.45f);
        Assert.All(enemies, enemy => Assert.Equal(20, enemy.Life));

        // The Stinger's first shot, at 2 s, hits one of them; having arrived, it goes after them.
        Play.Seconds(0.6f);
        // 0.6 s on, the two lives sum to 30, as 20 + 10, and the Stinger's last target cell is
        // that of enemies[0].
        Assert.Equal(30, enemies.Sum(enemy => enemy.Life));
        Assert.Same(enemies[0].GetHexcell(), Serialized.Get<HexCell>(stinger, "m_lastTargetHexcell"));

        // Within two more seconds both enemies are dead and out of the enemy's ownerships; a
        // second later their objects are destroyed, which UnityEngine.Object's == reports as equal
        // to null.
        Play.Seconds(2);
        Assert.All(enemies, enemy => Assert.False(enemy.IsAlive()));
        Assert.All(enemies, enemy => Assert.DoesNotContain(enemy, Play.Enemy.Ownerships));
        Play.Seconds(1);
        Assert.All(enemies, enemy => Assert.True(enemy == null));

        // The human's skybox tint reddens with damage. 10 damage on a builder gives (0.5, 0, 0, 1)
        // and starts a particle effect on it. The Pulsar's death gives full red, (1, 0, 0, 1).
        Skybox skybox = Serialized.Get<Skybox>(human, "m_currentSkybox");
        Builder own = Play.Owned<Builder>(human)[0];
        Assert.Null(own.GetComponentInChildren<ParticleSystem>());
        own.ApplyDamage(10);
        Assert.Equal(new Color(0.5f, 0, 0, 1), skybox.material.GetColor("_Tint"));
        Assert.NotNull(own.GetComponentInChildren<ParticleSystem>());
        pulsar.ApplyDamage(pulsar.Life);
        Assert.Equal(new Color(1, 0, 0, 1), skybox.material.GetColor("_Tint"));
        Assert.DoesNotContain(pulsar, human.Ownerships);
        // Two frames after its death the Pulsar's object is destroyed.
        Program.Frames(2);
        Assert.True(pulsar == null);
        Play.NoExceptions();
    }

    [Fact]
    public void FogOfWar_HidesWhatTheHumanDoesNotSee()
    {
        Play.Load();
        // At 5.1 s every cell within the core's vision range is visible. The enemy builder's cell
        // is hidden and its graphics are off, while the human's builder stays shown, and more than
        // 200 cells remain hidden.
        Play.Seconds(5.1f);
        Core core = Play.Owned<Core>(Play.Human)[0];
        Assert.All(Play.World.GetHexCells(core.GetHexCoordinate(), core.VisionRange), cell => Assert.False(cell.Occluded));

        Builder enemy = Play.Owned<Builder>(Play.Enemy)[0];
        Assert.True(enemy.GetHexcell().Occluded);
        Assert.False(Serialized.Get<GameObject>(enemy, "m_graphicsObject").activeSelf);
        Assert.True(Serialized.Get<GameObject>(Play.Owned<Builder>(Play.Human)[0], "m_graphicsObject").activeSelf);
        Assert.True(Play.World.HexCells.Values.Count(cell => cell.Occluded) > 200);
        Play.NoExceptions();
    }

    [Fact]
    public void WorldDestruction_FallsFromTheOutsideAndOnDemand()
    {
        Play.Load();
        // Every cell is queued for destruction at load. The cell farthest from the world origin,
        // by squared distance of its world position, is gone after 3.1 s, and exactly one cell is
        // then marked as part of an island.
        List<IntVector2> queue = Play.World.m_toDestroyHexagons.ToList();
        Assert.Equal(Play.World.HexCells.Count, queue.Count);
        IntVector2 farthest = queue.OrderBy(c => Play.World.IntVectorToVector3(c).sqrMagnitude).Last();

        Play.Seconds(3.1f);
        Assert.Null(Play.World.GetHexCell(farthest));
        HexCell island = Play.World.HexCells.Values.Single(cell => cell.m_partOfAnIsland);

        Builder builder = Play.Owned<Builder>(Play.Human)[1];
        HexCell clicked = builder.GetHexcell();
        // Holding D while clicking destroys the clicked cell on demand, and the builder standing
        // on it dies with it.
        Input.SetKey(KeyCode.D, true);
        Play.Click(clicked);
        Input.SetKey(KeyCode.D, false);

        Play.Seconds(9.1f);
        Assert.True(island == null);
        Assert.True(clicked == null);
        Assert.False(builder.IsAlive());
        Assert.DoesNotContain(builder, Play.Human.Ownerships);
        // After the cells fall, the pathfinding graph still has one node per cell, and each cell's
        // node maps back to that same cell.
        Assert.Equal(Play.World.HexCells.Count, Play.World.m_staticTerrain.nodes_.Count);
        Assert.All(Play.World.HexCells.Values, cell => Assert.Same(cell, Play.World.m_staticTerrain.GetNode(cell.TerrainNode)));
        Play.NoExceptions();
    }

    [Fact]
    public void EndOfGame_ShowsTheTextsAndRReloads()
    {
        Play.Load();
        Program.Frames(3);
        GameLogic game = GameLogic.m_instance;
        TextMesh text = Serialized.Get<GameObject>(game, "m_endGameText").GetComponent<TextMesh>();
        // The end text starts empty. With the enemy stripped of all ownerships the win text shows,
        // spaces included; stripping the human too replaces it with the lose text.
        Assert.Equal("", text.text);

        Play.Enemy.RemoveAllOwnerships();
        Program.Frames(1);
        Assert.Equal("YOU             WIN!", text.text);
        Assert.Equal("PRESS    'R'    TO        RESTART", Serialized.Get<GameObject>(game, "m_endGameHelpText").GetComponent<TextMesh>().text);
        Play.Human.RemoveAllOwnerships();
        Program.Frames(1);
        Assert.Equal("YOU             LOSE!", text.text);

        // Tapping R reloads: a new GameLogic takes over, the old one is destroyed, and the human
        // owns one thing again.
        Play.Tap(KeyCode.R);
        Assert.NotSame(game, GameLogic.m_instance);
        Assert.True(game == null);
        Assert.Single(Play.Human.Ownerships);
        Play.NoExceptions();
    }

    [Fact]
    public void Resources_MPaysForTheCoresNextLevel()
    {
        Play.Load();
        Program.Frames(3);
        Core core = Play.Owned<Core>(Play.Human)[0];
        // The core's next level costs 5: four M taps leave it idle and the fifth starts
        // construction, while the level stays 1 until that is done.
        Assert.Equal(5, core.Cost);
        for (int i = 0; i < 4; i++)
            Play.Tap(KeyCode.M);
        Assert.False(core.InConstruction);
        Play.Tap(KeyCode.M);
        Assert.True(core.InConstruction);
        Assert.Equal(1, core.GetLevel());
        Play.NoExceptions();
    }

    [Fact]
    public void Sound_ReadsTheSongsSamplesAndVibratesTheCells()
    {
        Play.Load();
        // A one-second mono 16-bit PCM WAV at 8000 Hz. Byte rate is 8000 × 2 = 16000 and block
        // align is 2, and 8000 two-byte samples make the 16000-byte data chunk, with RIFF size 36
        // + 16000. Each sample is 16384, half of 32768, hence the expected 0.5.
        string path = Path.Combine(Path.GetTempPath(), "hexgame-song.wav");
        using (BinaryWriter wav = new BinaryWriter(File.Create(path)))
        {
            wav.Write("RIFF".ToCharArray()); wav.Write(36 + 16000); wav.Write("WAVEfmt ".ToCharArray());
            wav.Write(16); wav.Write((short)1); wav.Write((short)1); wav.Write(8000); wav.Write(16000); wav.Write((short)2); wav.Write((short)16);
            wav.Write("data".ToCharArray()); wav.Write(16000);
            for (int i = 0; i < 8000; i++)
                wav.Write((short)16384);
        }
        SoundController sound = GameLogic.m_instance.m_soundController;
        sound.LoadSong(path);
        Play.Seconds(0.2f);
        // Asking for index FrequencyCount, one past the last, returns 0 instead of throwing.
        Assert.Equal(0.5f, sound.GetFrequency(0), 3);
        Assert.Equal(0.5f, sound.FrequencyAverage, 3);
        Assert.Equal(0, sound.GetFrequency(sound.FrequencyCount));

        // Cells stay flat until V is tapped; three frames later at least one has risen.
        Assert.All(Play.World.HexCells.Values, cell => Assert.Equal(0, cell.transform.localPosition.y));
        Play.Tap(KeyCode.V);
        Program.Frames(3);
        Assert.Contains(Play.World.HexCells.Values, cell => cell.transform.localPosition.y > 0);

        // A missing file is reported in the log and raises no exception.
        sound.LoadSong(path + ".missing");
        Assert.Contains("Could not load", Play.Log);
        Play.NoExceptions();
    }

    [Fact]
    public void Camera_PansZoomsAndShakes()
    {
        Play.Load();
        Program.Frames(2);
        CameraScript camera = GameLogic.m_instance.m_camera;
        Vector3 start = camera.m_desiredCameraPosition;

        // A mouse at x = 1, near the left screen edge, moves the desired camera position to lower
        // x over ten frames while z stays put, and the camera itself follows.
        Input.mousePosition = new Vector3(1, Screen.height / 2, 0);
        Program.Frames(10);
        Assert.True(camera.m_desiredCameraPosition.x < start.x);
        Assert.True(camera.transform.localPosition.x < start.x);
        Assert.Equal(start.z, camera.m_desiredCameraPosition.z);

        Vector3 before = camera.m_desiredCameraPosition;
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        // Dragging up 50 pixels with the middle button, 2, moves the desired position to lower z
        // and leaves x alone.
        Input.SetMouseButton(2, true);
        Program.Frames(1);
        Input.mousePosition += new Vector3(0, 50, 0);
        Program.Frames(1);
        Input.SetMouseButton(2, false);
        Assert.True(camera.m_desiredCameraPosition.z < before.z);
        Assert.Equal(before.x, camera.m_desiredCameraPosition.x);

        // One frame of scroll input 1 brings the desired height to 4.
        Input.SetAxis("Mouse ScrollWheel", 1);
        Program.Frames(1);
        Input.SetAxis("Mouse ScrollWheel", 0);
        Assert.Equal(4, camera.m_desiredCameraPosition.y, 3);

        // Shake plays the Shake animation on the camera's parent object.
        camera.Shake();
        Assert.True(camera.transform.parent.gameObject.animation.IsPlaying("Shake"));
        Play.NoExceptions();
    }

    [Fact]
    public void GameLogic_PausesResetsAndReportsArmies()
    {
        Play.Load();
        Play.Seconds(5.5f);
        GameLogic game = GameLogic.m_instance;
        Assert.Same(Play.Human, game.GetPlayerController());
        // The army ratio is the human's unit count over the enemy's, divided as floats.
        Assert.Equal(Play.Owned<Unit>(Play.Human).Count / (float)Play.Owned<Unit>(Play.Enemy).Count, game.GetArmyRatio(Play.Human, Play.Enemy));

        Unit unit = Play.Owned<Fighter>(Play.Human)[0];
        unit.MoveTo(Play.Owned<Core>(Play.Human)[0].transform.position);
        // With pause on, the time scale is 0 and a moving unit stays still over ten frames;
        // unpausing lets it move again.
        game.SetPause(true);
        Vector3 position = unit.transform.position;
        Program.Frames(10);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(position, unit.transform.position);
        game.SetPause(false);
        Program.Frames(10);
        Assert.NotEqual(position, unit.transform.position);

        HexCell oldCell = Play.Cell(0, 0);
        // Reset destroys the old cells and units and builds a new 259-cell world; after three
        // frames the human core is at level 1 and the enemy has two builders.
        game.Reset();
        Program.Frames(3);
        Assert.True(oldCell == null);
        Assert.True(unit == null);
        Assert.Equal(7 * 37, Play.World.HexCells.Count);
        Assert.Equal(1, Play.Owned<Core>(Play.Human)[0].GetLevel());
        Assert.Equal(2, Play.Owned<Builder>(Play.Enemy).Count);
        Play.NoExceptions();
    }
}
