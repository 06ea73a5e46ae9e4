namespace VLabInteractiveAbility
{
  /// <summary>
  /// 可以滴定此对接点对象
  /// </summary>
  public class CanJointThisPointEntity
  {
    /// <summary>
    /// Tag
    /// </summary>
    public string Tag{get;set;}
    
    /// <summary>
    /// 对象分类
    /// </summary>
    public int LabObjType{get;set;}

    /// <summary>
    /// 对接此对接点最大个数
    /// </summary>
    public int JointThisMaxCount{get;set;}
    
    /// <summary>
    /// 虚影物体
    /// </summary>
    /// <returns></returns>
    public string GhostTransformPath{get;set;}

    /// <summary>
    /// 替换虚影变换
    /// </summary>
    /// <returns></returns>
    public bool NeedReplaceGhostTransform { get; set; } = false;

    /// <summary>
    /// 调节位置
    /// </summary>
    /// <returns></returns>
    public AdjustPair AdjustPosition { get; set; }
    
    /// <summary>
    /// 调节角度
    /// </summary>
    /// <returns></returns>
    public AdjustPair AdjustRotation { get; set; }
    
    /// <summary>
    /// 调节虚影位置
    /// </summary>
    /// <returns></returns>
    public AdjustPair AdjustGhostPosition { get; set; }
    
    /// <summary>
    /// 调节虚影角度
    /// </summary>
    /// <returns></returns>
    public AdjustPair AdjustGhostRotation { get; set; }
    
    /// <summary>
    /// 重写对接约束
    /// </summary>
    public string OverrideJointConstraint {get;set;}
    
    /// <summary>
    /// 重写对接约束
    /// </summary>
    public string OverrideJointConstriant {get;set;}

    /// <summary>
    /// 夹钳方块边缘阻挡状态
    /// </summary>
    public int[] SlideClampEdgeBlockState {get;set;}
    
    /// <summary>
    /// 相对于夹钳的操作约束
    /// </summary>
    public string SlideClampConstraint {get;set;}
    
    /// <summary>
    /// 相对于夹钳的操作约束
    /// </summary>
    public string SlideClampConstriant {get;set;}
    
    /// <summary>
    /// 反转连接
    /// </summary>
    /// <returns></returns>
    public bool LinkReversal { get; set; } = false;
    
    /// <summary>
    /// 相对于夹钳则是相对判定
    /// </summary>
    /// <returns></returns>
    public bool OpenSlideClamp { get; set; } = false;
  }
}
