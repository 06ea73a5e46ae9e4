/*
 * Builds a bare copy of a model's transform tree, carrying over only local poses and shared meshes
 * and materials, and destroys that copy on recycle. Create makes the root under the given parent
 * with the source's local pose. It lets CopyMeshes walk the children recursively, and only then
 * adds the GhostComponent. CachedTransform looks up the transform once and reuses it afterwards.
 */
using UnityEngine;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// A preview copy of a model: its hierarchy and meshes only, without colliders or behaviours.
    /// </summary>
    public class GhostComponent : MonoBehaviour
    {
        private Transform _cachedTransform;

        public Transform CachedTransform
        {
            get
            {
                if (_cachedTransform == null)
                {
                    _cachedTransform = transform;
                }
                return _cachedTransform;
            }
        }

        /// <summary>
        /// Copies modelSource under parent, keeping the model's local pose as Instantiate would.
        /// </summary>
        public static GhostComponent Create(Transform modelSource, Transform parent)
        {
            var go = new GameObject(modelSource.name + "-Ghost");
            var trans = go.transform;
            // With worldPositionStays false, the local values set next are taken as they stand,
            // relative to parent, not to the source's own parent.
            trans.SetParent(parent, false);
            trans.localPosition = modelSource.localPosition;
            trans.localRotation = modelSource.localRotation;
            trans.localScale = modelSource.localScale;
            CopyMeshes(modelSource, trans);
            return go.AddComponent<GhostComponent>();
        }

        public static void Recycle(GhostComponent ghost)
        {
            // Unity's bool check skips both null and already destroyed ghosts, so recycling twice
            // does no harm.
            if (ghost)
            {
                // Unity destroys the object at the end of the frame, so the ghost is still found
                // in the scene for the rest of this one.
                Destroy(ghost.gameObject);
            }
        }

        private static void CopyMeshes(Transform source, Transform copy)
        {
            var meshFilter = source.GetComponent<MeshFilter>();
            var meshRenderer = source.GetComponent<MeshRenderer>();
            // A node with only one of the two components gets no mesh parts, but its children are
            // still copied below.
            if (meshFilter && meshRenderer)
            {
                // The mesh and materials are assigned by reference, so the ghost draws the
                // source's assets without duplicating them.
                copy.gameObject.AddComponent<MeshFilter>().sharedMesh = meshFilter.sharedMesh;
                copy.gameObject.AddComponent<MeshRenderer>().sharedMaterials = meshRenderer.sharedMaterials;
            }
            for (int i = 0; i < source.childCount; i++)
            {
                var child = source.GetChild(i);
                // Each child becomes an empty object of the same name, and only its mesh parts are
                // added by the recursive call.
                var childCopy = new GameObject(child.name).transform;
                childCopy.SetParent(copy, false);
                childCopy.localPosition = child.localPosition;
                childCopy.localRotation = child.localRotation;
                childCopy.localScale = child.localScale;
                CopyMeshes(child, childCopy);
            }
        }
    }
}
