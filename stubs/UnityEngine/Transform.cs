// Stand-in for the Unity engine: not Unity's code, a plain headless replacement that lets the
// game's scripts run. Transform: the parent chain and local and world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        /// <summary>
        /// Setting the parent keeps the world position, rotation and scale, as Unity does.
        /// </summary>
        public Transform parent
        {
            get { return m_parent; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                Vector3 worldScale = lossyScale;

                if (m_parent != null)
                    m_parent.m_children.Remove(this);
                m_parent = value;
                if (m_parent != null)
                    m_parent.m_children.Add(this);

                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = m_parent != null ? m_parent.lossyScale : Vector3.one;
                m_localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }
        }

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 position
        {
            get { return m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
            set { m_localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
            set { m_localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
        }

        /// <summary>
        /// Unity's lossyScale is public; in this stub it is internal.
        /// </summary>
        internal Vector3 lossyScale
        {
            get { return m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        /// <summary>
        /// Unity's right and up can also be set, which turns the transform to face that way; in
        /// this stub both are internal and read-only.
        /// </summary>
        internal Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        internal Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0)
                rotation = Quaternion.LookRotation(direction);
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = m_localRotation * Vector3.Scale(m_localScale, point) + m_localPosition;
            return m_parent != null ? m_parent.TransformPoint(local) : local;
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = (m_parent != null ? m_parent.InverseTransformPoint(point) : point) - m_localPosition;
            local = Quaternion.Inverse(m_localRotation) * local;
            return new Vector3(local.x / m_localScale.x, local.y / m_localScale.y, local.z / m_localScale.z);
        }
    }
}
