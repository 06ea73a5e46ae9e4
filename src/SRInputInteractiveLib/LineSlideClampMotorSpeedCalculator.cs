/*
 * Keeps a proposed world-space offset on one local axis of a slide clamp's transform. Init
 * supplies the moved object's transform, and SetPrisonLimit looks up line constraint data keyed by
 * the text of angle.x. Calculate then moves the target point into the clamp's local space, pins
 * the two off-axis coordinates to the constraint's local center, and clamps the axis coordinate to
 * the limits at blocked edges. It returns the change from the current position. Past an unblocked
 * edge the coordinate stays free and the constraint is notified of an escape. ClearPrisonLimit
 * drops the data so offsets pass through unchanged.
 */
using UnityEngine;
using Autofac;

namespace SRInputInteractiveLib
{
    /// <summary>
    /// 直线拓展角度计算器
    /// </summary>
    [RegisterAttribute(Singleton = false)]
    public class LineSlideClampMotorSpeedCalculator : ILineSlideClampMotorSpeedCalculator
    {
        /// <summary>
        /// Set by Init; its world position is the start point that every returned delta is measured
        /// from.
        /// </summary>
        private Transform thisTransform;
        /// <summary>
        /// Non-null only between a successful SetPrisonLimit lookup and ClearPrisonLimit; while
        /// null, no line constraint is applied.
        /// </summary>
        private VLabInteractiveAbility.LineSlideClampConstraintData currentSlideClampConstraintData;

        /// <summary>
        /// 是否进入Prison
        /// </summary>
        public bool isEnterPrison { get; set; }

        /// <summary>
        /// 是否是鼠标进入Prison
        /// </summary>
        public bool isMouseEnterPrison { get; set; }

        /// <summary>
        /// 逃逸增量
        /// </summary>
        public int fleeDir { get; }

        /// <summary>
        /// 磁吸完成是否结束
        /// </summary>
        public bool IsPrisonLock { get; set; }

        /// <summary>
        /// 计算偏移量
        /// </summary>
        /// <param name="pOffset">偏移量</param>
        /// <returns></returns>
        public Vector3 Calculate(Vector3 pOffset)
        {
            // Without a transform (Init not run) or without constraint data (no limit set,
            // cleared, or lookup gave null), the offset is returned as is, so motion is
            // unconstrained.
            if (currentSlideClampConstraintData == null || thisTransform == null)
            {
                return pOffset;
            }

            // The result is a delta from the current position, not a target position, so the
            // caller applies it the same way as the raw offset.
            return CalculateRealOffset(thisTransform.position, pOffset, currentSlideClampConstraintData);
        }

