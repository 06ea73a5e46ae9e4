/*
 * Keeps the clamped object rigidly attached to the clamp transform. OnEnter records the object's
 * position in the clamp's local space and both world rotations, and OnUpdate rebuilds the object's
 * pose from the clamp's current pose.
 */
using UnityEngine;
using VLabGeneralAbility;
using SRInputInteractiveLib;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 搓动夹持状态
    /// </summary>
    internal class FollowSlideClampState : AbsSlideClampState
    {
        /// <summary>
        /// 被搓动物体，相对于搓动夹持矩阵的相对位置
        /// </summary>
        protected Vector3 relativePosition;
        /// <summary>
        /// 搓动夹持物体
        /// </summary>
        protected Quaternion beSlideClampedTransformRotation;
        /// <summary>
        /// 搓动夹持对象旋转值的逆值
        /// </summary>
        protected Quaternion SlideClampTransformInverseRotation;

        public override void OnEnter()
        {
            base.OnEnter();
            GetRelativePositionAndRotation();
        }

        public override void OnUpdate()
        {
            Following();
        }

        /// <summary>
        /// 获取相对位置和旋转值
        /// </summary>
        protected virtual void GetRelativePositionAndRotation()
        {
            // Both transforms are required. With either one null, the previously captured values
            // are kept.
            if (SlideClampTransform != null && BeSlideClampedTransform != null)
            {
                relativePosition = SlideClampTransform.InverseTransformPoint(BeSlideClampedTransform.position);
                beSlideClampedTransformRotation = BeSlideClampedTransform.rotation;
                SlideClampTransformInverseRotation = Quaternion.Inverse(SlideClampTransform.rotation);
            }
        }
        /// <summary>
        /// 跟随搓动矩阵变化
        /// </summary>
        protected virtual void Following()
        {
            if (SlideClampTransform != null && BeSlideClampedTransform != null)
            {
                BeSlideClampedTransform.position = SlideClampTransform.TransformPoint(relativePosition);
                // Applies the clamp's rotation change since capture to the object's captured
                // rotation. If the clamp has not turned, the current rotation times its stored
                // inverse cancels to identity and the object keeps its captured rotation.
                BeSlideClampedTransform.rotation = SlideClampTransform.rotation * SlideClampTransformInverseRotation * beSlideClampedTransformRotation;
            }
        }
    }
}
