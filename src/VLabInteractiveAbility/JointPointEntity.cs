using UnityEngine;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// Per-point interaction settings on a lab object; JointPoint adds the combined tag built from
    /// these.
    /// </summary>
    public class JointPointEntity
    {
        /// <summary>
        /// 交互组件的tag
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// 交互组件的个数
        /// </summary>
        public int JointMaxCount { get; set; }

        /// <summary>
        /// 是否显示引导组件
        /// </summary>
        public bool ShowGuidePoint { get; set; }

        /// <summary>
        /// 引导组件的所在路径
        /// </summary>
        public AdjustPair GuidePointPosition { get; set; }

        /// <summary>
        /// 是否显示引导组件的半透明模型
        /// </summary>
        public bool ShowGhost { get; set; }

        /// <summary>
        /// 约束条件
        /// </summary>
        public string JointConstraint { get; set; }

        /// <summary>
        /// 约束条件(原来的字段拼写错误，暂时为了兼容)
        /// </summary>
        public string JointConstriant { get; set; }

        /// <summary>
        /// 交互组件的路径
        /// </summary>
        public string JointPointPath { get; set; }

        /// <summary>
        /// 对应的四级部件
        /// </summary>
        public int Part { get; set; }

        /// <summary>
        /// 跟随的物体
        /// </summary>
        public string FollowTransformPath { get; set; }

        /// <summary>
        /// 是否在跟随物体时使用后代碰撞体的边界
        /// </summary>
        public bool UseFirstColliderBounds { get; set; }

        /// <summary>
        /// 是否替换跟随的物体(替换标签)
        /// </summary>
        public bool NeedReplaceFollowTransform { get; set; } = false;

        /// <summary>
        /// 跟随物体的额外偏移
        /// </summary>
        public float RangeExtra { get; set; } = 0f;

        /// <summary>
        /// 是否需要开启检测
        /// </summary>
        public bool OpenDetect { get; set; } = false;
    }
}
