// Stand-in for the Unity engine (UnityEngine): colliders, rigidbodies, the character controller and
// raycasts. Plain maths only: a ray is tested against the boxes of active BoxColliders on the
// masked layers; nothing falls or collides.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set => isEnabled = value;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
    }

    public enum CollisionFlags
    {
        None = 0
    }

    /// <summary>
    /// A capsule that moves its transform; nothing blocks it.
    /// </summary>
    public class CharacterController : Collider
    {
        public float height = 2f;
        public Vector3 center;
        public float skinWidth = 0.08f;

        /// <summary>
        /// This stub only adds the motion to the position and always returns None, while Unity's
        /// Move is stopped by colliders and reports the sides it touched.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            return CollisionFlags.None;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// This stub always gives the collider's own transform, while Unity gives the transform of
        /// the attached Rigidbody when the collider has one.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;

        /// <summary>
        /// Where on the face the ray hit, from 0 to 1 across each of its two sides.
        /// </summary>
        public Vector2 textureCoord { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            // Only BoxColliders are tested here, while Unity tests every kind of collider.
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (HitBox(box, ray, out RaycastHit hit) && hit.distance <= maxDistance && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
            Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        /// <summary>
        /// The slab test in the box's own space, so rotation and scale are honoured.
        /// </summary>
        static bool HitBox(BoxCollider box, Ray ray, out RaycastHit hit)
        {
            hit = default;
            Transform t = box.transform;
            Vector3 o = t.InverseTransformPoint(ray.origin) - box.center;
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - box.center - o;
            Vector3 half = box.size / 2;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { half.x, half.y, half.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f)
                {
                    if (os[i] < -hs[i] || os[i] > hs[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > near)
                {
                    near = t1;
                    axis = i;
                }
                far = Math.Min(far, t2);
            }
            if (near > far || far < 0)
            {
                return false;
            }
            // A ray that starts inside the box hits here at its own origin with distance 0, while
            // Unity does not detect a collider that the ray starts inside.
            float at = Math.Max(near, 0);
            Vector3 local = o + d * at;
            Vector3 size = box.size;
            // This stub works out the face position for a box, while Unity fills textureCoord only
            // for MeshCollider hits and gives zero for any other collider.
            Vector2 uv = axis == 0 ? new Vector2(local.z / size.z + 0.5f, local.y / size.y + 0.5f)
                : axis == 1 ? new Vector2(local.x / size.x + 0.5f, local.z / size.z + 0.5f)
                : new Vector2(local.x / size.x + 0.5f, local.y / size.y + 0.5f);
            Vector3 point = t.TransformPoint(local + box.center);
            Vector3 n = Vector3.zero;
            if (axis == 0) n.x = -Math.Sign(ds[0]);
            else if (axis == 1) n.y = -Math.Sign(ds[1]);
            else n.z = -Math.Sign(ds[2]);
            hit = new RaycastHit
            {
                point = point,
                normal = (t.rotation * n).normalized,
                distance = Vector3.Distance(ray.origin, point),
                collider = box,
                textureCoord = uv
            };
            return true;
        }
    }
}