        /// <summary>
        /// 清除磁吸数据
        /// </summary>
        public void ClearPrisonLimit()
        {
            // After this, Calculate returns offsets unchanged until SetPrisonLimit finds data
            // again.
            currentSlideClampConstraintData = null;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="pData"></param>
        public void Init(object pData)
        {
            // Any other kind of pData is ignored and leaves the previous transform in place.
            if (pData is PrisonInitData initData)
            {
                thisTransform = initData.gameObject.transform;
            }
        }

        /// <summary>
        /// 设置位移范围
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="offset"></param>
        public void RefreshBounds(Bounds bounds, Vector3 offset)
        {
        }

        /// <summary>
        /// 刷新中心点
        /// </summary>
        /// <param name="center"></param>
        /// <param name="size"></param>
        public void RefreshCenterPrison(Vector3 center, Vector3 size)
        {
        }

        /// <summary>
        /// 设置范围
        /// </summary>
        /// <param name="center"></param>
        /// <param name="size"></param>
        public void SetBounds(Vector3 center, Vector3 size)
        {
        }

        /// <summary>
        /// 设置磁吸限制
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="anchor"></param>
        /// <param name="angle"></param>
        public void SetPrisonLimit(Bounds bounds, Vector3 anchor, Vector3 angle)
        {
            // Only angle.x is used, as the lookup key in text form; bounds and anchor are ignored.
            // If the lookup yields null, Calculate passes offsets through.
            currentSlideClampConstraintData = VLabInteractiveAbility.SlideClampConstraintDataContainer.Find<VLabInteractiveAbility.LineSlideClampConstraintData>(angle.x.ToString());
        }

        public void Update()
        {
        }

        /// <summary>
        /// 直线计算偏移量
        /// </summary>
        /// <param name="currentPosition">当前位置</param>
        /// <param name="currentOffset">偏移量</param>
        /// <param name="constraintData">拓展数据</param>
        /// <returns></returns>
        private static Vector3 CalculateRealOffset(Vector3 currentPosition, Vector3 currentOffset, VLabInteractiveAbility.LineSlideClampConstraintData constraintData)
        {
            // The intended world position after the move; limits are checked on this point, not on
            // the offset.
            Vector3 v = currentPosition + currentOffset;
            // MinLocal, MaxLocal and LocalCenter are coordinates in the clamp transform's local
            // space, so the point is converted before comparing.
            Vector3 localV = constraintData.SlideClampTransform.InverseTransformPoint(v);
            float minLimitValue = constraintData.MinLocal;
            float maxLimitValue = constraintData.MaxLocal;

            // Orders the limits so the tests below work with either order, e.g. Min 0.5 and Max
            // -0.5 become the range -0.5 to 0.5.
            if (minLimitValue > maxLimitValue)
            {
                var temp = maxLimitValue;
                maxLimitValue = minLimitValue;
                minLimitValue = temp;
            }

            bool isEscape = false;
            switch (constraintData.JointAxis)
            {
                case VLabInteractiveAbility.JointAxis.X:
                    // Below the minimum consults edge 1 and above the maximum edge 0. With limits
                    // -0.5 to 0.5 and localV.x 0.8: if edge 0 is blocked, x becomes 0.5; otherwise
                    // x stays 0.8 and an escape is flagged.
                    if (localV.x < minLimitValue)
                    {
                        var blocked = constraintData.IsEdgeBlocked(1);
                        if (blocked)
                        {
                            localV.x = minLimitValue;
                        }
                        else
                        {
                            // An unblocked edge lets the point pass the end of the line, so the
                            // coordinate is left unclamped.
                            isEscape = true;
                        }
                    }
                    else if (localV.x > maxLimitValue)
                    {
                        var blocked = constraintData.IsEdgeBlocked(0);
                        if (blocked)
                        {
                            localV.x = maxLimitValue;
                        }
                        else
                        {
                            isEscape = true;
                        }
                    }

                    // Pinning the other two coordinates to the center keeps the point on the line
                    // through LocalCenter, even during an escape.
                    localV.y = constraintData.LocalCenter.y;
                    localV.z = constraintData.LocalCenter.z;
                    break;
                case VLabInteractiveAbility.JointAxis.Y:
                    if (localV.y < minLimitValue)
                    {
                        var blocked = constraintData.IsEdgeBlocked(1);
                        if (blocked)
                        {
                            localV.y = minLimitValue;
                        }
                        else
                        {
                            isEscape = true;
                        }
                    }
                    else if (localV.y > maxLimitValue)
                    {
                        var blocked = constraintData.IsEdgeBlocked(0);
                        if (blocked)
                        {
                            localV.y = maxLimitValue;
                        }
                        else
                        {
                            isEscape = true;
                        }
                    }

                    localV.x = constraintData.LocalCenter.x;
                    localV.z = constraintData.LocalCenter.z;
                    break;
                case VLabInteractiveAbility.JointAxis.Z:
                    // For Z the off-axis pinning comes first; the coordinates are independent, so
                    // the order does not change the result.
                    localV.x = constraintData.LocalCenter.x;
                    localV.y = constraintData.LocalCenter.y;
                    if (localV.z < minLimitValue)
                    {
                        var blocked = constraintData.IsEdgeBlocked(1);
                        if (blocked)
                        {
                            localV.z = minLimitValue;
                        }
                        else
                        {
                            isEscape = true;
                        }
                    }
                    else if (localV.z > maxLimitValue)
                    {
                        var blocked = constraintData.IsEdgeBlocked(0);
                        if (blocked)
                        {
                            localV.z = maxLimitValue;
                        }
                        else
                        {
                            isEscape = true;
                        }
                    }

                    break;
            }

            // Back in world space, the delta is the clamped target minus the current position; if
            // nothing was clamped and the point was already on the line, this equals the input
            // offset up to rounding.
            Vector3 newV = constraintData.SlideClampTransform.TransformPoint(localV);
            Vector3 deltaV = newV - currentPosition;
            if(isEscape)
            {
                // Called on each Calculate in which the point lies beyond an unblocked edge, not
                // only once.
                constraintData.NotifyEscape();
            }
            return deltaV;
        }
    }
}
