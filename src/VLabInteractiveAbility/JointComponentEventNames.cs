namespace VLabInteractiveAbility
{
    /// <summary>
    /// Event names raised on the side that joins and on the side that is joined. Each "On..." name
    /// has a "Be" twin for the other side. Handlers subscribe by these exact strings, so renaming a
    /// value without its listeners leaves them never called.
    /// </summary>
    public static class JointComponentEventNames{
        /// <summary>
        /// 连接方，执行连接成功
        /// </summary>
        public readonly static string ON_JOINT = "OnJoint";
        /// <summary>
        /// 连接方，剥离
        /// </summary>
        public readonly static string ON_DISJOINT = "OnDisjoint";
        /// <summary>
        /// 连接方，执行连接前
        /// </summary>
        public readonly static string ON_BEFORE_PRE_JOINT = "OnBeforePreJoint";
        /// <summary>
        /// 连接方，执行连接后
        /// </summary>
        public readonly static string ON_END_PRE_JOINT = "OnEndPreJoint";
        /// <summary>
        /// 连接方，执行连接过程中
        /// </summary>
        public readonly static string ON_PRE_JOINT = "OnPreJoint";

        /// <summary>
        /// 被连接方，被执行连接成功
        /// </summary>
        public readonly static string ON_BE_JOINTED = "OnBeJointed";
        /// <summary>
        /// 被连接方，被剥离
        /// </summary>
        public readonly static string ON_BE_DISJOINTED = "OnBeDisjointed";
        /// <summary>
        /// 被连接方，被执行连接前
        /// </summary>
        public readonly static string ON_BE_BEFORE_PRE_JOINT = "OnBeforeBePreJoint";
        /// <summary>
        /// 被连接方，被执行连接后
        /// </summary>
        public readonly static string ON_BE_END_PRE_JOINT = "OnEndBePreJoint";
        /// <summary>
        /// 被连接方，被执行连接过程中
        /// </summary>
        public readonly static string ON_BE_PRE_JOINT = "OnBePreJoint";
    }
}
