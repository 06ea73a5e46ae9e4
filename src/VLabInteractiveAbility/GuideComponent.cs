using UnityEngine;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// A guide marker taken from the joint guide point pool.
    /// </summary>
    public class GuideComponent : MonoBehaviour
    {
        /// <summary>
        /// Returns null when the pool cannot make a marker.
        /// </summary>
        public static GuideComponent Create(Transform parent)
        {
            GameObject go = JointPointManager.Instance.GuidePointPool.Get(parent);
            if (go == null)
            {
                return null;
            }
            return go.GetOrAddComponent<GuideComponent>();
        }

        /// <summary>
        /// Puts the marker back into the pool, shown, as the pool's other users expect it.
        /// </summary>
        public static void Destroy(GuideComponent guide)
        {
            if (guide)
            {
                guide.gameObject.SetActive(true);
                JointPointManager.Instance.GuidePointPool.Recycle(guide.gameObject);
            }
        }
    }
}
