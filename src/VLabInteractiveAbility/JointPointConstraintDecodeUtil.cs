/*
 * Builds a JointPointConstraint from a JSON string with LitJson. JointType selects the concrete
 * constraint and the extra keys that are read: Line reads JointAxis, an optional JointPlane, Min
 * and Max; RectanglePlane reads JointPlane and X, Y, Z; CirclePlane reads JointPlane and Radius.
 * Enum fields accept either an integer or a member name matched without regard to case.
 */
using System;
using LitJson;
using RalvoRo;

namespace VLabInteractiveAbility
{
	public class JointPointConstraintDecodeUtil
	{
		public static readonly string JOINT_TYPE = "JointType";
		public static readonly string JOINT_AXIS = "JointAxis";
		public static readonly string JOINT_PLANE = "JointPlane";
		public static readonly string JOINT_X = "X";
		public static readonly string JOINT_Y = "Y";
		public static readonly string JOINT_Z = "Z";
		public static readonly string JOINT_MIN = "Min";
		public static readonly string JOINT_MAX = "Max";
		public static readonly string JOINT_RADIUS = "Radius";

		/// <summary>
		/// Protected constructor; every member is static.
		/// </summary>
		protected JointPointConstraintDecodeUtil()
		{
		}
        	
		/// <summary>
		/// Errors in the JSON text or in enum names propagate to the caller; only the numeric
		/// fields are guarded.
		/// </summary>
		public static JointPointConstraint ToConstraint(string jsonStr)
		{
			JsonData jsonData = JsonMapper.ToObject(jsonStr);
			
			JointType jointType;
			JsonData jd;
			
            jd = jsonData[JOINT_TYPE];
            // An integer is cast without a range check, so a value that names no member falls
            // through the switch to the point constraint. A string goes through Enum.Parse, which
            // throws on unknown names. Any other JSON kind throws ParseEnumException.
            if (jd.IsInt)
            {
                jointType = (JointType)jd.AsInt;
            }
            else if (jd.IsString)
            {
                jointType = (JointType)Enum.Parse(typeof(JointType), jd.AsString, true);
            }
            else
            {
                throw new ParseEnumException(string.Format("Json Data To Enum = {0} Error.", typeof(JointType)));
            }

            switch (jointType)
            {
                case JointType.Point:
                    break;
                case JointType.Line:
                {
	                JointAxis jointAxis;
		            {
			            jd = jsonData[JOINT_AXIS];
			            if (jd.IsInt)
			            {
				            jointAxis = (JointAxis)jd.AsInt;
			            }
			            else if (jd.IsString)
			            {
				            jointAxis = (JointAxis)Enum.Parse(typeof(JointAxis), jd.AsString, true);
			            }
			            else
			            {
				            throw new ParseEnumException(string.Format("Json Data To Enum = {0} Error.", typeof(JointAxis)));
			            }
		            }

		            JointPlane jointPlane;
		            // JointPlane is optional only for lines, where it defaults to XZ; the plane
		            // cases below index it unconditionally.
		            if (jsonData.ContainsKey( JOINT_PLANE ))
		            {
						jd = jsonData[JOINT_PLANE];
						if (jd.IsInt)
						{
							jointPlane = (JointPlane)jd.AsInt;
						}
						else if (jd.IsString)
						{
							jointPlane = (JointPlane)Enum.Parse(typeof(JointPlane), jd.AsString, true);
						}
						else
						{
							throw new ParseEnumException(string.Format("Json Data To Enum = {0} Error.", typeof(JointPlane)));
						}
		            }
		            else
		            {
			            jointPlane = JointPlane.XZ;
		            }


		            float min = 0;
		            float max = 0;
					// Any exception while reading is logged and not rethrown: values read before
					// it keep their number and later ones stay 0. For example, a valid Min of 1.5
					// with a missing Max gives min 1.5 and max 0.
					try
					{
						min = jsonData[JOINT_MIN].AsFloat;
						max = jsonData[JOINT_MAX].AsFloat;
					}
					catch (Exception e)
					{
						U3DUtil.LogAppError( e.Message); 
					}
                    
                    return new LineJointConstraint(jointType, jointAxis, min, max, jointPlane);
                }
	            case JointType.RectanglePlane:
	            {
					JointPlane jointPlane;
					{
						jd = jsonData[JOINT_PLANE];
						if (jd.IsInt)
						{
							jointPlane = (JointPlane)jd.AsInt;
						}
						else if (jd.IsString)
						{
							jointPlane = (JointPlane)Enum.Parse(typeof(JointPlane), jd.AsString, true);
						}
						else
						{
							throw new ParseEnumException(string.Format("Json Data To Enum = {0} Error.", typeof(JointPlane)));
						}
					}

					float x = 0;
					float y = 0;
					float z = 0;
					// Same fallback: if Y fails, x keeps its value and y and z stay 0.
					try
					{
						x = jsonData[JOINT_X].AsFloat;
						y = jsonData[JOINT_Y].AsFloat;
						z = jsonData[JOINT_Z].AsFloat;
					}
					catch (Exception e)
					{
						U3DUtil.LogAppError( e.Message); 
					}

					return new RectanglePlaneJointConstraint(jointType, jointPlane, x, y, z);
				}
	            case JointType.CirclePlane:
	            {
		            JointPlane jointPlane;
		            {
			            jd = jsonData[JOINT_PLANE];
			            if (jd.IsInt)
			            {
				            jointPlane = (JointPlane)jd.AsInt;
			            }
			            else if (jd.IsString)
			            {
				            jointPlane = (JointPlane)Enum.Parse(typeof(JointPlane), jd.AsString, true);
			            }
			            else
			            {
				            throw new ParseEnumException(string.Format("Json Data To Enum = {0} Error.", typeof(JointPlane)));
			            }
		            }

		            // A missing or unreadable Radius is logged and leaves a circle of radius 0.
		            float radius = 0;
		            try
		            {
			            radius = jsonData[JOINT_RADIUS].AsFloat;
		            }
		            catch (Exception e)
		            {
			            U3DUtil.LogAppError( e.Message); 
		            }
		            
					return new CirclePlaneJointConstraint(jointType, jointPlane, radius);
	            }
            }


            // Reached for Point and for any integer JointType that has no case above.
            return new PointJointConstraint(jointType);
		}
	}
}
