// Stand-in for Unity's physics queries (UnityEngine): Collider, BoxCollider, RaycastHit and
// Physics. There is no simulation; a raycast tests the enabled box colliders on active objects
// whose layer is in the mask (each box is its centre and size placed by the object's transform).
// Other collider shapes are never hit.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // World-space box around the collider; a bare collider is a point at the object.
        public Bounds bounds
        {
            get { return Renderer.WorldBounds(transform.localToWorldMatrix, LocalBox); }
        }

        internal virtual Bounds LocalBox
        {
            get { return new Bounds(Vector3.zero, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Bounds LocalBox
        {
            get { return new Bounds(m_Center, m_Size); }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public static class Physics
    {
        // The nearest hit within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = new RaycastHit();
            if (hits.Length == 0)
                return false;
            hitInfo = hits[0];
            for (int i = 1; i < hits.Length; i++)
                if (hits[i].distance < hitInfo.distance)
                    hitInfo = hits[i];
            return true;
        }

        // Every hit within maxDistance, one per collider, in no set order.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            BoxCollider[] boxes = Object.FindObjectsOfType<BoxCollider>();
            for (int i = 0; i < boxes.Length; i++)
            {
                BoxCollider box = boxes[i];
                if (box == null || !box.enabled || !box.gameObject.activeInHierarchy)
                    continue;
                if ((layerMask & (1 << box.gameObject.layer)) == 0)
                    continue;
                RaycastHit hit;
                if (HitBox(ray, box, maxDistance, out hit))
                    hits.Add(hit);
            }
            return hits.ToArray();
        }

        // Slab test in the box's own space; the ray's parameter is the same in both spaces because
        // the map is affine, and the world direction has unit length, so it is the distance.
        private static bool HitBox(Ray ray, BoxCollider box, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Matrix4x4 toLocal = box.transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
            Vector3 d = toLocal.MultiplyVector(ray.direction);
            Vector3 lo = box.LocalBox.min;
            Vector3 hi = box.LocalBox.max;
            float tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int k = 0; k < 3; k++)
            {
                if (System.Math.Abs(d[k]) < 1e-12f)
                {
                    if (o[k] < lo[k] || o[k] > hi[k])
                        return false;
                    continue;
                }
                float t1 = (lo[k] - o[k]) / d[k];
                float t2 = (hi[k] - o[k]) / d[k];
                float s = -1f;
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                    s = 1f;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    axis = k;
                    sign = s;
                }
                if (t2 < tFar)
                    tFar = t2;
                if (tNear > tFar)
                    return false;
            }
            // A ray starting inside the box does not hit it, as with the engine's colliders.
            if (tNear < 0f || tNear > maxDistance || axis < 0)
                return false;
            Vector3 localNormal = Vector3.zero;
            localNormal[axis] = sign;
            hit.point = ray.GetPoint(tNear);
            hit.normal = toLocal.transpose.MultiplyVector(localNormal).normalized;
            hit.distance = tNear;
            hit.collider = box;
            return true;
        }
    }
}
