/*
 * Narrows the plane clamp to motion along a single axis. It installs the line motor-speed
 * calculator, builds its limit data only from a LineJointConstraint, and on removal undoes the
 * move component settings and drops the line data. The move plane and prison limit are still set
 * by the inherited ResetMovePlaneAndSlideClampLimit, which calls the override here to register the
 * data and pick the plane.
 */
using System.Collections.Generic;
using UnityEngine;
using SRInputInteractiveLib;
using SRInputPerformanceLib;
using VLabGeneralAbility;
using Autofac;
using RalvoRo.LabFramework;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 搓动夹持状态
    /// </summary>
    internal class LineSlideClampState : PlaneSlideClampState
    {
        protected override void SetMotorCalculator()
        {
            if (SRMoveComponent != null)
            {
                SRMoveComponent.AddMotorSpeedCalculator<ILineSlideClampMotorSpeedCalculator>();
                //开启动力模式的逻辑在手势那边使用搓动夹持开启了动力模式
                SRMoveComponent.SetClimbEnable(false);
            }
        }
        /// <summary>
        /// Replaces the plane version entirely rather than calling it. The move plane goes back to
        /// XZ through the root transform's world origin, and the LineSlideClampConstraintData entry
        /// is removed, not the rectangle one. The state finally hands itself to the pool, so the
        /// owner must drop its reference.
        /// </summary>
        public override void OnRemove()
        {
            if (SRMoveComponent != null)
            {
                SRMoveComponent.ClearPrisonLimit();
                //关闭动力模式的逻辑在手势那边使用搓动夹持关闭了动力模式
                SRMoveComponent.SetClimbEnable(true);
                IVLabCommon vlab = DependencyInjection.Container.Resolve<IVLabCommon>();
                if (vlab != null)
                {
                    SRMoveComponent.SetMovePlane(PlaneType.XZ, vlab.RootTransform.localToWorldMatrix.MultiplyPoint3x4(Vector3.zero));
                }
            }
            escapeEvent?.RemoveAllListeners();

            if (BeSlideClampedTransform != null)
            {
                //退出线夹持时要移除物体上线夹持数据
                SlideClampConstraintDataContainer.Remove<LineSlideClampConstraintData>(BeSlideClampedTransform.GetInstanceID().ToString());
            }
            SimpleObjectPoolManager.Recycle(this);
        }
        protected override JointPlane ConstriantToSlideClampLimitData(string id)
        {
            // Any other constraint type throws. The exception propagates out of OnEnter,
            // OnBeginMove or OnUpdate through ResetMovePlaneAndSlideClampLimit.
            if (JointConstraint is LineJointConstraint lineJointConstraint)
            {
                // Creates or refreshes the entry keyed by the clamped object's instance id and
                // rewires its escape event to this state. The joint plane is then returned so the
                // caller can choose the move plane.
                LineSlideClampConstraintData constraintLimit = SlideClampConstraintDataContainer.RefreshLineSlideClampLimitData(id, IsRootTransform, SlideClampTransform, LocalCenter, lineJointConstraint.JointPlane, SlideClampEdgeBlockState, lineJointConstraint.JointAxis, lineJointConstraint.Min, lineJointConstraint.Max);
                AddEscapeListeners(constraintLimit);
                return lineJointConstraint.JointPlane;
            }
            else
            {
                throw new JointPointConstriantNotSupportException("线夹持不支持线拼接约束以外的拼接约束！");
            }
        }

        public override void OnDrawGizmos()
        {
            if (BeSlideClampedTransform == null || SlideClampTransform == null)
            {
                return;
            }
            LineSlideClampConstraintData constraintLimit = SlideClampConstraintDataContainer.Find<LineSlideClampConstraintData>(BeSlideClampedTransform.GetInstanceID().ToString());
            if (constraintLimit == null)
            {
                return;
            }
            Bounds bounds = BeSlideClampedTransform.CaculateBounds();
            Vector3 localbounCenter = BeSlideClampedTransform.InverseTransformPoint(bounds.center);
            Vector3[] linePoints = new Vector3[2];
            // The segment runs along the constraint axis from MaxLocal to MinLocal. The off-line
            // coordinates come from the stored LocalCenter and from the object's bounds center. An
            // axis other than X, Y or Z leaves both points at zero.
            switch (constraintLimit.JointAxis)
            {
                case JointAxis.X:
                    linePoints[0] = new Vector3(constraintLimit.MaxLocal, localbounCenter.y, constraintLimit.LocalCenter.z);
                    linePoints[1] = new Vector3(constraintLimit.MinLocal, localbounCenter.y, constraintLimit.LocalCenter.z);
                    break;
                case JointAxis.Y:
                    linePoints[0] = new Vector3(constraintLimit.LocalCenter.x, constraintLimit.MaxLocal, localbounCenter.z);
                    linePoints[1] = new Vector3(constraintLimit.LocalCenter.x, constraintLimit.MinLocal, localbounCenter.z);
                    break;
                case JointAxis.Z:
                    linePoints[0] = new Vector3(constraintLimit.LocalCenter.x, localbounCenter.y, constraintLimit.MaxLocal);
                    linePoints[1] = new Vector3(constraintLimit.LocalCenter.x, localbounCenter.y, constraintLimit.MinLocal);
                    break;
            }
            DrawLine(constraintLimit.SlideClampTransform.TransformPoint(linePoints[0]),
                       constraintLimit.SlideClampTransform.TransformPoint(linePoints[1]), Color.black);
            // The endpoint at MaxLocal is coloured by edge 0 and the one at MinLocal by edge 1,
            // red when blocked and green otherwise.
            Gizmos.color = constraintLimit.IsEdgeBlocked(0) ? Color.red : Color.green;
            Gizmos.DrawSphere(constraintLimit.SlideClampTransform.TransformPoint(linePoints[0]), 0.01f);
            Gizmos.color = constraintLimit.IsEdgeBlocked(1) ? Color.red : Color.green;
            Gizmos.DrawSphere(constraintLimit.SlideClampTransform.TransformPoint(linePoints[1]), 0.01f);
        }
    }
}
