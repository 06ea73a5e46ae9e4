/*
 * Rectangle region data for plane clamping. Reset overwrites every field in one call so a pooled
 * instance can be reused for a new object. localMinExtents and localMaxExtents bound the region
 * around LocalCenter.
 */
using UnityEngine;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 搓动夹持约束数据
    /// </summary>
    public class RectangleSlideClampConstraintData : SlideClampConstraintData
    {
        public Vector3 localMinExtents;
        public Vector3 localMaxExtents;
        public RectangleSlideClampConstraintData() { }

        public void Reset(bool isRootTransform, Transform slideClampTransform, Vector3 localCenter, JointPlane jointPlane, int[] edgeBlockedState,Vector3 localMinExtents, Vector3 localMaxExtents)
        {
            IsRootTransform = isRootTransform;
            SlideClampTransform = slideClampTransform;
            // Stored raw; reading LocalCenter applies the root scale ratio.
            LocalCenter = localCenter;
            EdgeBlockedState = edgeBlockedState;
            JointPlane = jointPlane;
            this.localMinExtents = localMinExtents;
            this.localMaxExtents = localMaxExtents;
        }
    }
}
