/*
 * Builds small integer graphs to check the A* search step by step, then loads the game scene
 * through Play to check the stats table at every level, damage and death, construction timing,
 * mouse-button edges and the Stinger's flocks against fixed numbers. Each graph test keeps one
 * pair of closed and open lists across its searches, so resumed searches continue from what
 * earlier calls left there. Each scene test calls Play.Load first, which resets input, time scale
 * and the random seed and starts a fresh log.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on: the A* search, the stats table, damage and death, construction
/// limits, input edges and the Stinger's flock bands.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// Nodes 0..count-1 whose data is their number; a heuristic of the difference between them.
    /// </summary>
    static StaticTerrain<int> Line(int count)
    {
        StaticTerrain<int> terrain = new StaticTerrain<int>();
        // Each node's data is its own index, so indices and data agree until a removal shifts the
        // indices.
        for (int i = 0; i < count; i++)
            terrain.AddNode(ref i);
        return terrain;
    }

    /// <summary>
    /// Absolute difference of the two arguments: from 0 to 3 it gives 3, exactly the chain's cost.
    /// </summary>
    static float Distance(int a, int b)
    {
        return System.Math.Abs(a - b);
    }

    /// <summary>
    /// Closed and open are passed by ref, so the caller's lists hold the search state. A later call
    /// with restart false continues from them, and RetrieveValidPath reads the path from closed.
    /// </summary>
    static StaticTerrain<int>.AStar_Result Search(StaticTerrain<int> terrain, int start, int end, bool restart, int steps, List<StaticTerrain<int>.ListElement> closed, List<StaticTerrain<int>.ListElement> open)
    {
        return terrain.ComputeOptimalPath(start, end, restart, steps, Distance, 1, ref closed, ref open);
    }

    [Fact]
    public void AStar_FindsTheCheapestPathFailsWaitsResumesAndSurvivesRemovals()
    {
        // 0-1-2-3 in a line costs 3; the shortcut 0-4-3 costs 10.
        StaticTerrain<int> terrain = Line(5);
        // Each triple is from, to and cost, and it is added in both directions so the graph is
        // undirected.
        foreach (int[] edge in new[] { new[] { 0, 1, 1 }, new[] { 1, 2, 1 }, new[] { 2, 3, 1 }, new[] { 0, 4, 5 }, new[] { 4, 3, 5 } })
        {
            terrain.AddEdge(edge[0], edge[1], edge[2]);
            terrain.AddEdge(edge[1], edge[0], edge[2]);
        }
        List<StaticTerrain<int>.ListElement> closed = new List<StaticTerrain<int>.ListElement>(), open = new List<StaticTerrain<int>.ListElement>();

        // A steps value of 0 runs the search to the end: the chain costing 3 beats the shortcut
        // costing 5+5=10.
        Assert.Equal(StaticTerrain<int>.AStar_Result.AStar_Result_Succeeded, Search(terrain, 0, 3, true, 0, closed, open));
        Assert.Equal(new[] { 0, 1, 2, 3 }, terrain.RetrieveValidPath(closed));
        // A search whose start is its end yields a path of that single node.
        Assert.Equal(StaticTerrain<int>.AStar_Result.AStar_Result_Succeeded, Search(terrain, 2, 2, true, 0, closed, open));
        Assert.Equal(new[] { 2 }, terrain.RetrieveValidPath(closed));

        // A budget of 2 steps stops short, then 1 more step is still short, then 10 more finish.
        // The lists must stay untouched between these calls.
        Assert.Equal(StaticTerrain<int>.AStar_Result.AStar_Result_Waiting, Search(terrain, 3, 0, true, 2, closed, open));
        Assert.Equal(StaticTerrain<int>.AStar_Result.AStar_Result_Waiting, Search(terrain, 3, 0, false, 1, closed, open));
        Assert.Equal(StaticTerrain<int>.AStar_Result.AStar_Result_Succeeded, Search(terrain, 3, 0, false, 10, closed, open));
        Assert.Equal(new[] { 3, 2, 1, 0 }, terrain.RetrieveValidPath(closed));

        // With no way into 2, the chain breaks, leaving only 0-4-3 at a cost of 10.
        terrain.RemoveIncomingEdges(2);
        Assert.Equal(StaticTerrain<int>.AStar_Result.AStar_Result_Succeeded, Search(terrain, 0, 3, true, 0, closed, open));
        Assert.Equal(new[] { 0, 4, 3 }, terrain.RetrieveValidPath(closed));
        // With 4's outgoing edges removed, 3 cannot be reached at all.
        terrain.RemoveOutcomingEdges(4);
        Assert.Equal(StaticTerrain<int>.AStar_Result.AStar_Result_Failed, Search(terrain, 0, 3, true, 0, closed, open));

        // Removing node 1 shifts 2, 3 and 4 down by one; their edges follow them.
        terrain.AddEdge(4, 3, 5);
        terrain.RemoveNode(1);
        Assert.Equal(new[] { 0, 2, 3, 4 }, terrain.nodes_.Select(node => node.data_));
        // Index 2 now holds data 3. The path runs through indices 0, 3 and 2 but reads back as
        // their data, 0, 4 and 3.
        Assert.Equal(StaticTerrain<int>.AStar_Result.AStar_Result_Succeeded, Search(terrain, 0, 2, true, 0, closed, open));
        Assert.Equal(new[] { 0, 4, 3 }, terrain.RetrieveValidPath(closed));

        // A graph given the same nodes starts with no edges.
        StaticTerrain<int> copy = new StaticTerrain<int>();
        copy.nodes_ = terrain.nodes_.ToList();
        Assert.Equal(StaticTerrain<int>.AStar_Result.AStar_Result_Failed, Search(copy, 0, 2, true, 0, closed, open));
    }

    [Fact]
    public void Stats_EveryKindFindsEveryKeyItReadsAtEveryLevel()
    {
        Play.Load();
        Assert.DoesNotContain("levels", Play.Log);
        OwnershipsStats stats = GameLogic.m_instance.m_stats;
        // Collects each building prefab from the world's configurations, then adds the unit each
        // factory makes, giving 8 kinds in all.
        List<Ownership> prefabs = Serialized.Get<List<BuildingConfiguration>>(Play.World, "m_buildingConfigurations").Select(c => (Ownership)c.m_script).ToList();
        foreach (Factory factory in prefabs.OfType<Factory>().ToList())
            prefabs.Add(Serialized.Get<GameObject>(factory, "m_toCreateUnit").GetComponent<Unit>());

        Assert.Equal(8, prefabs.Count);
        foreach (Ownership prefab in prefabs)
        {
            Building building = prefab as Building;
            prefab.SetUpStats(0);
            // Buildings report their own top level; units are checked at levels 0, 1 and 2.
            int levels = building != null ? building.GetMaxLevel() : 3;
            Assert.True(levels >= 2);
            for (int level = 0; level < levels; level++)
            {
                prefab.SetUpStats(level);
                // Only a level-0 building may have zero life; every other kind and level must have
                // some.
                Assert.True(level == 0 && building != null || prefab.Life > 0);
                Assert.Equal(prefab.MaxLife, prefab.Life);
                if (prefab is Unit)
                    Assert.Equal(prefab.MaxLife, ((Unit)prefab).GetStat(StatType.MaxLife, level));
            }
        }
        Assert.DoesNotContain("Error", Play.Log);
    }

    [Fact]
    public void Damage_KillsOnceAndTheDeadLeaveTheirPlayer()
    {
        Play.Load();
        Program.Frames(3);
        PlayerController human = Play.Human;
        Pulsar pulsar = Play.Spawn<Pulsar>(human);
        int deaths = 0;
        pulsar.OnOwnershipDied += dead => deaths++;

        // The Pulsar starts at 50: 20 damage leaves 30, and 40 more takes it to -10 and kills it
        // once. A further hit on the dead unit leaves -10 and fires no second death.
        pulsar.ApplyDamage(20);
        Assert.Equal(30, pulsar.Life);
        Assert.Equal(0, deaths);
        pulsar.ApplyDamage(40);
        Assert.False(pulsar.IsAlive());
        Assert.Equal(1, deaths);
        Assert.Null(pulsar.GetPlayer());
        Assert.DoesNotContain(pulsar, human.Ownerships);
        pulsar.ApplyDamage(10);
        Assert.Equal(1, deaths);
        Assert.Equal(-10, pulsar.Life);

        // A level-0 building has no life to lose; a level-1 one is a placeholder again once killed.
        Wall wall = Play.Owned<Wall>(human).First(w => w.GetLevel() == 0);
        // The level-0 wall takes the hit and stays in the player's list.
        wall.ApplyDamage(10);
        Assert.Contains(wall, human.Ownerships);
        Factory_Pulsar factory = Play.Owned<Factory_Pulsar>(human)[0];
        // Damage equal to its whole life kills the factory, which drops back to level 0 with
        // MaxLife 0 and leaves its player.
        factory.ApplyDamage(factory.Life);
        Assert.Equal(0, factory.GetLevel());
        Assert.Equal(0, factory.MaxLife);
        Assert.DoesNotContain(factory, human.Ownerships);
        Play.NoExceptions();
    }

    [Fact]
    public void Construction_StopsAtTheLastLevelAndRunsOneLevelAtATime()
    {
        Play.Load();
        Program.Frames(3);
        Wall wall = Play.Owned<Wall>(Play.Human).First(w => w.GetLevel() == 1);
        Assert.Equal(2, wall.GetMaxLevel());
        // At its top level of 2, a further raise starts no construction.
        wall.IncreaseBuildLevel();
        Assert.False(wall.InConstruction);

        // Its next level takes 150 s; asked again on the way, it does not start over. The map falls
        // from the outside meanwhile, so the factory is the one nearest the middle.
        Factory_Stinger factory = Play.Owned<Factory_Stinger>(Play.Human).OrderBy(f => f.transform.position.sqrMagnitude).First();
        factory.IncreaseBuildLevel();
        Assert.True(factory.InConstruction);
        // 100 + 51 one-second frames end just past the 150 s. If the second request at 100 s
        // restarted the build, level 2 would not be reached until 250 s.
        for (int second = 0; second < 100; second++)
            Application.RunFrame(1);
        factory.IncreaseBuildLevel();
        for (int second = 0; second < 51; second++)
            Application.RunFrame(1);
        Assert.Equal(2, factory.GetLevel());
        Assert.Equal(105, factory.MaxLife);
        Assert.Equal(2, factory.MaxUnits);

        // Un-energized, a factory makes nothing.
        factory.OnUnEnergized();
        // Killing its active units first makes the count start at zero, so any unit made in the
        // next 6 s would show.
        Serialized.Get<List<Unit>>(factory, "m_activeUnits").ToList().ForEach(unit => unit.ApplyDamage(unit.Life));
        Play.Seconds(6);
        Assert.Equal(0, factory.ActiveUnitCount);
        Play.NoExceptions();
    }

    [Fact]
    public void InputController_MovesEachActionThroughItsEdges()
    {
        Play.Load(scene: Scenes.Presentation);
        // Adding the component makes it the singleton that the game reads input through.
        InputController input = new GameObject("input").AddComponent<InputController>();
        Assert.Same(input, InputController.m_instance);
        string States()
        {
            return (input.IsInputTriggered(InputButton.MoveAction) ? "T" : "") + (input.IsInputDown(InputButton.MoveAction) ? "D" : "") + (input.IsInputReleased(InputButton.MoveAction) ? "R" : "");
        }

        List<string> seen = new List<string>();
        // One frame per state of mouse button 1. A press shows triggered and down, holding shows
        // down only, the first frame up shows released, and a one-frame press gives TD then R.
        foreach (bool pressed in new[] { false, true, true, false, false, true, false })
        {
            Input.SetMouseButton(1, pressed);
            Program.Frames(1);
            seen.Add(States());
        }
        Assert.Equal(new[] { "", "TD", "D", "R", "", "TD", "R" }, seen);
        // The right button drives only MoveAction; SelectAction stays up.
        Assert.False(input.IsInputDown(InputButton.SelectAction));
    }

    [Fact]
    public void Stinger_LosesOneFlockForEachBandOfLifeCrossed()
    {
        Play.Load();
        Program.Frames(3);
        Stinger stinger = Play.Spawn<Stinger>(Play.Human);
        Program.Frames(2);
        FlockingSystem flocking = Serialized.Get<FlockingSystem>(stinger, "m_flockingSystem");
        // At its full 40 life the Stinger flies four flocks.
        Assert.Equal(4, flocking.m_flocks.Count);

        // Bands of 10 of its 40: 40 is band 4, 35 and 30 band 3, 10 band 1.
        stinger.ApplyDamage(5);
        // Dropping from 40 to 35 enters band 3, which removes one flock and one fire line
        // together.
        Assert.Equal(3, flocking.m_flocks.Count);
        Assert.Equal(3, Serialized.Get<List<LineRenderer>>(stinger, "m_fireFeedbackLineRenderers").Count);
        // Dropping from 35 to 30 stays within band 3, so the count holds.
        stinger.ApplyDamage(5);
        Assert.Equal(3, flocking.m_flocks.Count);
        stinger.ApplyDamage(20);
        Assert.Equal(2, flocking.m_flocks.Count);
        Play.NoExceptions();
    }
}
