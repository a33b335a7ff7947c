using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is global state: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example's scenes and drives them as a player would. Seed 3 puts the two bases on
/// opposite sides of the map, seed 1 side by side.
/// </summary>
static class Play
{
    static StringWriter s_log = new StringWriter();

    public static string Log { get { return s_log.ToString(); } }

    public static void Load(int seed = 3, string scene = Scenes.Game)
    {
        Scenes.Register();
        Input.ResetInputAxes();
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Time.timeScale = 1;
        UnityEngine.Random.seed = seed;
        s_log = new StringWriter();
        Console.SetError(s_log);
        Application.LoadLevel(scene);
    }

    public static void Seconds(float seconds)
    {
        Program.Frames((int)Math.Ceiling(seconds / Program.FrameTime));
    }

    public static WorldController World { get { return GameLogic.m_instance.m_world; } }
    public static PlayerController Human { get { return GameLogic.m_instance.GetPlayerController(); } }
    public static PlayerBase Enemy { get { return GameLogic.m_instance.m_players[1].GetComponent<PlayerBase>(); } }

    public static List<T> Owned<T>(PlayerBase player) where T : Ownership
    {
        return player.Ownerships.OfType<T>().ToList();
    }

    public static HexCell Cell(int q, int r)
    {
        return World.GetHexCell(new IntVector2(q, r));
    }

    public static void Click(HexCell cell)
    {
        Vector3 point = Program.ScreenPoint(cell.Coordinate);
        Program.Press(0, point, point);
    }

    public static void Drag(Vector3 from, Vector3 to)
    {
        Program.Press(0, Camera.main.WorldToScreenPoint(from), Camera.main.WorldToScreenPoint(to));
    }

    public static void Order(HexCell cell)
    {
        Vector3 point = Program.ScreenPoint(cell.Coordinate);
        Program.Press(1, point, point);
    }

    public static void Tap(KeyCode key)
    {
        Program.Tap(key);
    }

    /// <summary>
    /// A whole A* search over the map, from one cell to another.
    /// </summary>
    public static StaticTerrain<HexCell>.AStar_Result Search(HexCell from, HexCell to)
    {
        List<StaticTerrain<HexCell>.ListElement> closed = new List<StaticTerrain<HexCell>.ListElement>(), open = new List<StaticTerrain<HexCell>.ListElement>();
        return World.m_staticTerrain.ComputeOptimalPath(from.TerrainNode, to.TerrainNode, true, 0, World.DistanceHeuristic, 1, ref closed, ref open);
    }

    /// <summary>
    /// A unit made by a factory of the player, as GenerateUnit makes them.
    /// </summary>
    public static T Spawn<T>(PlayerBase player) where T : Unit
    {
        Factory factory = Owned<Factory>(player).First(f => !(f is Factory_Builder) && Serialized.Get<GameObject>(f, "m_toCreateUnit").GetComponent<T>() != null);
        factory.GenerateUnit();
        return (T)player.Ownerships.Last();
    }

    /// <summary>
    /// No message threw: the stand-in logs what a script throws and goes on, as Unity does.
    /// </summary>
    public static void NoExceptions()
    {
        Assert.DoesNotContain("Exception", Log);
    }
}
