// Stand-in for the Unity engine: not Unity's code, a plain headless replacement that lets the
// game's scripts run. Object, the serializer's rules and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Marks a field as serialized. Allowed on any declaration, as the scripts put it on an enum.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and converts to false.
    /// </summary>
    public class Object
    {
        private string m_name = "";
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        internal static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.m_destroyed;
        }

        /// <summary>
        /// Clones a GameObject with its children and components; given a component, clones its whole
        /// object and returns the clone's matching component. Awake runs before it returns.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            Component component = original as Component;
            GameObject source = component != null ? component.gameObject : (GameObject)original;

            Dictionary<Object, Object> clones = new Dictionary<Object, Object>();
            GameObject clone = CloneObject(source, null, clones);
            clone.name = source.name + "(Clone)";

            foreach (KeyValuePair<Object, Object> pair in clones)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopySerializedFields(pair.Key, pair.Value, clones);
            }

            Scene.Activate(clone);
            return component != null ? clones[component] : clone;
        }

        /// <summary>
        /// Takes effect at the end of the frame; a GameObject goes with its children.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
                Scene.s_toDestroy.Add(obj);
        }

        private static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> clones)
        {
            GameObject clone = new GameObject(source.name, false, source.activeSelf);
            clone.layer = source.layer;
            clone.tag = source.tag;
            clones[source] = clone;
            clones[source.transform] = clone.transform;

            Transform t = clone.transform;
            t.m_localPosition = source.transform.m_localPosition;
            t.m_localRotation = source.transform.m_localRotation;
            t.m_localScale = source.transform.m_localScale;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
            }

            foreach (Component component in source.m_components)
            {
                if (!(component is Transform))
                    clones[component] = clone.AddComponentSilently(component.GetType());
            }

            foreach (Transform child in source.transform.m_children)
                CloneObject(child.gameObject, t, clones);

            return clone;
        }

        /// <summary>
        /// The fields the serializer keeps: public or [SerializeField] instance fields that are not
        /// [NonSerialized], readonly or delegates, declared below Component.
        /// </summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                        continue;
                    if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType))
                        continue;
                    yield return field;
                }
            }
        }

        /// <summary>
        /// Gives null lists, arrays and [Serializable] class objects empty instances, as the
        /// serializer does when it creates a component.
        /// </summary>
        internal static void FillSerializedDefaults(object target)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                if (field.GetValue(target) != null)
                    continue;

                Type type = field.FieldType;
                if (type.IsArray)
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (IsSerializableClass(type) || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                    field.SetValue(target, Activator.CreateInstance(type, true));
            }
        }

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && type != typeof(string) && !typeof(Object).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static void CopySerializedFields(object source, object target, Dictionary<Object, Object> clones)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
                field.SetValue(target, CloneValue(field.GetValue(source), clones));
        }

        /// <summary>
        /// References into the cloned hierarchy point at their clones; lists, arrays and
        /// [Serializable] objects are new copies; anything else is copied as it is.
        /// </summary>
        private static object CloneValue(object value, Dictionary<Object, Object> clones)
        {
            if (value == null)
                return null;

            Object obj = value as Object;
            if (!ReferenceEquals(obj, null))
            {
                Object clone;
                return clones.TryGetValue(obj, out clone) ? clone : obj;
            }

            Type type = value.GetType();
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                    copy.SetValue(CloneValue(source.GetValue(i), clones), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    copy.Add(CloneValue(item, clones));
                return copy;
            }
            if (IsSerializableClass(type))
            {
                object copy = Activator.CreateInstance(type, true);
                CopySerializedFields(value, copy, clones);
                return copy;
            }
            return value;
        }
    }
}
