using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// The following side of a link: it holds its pose relative to the LinkRelationParent.
    /// </summary>
    public class LinkRelationChild : MonoBehaviour
    {
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;

        internal void Record(Transform parent)
        {
            _localPosition = parent.InverseTransformPoint(transform.position);
            _localRotation = Quaternion.Inverse(parent.rotation) * transform.rotation;
        }

        internal void Follow(Transform parent)
        {
            transform.position = parent.TransformPoint(_localPosition);
            transform.rotation = parent.rotation * _localRotation;
        }
    }
}
