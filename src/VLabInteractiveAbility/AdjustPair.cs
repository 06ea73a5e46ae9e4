using UnityEngine;

namespace VLabInteractiveAbility
{
  /// <summary>
  /// 数值调节
  /// </summary>
  public class AdjustPair
  {
    /// <summary>
    /// 是否赋值
    /// </summary>
    public bool NeedAdjust { get; set; }

    /// <summary>
    /// x
    /// </summary>
    public float X { get;set;}

    /// <summary>
    /// y
    /// </summary>
    public float Y { get;set;}

    /// <summary>
    /// z
    /// </summary>
    public float Z { get;set;}

    /// <summary>
    /// X, Y and Z are read as-is; NeedAdjust is not consulted by either conversion.
    /// </summary>
    public static implicit operator Vector3(AdjustPair adjustPair)
    {
      return new Vector3(adjustPair.X,adjustPair.Y,adjustPair.Z);
    }

    public static implicit operator Quaternion(AdjustPair adjustPair)
    {  
        // The components are treated as Euler angles in degrees.
        return Quaternion.Euler(adjustPair.X, adjustPair.Y, adjustPair.Z);
    }
  }
}
