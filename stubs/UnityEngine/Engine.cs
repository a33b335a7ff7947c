// Stand-in for the Unity engine: not Unity's code, a plain headless replacement that lets the
// game's scripts run. The scene and its frame loop, messages, Application, Time, Debug, Random,
// Input, Screen and Resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The running scene: its components, what waits for destruction, the coroutines, and the
    /// messages sent to scripts by name.
    /// </summary>
    internal static class Scene
    {
        internal class Coroutine
        {
            public MonoBehaviour m_owner;
            public IEnumerator m_routine;
            public int m_startFrame;

            public Coroutine(MonoBehaviour owner, IEnumerator routine, int startFrame)
            {
                m_owner = owner;
                m_routine = routine;
                m_startFrame = startFrame;
            }
        }

        internal static List<Component> s_components = new List<Component>();
        internal static List<Object> s_toDestroy = new List<Object>();
        internal static List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static int s_frameCount;
        internal static bool s_inFrame;

        private static Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Calls the most derived parameterless method of that name, whatever its access. An
        /// exception is logged with its stack and the caller goes on.
        /// </summary>
        internal static void Send(MonoBehaviour target, string message)
        {
            Type type = target.GetType();
            MethodInfo method;
            if (!s_messages.TryGetValue((type, message), out method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_messages[(type, message)] = method;
            }
            if (method == null)
                return;

            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
            }
        }

        internal static void Awaken(Component component)
        {
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour == null || behaviour.m_destroyed || component.gameObject.m_isPrefab)
                return;

            if (!behaviour.m_awoken)
            {
                behaviour.m_awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled)
                Send(behaviour, "OnEnable");
        }

        /// <summary>
        /// Sends Awake and OnEnable to an object that became active, and to its active children.
        /// </summary>
        internal static void Activate(GameObject gameObject)
        {
            if (gameObject.m_isPrefab || !gameObject.activeInHierarchy)
                return;

            foreach (Component component in gameObject.m_components.ToArray())
                Awaken(component);
            foreach (Transform child in gameObject.transform.m_children.ToArray())
                Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject gameObject)
        {
            foreach (Component component in gameObject.m_components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && behaviour.m_awoken && behaviour.enabled)
                    Send(behaviour, "OnDisable");
            }
            foreach (Transform child in gameObject.transform.m_children.ToArray())
            {
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
            }
        }

        private static bool Runs(MonoBehaviour behaviour)
        {
            return !behaviour.m_destroyed && behaviour.m_awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// One frame: Starts, Updates, coroutines, animations, destruction, a pending level, then the
        /// input edges.
        /// </summary>
        internal static void RunFrame(float seconds)
        {
            s_inFrame = true;
            s_frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            Component[] components = s_components.ToArray();
            foreach (Component component in components)
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && !behaviour.m_started && Runs(behaviour))
                {
                    behaviour.m_started = true;
                    Send(behaviour, "Start");
                }
            }
            // Only Start and Update are sent each frame; this stub never sends FixedUpdate or
            // LateUpdate, which Unity calls every frame, so such methods in the game's scripts
            // never run.
            foreach (Component component in components)
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && behaviour.m_started && Runs(behaviour))
                    Send(behaviour, "Update");
            }

            foreach (Coroutine coroutine in s_coroutines.ToArray())
            {
                if (coroutine.m_startFrame == s_frameCount)
                    continue;
                // The routine resumes on the next frame whatever it yielded. A WaitForSeconds or a
                // nested routine is not waited for here, unlike Unity, which holds the routine
                // until that wait ends.
                if (coroutine.m_owner.m_destroyed || !coroutine.m_owner.gameObject.activeInHierarchy || !coroutine.m_routine.MoveNext())
                    s_coroutines.Remove(coroutine);
            }

            foreach (Component component in s_components.ToArray())
            {
                Animation animation = component as Animation;
                if (animation != null && !animation.m_destroyed && animation.enabled && animation.gameObject.activeInHierarchy)
                    animation.Advance(Time.deltaTime);
            }

            DestroyPending();
            s_inFrame = false;
            Application.LoadPendingLevel();
            Input.EndFrame();
        }

        internal static void DestroyPending()
        {
            while (s_toDestroy.Count > 0)
            {
                Object obj = s_toDestroy[0];
                s_toDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
                return;

            GameObject gameObject = obj as GameObject;
            Component component = obj as Component;
            if (gameObject != null)
            {
                foreach (Transform child in gameObject.transform.m_children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in gameObject.m_components.ToArray())
                    DestroyNow(c);

                Transform parent = gameObject.transform.m_parent;
                if (parent != null)
                    parent.m_children.Remove(gameObject.transform);
            }
            else if (component != null)
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && behaviour.m_awoken)
                {
                    if (behaviour.enabled && component.gameObject.activeInHierarchy)
                        Send(behaviour, "OnDisable");
                    Send(behaviour, "OnDestroy");
                }
                component.gameObject.m_components.Remove(component);
                s_components.Remove(component);
            }
            obj.m_destroyed = true;
        }

        /// <summary>
        /// Destroys every object of the running scene at once.
        /// </summary>
        internal static void Clear()
        {
            foreach (Component component in s_components.ToArray())
            {
                if (component is Transform)
                    Object.Destroy(component.gameObject);
            }
            DestroyPending();
            s_components.Clear();
            s_coroutines.Clear();
        }
    }

    public static class Application
    {
        private static Dictionary<string, Action> s_levels = new Dictionary<string, Action>();
        private static string s_pendingLevel;

        /// <summary>
        /// Stand-in only: the host's builder of a scene, called by LoadLevel.
        /// </summary>
        public static void RegisterLevel(string name, Action builder)
        {
            s_levels[name] = builder;
        }

        /// <summary>
        /// Stand-in only: runs one frame of that many seconds.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            Scene.RunFrame(seconds);
        }

        /// <summary>
        /// Destroys the running scene and builds the named one; during a frame, at its end.
        /// </summary>
        public static void LoadLevel(string name)
        {
            s_pendingLevel = name;
            if (!Scene.s_inFrame)
                LoadPendingLevel();
        }

        internal static void LoadPendingLevel()
        {
            if (s_pendingLevel == null)
                return;

            string name = s_pendingLevel;
            s_pendingLevel = null;
            Action builder;
            if (!s_levels.TryGetValue(name, out builder))
            {
                Debug.LogError("Level '" + name + "' is not registered");
                return;
            }
            Scene.Clear();
            builder();
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        internal static float time { get; set; }
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1.0f;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        /// <summary>
        /// The context is ignored in this stub; in Unity it only links the message to that object
        /// in the editor's console.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }
    }

    public static class Random
    {
        private static System.Random s_random = new System.Random();
        private static int s_seed;

        public static int seed
        {
            get { return s_seed; }
            set { s_seed = value; s_random = new System.Random(value); }
        }

        /// <summary>
        /// From 0 up to, not including, 1.
        /// </summary>
        public static float value
        {
            get { return (float)s_random.NextDouble(); }
        }

        public static float Range(float min, float max)
        {
            // The maximum is never returned, because value stays below 1. Unity's float Range and
            // its value can both return their upper bound.
            return min + (max - min) * value;
        }

        /// <summary>
        /// The upper bound is excluded.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : s_random.Next(min, max);
        }
    }

    public enum KeyCode
    {
        D,
        M,
        R,
        V,
        RightArrow,
        LeftArrow,
        RightShift,
        LeftShift
    }

    /// <summary>
    /// The keyboard and mouse are a device that the host sets; the Down and Up edges last the frame
    /// after the change.
    /// </summary>
    public static class Input
    {
        private static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_previousKeys = new HashSet<KeyCode>();
        private static bool[] s_buttons = new bool[3];
        private static bool[] s_previousButtons = new bool[3];
        private static Dictionary<string, float> s_axes = new Dictionary<string, float>();

        /// <summary>
        /// Settable by the host only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
                s_keys.Add(key);
            else
                s_keys.Remove(key);
        }

        public static void SetMouseButton(int button, bool down)
        {
            s_buttons[button] = down;
        }

        public static void SetAxis(string axisName, float value)
        {
            s_axes[axisName] = value;
        }

        public static void ResetInputAxes()
        {
            s_keys.Clear();
            s_previousKeys.Clear();
            s_axes.Clear();
            s_buttons = new bool[3];
            s_previousButtons = new bool[3];
        }

        internal static void EndFrame()
        {
            s_previousKeys = new HashSet<KeyCode>(s_keys);
            s_previousButtons = (bool[])s_buttons.Clone();
        }

        public static bool GetKey(KeyCode key)
        {
            return s_keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keys.Contains(key) && !s_previousKeys.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !s_keys.Contains(key) && s_previousKeys.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return s_buttons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_buttons[button] && !s_previousButtons[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return !s_buttons[button] && s_previousButtons[button];
        }

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis the host never set reads as 0 here, while Unity throws an ArgumentException
            // for an axis that is not set up in its input settings.
            return s_axes.TryGetValue(axisName, out value) ? value : 0;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed sizes in this stub; in Unity they report the size of the actual window
        /// or screen and change with it.
        /// </summary>
        public static int width = 1024;
        public static int height = 768;
    }

    public static class Resources
    {
        /// <summary>
        /// Frees the samples of an audio clip; the object itself stays.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            AudioClip clip = assetToUnload as AudioClip;
            if (!ReferenceEquals(clip, null))
                clip.m_data = new float[0];
        }
    }
}
