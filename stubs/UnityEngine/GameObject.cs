// Stand-in for the Unity engine: not Unity's code, a plain headless replacement that lets the
// game's scripts run. GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_isPrefab;
        private bool m_active;
        private Transform m_transform;

        public int layer;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, false, true)
        {
        }

        internal GameObject(string name, bool prefab, bool active)
        {
            this.name = name;
            m_isPrefab = prefab;
            m_active = active;
            m_transform = (Transform)AddComponentSilently(typeof(Transform));
        }

        /// <summary>
        /// Stand-in only: a template object for Instantiate. It gets no messages and is not part of
        /// the running scene.
        /// </summary>
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name, true, true);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_active; }
        }

        internal bool activeInHierarchy
        {
            get { return m_active && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Activating sends Awake (the first time) and OnEnable down the hierarchy; deactivating sends
        /// OnDisable.
        /// </summary>
        public void SetActive(bool value)
        {
            if (value == m_active)
                return;

            bool wasActive = activeInHierarchy;
            m_active = value;
            if (activeInHierarchy && !wasActive)
                Scene.Activate(this);
            else if (wasActive && !activeInHierarchy)
                Scene.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component
        {
            Component component = AddComponentSilently(typeof(T));
            if (activeInHierarchy)
                Scene.Awaken(component);
            return (T)component;
        }

        internal Component AddComponentSilently(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            FillSerializedDefaults(component);
            m_components.Add(component);
            if (!m_isPrefab)
                Scene.s_components.Add(component);
            return component;
        }

        /// <summary>
        /// The first component that is a T, base classes matching their subclasses.
        /// </summary>
        public T GetComponent<T>() where T : Component
        {
            foreach (Component component in m_components)
            {
                T match = component as T;
                if (match != null)
                    return match;
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T match = GetComponent<T>();
            if (match != null)
                return match;

            // Inactive children are searched too. Unity's GetComponentInChildren without
            // includeInactive returns components only from active objects.
            foreach (Transform child in m_transform.m_children)
            {
                match = child.gameObject.GetComponentInChildren<T>();
                if (match != null)
                    return match;
            }
            return null;
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public AudioSource audio
        {
            get { return GetComponent<AudioSource>(); }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public Renderer renderer
        {
            get { return gameObject.renderer; }
        }

        public Animation animation
        {
            get { return gameObject.animation; }
        }

        public AudioSource audio
        {
            get { return gameObject.audio; }
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_enabled = true;

        /// <summary>
        /// Turning an awake behaviour on or off sends OnEnable or OnDisable.
        /// </summary>
        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (value == m_enabled)
                    return;

                m_enabled = value;
                MonoBehaviour behaviour = this as MonoBehaviour;
                if (behaviour != null && behaviour.m_awoken && gameObject.activeInHierarchy)
                    Scene.Send(behaviour, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;

        /// <summary>
        /// Runs the routine to its first yield at once; the frame loop resumes it once a frame.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Unity returns a Coroutine handle that can be yielded on or passed to StopCoroutine.
            // This stub returns nothing, so a started routine runs until it ends or until its
            // owner is destroyed or inactive.
            if (routine.MoveNext())
                Scene.s_coroutines.Add(new Scene.Coroutine(this, routine, Scene.s_frameCount));
        }
    }
}
