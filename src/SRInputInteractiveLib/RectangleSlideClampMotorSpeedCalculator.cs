/*
 * Constrains a proposed world-space offset to a rectangle lying in a plane of a slide clamp's
 * local space. It is set up like the line calculator: Init gives the moved transform,
 * SetPrisonLimit looks up rectangle data by the text of angle.x, and ClearPrisonLimit turns the
 * constraint off. Calculate measures the target point from the constraint's local center. It then
 * clamps the two in-plane axes separately against extents relative to that center, with edges 0/1
 * for the first axis and 2/3 for the second. The axis normal to the plane is left as moved. Any
 * unblocked edge crossing notifies an escape.
 */
using UnityEngine;
using Autofac;

namespace SRInputInteractiveLib
{
    using VLabInteractiveAbility;

    /// <summary>
    ///     磁吸计算类
    /// </summary>
    [RegisterAttribute(Singleton = false)]
    public class RectangleSlideClampMotorSpeedCalculator : IRectangleSlideClampMotorSpeedCalculator
    {
        /// <summary>
        /// Set by Init; its position is the base for the target point and for the returned delta.
        /// </summary>
        private Transform thisTransform;
        /// <summary>
        /// Non-null while a rectangle constraint is active; null makes Calculate pass offsets
        /// through.
        /// </summary>
        private RectangleSlideClampConstraintData currentSlideClampConstraintData;

        /// <summary>
        ///     到磁吸点距离
        /// </summary>
        public int fleeDir { get; }

        /// <summary>
        ///     是否进入Prison
        /// </summary>
        public bool isEnterPrison { get; set; }

        /// <summary>
        ///     是否鼠标悬浮
        /// </summary>
        public bool isMouseEnterPrison { get; set; }

        /// <summary>
        ///     磁吸是否完成
        /// </summary>
        public bool IsPrisonLock { get; set; }

        /// <summary>
        ///     计算偏移位移
        /// </summary>
        /// <param name="pOffset"></param>
        /// <returns></returns>
        public Vector3 Calculate(Vector3 pOffset)
        {
            // Only the constraint data is checked here, so Init must have supplied the transform
            // before a limit is set and Calculate runs.
            if (currentSlideClampConstraintData == null)
            {
                return pOffset;
            }

            // Returns a delta from the current position, matching the shape of the input offset.
            return CalculateRealOffset(thisTransform.position, pOffset, currentSlideClampConstraintData);
        }

        /// <summary>
        ///     初始化数据
        /// </summary>
        /// <param name="pData"></param>
        public void Init(object pData)
        {
            if (pData is PrisonInitData initData)
            {
                thisTransform = initData.gameObject.transform;
            }
        }

        /// <summary>
        ///     刷新位置
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="offset"></param>
        public void RefreshBounds(Bounds bounds, Vector3 offset)
        {
        }

        /// <summary>
        ///     设置位置
        /// </summary>
        /// <param name="center"></param>
        /// <param name="size"></param>
        public void SetBounds(Vector3 center, Vector3 size)
        {
        }

        /// <summary>
        ///     设置磁吸约束
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="anchor"></param>
        /// <param name="angle"></param>
        public void SetPrisonLimit(Bounds bounds, Vector3 anchor, Vector3 angle)
        {
            // Only angle.x is used, converted to text as the container key; bounds and anchor are
            // not used.
            var key = angle.x.ToString();
            currentSlideClampConstraintData = VLabInteractiveAbility.SlideClampConstraintDataContainer.Find<RectangleSlideClampConstraintData>(key);
        }

        /// <summary>
        ///     清除磁吸约束
        /// </summary>
        public void ClearPrisonLimit()
        {
            // Until SetPrisonLimit is called again, Calculate returns its input unchanged.
            currentSlideClampConstraintData = null;
        }

        /// <summary>
        ///     刷新中心点为
        /// </summary>
        /// <param name="center"></param>
        /// <param name="size"></param>
        public void RefreshCenterPrison(Vector3 center, Vector3 size)
        {
        }

        public void Update()
        {
        }

