using UnityEngine;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// Sits on a rubbed object: its container type and the two ends of the rub stroke.
    /// </summary>
    public class RubHelpCtrl : MonoBehaviour
    {
        public int containerType;
        public Transform startPoint;
        public Transform endPoint;

        public int GetContainerType()
        {
            return containerType;
        }

        public Vector3? GetStartPos()
        {
            return startPoint ? startPoint.position : (Vector3?)null;
        }

        public Vector3? GetEndPos()
        {
            return endPoint ? endPoint.position : (Vector3?)null;
        }
    }
}
