// Stand-in for Unity's physics queries (Collider, BoxCollider, Ray, RaycastHit, Physics.Raycast): a real ray test against the scene's box colliders.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
    }

    public struct Ray
    {
        private Vector3 rayOrigin, rayDirection;

        public Ray(Vector3 origin, Vector3 direction)
        {
            rayOrigin = origin;
            rayDirection = direction.normalized;
        }

        public Vector3 origin { get { return rayOrigin; } set { rayOrigin = value; } }
        public Vector3 direction { get { return rayDirection; } set { rayDirection = value.normalized; } }

        public override string ToString() { return "Origin: " + rayOrigin + ", Dir: " + rayDirection; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        private const int IgnoreRaycastLayer = 2;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity); }

        /// <summary>The nearest enabled box collider of an active object that the ray enters within maxDistance (not those it starts inside, as in Unity).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            float best = maxDistance;
            bool found = false;
            // Only box colliders can be hit here, whereas Unity's raycast also hits sphere,
            // capsule, mesh and other collider shapes.
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || box.gameObject.layer == IgnoreRaycastLayer) continue;
                if (!HitBox(box, ray, out float t) || t > best) continue;
                best = t;
                found = true;
                hitInfo = new RaycastHit { collider = box, point = ray.origin + ray.direction * t, distance = t };
            }
            return found;
        }

        // Slab test in the box's local space; the ray parameter is the same there, so t is the world distance.
        private static bool HitBox(BoxCollider box, Ray ray, out float t)
        {
            Transform tr = box.transform;
            Vector3 o = tr.InverseTransformPoint(ray.origin);
            Vector3 d = tr.InverseTransformPoint(ray.origin + ray.direction) - o;
            o -= box.center;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++)
            {
                float oa = axis == 0 ? o.x : axis == 1 ? o.y : o.z;
                float da = axis == 0 ? d.x : axis == 1 ? d.y : d.z;
                float h = Mathf.Abs(axis == 0 ? box.size.x : axis == 1 ? box.size.y : box.size.z) * 0.5f;
                if (Mathf.Abs(da) < 1e-9f)
                {
                    if (oa < -h || oa > h) { t = 0f; return false; }
                    continue;
                }
                float t1 = (-h - oa) / da, t2 = (h - oa) / da;
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            t = near;
            return near <= far && near >= 0f;
        }
    }
}
