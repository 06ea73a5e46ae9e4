/*
 * Builds a combined "type-Tag" string for this joint point and has each child point build its own.
 */
namespace VLabInteractiveAbility
{
  /// <summary>
  /// 对接点配置
  /// </summary>
  public class BeJointedPoint:BeJointedPointEntity
  {
    /// <summary>
    /// 组合Tag
    /// </summary>
    public string CombinedTag {get;private set;}
    
    /// <summary>
    /// 组合Tag
    /// </summary>
    public void CombineTag(int labObjType)
    {
      if (!string.IsNullOrEmpty(Tag))
      {
        // An empty Tag leaves CombinedTag as it was. Type 3 with Tag "A" gives "3-A".
        CombinedTag = string.Format("{0}-{1}",labObjType.ToString(),Tag);
      }

      //子对接点
      if(CanJointThisPoints!=null)
      {
        foreach(var item in CanJointThisPoints)
        {
          // Children combine with their own LabObjType, not with labObjType.
          item.CombineTag();
        }
      }
    }
  }
}
