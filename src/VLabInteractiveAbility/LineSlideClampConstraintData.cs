/*
 * Slide-clamp constraint data for a line: an axis plus a minimum and maximum position along it, on
 * top of the base plane data.
 */
using LitJson;
using UnityEngine;

namespace VLabInteractiveAbility
{
	public class LineSlideClampConstraintData : SlideClampConstraintData
	{
		public JointAxis JointAxis { get; set; }

		/// <summary>
		/// Stored raw; the getter scales it by the base Ratio on each read. With Ratio 0.5 and
		/// MinLocal set to 4, MinLocal reads 2, and writing that value back would make it read 1.
		/// </summary>
		private float minLocal;
		public float MinLocal
		{
			get { return minLocal * Ratio; }
			set { minLocal = value; }
		}

		private float maxLocal;
		public float MaxLocal
		{
			get { return maxLocal * Ratio; }
			set { maxLocal = value; }
		}
		
		public LineSlideClampConstraintData()
		{

		}

		public LineSlideClampConstraintData(bool isRootTransform, Transform slideClampTransform, Vector3 localCenter, JointPlane jointPlane, int[] edgeBlockedState,
			JointAxis jointAxis, float minLocal, float maxLocal)
			: base(isRootTransform, slideClampTransform, localCenter, jointPlane, edgeBlockedState)
		{
			this.JointAxis = jointAxis;
			this.MinLocal = minLocal;
			this.MaxLocal = maxLocal;

		}

		/// <summary>
		/// Reassigns every field the full constructor sets, so one instance can be refilled in
		/// place.
		/// </summary>
		public void Reset(bool isRootTransform, Transform slideClampTransform, Vector3 localCenter, JointPlane jointPlane, int[] edgeBlockedState, JointAxis jointAxis, float minLocal, float maxLocal)
		{
			this.IsRootTransform = isRootTransform;
			this.SlideClampTransform = slideClampTransform;
			this.LocalCenter = localCenter;
			this.JointPlane = jointPlane;
			this.EdgeBlockedState = edgeBlockedState;

			this.JointAxis = jointAxis;
			this.MinLocal = minLocal;
			this.MaxLocal = maxLocal;
		}
	}
}
