// Stand-in for UnityEngine's Physics queries, RaycastHit and QueryTriggerInteraction (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity also has Ignore = 1, which this stub does not declare; here any value other than
    /// Collide or UseGlobal leaves triggers out.
    /// </summary>
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Collide = 2
    }

    public struct RaycastHit
    {
        private Collider _collider;

        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            _collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Collider collider => _collider;
        public Vector3 point { get; set; }
        public float distance { get; set; }
        /// <summary>
        /// This is always the collider's transform here, while Unity gives the attached Rigidbody's
        /// transform when there is one.
        /// </summary>
        public Transform transform => _collider != null ? _collider.transform : null;
    }

    // Queries test the world bounds (AABB) of every enabled collider on an active object.
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sweep(ray.origin, Vector3.zero, ray.direction, maxDistance, layerMask, queryTriggerInteraction, true);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sweep(origin, Vector3.zero, direction, maxDistance, layerMask, queryTriggerInteraction, true);
        }

        // The box is swept as the axis-aligned box around it in the given orientation.
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction,
            Quaternion orientation = default, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sweep(center, AxisAligned(halfExtents, orientation), direction, maxDistance, layerMask, queryTriggerInteraction, false);
        }

        // The sphere is swept as the box around it.
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Sweep(origin, Vector3.one * radius, direction, maxDistance, layerMask, queryTriggerInteraction, false);
        }

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results,
            Quaternion orientation = default, int mask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var box = new Bounds(center, AxisAligned(halfExtents, orientation) * 2f);
            int count = 0;
            foreach (var c in Candidates(mask, queryTriggerInteraction))
            {
                if (count >= results.Length)
                {
                    break;
                }
                if (box.Intersects(c.bounds))
                {
                    results[count++] = c;
                }
            }
            return count;
        }

        // Half extents of the axis-aligned box around a rotated box; a zero quaternion acts as identity.
        private static Vector3 AxisAligned(Vector3 h, Quaternion q)
        {
            Vector3 ax = q * new Vector3(h.x, 0f, 0f), ay = q * new Vector3(0f, h.y, 0f), az = q * new Vector3(0f, 0f, h.z);
            return new Vector3(
                MathF.Abs(ax.x) + MathF.Abs(ay.x) + MathF.Abs(az.x),
                MathF.Abs(ax.y) + MathF.Abs(ay.y) + MathF.Abs(az.y),
                MathF.Abs(ax.z) + MathF.Abs(ay.z) + MathF.Abs(az.z));
        }

        private static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction query)
        {
            bool triggers = query == QueryTriggerInteraction.Collide
                || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0
                    && (triggers || !c.isTrigger))
                {
                    yield return c;
                }
            }
        }

        // Sweeps a box of half size `half` (zero for a ray) from origin along direction. As in Unity, a
        // ray misses colliders it starts inside; a cast reports those it overlaps at the start with
        // distance 0, point zero and the normal against the sweep.
        private static RaycastHit[] Sweep(Vector3 origin, Vector3 half, Vector3 direction, float maxDistance,
            int layerMask, QueryTriggerInteraction query, bool isRay)
        {
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Candidates(layerMask, query))
            {
                Bounds b = c.bounds;
                var grown = new Bounds(b.center, b.size + half * 2f);
                if (grown.Contains(origin))
                {
                    if (!isRay)
                    {
                        hits.Add(new RaycastHit(c, Vector3.zero, 0f));
                    }
                    continue;
                }
                if (dir == Vector3.zero || !grown.IntersectRay(new Ray(origin, dir), out float t) || t > maxDistance)
                {
                    continue;
                }
                Vector3 at = origin + dir * t;
                // For a cast, the point is the spot on the collider's box nearest the swept box's
                // center at first touch, not the exact contact point Unity reports.
                Vector3 point = isRay ? at : b.ClosestPoint(at);
                hits.Add(new RaycastHit(c, point, t));
            }
            return hits.ToArray();
        }
    }
}
