/*
 * Clamps the object to a plane region while it is slid. On entry it captures the follow pose,
 * installs the rectangle motor-speed calculator, then sets the move plane and prison limit from
 * the joint constraint. While no interaction is running the object follows the clamp transform.
 * While the glove drives it, every frame re-registers the constraint data and re-applies the plane
 * and limit at the clamp's current world center. The constraint data lives in
 * SlideClampConstraintDataContainer, keyed by the clamped object's instance id, and its escape
 * event is forwarded to this state's EscapeEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using VLabGeneralAbility;
using SRInputInteractiveLib;
using Autofac;
using RalvoRo.LabFramework;
using DG.Tweening;
using UnityEngine.Events;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 搓动夹持状态
    /// </summary>
    internal class PlaneSlideClampState : FollowSlideClampState
    {
        /// <summary>
        /// 搓动夹持物体退出事件
        /// </summary>
        protected CommonEvent escapeEvent;
        /// <summary>
        /// Handed unchanged to SetPrisonLimit each time the limit is reset.
        /// </summary>
        protected Bounds bounds = new Bounds();
        /// <summary>
        /// Reused scratch vector whose x carries the clamped object's instance id for
        /// SetPrisonLimit, so no new vector is built each frame.
        /// </summary>
        protected Vector3 tempVector3 = new Vector3();
        /// <summary>
        /// 搓动夹持物体退出事件
        /// </summary>
        public CommonEvent EscapeEvent
        {
            // Created on first access so listeners can be added before any escape is forwarded.
            // The forwarder in AddEscapeListeners invokes the field directly and does nothing
            // while it is still null.
            get
            {
                if (escapeEvent == null)
                {
                    escapeEvent = new CommonEvent();
                }
                return escapeEvent;
            }
        }
        public override void OnEnter()
        {
            // base.OnEnter captures the relative pose first, then the motor calculator is
            // installed and the move plane and limit are set. SRMoveComponent must already be
            // assigned, as the typed SlideClampComponent.ChangeState overloads do, or both later
            // steps are skipped.
            base.OnEnter();
            SetMotorCalculator();
            ResetMovePlaneAndSlideClampLimit();
        }
        /// <summary>
        /// 设置矩阵
        /// </summary>
        protected virtual void SetMotorCalculator()
        {
            if (SRMoveComponent != null)
            {
                SRMoveComponent.AddMotorSpeedCalculator<IRectangleSlideClampMotorSpeedCalculator>();
                //开启动力模式的逻辑在手势那边使用搓动夹持开启了动力模式
                SRMoveComponent.SetClimbEnable(false);
            }
        }
        public override void OnRemove()
        {
            if (SRMoveComponent != null)
            {
                // Undoes what OnEnter set: clears the prison limit, re-enables climbing, and puts
                // the move plane back to the up-facing plane through the root transform's world
                // origin.
                SRMoveComponent.ClearPrisonLimit();
                //关闭动力模式的逻辑在手势那边使用搓动夹持关闭了动力模式
                SRMoveComponent.SetClimbEnable(true);
                IVLabCommon vlab = DependencyInjection.Container.Resolve<IVLabCommon>();
                if (vlab != null)
                {
                    SRMoveComponent.SetMovePlane(Vector3.up, vlab.RootTransform.localToWorldMatrix.MultiplyPoint3x4(Vector3.zero));
                }
            }
            escapeEvent?.RemoveAllListeners();

            if (BeSlideClampedTransform != null)
            {
                //退出搓动夹持时要移除物体上搓动夹持数据
                SlideClampConstraintDataContainer.Remove<RectangleSlideClampConstraintData>(BeSlideClampedTransform.GetInstanceID().ToString());
            }
            // After this the instance belongs to the pool. SlideClampComponent replaces or clears
            // its reference right after calling OnRemove.
            SimpleObjectPoolManager.Recycle(this);
        }
        protected override void OnBeginMove(SRInteractiveData interactiveData)
        {
            base.OnBeginMove(interactiveData);
            //BeginMove 时再一次设置移动平面和逃脱范围
            this.ResetMovePlaneAndSlideClampLimit();
        }
        protected override void OnEndMove(SRInteractiveData interactiveData)
        {
            //智能手套控制结束时更新一波相对位置和旋转值
            GetRelativePositionAndRotation();
            // The pose is captured before the flag is cleared. The next OnUpdate then follows from
            // where the glove left the object instead of snapping it back to the pose saved on
            // entry.
            base.OnEndMove(interactiveData);
        }
        public override void OnUpdate()
        {
            // With no interaction, the object is carried rigidly with the clamp. During an
            // interaction, the limit is re-applied each frame so it tracks the clamp.
            if (!isInteractiving)
            {
                Following();
            }
            else
            {
                ResetMovePlaneAndSlideClampLimit();
            }
        }

        /// <summary>
        /// 拼接约束转移动平面和夹持范围
        /// </summary>
        protected virtual JointPlane ConstriantToSlideClampLimitData(string id)
        {
            RectangleSlideClampConstraintData constraintLimit=null;
            // Circle and rectangle plane constraints both become rectangle data bounded by the
            // constraint's GetMin and GetMax. Any other type throws, and LineSlideClampState
            // overrides this method for line constraints.
            if (JointConstraint is CirclePlaneJointConstraint cpjc)
            {
                constraintLimit = SlideClampConstraintDataContainer.RefreshRectangleSlideClampLimitData(id, IsRootTransform,SlideClampTransform, LocalCenter, cpjc.JointPlane, SlideClampEdgeBlockState, cpjc.GetMin(), cpjc.GetMax());
                AddEscapeListeners(constraintLimit);
                return cpjc.JointPlane;
            }
            else if (JointConstraint is RectanglePlaneJointConstraint rpjc)
            {
                constraintLimit = SlideClampConstraintDataContainer.RefreshRectangleSlideClampLimitData(id, IsRootTransform,SlideClampTransform, LocalCenter, rpjc.JointPlane, SlideClampEdgeBlockState, rpjc.GetMin(), rpjc.GetMax());
                AddEscapeListeners(constraintLimit);
                return rpjc.JointPlane;
            }
            else
            {
                throw new JointPointConstriantNotSupportException("面夹持不支持圆面拼接约束、矩形面拼接约束以外的拼接约束！");
            }
         }
        /// <summary>
        /// 为搓动矩阵添加Escape事件
        /// </summary>
        /// <param name="SlideClampLimitData"></param>
        protected void AddEscapeListeners(SlideClampConstraintData SlideClampLimitData)
        {
            if (SlideClampLimitData != null)
            {
                CommonEvent escapeEventSC = SlideClampLimitData.EscapeEvent;
                //添加新监听之前要清楚历史监听事件
                escapeEventSC.RemoveAllListeners();
                // Clearing first matters because ResetMovePlaneAndSlideClampLimit re-runs this
                // every frame of an interaction on the same stored data. Without it, each frame
                // would add another forwarder, and one escape would fire the state's event many
                // times.
                escapeEventSC.AddListener(() =>
                {
                    escapeEvent?.Invoke();
                });
            }
        }
        /// <summary>
        /// 重新设置搓动夹持对象移动平面和搓动夹持矩阵
        /// </summary>
        protected virtual void ResetMovePlaneAndSlideClampLimit()
        {
            if (SlideClampTransform != null && SRMoveComponent != null)
            {
                // Precondition: BeSlideClampedTransform is set. Its instance id is both the
                // container key and the value sent in tempVector3.x.
                int slideClampInsID = BeSlideClampedTransform.GetInstanceID();
                tempVector3.Set(slideClampInsID, 0, 0);
                // The plane passes through the clamp center in world space. The center is
                // recomputed on every call, so the plane moves with the clamp.
                Vector3 worldClampCenter = SlideClampTransform.TransformPoint(LocalCenter);
                // Each axis pair, in either order, maps to one PlaneType. A JointPlane outside
                // these leaves the move plane unchanged, but the prison limit is still set.
                switch (ConstriantToSlideClampLimitData(slideClampInsID.ToString()))
                {
                    case JointPlane.XY:
                    case JointPlane.YX:
                        SRMoveComponent.SetMovePlane(PlaneType.XY, worldClampCenter);
                        break;
                    case JointPlane.XZ:
                    case JointPlane.ZX:
                        SRMoveComponent.SetMovePlane(PlaneType.XZ, worldClampCenter);
                        break;
                    case JointPlane.ZY:
                    case JointPlane.YZ:
                        SRMoveComponent.SetMovePlane(PlaneType.YZ, worldClampCenter);
                        break;

                }
                SRMoveComponent.SetPrisonLimit(bounds, worldClampCenter, tempVector3);
            }
        }

        public override void OnDrawGizmos()
        {
            if (BeSlideClampedTransform == null || SlideClampTransform == null)
            {
                return;
            }
            // Draws nothing until constraint data for this object exists;
            // ResetMovePlaneAndSlideClampLimit creates that data.
            RectangleSlideClampConstraintData constraintLimit = SlideClampConstraintDataContainer.Find<RectangleSlideClampConstraintData>(BeSlideClampedTransform.GetInstanceID().ToString());
            if(constraintLimit==null)
            {
                return;
            }
            Bounds bounds = BeSlideClampedTransform.CaculateBounds();

            Vector3 localbounCenter = BeSlideClampedTransform.InverseTransformPoint(bounds.center);
            // Eight points make four edges, drawn as the pairs (0,1), (2,3), (4,5) and (6,7). For
            // XY these are the +x side, the -x side, the +y side and the -y side. Each corner is
            // offset by localMaxExtents around LocalCenter, and the third coordinate comes from
            // the object's bounds center. Example: extents (1,2,0) give corners at x ±1 and y ±2
            // from the center.
            Vector3[] linePoints = new Vector3[8];
            switch (constraintLimit.JointPlane)
            {
                case JointPlane.XY:
                case JointPlane.YX:
                    Vector3 localBoundXY = new Vector3(constraintLimit.LocalCenter.x, constraintLimit.LocalCenter.y, localbounCenter.z);
                    linePoints[0] = localBoundXY + new Vector3(constraintLimit.localMaxExtents.x, constraintLimit.localMaxExtents.y, 0);
                    linePoints[1] = localBoundXY + new Vector3(constraintLimit.localMaxExtents.x, -constraintLimit.localMaxExtents.y, 0);
                    linePoints[2] = localBoundXY + new Vector3(-constraintLimit.localMaxExtents.x, constraintLimit.localMaxExtents.y, 0);
                    linePoints[3] = localBoundXY + new Vector3(-constraintLimit.localMaxExtents.x, -constraintLimit.localMaxExtents.y, 0);
                    linePoints[4] = linePoints[0];
                    linePoints[5] = linePoints[2];
                    linePoints[6] = linePoints[1];
                    linePoints[7] = linePoints[3];
                    break;
                case JointPlane.XZ:
                case JointPlane.ZX:
                    Vector3 localBoundXZ = new Vector3(constraintLimit.LocalCenter.x, localbounCenter.y, constraintLimit.LocalCenter.z);
                    linePoints[0] = localBoundXZ + new Vector3(constraintLimit.localMaxExtents.x, 0, constraintLimit.localMaxExtents.z);
                    linePoints[1] = localBoundXZ + new Vector3(constraintLimit.localMaxExtents.x, 0, -constraintLimit.localMaxExtents.z);
                    linePoints[2] = localBoundXZ + new Vector3(-constraintLimit.localMaxExtents.x, 0, constraintLimit.localMaxExtents.z);
                    linePoints[3] = localBoundXZ + new Vector3(-constraintLimit.localMaxExtents.x, 0, -constraintLimit.localMaxExtents.z);
                    linePoints[4] = linePoints[0];
                    linePoints[5] = linePoints[2];
                    linePoints[6] = linePoints[1];
                    linePoints[7] = linePoints[3];
                    break;
                case JointPlane.ZY:
                case JointPlane.YZ:
                    Vector3 localBoundZY = new Vector3(localbounCenter.x, constraintLimit.LocalCenter.y, constraintLimit.LocalCenter.z);
                    linePoints[0] = localBoundZY + new Vector3(0, constraintLimit.localMaxExtents.y, constraintLimit.localMaxExtents.z);
                    linePoints[1] = localBoundZY + new Vector3(0, -constraintLimit.localMaxExtents.y, constraintLimit.localMaxExtents.z);
                    linePoints[2] = localBoundZY + new Vector3(0, constraintLimit.localMaxExtents.y, -constraintLimit.localMaxExtents.z);
                    linePoints[3] = localBoundZY + new Vector3(0, -constraintLimit.localMaxExtents.y, -constraintLimit.localMaxExtents.z);
                    linePoints[4] = linePoints[0];
                    linePoints[5] = linePoints[2];
                    linePoints[6] = linePoints[1];
                    linePoints[7] = linePoints[3];
                    break;
            }
            int edgeIndex = 0;
            // i steps 0, 2, 4, 6 while edgeIndex counts 0 to 3, so edge n is drawn red when
            // EdgeBlockedState[n] is non-zero.
            for (int i = 0; i < linePoints.Length - 1; i += 2)
            {
                DrawLine(constraintLimit.SlideClampTransform.TransformPoint(linePoints[i]),
                    constraintLimit.SlideClampTransform.TransformPoint(linePoints[i + 1]),
                    constraintLimit.IsEdgeBlocked(edgeIndex) ? Color.red : Color.green);
                edgeIndex++;
            }
        }

        protected void DrawLine(Vector3 point1, Vector3 point2, Color color)
        {
            Gizmos.color = color;
            Gizmos.DrawLine(point1, point2);
        }
    }
}
