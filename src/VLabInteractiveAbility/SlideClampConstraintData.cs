/*
 * Base constraint record shared by the clamp states and the container. It stores the clamp
 * transform, a center in that transform's local space, the joint plane and per-edge block flags.
 * It also exposes an escape event that listeners reach through EscapeEvent. For root transforms,
 * the stored center is scaled on read by a global setting. Instances are pooled, and OnRecycle
 * clears the references and listeners.
 */
using VLabGeneralAbility;
using UnityEngine;
using Autofac;
using RalvoRo.LabFramework;
using UnityEngine.Events;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 滑动夹持约束数据
    /// </summary>
    public class SlideClampConstraintData : IPoolableObject
    {
        /// <summary>
        /// slideClampTransform挂载物体退出夹持事件
        /// </summary>
        protected CommonEvent escapeEvent;
        protected Vector3 localCenter;
        /// <summary>
        /// slideClampTransform挂载物体退出夹持事件
        /// </summary>
        public CommonEvent EscapeEvent
        {
            get
            {
                if (escapeEvent == null)
                {
                    escapeEvent = new CommonEvent();
                }
                return escapeEvent;
            }
        }
        /// <summary>
        /// 是否为Root节点
        /// </summary>
        public bool IsRootTransform { get; set; }
        /// <summary>
        /// 矩阵数据
        /// </summary>
        public Transform SlideClampTransform { get; set; }
        /// <summary>
        /// 语言：C# 
        /// 描述：矩阵区域相对于线框中心
        /// </summary>
        public Vector3 LocalCenter
        {
            // The ratio is applied on every read, not when the value is stored. Example: stored
            // (0.1, 0, 0.2) with ratio 2 reads back as (0.2, 0, 0.4), while a non-root record
            // reads its value unchanged.
            get { return localCenter * Ratio; }
            set { localCenter = value; }
        }
        /// <summary>
        /// 若为Root节点相对于局部比例要调整
        /// </summary>
        protected float Ratio
        {
            get
            {
                if (IsRootTransform)
                {
                    // Resolved on each read of LocalCenter, so a change to the global setting
                    // takes effect on the next read.
                    IGlobalSetting globalSetting = DependencyInjection.Container.Resolve<IGlobalSetting>();
                    return (float)globalSetting.GetValue("SuoFangBiLi");
                }
                else
                {
                    return 1f;
                }
            }
        }
        /// <summary>
        /// 各边是否阻塞，非0为阻塞
        /// </summary>
        public int[] EdgeBlockedState { get; set; }
        /// <summary>
        /// 移动平面
        /// </summary>
        public JointPlane JointPlane { get; set; } = JointPlane.XZ;
        public SlideClampConstraintData() { }
        public SlideClampConstraintData(bool isRootTransform, Transform slideClampTransform, Vector3 localCenter, JointPlane jointPlane, int[] edgeBlokedState)
        {
            IsRootTransform = isRootTransform;
            SlideClampTransform = slideClampTransform;
            LocalCenter = localCenter;
            JointPlane = jointPlane;
            EdgeBlockedState = edgeBlokedState;
        }
        /// <summary>
        /// 某一个边是否阻塞 true：阻塞； false：不阻塞
        /// </summary>
        /// <param name="index">矩阵边的索引</param>
        /// <returns></returns>
        public virtual bool IsEdgeBlocked(int index)
        {
            // Out-of-range indices and a null array count as unblocked. Example: with state {0,
            // 3}, index 1 gives true, while index 0 and index 2 give false.
            if (EdgeBlockedState != null && index >= 0 && index < EdgeBlockedState.Length)
            {
                return EdgeBlockedState[index] != 0;
            }
            return false;
        }
        /// <summary>
        /// 数据通知退出
        /// </summary>
        public virtual void NotifyEscape()
        {
            // Does nothing when EscapeEvent was never read, because the event is created lazily.
            escapeEvent?.Invoke();
        }

        #region IPoolableObject
        public void OnGet()
        {
        }

        public void OnRecycle()
        {
            // LocalCenter, IsRootTransform and JointPlane are left as they were; Reset or the
            // setters overwrite them on reuse.
            EdgeBlockedState = null;
            SlideClampTransform = null;
            escapeEvent?.RemoveAllListeners();
        }
        #endregion
    }
}
