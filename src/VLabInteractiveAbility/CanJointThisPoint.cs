/*
 * Adds cached, decoded constraints to the joint-target config. JointConstraint and ClampConstriant
 * each decode one of two string properties on first read and keep the result until it is replaced.
 */
namespace VLabInteractiveAbility
{
  /// <summary>
  /// 可以滴定此对接点对象
  /// </summary>
  public class CanJointThisPoint:CanJointThisPointEntity
  {
    /// <summary>
    /// Cache for JointConstraint; null means decode again on the next read.
    /// </summary>
    private JointPointConstraint overrideJc;
    /// <summary>
    /// Cache for ClampConstriant, filled the same way as overrideJc.
    /// </summary>
    private JointPointConstraint scConstraint;

    /// <summary>
    /// 组合Tag
    /// </summary>
    public string CombinedTag {get;private set;}

    /// <summary>
    /// 组合Tag
    /// </summary>
    public void CombineTag()
    {
      if (!string.IsNullOrEmpty(Tag))
      {
        // Uses this object's own LabObjType, e.g. 2 and Tag "B" give "2-B".
        CombinedTag = string.Format("{0}-{1}",LabObjType, Tag);
      }
    }
    
    /// <summary>
    /// 重写对接约束
    /// </summary>
    public JointPointConstraint JointConstraint
    {
      get 
      {
        // While the cache stays null, for example because both strings are empty, decoding is
        // tried again on every read.
        if (overrideJc == null)
        {
            // OverrideJointConstraint takes precedence; OverrideJointConstriant is read only when
            // the first is empty.
            if (!string.IsNullOrEmpty(OverrideJointConstraint))
            {
               overrideJc = JointPointConstraintDecodeUtil.ToConstraint(OverrideJointConstraint);
            }
            else 
            {
                if (!string.IsNullOrEmpty(OverrideJointConstriant))
                {
                    overrideJc = JointPointConstraintDecodeUtil.ToConstraint(OverrideJointConstriant);
                }
            }
        }

        return overrideJc; 
      }

      set
      {
        // A set value replaces the decoded one; setting null makes the next read decode from the
        // strings again.
        overrideJc = value;
      }
    }
    
    /// <summary>
    /// 夹钳的网格约束
    /// </summary>
    public JointPointConstraint ClampConstriant
    {
      get
      {
        if (scConstraint == null)
        {
            // SlideClampConstraint wins over SlideClampConstriant, with the same caching rule as
            // JointConstraint.
            if (!string.IsNullOrEmpty(SlideClampConstraint))
            {
                scConstraint = JointPointConstraintDecodeUtil.ToConstraint(SlideClampConstraint);
            }
            else 
            {
                if (!string.IsNullOrEmpty(SlideClampConstriant))
                {
                    scConstraint = JointPointConstraintDecodeUtil.ToConstraint(SlideClampConstriant);
                }
            }
        }

        return scConstraint;
      }
      set
      {
        scConstraint = value;
      }
    }
  }
}
