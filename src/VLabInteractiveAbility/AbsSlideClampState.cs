/*
 * Base for the clamp states driven by SlideClampComponent. The owner fills in the move component,
 * the clamp transform, the clamped transform, the local center and extents, the joint constraint
 * and the per-edge block array before the state is entered. OnInteractiving turns each interactive
 * callback into OnBeginMove, OnMoving or OnEndMove according to its type string. Those handlers
 * keep isInteractiving current, so subclasses can tell whether the glove is driving the object.
 * OnRecycle drops the object references when the instance goes back to the pool.
 */
using System;
using UnityEngine;
using SRInputInteractiveLib;
using SRInputPerformanceLib;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 搓动夹持状态
    /// </summary>
    internal abstract class AbsSlideClampState : ISlideClampState, IPoolableObject
    {
        /// <summary>
        /// SR动作组件
        /// </summary>
        public ISRMoveComponent SRMoveComponent { get; set; }
        /// <summary>
        /// 是否是根节点
        /// </summary>
        public bool IsRootTransform { get; set; }
        /// <summary>
        /// 矩阵数据
        /// </summary>
        public Transform SlideClampTransform { get; set; }
        /// <summary>
        /// 被搓动对象
        /// </summary>
        public Transform BeSlideClampedTransform { get; set; }
        /// <summary>
        /// 被搓动对象HitResult坐标
        /// </summary>
        public Vector3 LocalCenter { get; set; }
        /// <summary>
        /// 被搓动对象HitResult坐标
        /// </summary>
        public Vector3 LocalExtents { get; set; }
        /// <summary>
        /// 拼接约束
        /// </summary>
        public JointPointConstraint JointConstraint { get; set; }
        /// <summary>
        /// 搓动夹持边是否阻塞
        /// </summary>
        public int[] SlideClampEdgeBlockState { get; set; }

        /// <summary>
        /// True from a BeginMove or Moving callback until the next EndMove.
        /// PlaneSlideClampState.OnUpdate reads it to choose between following the clamp and
        /// refreshing the move limit.
        /// </summary>
        protected bool isInteractiving = false;
        /// <summary>
        /// 开始智能交互触发
        /// </summary>
        /// <param name="interactiveData"></param>
        protected virtual void OnBeginMove(SRInteractiveData interactiveData)
        {
            isInteractiving = true;
        }
        /// <summary>
        /// 结束智能交互触发
        /// </summary>
        /// <param name="interactiveData"></param>
        protected virtual void OnEndMove(SRInteractiveData interactiveData)
        {
            isInteractiving = false;
        }

        /// <summary>
        /// 正在运动中触发
        /// </summary>
        /// <param name="interactiveData"></param>
        protected virtual void OnMoving(SRInteractiveData interactiveData)
        {
            isInteractiving = true;
        }
        /// <summary>
        /// 智能交互回调
        /// </summary>
        /// <param name="data"></param>
        public virtual void OnInteractiving(SRInteractiveData data)
        {
            // The callback type is matched as a plain string. Any type other than Moving,
            // BeginMove or EndMove is ignored and leaves isInteractiving unchanged.
            if (data.m_strType.Equals("Moving"))
            {
                this.OnMoving(data);
            }
            else if (data.m_strType.Equals("BeginMove"))
            {
                this.OnBeginMove(data);
            }
            else if (data.m_strType.Equals("EndMove"))
            {
                this.OnEndMove(data);
            }
        }
        /// <summary>
        /// 进入该状态
        /// </summary>
        public virtual void OnEnter()
        {
           
        }
        /// <summary>
        /// 移除
        /// </summary>
        public virtual void OnRemove()
        {
        }
        /// <summary>
        /// 帧更新
        /// </summary>
        public virtual void OnUpdate()
        {
        }

        #region IPoolableObject
        public virtual void OnGet()
        {
        }

        public virtual void OnRecycle()
        {
            // Only the four object references are cleared here. IsRootTransform, LocalCenter,
            // LocalExtents and SlideClampEdgeBlockState keep their last values until the next user
            // assigns them.
            SRMoveComponent = null;
            SlideClampTransform = null;
            BeSlideClampedTransform = null;
            JointConstraint = null;
        }
        #endregion

        public virtual void OnDrawGizmos()
        {
        }
    }
}
