using UnityEngine;

namespace VLabGeneralAbility
{
    public static class GizmosHelper
    {
        /// <summary>
        /// Wire box of bounds given in the local space of trans, in the current Gizmos colour.
        /// </summary>
        public static void DrawLocalBounds(Transform trans, Bounds bounds)
        {
            Matrix4x4 old = Gizmos.matrix;
            Gizmos.matrix = trans.localToWorldMatrix;
            Gizmos.DrawWireCube(bounds.center, bounds.size);
            Gizmos.matrix = old;
        }
    }
}
