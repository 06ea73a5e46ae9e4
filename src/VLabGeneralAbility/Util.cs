using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// Bounds and math helpers shared by the interaction states.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Path of a solid transfer: CurveType_1 enters by the mouth, CurveType_2 by the bottom
        /// (same values as SolidTransType).
        /// </summary>
        public enum CurveType
        {
            CurveType_1,
            CurveType_2
        }

        public static class Math
        {
            public static Vector3 Divide(Vector3 a, Vector3 b)
            {
                return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
            }
        }

        /// <summary>
        /// World bounds enclosing the enabled renderers and colliders of the object and its
        /// active children; an empty box at the object's position when it has none.
        /// </summary>
        public static Bounds CaculateBounds(this Transform trans)
        {
            Bounds bounds = new Bounds(trans.position, Vector3.zero);
            bool found = EncloseColliders(trans, ref bounds);
            foreach (var renderer in trans.GetComponentsInChildren<Renderer>())
            {
                if (renderer.enabled)
                {
                    found = Enclose(ref bounds, found, renderer.bounds);
                }
            }
            return bounds;
        }

        /// <summary>
        /// World bounds enclosing the enabled colliders of the object and its active children.
        /// </summary>
        public static Bounds CaculateColliderBounds(Transform trans)
        {
            Bounds bounds = new Bounds(trans.position, Vector3.zero);
            EncloseColliders(trans, ref bounds);
            return bounds;
        }

        private static bool EncloseColliders(Transform trans, ref Bounds bounds)
        {
            bool found = false;
            foreach (var collider in trans.GetComponentsInChildren<Collider>())
            {
                if (collider.enabled)
                {
                    found = Enclose(ref bounds, found, collider.bounds);
                }
            }
            return found;
        }

        private static bool Enclose(ref Bounds bounds, bool found, Bounds other)
        {
            if (found)
            {
                bounds.Encapsulate(other);
            }
            else
            {
                bounds = other;
            }
            return true;
        }

        /// <summary>
        /// Screen rect enclosing the projected corners of the bounds.
        /// </summary>
        public static Rect BoundsToScreenRect(Bounds bounds, Camera camera)
        {
            Vector3 min = bounds.min, max = bounds.max;
            float xMin = float.MaxValue, yMin = float.MaxValue, xMax = float.MinValue, yMax = float.MinValue;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                Vector3 p = camera.WorldToScreenPoint(corner);
                xMin = Mathf.Min(xMin, p.x);
                yMin = Mathf.Min(yMin, p.y);
                xMax = Mathf.Max(xMax, p.x);
                yMax = Mathf.Max(yMax, p.y);
            }
            return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
        }
    }
}
