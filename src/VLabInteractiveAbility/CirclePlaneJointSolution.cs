/*
 * Circle-plane joint solution: after the base binding it fills a pooled PlaneSlideClampState with
 * the follower and leader transforms, center, edge-block state and circle constraint, and hands it
 * to the slide-clamp component.
 */
using VLabInteractiveAbility.ActorSystem;


namespace VLabInteractiveAbility
{
	internal class CirclePlaneJointSolution : AbsJointSolution
	{
		public CirclePlaneJointSolution()
		{
			JointStateType = JointStateType.PlaneSlide;
		}

		public override void OnSet(JointPointComponent jointPointComponent, BeJointedPointComponent beJointedPointComponent, CanJointThisPoint canJointThisPoint,
			JointPointConstraint constraint)
		{
			base.OnSet(jointPointComponent, beJointedPointComponent, canJointThisPoint, constraint);

			// The constraint must be a CirclePlaneJointConstraint; otherwise this is null and
			// GetMax below throws.
			var circlePlaneJointConstraint = constraint as CirclePlaneJointConstraint;


			var state = SimpleObjectPoolManager.Get<PlaneSlideClampState>();

			// IsRootTransform comes from the side that supplies SlideClampTransform, which is the
			// followed side.
			state.IsRootTransform = canJointThisPoint.LinkReversal
				? beJointedPointComponent.IsRootTransform
					: jointPointComponent.IsRootTransform;
			state.BeSlideClampedTransform = followTransform;
			state.SlideClampTransform = beFollowedTransform;
			if (canJointThisPoint.AdjustPosition != null)
			{
				state.LocalCenter = canJointThisPoint.AdjustPosition;
			}
			else
			{
				state.LocalCenter = UnityEngine.Vector3.zero;
			}

			state.JointConstraint = circlePlaneJointConstraint;
			state.SlideClampEdgeBlockState = canJointThisPoint.SlideClampEdgeBlockState;

			state.LocalExtents = circlePlaneJointConstraint.GetMax();

			state.EscapeEvent.AddListener(OnDisjoint);

			SlideClampComponent.ChangeState(state);
		}
		
		
		public override void OnRemove()
		{
			base.OnRemove();
			// Base runs first because it still reads canJointThisPoint; after that, this instance
			// belongs to the pool.
			SimpleObjectPoolManager.Recycle<CirclePlaneJointSolution>(this);
		}
	}
}
