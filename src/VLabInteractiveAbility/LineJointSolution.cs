/*
 * Line joint solution: after the base binding it fills a pooled LineSlideClampState with the
 * follower and leader transforms, center, edge-block state and line constraint. It then subscribes
 * the escape event to disjoin and applies the state.
 */
using VLabInteractiveAbility.ActorSystem;

namespace VLabInteractiveAbility
{
	internal class LineJointSolution : AbsJointSolution
	{
		public LineJointSolution()
		{
			JointStateType = JointStateType.LineSlide;
		}

		public override void OnSet(JointPointComponent jointPointComponent, BeJointedPointComponent beJointedPointComponent, CanJointThisPoint canJointThisPoint,
			JointPointConstraint constraint)
		{
			base.OnSet(jointPointComponent, beJointedPointComponent, canJointThisPoint, constraint);

			var state = SimpleObjectPoolManager.Get<LineSlideClampState>();


			// The constraint must be a LineJointConstraint, otherwise this is null. Unlike the
			// plane solutions, no extents are read from it here.
			var lineJointConstraint = constraint as LineJointConstraint;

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
			
			state.SlideClampEdgeBlockState = canJointThisPoint.SlideClampEdgeBlockState;
			state.JointConstraint = lineJointConstraint;
			
			state.EscapeEvent.AddListener(OnDisjoint);

			SlideClampComponent.ChangeState(state);
		}
		
		public override void OnRemove()
		{
			base.OnRemove();
			// After base cleanup this instance is returned to its pool and must not be used
			// further.
			SimpleObjectPoolManager.Recycle<LineJointSolution>(this);
		}
	}
}
