/*
 * Exercises single components and helper classes one at a time with xUnit. Tests load a scene with
 * Play.Load and then build the objects a component needs by hand. Those objects start switched
 * off, so private fields can be filled with Serialized.Set before SetActive(true) turns them on.
 * Input is fed through the Input class and time is advanced with Program.Frames or Play.Seconds,
 * after which the component's visible state is asserted. The helpers test also checks a message in
 * the log that Play.Log collects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The touch controller, the presentation, and the components and helpers that no scene of the
/// start holds, each run in a scene of its own making.
/// </summary>
public class ComponentTests
{
    /// <summary>
    /// Objects are made switched off so that components added to them can get their private fields
    /// set before SetActive(true) turns them on.
    /// </summary>
    static GameObject Inactive(string name)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>
    /// A camera tagged MainCamera, 10 units above the origin and pitched 90° about x, so it looks
    /// straight down at the y = 0 plane; tests turn world points into mouse positions through its
    /// WorldToScreenPoint.
    /// </summary>
    static Camera MainCamera()
    {
        GameObject gameObject = new GameObject("camera");
        gameObject.tag = "MainCamera";
        gameObject.transform.position = new Vector3(0, 10, 0);
        gameObject.transform.rotation = Quaternion.Euler(90, 0, 0);
        return gameObject.AddComponent<Camera>();
    }

    /// <summary>
    /// Compares rotations by the absolute dot product of the two quaternions, which must be 1 to
    /// three decimals; q and -q are the same rotation, so identity (0,0,0,1) against (0,0,0,-1)
    /// gives |-1| = 1 and passes.
    /// </summary>
    static void AssertRotation(Quaternion expected, Quaternion actual)
    {
        Assert.Equal(1, Math.Abs(expected.x * actual.x + expected.y * actual.y + expected.z * actual.z + expected.w * actual.w), 3);
    }

    [Fact]
    public void TouchController_MakesHoldsReleasesAndDropsTouches()
    {
        Play.Load();
        // The assertions below read this list again after each frame, so it must be the
        // controller's own list rather than a snapshot.
        List<TouchController.Touch> touches = Serialized.Get<List<TouchController.Touch>>(GameLogic.m_instance.m_touchController, "m_touches");

        Input.SetMouseButton(0, true);
        Program.Frames(1);
        Assert.True(touches[0].m_triggered && touches[0].m_touched);
        Assert.Equal(new Vector3(1, 1, 0), touches[0].m_pos);
        Program.Frames(3);
        Assert.Single(touches);
        Assert.False(touches[0].m_triggered);
        // Four frames have run since the button went down but only three frame times are expected,
        // so the time counts from the frame after the touch is made.
        Assert.Equal(3 * Program.FrameTime, touches[0].m_time, 4);

        // Moved farther than a touch may move in a frame: that touch is let go and a new one made.
        Input.mousePosition += new Vector3(100, 0, 0);
        Program.Frames(1);
        // The old touch stays at index 0, no longer touched, and the new one is appended at index
        // 1 as a fresh trigger.
        Assert.Equal(2, touches.Count);
        Assert.False(touches[0].m_touched);
        Assert.True(touches[1].m_triggered);

        Input.SetMouseButton(0, false);
        Program.Frames(1);
        Assert.False(touches[1].m_touched);
        // Released touches are kept for a while before removal; 0.6 s is expected to be long
        // enough for both to go.
        Play.Seconds(0.6f);
        Assert.Empty(touches);
    }

    [Fact]
    public void Presentation_ArrowsMoveTheSlidesAndTheVideoPlaysOnSlideFour()
    {
        Play.Load(scene: Scenes.Presentation);
        Presentation presentation = Scenes.m_presentation;
        // The video's MovieTexture is taken from the renderer's material so its playing state can
        // be checked as the slides change.
        MovieTexture movie = (MovieTexture)presentation.m_gameplayVideo.renderer.material.mainTexture;
        Program.Frames(1);
        Assert.True(movie.isPlaying);

        Play.Tap(KeyCode.LeftArrow);
        Assert.Equal(1, presentation.m_currentSlide);
        Play.Tap(KeyCode.RightArrow);
        Assert.Equal(2, presentation.m_currentSlide);
        Assert.False(movie.isPlaying);
        Play.Tap(KeyCode.RightArrow);
        Play.Tap(KeyCode.RightArrow);
        Assert.True(movie.isPlaying);
        // Two taps from slide 4 would reach 6, but 5 is expected, so the index stops at the last
        // slide; stepping back to 4 restarts the video.
        Play.Tap(KeyCode.RightArrow);
        Play.Tap(KeyCode.RightArrow);
        Assert.Equal(5, presentation.m_currentSlide);
        Assert.False(movie.isPlaying);
        Play.Tap(KeyCode.LeftArrow);
        Assert.True(movie.isPlaying);

        // After 4 s the slide strip is expected to have finished moving to slide 4's place, with x
        // at -60 to one decimal.
        Play.Seconds(4);
        Assert.Equal(-60, presentation.m_slides.transform.position.x, 1);

        GameObject mechanicsObject = Inactive("mechanics");
        Presentation_Mechanics mechanics = mechanicsObject.AddComponent<Presentation_Mechanics>();
        GameObject sample = new GameObject("sample"), icon = new GameObject("icon");
        sample.AddComponent<Renderer>();
        icon.AddComponent<Renderer>();
        Texture texture = new Texture();
        Serialized.Set(mechanics, "m_sampleHexcell", sample);
        Serialized.Set(mechanics, "m_hexcellIcon", icon);
        Serialized.Set(mechanics, "m_hexcellColor", new Color(0, 1, 0));
        Serialized.Set(mechanics, "m_hexcellTexture", texture);
        // Switched on only after its four fields are set; one frame later the sample is tinted
        // through the _TintColor property and the icon shows the given texture.
        mechanicsObject.SetActive(true);
        Program.Frames(1);
        Assert.Equal(new Color(0, 1, 0), sample.renderer.material.GetColor("_TintColor"));
        Assert.Same(texture, icon.renderer.material.mainTexture);
    }

    [Fact]
    public void Clock_CountsDownPopsAndEndsOnce()
    {
        Play.Load(scene: Scenes.Presentation);
        GameObject clockObject = Inactive("clock");
        Clock clock = clockObject.AddComponent<Clock>();
        clockObject.AddComponent<Renderer>();
        GameObject needle = new GameObject("needle");
        // The needle is parented while the clock still has scale one: the stub's parent setter
        // divides the needle's scale by the parent's, and with a zero parent scale that would give
        // infinities.
        needle.transform.parent = clockObject.transform;
        Serialized.Set(clock, "m_needleRotor", needle);
        // Zero scale is the hidden state that the later asserts compare against.
        clockObject.transform.localScale = new Vector3();
        clockObject.SetActive(true);
        int ends = 0;
        clock.OnClockEnd += c => ends++;

        // With a two-second count, one second in, the clock has popped to scale 1 or more and the
        // needle reads 270° about z; past 2 s the end event fires.
        clock.SetTime(2);
        Play.Seconds(1);
        Assert.True(clockObject.renderer.enabled);
        Assert.True(clockObject.transform.localScale.x >= 1);
        AssertRotation(Quaternion.Euler(0, 0, 270), needle.transform.localRotation);

        Play.Seconds(1.1f);
        Assert.Equal(1, ends);
        Assert.False(clockObject.renderer.enabled);
        // A further second fires no second end event, and the clock shrinks to zero or below.
        Play.Seconds(1);
        Assert.Equal(1, ends);
        Assert.True(clockObject.transform.localScale.x <= 0);

        clock.SetTime(5);
        Program.Frames(3);
        // HideClock mid-count sets the scale straight back to zero, with no shrink over frames.
        clock.HideClock();
        Assert.Equal(new Vector3(), clockObject.transform.localScale);
    }

    [Fact]
    public void ButtonScript_HoversPressesAndClicksThroughItsCollider()
    {
        Play.Load(scene: Scenes.Presentation);
        Camera camera = MainCamera();
        new GameObject("input").AddComponent<InputController>();
        GameObject buttonObject = Inactive("button");
        buttonObject.layer = 8;
        buttonObject.AddComponent<BoxCollider>();
        buttonObject.AddComponent<Renderer>();
        buttonObject.AddComponent<AudioSource>();
        ButtonScript button = buttonObject.AddComponent<ButtonScript>();
        // 1 << 8 is 256, a mask holding layer 8 only, which is the button's layer.
        button.m_guiLayerMask = 1 << 8;
        button.m_idleColor = new Color(0, 0, 1);
        button.m_overColor = new Color(0, 1, 0);
        button.m_pressedColor = new Color(1, 0, 0);
        buttonObject.SetActive(true);
        int clicks = 0;
        button.SetCallback(caller => clicks++);

        // World point (3, 0, 3) lies away from the button's collider at the origin, so the colour
        // stays idle; the origin itself is over it.
        Input.mousePosition = camera.WorldToScreenPoint(new Vector3(3, 0, 3));
        Program.Frames(1);
        Assert.Equal(button.m_idleColor, buttonObject.renderer.material.color);
        Input.mousePosition = camera.WorldToScreenPoint(new Vector3());
        Program.Frames(1);
        Assert.True(button.OnEnter());
        Assert.Equal(button.m_overColor, buttonObject.renderer.material.color);

        Input.SetMouseButton(0, true);
        Program.Frames(1);
        Assert.Equal(button.m_pressedColor, buttonObject.renderer.material.color);
        // The click fires on release, not on press, and once; afterwards the colour returns to
        // hover because the cursor is still over the button.
        Input.SetMouseButton(0, false);
        Program.Frames(1);
        Assert.Equal(1, clicks);
        Assert.Equal(button.m_overColor, buttonObject.renderer.material.color);

        // On another layer the collider is not seen.
        buttonObject.layer = 9;
        // Layer 9 is bit 512, outside the mask, so the button is no longer hit and the idle colour
        // returns.
        Program.Frames(1);
        Assert.Equal(button.m_idleColor, buttonObject.renderer.material.color);
    }

    [Fact]
    public void SelectionPlane_StretchesBetweenThePressAndTheCursor_AndVortexTurns()
    {
        Play.Load(scene: Scenes.Presentation);
        Camera camera = MainCamera();
        GameObject quad = Inactive("quad");
        quad.AddComponent<Renderer>();
        quad.AddComponent<SelectionPlane>();
        quad.SetActive(true);

        // Pressing over (1, 1, 1) and dragging to (4, 1, 3): the quad sits at the midpoint (2.5,
        // 1, 2), its x scale is the x span 4 − 1 = 3, and its y scale is the z span 3 − 1 = 2.
        Input.mousePosition = camera.WorldToScreenPoint(new Vector3(1, 1, 1));
        Input.SetMouseButton(0, true);
        Program.Frames(1);
        Input.mousePosition = camera.WorldToScreenPoint(new Vector3(4, 1, 3));
        Program.Frames(1);
        Assert.True(quad.renderer.enabled);
        Assert.Equal(new Vector3(2.5f, 1, 2), quad.transform.localPosition);
        Assert.Equal(new Vector3(3, 2, 1), quad.transform.localScale);
        // Releasing the button hides the quad again.
        Input.SetMouseButton(0, false);
        Program.Frames(1);
        Assert.False(quad.renderer.enabled);

        GameObject vortexObject = Inactive("vortex");
        Vortex vortex = vortexObject.AddComponent<Vortex>();
        // Turns at 90 per second for one second; AssertRotation accepts either sign of the
        // expected quaternion.
        Serialized.Set(vortex, "m_currentRotationSpeed", 90f);
        Serialized.Set(vortex, "m_affectedRenderer", vortexObject.AddComponent<Renderer>());
        vortexObject.SetActive(true);
        Play.Seconds(1);
        AssertRotation(Quaternion.Euler(180, 90, 0), vortexObject.transform.localRotation);
    }

    [Fact]
    public void Helpers_StateMachineEasingStatsAndHexCoordinates()
    {
        List<string> calls = new List<string>();
        StateMachine<int> machine = new StateMachine<int>();
        machine.AddState(1, new StateMachine<int>.State { m_update = () => calls.Add("update 1"), m_onExit = () => calls.Add("exit 1") });
        machine.AddState(2, new StateMachine<int>.State { m_update = () => calls.Add("update 2"), m_onEnter = () => calls.Add("enter 2") });
        // State 1 is updated before any ChangeState, so the machine starts in the first state
        // added, and hooks left unset, such as state 1's m_onEnter, are skipped; ChangeState runs
        // the old state's exit before the new state's enter.
        machine.Update();
        machine.ChangeState(2);
        machine.Update();
        Assert.Equal(new[] { "update 1", "exit 1", "enter 2", "update 2" }, calls);
        // An unknown key throws KeyNotFoundException, as a dictionary lookup does.
        Assert.Throws<KeyNotFoundException>(() => machine.ChangeState(3));

        Assert.Equal(0, CustomMath.EaseIn_EaseOut(0), 4);
        Assert.Equal(0.5f, CustomMath.EaseIn_EaseOut(0.5f), 4);
        Assert.Equal(1, CustomMath.EaseIn_EaseOut(1), 4);
        // Besides the fixed points 0, 0.5 and 1, the curve must rise strictly across 101 samples
        // from 0 to 1.
        for (int i = 0; i < 100; i++)
            Assert.True(CustomMath.EaseIn_EaseOut((i + 1) / 100f) > CustomMath.EaseIn_EaseOut(i / 100f));

        Play.Load(scene: Scenes.Presentation);
        OwnershipsStats stats = new OwnershipsStats();
        stats.CreateStats();
        // Core has a level-1 cost of 5 but no level-3 entry; asking for that entry gives 0 and
        // logs a message naming the stat, type and level instead of throwing.
        Assert.Equal(5, stats.GetStat(OwnershipType.Core, StatType.Cost, 1));
        Assert.Equal(0, stats.GetStat(OwnershipType.Core, StatType.Cost, 3));
        Assert.Contains("unexistent stat 'Cost' for 'Core' of level '3'", Play.Log);
        Assert.Equal(55, stats.GetLevelStats(OwnershipType.FactoryPulsar, 1)[StatType.MaxLife]);
        Assert.Equal(4, stats.GetStatCount(OwnershipType.FactoryStinger));
        // FactoryStinger has four stats, while Pulsar has no table at all, and asking for its
        // count throws.
        Assert.Throws<KeyNotFoundException>(() => stats.GetStatCount(OwnershipType.Pulsar));

        WorldController world = new GameObject("world").AddComponent<WorldController>();
        // Every cell within radius 3 of (2, -1) survives a round trip to world space and back, and
        // lies within axial distance 3, that is (|dq| + |dr| + |dq + dr|) / 2 ≤ 3, written here as
        // a sum of at most 6.
        foreach (IntVector2 cell in world.GetCircularCoordinates(new IntVector2(2, -1), 3))
        {
            IntVector2 back = world.Vector3ToIntVector(world.IntVectorToVector3(cell));
            Assert.Equal(cell, back);
            int dq = cell.x - 2, dr = cell.y + 1;
            Assert.True(Math.Abs(dq) + Math.Abs(dr) + Math.Abs(dq + dr) <= 6);
        }
        // A radius-3 hexagon has 1 + 6 + 12 + 18 = 37 cells; radius 0 gives the centre alone.
        Assert.Equal(37, world.GetCircularCoordinates(new IntVector2(2, -1), 3).Count);
        Assert.Equal(new[] { new IntVector2(5, 5) }, world.GetCircularCoordinates(new IntVector2(5, 5), 0));
        // One step along x moves x by √3/2 ≈ 0.866, and one step along y moves z by 0.75.
        Assert.Equal(0.866f, world.IntVectorToVector3(1, 0).x, 3);
        Assert.Equal(0.75f, world.IntVectorToVector3(0, 1).z, 3);
    }
}
