using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the game's two scenes in code, as Unity would load them: prefabs first, then the scene's
/// objects, inactive while their serialized fields are filled, then activated. Art that the scenes
/// would hold is a blank placeholder.
/// </summary>
public static class Scenes
{
    public const string Game = "UnitsTestScene";
    public const string Presentation = "Presentation";

    /// <summary>
    /// The Presentation of the last Presentation scene built, for the host's screen.
    /// </summary>
    public static Presentation m_presentation;

    public static void Register()
    {
        // LoadLevel clears the running scene and then calls the builder registered under that
        // name.
        Application.RegisterLevel(Game, BuildGame);
        Application.RegisterLevel(Presentation, BuildPresentation);
    }

    private static GameObject Child(GameObject prefab, string name)
    {
        // The child is made as a prefab like its parent, so Scene.Activate skips it and it gets no
        // Awake or OnEnable.
        GameObject child = GameObject.CreatePrefab(name);
        child.transform.parent = prefab.transform;
        return child;
    }

    private static GameObject WithRenderer(GameObject gameObject)
    {
        gameObject.AddComponent<Renderer>();
        return gameObject;
    }

    /// <summary>
    /// A scene object that stays inactive until Activate, so that its fields can be filled first.
    /// </summary>
    private static GameObject SceneObject(string name)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject;
    }

    private static AnimationClip Clip(float length, string eventFunction, float eventTime)
    {
        AnimationClip clip = new AnimationClip();
        clip.length = length;
        if (eventFunction != null)
            clip.AddEvent(new AnimationEvent { time = eventTime, functionName = eventFunction });
        return clip;
    }

    private static Color[] Colors(float r, float g, float b)
    {
        // These are five shades of the given color, scaled by 0.6, 0.7, 0.8, 0.9 and 1.0.
        // Colors(0.2f, 0.5f, 1f) runs from (0.12, 0.3, 0.6) to (0.2, 0.5, 1.0).
        Color[] colors = new Color[5];
        for (int i = 0; i < colors.Length; i++)
            colors[i] = new Color(r * (0.6f + 0.1f * i), g * (0.6f + 0.1f * i), b * (0.6f + 0.1f * i));
        return colors;
    }

    private static GameObject HexcellPrefab()
    {
        GameObject hexagon = GameObject.CreatePrefab("hexagon");
        HexCell hexcell = hexagon.AddComponent<HexCell>();

        GameObject graphics = WithRenderer(Child(hexagon, "graphics"));
        graphics.transform.localScale = HexCell.m_originalScale;
        Animation animation = graphics.AddComponent<Animation>();
        animation.AddClip(Clip(0.5f, null, 0), "MovementClick");
        animation.AddClip(Clip(1.0f, null, 0), "HexcellDestroy");

        Serialized.Set(hexcell, "m_icon", WithRenderer(Child(hexagon, "icon")));
        Serialized.Set(hexcell, "m_iconLifeBar", WithRenderer(Child(hexagon, "lifebar")));
        Serialized.Set(hexcell, "m_graphicsObject", graphics);
        return hexagon;
    }

    private static T BuildingPrefab<T>(string name, GameObject unit) where T : Building
    {
        GameObject gameObject = GameObject.CreatePrefab(name);
        T building = gameObject.AddComponent<T>();
        gameObject.AddComponent<AudioSource>();
        // Buildings see 3 cells and units 2.
        Serialized.Set(building, "m_visionRange", 3);
        // Core and Wall pass no unit, so they get neither a unit to create nor a generation time.
        if (unit != null)
        {
            Serialized.Set(building, "m_toCreateUnit", unit);
            Serialized.Set(building, "m_timeToGenerateUnit", 5f);
        }
        return building;
    }

    /// <summary>
    /// A unit with its graphics object (renderer, AnimationScript, and Die, Idle and, when given,
    /// Attack clips), an AudioSource, its vision range and, for a fighter, its line to its factory.
    /// A builder has none: the first builder has no factory, and a builder factory turns into a
    /// wall as it makes its builder.
    /// </summary>
    private static T UnitPrefab<T>(string name, bool attackClip) where T : Unit
    {
        GameObject gameObject = GameObject.CreatePrefab(name);
        T unit = gameObject.AddComponent<T>();
        gameObject.AddComponent<AudioSource>();

        GameObject graphics = WithRenderer(Child(gameObject, "graphics"));
        graphics.AddComponent<AnimationScript>();
        Animation animation = graphics.AddComponent<Animation>();
        // OnDie fires at 1.0 s, the end of the one-second Die clip. OnAttack fires 0.4 s into the
        // 0.6 s Attack clip.
        animation.AddClip(Clip(1.0f, "OnDie", 1.0f), "Die");
        animation.AddClip(Clip(1.0f, null, 0), "Idle");
        if (attackClip)
            animation.AddClip(Clip(0.6f, "OnAttack", 0.4f), "Attack");

        if (unit is Fighter)
        {
            LineRenderer line = Child(gameObject, "line to factory").AddComponent<LineRenderer>();
            // The line starts with four vertices and stays disabled until the fighter shows it.
            line.SetVertexCount(4);
            line.enabled = false;
            Serialized.Set(unit, "m_sourceLineObject", line);
        }

        Serialized.Set(unit, "m_graphicsObject", graphics);
        Serialized.Set(unit, "m_visionRange", 2);
        return unit;
    }

    private static FlockingSystem.FlockingParameters Flocking(float speed, float targetArrival)
    {
        FlockingSystem.FlockingParameters parameters = new FlockingSystem.FlockingParameters();
        // These values are shared by every flocking state. Only the speed and the target arrival
        // differ between states.
        parameters.m_turningSmoothness = 1;
        parameters.m_targetArrival = targetArrival;
        parameters.m_separationWeight = 0.5f;
        parameters.m_cohesionWeight = 0.2f;
        parameters.m_alignmentWeight = 0.2f;
        parameters.m_speed = speed;
        parameters.m_minHeight = 0.2f;
        parameters.m_maxHeight = 0.8f;
        parameters.m_clampingWeight = 1;
        return parameters;
    }

    /// <summary>
    /// The swarm of a fighter: flock prefabs, with a fire line each for the Stinger, and the idle,
    /// attack and moving parameters.
    /// </summary>
    private static void AddFlocking(Fighter fighter, bool attackLines)
    {
        GameObject flockObject = GameObject.CreatePrefab("flock");
        Flock flock = flockObject.AddComponent<Flock>();
        flock.m_GraphicsObject = WithRenderer(Child(flockObject, "graphics"));
        if (attackLines)
            flock.m_StingerLineAttack = Child(flockObject, "attack line").AddComponent<LineRenderer>();

        FlockingSystem flocking = fighter.gameObject.AddComponent<FlockingSystem>();
        flocking.m_numberOfFlocks = 4;
        Serialized.Set(flocking, "m_flockPrefab", flockObject);
        Serialized.Set(flocking, "m_parentFighter", fighter);
        // The three states go in the order the summary names: idle at speed 1 with arrival 1,
        // attack at speed 3 with arrival 2, moving at speed 2 with arrival 2.
        Serialized.Set(flocking, "m_flockingStates", new List<FlockingSystem.FlockingParameters> { Flocking(1, 1), Flocking(3, 2), Flocking(2, 2) });
        Serialized.Set(fighter, "m_flockingSystem", flocking);
    }

    private static void BuildGame()
    {
        // Prefabs
        GameObject hexagon = HexcellPrefab();

        Builder builder = UnitPrefab<Builder>("Builder", false);
        List<GameObject> neutrons = new List<GameObject>();
        // The builder prefab gets three neutron children, each with its own renderer.
        for (int i = 0; i < 3; i++)
            neutrons.Add(WithRenderer(Child(builder.gameObject, "neutron")));
        Serialized.Set(builder, "m_neutrons", neutrons);

        Pulsar pulsar = UnitPrefab<Pulsar>("Pulsar", true);
        AddFlocking(pulsar, false);
        GameObject attackParticles = Child(pulsar.gameObject, "attack particles");
        attackParticles.AddComponent<ParticleSystem>();
        Serialized.Set(pulsar, "m_attackParticles", attackParticles);

        Stinger stinger = UnitPrefab<Stinger>("Stinger", false);
        AddFlocking(stinger, true);
        stinger.m_unitExplosion = Child(stinger.gameObject, "explosion").AddComponent<ParticleSystem>();
        Serialized.Set(stinger, "m_attackRayVisibilityTime", 0.5f);

        // The order of this array matters: configuration i gets (HexcellType)i, so it must follow
        // HexcellType's values.
        Building[] buildings = {
            BuildingPrefab<Core>("Core", null),
            BuildingPrefab<Factory_Pulsar>("Factory_Pulsar", pulsar.gameObject),
            BuildingPrefab<Factory_Builder>("Factory_Builder", builder.gameObject),
            BuildingPrefab<Factory_Stinger>("Factory_Stinger", stinger.gameObject),
            BuildingPrefab<Wall>("Wall", null)
        };

        GameObject selectionFeedback = WithRenderer(GameObject.CreatePrefab("selection feedback"));
        GameObject hexcellAura = WithRenderer(GameObject.CreatePrefab("hexcell aura"));
        GameObject slot = WithRenderer(GameObject.CreatePrefab("slot"));
        GameObject hurtParticles = GameObject.CreatePrefab("hurt particles");
        hurtParticles.AddComponent<ParticleSystem>();
        GameObject endGameText = GameObject.CreatePrefab("end game text");
        endGameText.AddComponent<TextMesh>();

        // Scene
        GameObject gameLogicObject = SceneObject("GameLogic");
        GameLogic gameLogic = gameLogicObject.AddComponent<GameLogic>();
        WorldController world = gameLogicObject.AddComponent<WorldController>();
        gameLogic.m_world = world;
        gameLogic.m_inputController = gameLogicObject.AddComponent<InputController>();
        gameLogic.m_touchController = gameLogicObject.AddComponent<TouchController>();
        Serialized.Set(gameLogic.m_touchController, "m_maxMovementPerFrame", 0.05f);
        Serialized.Set(gameLogic.m_touchController, "m_maxTimeReleased", 0.5f);
        gameLogicObject.AddComponent<AudioSource>();
        gameLogic.m_soundController = gameLogicObject.AddComponent<SoundController>();

        world.m_baseHexagon = hexagon;
        world.m_secondsPerHexagonDestruction = 3;
        // The list is filled in place. It is the world's own field, so nothing is written back.
        List<BuildingConfiguration> configurations = Serialized.Get<List<BuildingConfiguration>>(world, "m_buildingConfigurations");
        for (int i = 0; i < buildings.Length; i++)
        {
            BuildingConfiguration configuration = new BuildingConfiguration();
            configuration.m_texture = new Texture();
            configuration.m_glowTexture = new Texture();
            configuration.m_type = (HexcellType)i;
            configuration.m_neutralColor = new Color(0.5f, 0.5f, 0.5f);
            configuration.m_script = buildings[i];
            configurations.Add(configuration);
        }

        GameObject cameraRig = SceneObject("Camera Rig");
        cameraRig.AddComponent<Animation>().AddClip(Clip(0.5f, null, 0), "Shake");
        // The main camera is not made inactive itself, but it stays inactive in the hierarchy
        // until its rig is activated. The MainCamera tag is what Camera.main finds, which the host
        // relies on in ScreenPoint.
        GameObject mainCamera = new GameObject("Main Camera");
        mainCamera.transform.parent = cameraRig.transform;
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>().orthographicSize = 14;
        // The camera sits 8 units above the rig and is turned 90° about x, so it looks straight
        // down. Its orthographic size is 14.
        mainCamera.transform.localPosition = new Vector3(0, 8, 0);
        mainCamera.transform.localRotation = Quaternion.Euler(90, 0, 0);
        Skybox skybox = mainCamera.AddComponent<Skybox>();
        skybox.material = new Material();
        gameLogic.m_camera = mainCamera.AddComponent<CameraScript>();
        Serialized.Set(gameLogic.m_camera, "m_screenMovementPercentage", 0.02f);
        Serialized.Set(gameLogic.m_camera, "m_cameraSpeed", 0.5f);
        Serialized.Set(gameLogic.m_camera, "m_marginCameraSpeed", 5f);

        GameObject guiCamera = SceneObject("GUI Camera");
        Serialized.Set(gameLogic, "m_guiCamera", guiCamera.AddComponent<Camera>());

        // The selection quad has no scripts, so it is created active. Its renderer stays off until
        // a selection is drawn.
        GameObject selectionQuad = WithRenderer(new GameObject("Selection Quad"));
        selectionQuad.renderer.enabled = false;
        GameObject spawnFlag = SceneObject("Spawn Flag");
        spawnFlag.AddComponent<LineRenderer>();

        GameObject human = SceneObject("Player");
        PlayerController playerController = human.AddComponent<PlayerController>();
        playerController.m_selectionQuad = selectionQuad;
        playerController.m_feedbackSelection = selectionFeedback;
        playerController.m_hexcellAura = hexcellAura;
        playerController.m_SpawnFlag = spawnFlag;
        Serialized.Set(playerController, "m_hurtParticleFeedback", hurtParticles);
        Serialized.Set(playerController, "m_slotPrefab", slot);
        Serialized.Set(playerController, "m_currentSkybox", skybox);
        Serialized.Set(playerController, "m_targetSkyboxColor", new Color(0.2f, 0.2f, 0.3f));
        Serialized.Set(playerController, "m_buildingColors", Colors(0.2f, 0.5f, 1f));

        GameObject enemy = SceneObject("Enemy");
        Serialized.Set(enemy.AddComponent<PlayerBase>(), "m_buildingColors", Colors(1f, 0.3f, 0.2f));

        gameLogic.m_players.Add(human);
        gameLogic.m_players.Add(enemy);
        gameLogic.m_possibleOwnerships.Add(builder.gameObject);
        Serialized.Set(gameLogic, "m_playerStateTextPrefab", endGameText);

        // GameLogic is activated last, after the cameras and both players it refers to.
        cameraRig.SetActive(true);
        guiCamera.SetActive(true);
        human.SetActive(true);
        enemy.SetActive(true);
        gameLogicObject.SetActive(true);
    }

    private static void BuildPresentation()
    {
        GameObject presentationObject = SceneObject("Presentation");
        Presentation presentation = presentationObject.AddComponent<Presentation>();
        // This is overwritten each time the Presentation scene is built, so the host's screen
        // always reads the latest one.
        m_presentation = presentation;
        presentation.m_slides = new GameObject("Slides");
        // Five slides, spaced 20 units apart along negative x.
        presentation.m_slideDistance = new Vector3(-20, 0, 0);
        presentation.m_max_slides = 5;
        GameObject video = WithRenderer(new GameObject("Gameplay Video"));
        // The host's screen casts this texture to MovieTexture, so it has to stay one.
        video.renderer.material.mainTexture = new MovieTexture();
        presentation.m_gameplayVideo = video.AddComponent<PlayVideo>();

        GameObject mechanicsObject = SceneObject("Mechanics");
        Presentation_Mechanics mechanics = mechanicsObject.AddComponent<Presentation_Mechanics>();
        Serialized.Set(mechanics, "m_sampleHexcell", WithRenderer(new GameObject("Sample Hexcell")));
        Serialized.Set(mechanics, "m_hexcellIcon", WithRenderer(new GameObject("Sample Icon")));
        Serialized.Set(mechanics, "m_hexcellColor", new Color(0.2f, 0.5f, 1f));
        Serialized.Set(mechanics, "m_hexcellTexture", new Texture());
        Serialized.Set(mechanics, "m_hexcellBorderTexture", new Texture());

        presentationObject.SetActive(true);
        mechanicsObject.SetActive(true);
    }
}
