using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The host: loads a scene, seeds Random, then runs frames and passes on the typed input, one
/// command a line. The screen goes to standard output, the log to standard error.
/// </summary>
public static class Program
{
    public const float FrameTime = 1f / 30f;

    public static void Main(string[] args)
    {
        Scenes.Register();
        Screen.width = 1024;
        Screen.height = 768;
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        // A second argument seeds Random, and 1 is the default, so the same input lines replay the
        // same game; the seed setter also replaces the generator.
        UnityEngine.Random.seed = args.Length > 1 ? int.Parse(args[1]) : 1;
        // A first argument names the scene to start in, which must be one that Scenes.Register
        // added; without one, the game scene loads.
        Application.LoadLevel(args.Length > 0 ? args[0] : Scenes.Game);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Blank lines are skipped. Runs of spaces count as one separator, so "click  3 4"
            // reads as "click 3 4".
            if (line.Trim().Length > 0)
                Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Application.RunFrame(FrameTime);
    }

    private static void Run(string[] words)
    {
        // A bad number, a missing word, an unknown key name or a cell that is not on the map is
        // reported on standard error and the next line still runs. Any other exception ends the
        // program.
        try
        {
            switch (words[0])
            {
                case "frames": Frames(int.Parse(words[1])); break;
                // Words 1 and 2 are the cell's x and y. Pressing and releasing on the same point
                // gives a click without movement.
                case "click": Press(0, Cell(words, 1), Cell(words, 1)); break;
                // The button goes down on the cell at words 1 and 2 and comes up on the cell at
                // words 3 and 4.
                case "drag": Press(0, Cell(words, 1), Cell(words, 3)); break;
                case "order": Press(1, Cell(words, 1), Cell(words, 1)); break;
                case "key": Tap(Key(words[1])); break;
                case "hold": Input.SetKey(Key(words[1]), true); break;
                case "lift": Input.SetKey(Key(words[1]), false); break;
                case "mouse": Input.mousePosition = Point(words, 1); break;
                // Unlike click and drag, pan takes raw screen points rather than cells.
                case "pan": Press(2, Point(words, 1), Point(words, 3)); break;
                case "wheel":
                    // The scroll is set for exactly one frame and then cleared, because a value
                    // left on the axis would be read again on every later frame.
                    Input.SetAxis("Mouse ScrollWheel", float.Parse(words[1]));
                    Frames(1);
                    Input.SetAxis("Mouse ScrollWheel", 0);
                    break;
                case "show": Console.Write(Show()); break;
                default: Console.Error.WriteLine("unknown command: " + string.Join(" ", words)); break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            Console.Error.WriteLine(e.Message);
        }
    }

    private static KeyCode Key(string name)
    {
        return (KeyCode)Enum.Parse(typeof(KeyCode), name);
    }

    private static Vector3 Cell(string[] words, int index)
    {
        return ScreenPoint(new IntVector2(int.Parse(words[index]), int.Parse(words[index + 1])));
    }

    private static Vector3 Point(string[] words, int index)
    {
        return new Vector3(float.Parse(words[index]), float.Parse(words[index + 1]), 0);
    }

    /// <summary>
    /// The screen point of the cell at that axial coordinate.
    /// </summary>
    public static Vector3 ScreenPoint(IntVector2 coordinate)
    {
        // This throws rather than returning a point when no GameLogic exists (the Presentation
        // scene) or the map has no cell at that coordinate. Run reports it.
        HexCell hexcell = GameLogic.m_instance ? GameLogic.m_instance.m_world.GetHexCell(coordinate) : null;
        if (hexcell == null)
            throw new ArgumentException("no cell (" + coordinate.x + "," + coordinate.y + ") on the map");
        return Camera.main.WorldToScreenPoint(hexcell.transform.position);
    }

    /// <summary>
    /// The key is down for one frame and up the next.
    /// </summary>
    public static void Tap(KeyCode key)
    {
        // The frame with the key up is needed so that GetKeyUp fires and a following tap sees a
        // new down edge.
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(1);
    }

    /// <summary>
    /// The button goes down on the first point for one frame, is held on the second for one frame
    /// and lets go there on the next.
    /// </summary>
    public static void Press(int button, Vector3 from, Vector3 to)
    {
        Input.mousePosition = from;
        Input.SetMouseButton(button, true);
        Frames(1);
        // The pointer moves before the second frame, so a script sees the button held while it
        // moves, and the release happens at the second point.
        Input.mousePosition = to;
        Frames(1);
        Input.SetMouseButton(button, false);
        Frames(1);
    }

    private static string Describe(Ownership ownership)
    {
        IntVector2 cell = ownership.GetHexCoordinate();
        Building building = ownership as Building;
        return ownership.GetType().Name + " (" + cell.x + "," + cell.y + ") level " + ownership.GetLevel() + " life " + ownership.Life
            + (building != null && building.InConstruction ? " building" : "");
    }

    public static string Show()
    {
        System.Text.StringBuilder screen = new System.Text.StringBuilder();
        GameLogic game = GameLogic.m_instance;
        // Without a GameLogic this is taken to be the Presentation scene. Its Presentation comes
        // from Scenes.m_presentation, and its main texture must be a MovieTexture or the cast
        // throws.
        if (!game)
        {
            Presentation presentation = Scenes.m_presentation;
            MovieTexture movie = (MovieTexture)presentation.m_gameplayVideo.renderer.material.mainTexture;
            screen.AppendLine("slide " + presentation.m_currentSlide + " of " + presentation.m_max_slides + ", slides at " + presentation.m_slides.transform.position
                + ", video " + (movie.isPlaying ? "playing" : "stopped"));
            return screen.ToString();
        }

        Dictionary<IntVector2, HexCell> cells = game.m_world.HexCells;
        screen.AppendLine("cells: " + cells.Count + " left, " + cells.Values.Count(cell => cell.Occluded) + " fogged");
        foreach (GameObject playerObject in game.m_players)
        {
            PlayerBase player = playerObject.GetComponent<PlayerBase>();
            screen.AppendLine("player " + player.name + (player is PlayerController ? " (you)" : "") + ": " + player.Ownerships.Count + " ownerships");
            foreach (Ownership ownership in player.Ownerships)
                screen.AppendLine("  " + Describe(ownership));
        }

        PlayerController human = game.GetPlayerController();
        screen.AppendLine("selected: " + string.Join(", ", human.GetSelectedOwnerships().Select(Describe)));
        // m_slots is read through Serialized because it is a serialized field rather than a public
        // one.
        screen.AppendLine("cost slots: " + Serialized.Get<List<GameObject>>(human, "m_slots").Count);
        if (human.m_SpawnFlag.activeSelf)
        {
            IntVector2 flag = game.m_world.Vector3ToIntVector(human.m_SpawnFlag.transform.position);
            screen.AppendLine("spawn flag: (" + flag.x + "," + flag.y + ")");
        }
        screen.AppendLine("camera: " + game.m_camera.transform.position);
        screen.AppendLine("texts: \"" + Serialized.Get<GameObject>(game, "m_endGameText").GetComponent<TextMesh>().text
            + "\" \"" + Serialized.Get<GameObject>(game, "m_endGameHelpText").GetComponent<TextMesh>().text + "\"");
        return screen.ToString();
    }
}