        /// <summary>
        /// 计算矩形磁吸偏移量
        /// </summary>
        /// <param name="currentPosition">当前位置</param>
        /// <param name="currentOffset">当前偏移</param>
        /// <param name="constraintData">相关数据</param>
        /// <returns></returns>
        private static Vector3 CalculateRealOffset(Vector3 currentPosition, Vector3 currentOffset, RectangleSlideClampConstraintData constraintData)
        {
            // The intended world position after the move, converted next into the clamp's local
            // frame.
            var v = currentPosition + currentOffset;
            var localV = constraintData.SlideClampTransform.InverseTransformPoint(v);
            // Extents are measured from LocalCenter, so the point is expressed relative to it. For
            // example, LocalCenter (1,0,0) and localV (1.3,0,0) give a delta x of 0.3.
            var deltaToLocal = localV - constraintData.LocalCenter;

            bool isXEscape = false;
            bool isYEscape = false;
            // The extents are used as given, with no reordering as in the line calculator.
            var localMin = constraintData.localMinExtents;
            var localMax = constraintData.localMaxExtents;
            // Both spellings of a plane behave alike. The first named plane axis (X for XY/XZ, Z
            // for ZY/YZ) uses edges 0 and 1, and the second uses edges 2 and 3. isXEscape and
            // isYEscape stand for the first and second plane axis, not for world X and Y.
            switch (constraintData.JointPlane)
            {
                case JointPlane.XY:
                case JointPlane.YX:
                    isXEscape = AdjustX(ref deltaToLocal, localMin.x, localMax.x, 0, 1, constraintData);
                    isYEscape = AdjustY(ref deltaToLocal, localMin.y, localMax.y, 2, 3, constraintData);
                    break;
                case JointPlane.XZ:
                case JointPlane.ZX:
                    isXEscape = AdjustX(ref deltaToLocal, localMin.x, localMax.x, 0, 1, constraintData);
                    isYEscape = AdjustZ(ref deltaToLocal, localMin.z, localMax.z, 2, 3, constraintData);
                    break;
                case JointPlane.ZY:
                case JointPlane.YZ:
                    isXEscape = AdjustZ(ref deltaToLocal, localMin.z, localMax.z, 0, 1, constraintData);
                    isYEscape = AdjustY(ref deltaToLocal, localMin.y, localMax.y, 2, 3, constraintData);
                    break;
            };

            // Adding the center back undoes the subtraction above before returning to world space.
            var localPos = deltaToLocal + constraintData.LocalCenter;
            var worldPos = constraintData.SlideClampTransform.TransformPoint(localPos);
            // An escape on either axis gives one notification per call; a clamp on one axis still
            // applies while the other escapes.
            bool isEscape = isXEscape || isYEscape;
            if(isEscape)
            {
                constraintData.NotifyEscape();
            }
            // The delta is the clamped world target minus the current position.
            return worldPos - currentPosition;
        }

        /// <summary>
        /// Above the maximum, the forward edge is consulted; below the minimum, the back edge. A
        /// blocked edge clamps the value, e.g. max 0.5 and x 0.7 become 0.5. An unblocked edge
        /// leaves it and returns true. Only one branch can run per call.
        /// </summary>
        private static bool AdjustX(
            ref Vector3 deltaToLocal,
            float minLimitValue, float maxLimitValue,
            int forwardEdgeIndex, int backEdgeIndex,
            SlideClampConstraintData constraintData)
        {
            bool isEscape = false;
            if (deltaToLocal.x > maxLimitValue)
            {
                var blocked = constraintData.IsEdgeBlocked(forwardEdgeIndex);
                if (blocked)
                {
                    deltaToLocal.x = maxLimitValue;
                }
                else
                {
                    isEscape = true;
                }
            }
            else if (deltaToLocal.x < minLimitValue)
            {
                var blocked = constraintData.IsEdgeBlocked(backEdgeIndex);
                if (blocked)
                {
                    deltaToLocal.x = minLimitValue;
                }
                else
                {
                    isEscape = true;
                }
            }

            return isEscape;
        }

        /// <summary>
        /// Same rule as AdjustX, applied to the y component of the center-relative point.
        /// </summary>
        private static bool AdjustY(
            ref Vector3 deltaToLocal,
            float minLimitValue, float maxLimitValue,
            int forwardEdgeIndex, int backEdgeIndex,
            SlideClampConstraintData constraintData)
        {
            bool isEscape = false;
            if (deltaToLocal.y > maxLimitValue)
            {
                var blocked = constraintData.IsEdgeBlocked(forwardEdgeIndex);
                if (blocked)
                {
                    deltaToLocal.y = maxLimitValue;
                }
                else
                {
                    isEscape = true;
                }
            }
            else if (deltaToLocal.y < minLimitValue)
            {
                var blocked = constraintData.IsEdgeBlocked(backEdgeIndex);
                if (blocked)
                {
                    deltaToLocal.y = minLimitValue;
                }
                else
                {
                    isEscape = true;
                }
            }

            return isEscape;
        }

        /// <summary>
        /// Same rule as AdjustX, applied to the z component; the edge indices come from the chosen
        /// plane.
        /// </summary>
        private static bool AdjustZ(
            ref Vector3 deltaToLocal,
            float minLimitValue, float maxLimitValue,
            int forwardEdgeIndex, int backEdgeIndex,
            SlideClampConstraintData constraintData)
        {
            bool isEscape = false;
            if (deltaToLocal.z > maxLimitValue)
            {
                var blocked = constraintData.IsEdgeBlocked(forwardEdgeIndex);
                if (blocked)
                {
                    deltaToLocal.z = maxLimitValue;
                }
                else
                {
                    isEscape = true;
                }
            }
            else if (deltaToLocal.z < minLimitValue)
            {
                var blocked = constraintData.IsEdgeBlocked(backEdgeIndex);
                if (blocked)
                {
                    deltaToLocal.z = minLimitValue;
                }
                else
                {
                    isEscape = true;
                }
            }

            return isEscape;
        }
    }
}
