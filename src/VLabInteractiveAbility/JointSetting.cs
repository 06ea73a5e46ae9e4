/*
 * Plain data holder that pairs an object type number with its joint points and be-jointed points;
 * the parameterless constructor leaves all three unset.
 */
namespace VLabInteractiveAbility
{
	public class JointSetting
	{
		public int LabObjType { get; set; }
		public JointPoint[] JointPoints { get; set; }
		public BeJointedPoint[] BeJointedPoints { get; set; }

		public JointSetting(){}
		
		public JointSetting(int labObjType, JointPoint[] jointPoints, BeJointedPoint[] beJointedPoints)
		{
			LabObjType = labObjType;
			JointPoints = jointPoints;
			BeJointedPoints = beJointedPoints;
		}
	}
}
