namespace VLabInteractiveAbility
{
    /// <summary>
    /// 交互组件
    /// </summary>
    public class JointPoint : JointPointEntity
    {
        /// <summary>
        /// 联合的Tag(由labObj 的类型 和 交互的Tag共同组成)
        /// </summary>
        public string CombinedTag { get; private set; }

        /// <summary>
        /// 合并TAG
        /// </summary>
        /// <param name="labObjType"></param>
        public void CombineTag(int labObjType)
        {
            // With no Tag, CombinedTag is left unchanged, so it stays null unless an earlier call
            // set it.
            if(!string.IsNullOrEmpty(this.Tag))
            {
                // For example, type 3 with Tag "cap" gives "3-cap".
                this.CombinedTag = string.Format("{0}-{1}", labObjType.ToString(), this.Tag);
            }
        }
    }
}
