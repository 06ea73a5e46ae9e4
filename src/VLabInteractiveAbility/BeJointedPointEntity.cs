namespace VLabInteractiveAbility
{
  /// <summary>
  /// 对接点配置实体
  /// </summary>
  public class BeJointedPointEntity
  {
    /// <summary>
    /// Tag
    /// </summary>
    public string Tag{get;set;}
    
    /// <summary>
    /// 被对接点
    /// </summary>
    public string BeJointedPointPath{get;set;}
    
    /// <summary>
    /// 被对接点分类（左化学品 2 右化学品 3）
    /// </summary>
    public int Part{get;set;}

    /// <summary>
    /// 替换对接点变换
    /// </summary>
    /// <returns></returns>
    public bool NeedReplaceFollowTransform { get; set; } = false;

    /// <summary>
    /// 跟随的变换
    /// </summary>
    /// <returns></returns>
    public string FollowTransformPath{get;set;}
    
    /// <summary>
    /// 使用第一个碰撞体范围
    /// </summary>
    /// <returns></returns>
    public bool UseFirstColliderBounds{get;set;}
    
    /// <summary>
    /// 可以滴定到对象集合
    /// </summary>
    public CanJointThisPoint[] CanJointThisPoints{get;set;}
    
    /// <summary>
    /// 显示引导点
    /// </summary>
    /// <returns></returns>
    public bool ShowGuidePoint{get;set;}
    
    /// <summary>
    /// 显示虚影
    /// </summary>
    /// <returns></returns>
    public bool ShowGhost{get;set;}
    
    /// <summary>
    /// 范围额外偏移量
    /// </summary>
    /// <returns></returns>
    public float RangeExtra { get; set; } = 0f;
    
    /// <summary>
    /// 是否开启检测（用于一键实验）
    /// </summary>
    /// <returns></returns>
    public bool OpenDetect { get; set; } = true;
    
    /// <summary>
    /// 禁止移动父物体时脱离
    /// </summary>
    /// <returns></returns>
    public bool ForbidDisjointWhenParentMove { get; set; } = false;
    
    /// <summary>
    /// 对接声音
    /// </summary>
    /// <returns></returns>
    public string JointSound {get;set;}
    
    /// <summary>
    /// 脱离声音
    /// </summary>
    /// <returns></returns>
    public string DisjointSound {get;set;}
  }
}
