// Stand-in for Unity's 2D and 3D physics queries: rays and circle overlaps against axis-aligned boxes,
// the layer collision matrix, and Rigidbody2D velocity (moved in each fixed step, no gravity).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // The extents ignore the transform's rotation, so a rotated box keeps its
                // unrotated size; Unity's bounds enclose the rotated shape.
                return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point, normal;
        public float distance;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    static class BoxRay
    {
        // Slab test of a ray against an axis-aligned box; a ray that starts inside reports nothing.
        internal static bool Hit(Vector3 min, Vector3 max, Vector3 origin, Vector3 dir, int dims, out float distance, out Vector3 normal)
        {
            distance = 0; normal = Vector3.zero;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            int axis = 0;
            for (int i = 0; i < dims; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tNear) { tNear = t1; axis = i; }
                tFar = Math.Min(tFar, t2);
            }
            if (tNear > tFar || tNear < 0) return false;
            distance = tNear;
            float[] n = new float[3];
            n[axis] = -Math.Sign(d[axis]);
            normal = new Vector3(n[0], n[1], n[2]);
            return true;
        }
    }

    public static class Physics2D
    {
        static readonly bool[,] ignored = new bool[32, 32];

        // Stand-in for the project's layer collision matrix setting.
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
        }

        public static int GetLayerCollisionMask(int layer)
        {
            int mask = 0;
            for (int i = 0; i < 32; i++) if (!ignored[layer, i]) mask |= 1 << i;
            return mask;
        }

        /// <summary>
        /// Only enabled BoxCollider2D components take part in these queries, while Unity's queries
        /// cover every Collider2D shape.
        /// </summary>
        static IEnumerable<BoxCollider2D> Boxes(int layerMask)
        {
            return Object.FindObjectsOfType<BoxCollider2D>().Where(b => b.enabled && (layerMask & (1 << b.gameObject.layer)) != 0);
        }

        /// <summary>
        /// A ray that starts inside a box misses that box here. Unity's 2D raycast, by default,
        /// reports such a box at distance zero.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            foreach (BoxCollider2D box in Boxes(layerMask))
            {
                Bounds b = box.bounds;
                if (BoxRay.Hit(b.min, b.max, origin, dir, 2, out float d, out Vector3 n) && d <= distance && (best.collider == null || d < best.distance))
                    best = new RaycastHit2D { collider = box, distance = d, point = origin + dir * d, normal = n };
            }
            return best;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return Boxes(layerMask).Where(box =>
            {
                Bounds b = box.bounds;
                float dx = point.x - Mathf.Clamp(point.x, b.min.x, b.max.x), dy = point.y - Mathf.Clamp(point.y, b.min.y, b.max.y);
                return dx * dx + dy * dy <= radius * radius;
            }).ToArray<Collider2D>();
        }
    }

    public class Collider : Behaviour { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Vector3 s = box.transform.lossyScale, c = box.transform.TransformPoint(box.center);
                // The box is placed axis-aligned in world space and ignores the transform's
                // rotation, whereas Unity's BoxCollider is an oriented box.
                Vector3 half = new Vector3(Math.Abs(box.size.x * s.x), Math.Abs(box.size.y * s.y), Math.Abs(box.size.z * s.z)) * 0.5f;
                if (BoxRay.Hit(c - half, c + half, origin, direction.normalized, 3, out float d, out _) && d <= maxDistance
                    && (hitInfo.collider == null || d < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = box, distance = d };
            }
            return hitInfo.collider != null;
        }
    }
}
