// Stand-in for the Unity engine: not Unity's code, a plain headless replacement that lets the
// game's scripts run. Camera (an orthographic projection), box colliders and raycasts.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// The first enabled, active camera of the scene tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Component component in Scene.s_components)
                {
                    Camera camera = component as Camera;
                    if (camera != null && !camera.m_destroyed && camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == "MainCamera")
                        return camera;
                }
                return null;
            }
        }

        private float WorldPerPixel
        {
            get { return 2 * orthographicSize / Screen.height; }
        }

        /// <summary>
        /// Orthographic: the ray starts on the camera's plane under the screen point and runs along
        /// the camera's forward.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = transform.position
                + transform.right * ((position.x - Screen.width * 0.5f) * WorldPerPixel)
                + transform.up * ((position.y - Screen.height * 0.5f) * WorldPerPixel);
            return new Ray(origin, transform.forward);
        }

        /// <summary>
        /// The inverse of ScreenPointToRay; z is the distance in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(Vector3.Dot(offset, transform.right) / WorldPerPixel + Screen.width * 0.5f,
                Vector3.Dot(offset, transform.up) / WorldPerPixel + Screen.height * 0.5f,
                Vector3.Dot(offset, transform.forward));
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The slab test of the ray against the world box around the collider's eight corners.
        /// </summary>
        internal bool Intersect(Ray ray, out float distance)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 p = transform.TransformPoint(center + Vector3.Scale(corner, size));
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }

            float near = 0, far = float.MaxValue;
            float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] low = { min.x, min.y, min.z };
            float[] high = { max.x, max.y, max.z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (direction[axis] == 0)
                {
                    if (origin[axis] < low[axis] || origin[axis] > high[axis])
                    {
                        distance = 0;
                        return false;
                    }
                    continue;
                }
                float t1 = (low[axis] - origin[axis]) / direction[axis];
                float t2 = (high[axis] - origin[axis]) / direction[axis];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        internal float distance;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest box collider of the scene, on a layer of the mask, that the ray meets within
        /// maxDistance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Component component in Scene.s_components)
            {
                BoxCollider box = component as BoxCollider;
                float distance;
                if (box == null || box.m_destroyed || !box.gameObject.activeInHierarchy || (layerMask & (1 << box.gameObject.layer)) == 0)
                    continue;
                if (box.Intersect(ray, out distance) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo.collider = box;
                    hitInfo.distance = distance;
                }
            }
            return found;
        }
    }
}
