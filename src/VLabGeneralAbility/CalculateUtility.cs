using UnityEngine;

namespace VLabGeneralAbility
{
    public static class CalculateUtility
    {
        /// <summary>
        /// Distance from point to the infinite line through lineA and lineB (to lineA when they
        /// coincide).
        /// </summary>
        public static float DistancePoint2Line(Vector3 point, Vector3 lineA, Vector3 lineB)
        {
            Vector3 dir = (lineB - lineA).normalized;
            Vector3 v = point - lineA;
            return (v - dir * Vector3.Dot(v, dir)).magnitude;
        }
    }
}
