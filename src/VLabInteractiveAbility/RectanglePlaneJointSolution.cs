/*
 * Rectangle-plane joint solution: like the circle solution, it fills a pooled
 * PlaneSlideClampState, but it takes LocalExtents from the rectangle constraint's GetMax. It then
 * applies the state through the slide-clamp component, with escape wired to disjoin.
 */
using VLabInteractiveAbility.ActorSystem;

namespace VLabInteractiveAbility
{
	internal class RectanglePlaneJointSolution : AbsJointSolution
	{
		public RectanglePlaneJointSolution()
		{
			JointStateType = JointStateType.PlaneSlide;
		}

		public override void OnSet(JointPointComponent jointPointComponent, BeJointedPointComponent beJointedPointComponent, CanJointThisPoint canJointThisPoint,
			JointPointConstraint constraint)
		{
			base.OnSet(jointPointComponent, beJointedPointComponent, canJointThisPoint, constraint);
			
			
			// Must be a RectanglePlaneJointConstraint; otherwise this is null and GetMax throws.
			var rectanglePlaneJointConstraint = constraint as RectanglePlaneJointConstraint;

			var state = SimpleObjectPoolManager.Get<PlaneSlideClampState>();
			state.IsRootTransform = canJointThisPoint.LinkReversal
				? beJointedPointComponent.IsRootTransform
					: jointPointComponent.IsRootTransform;
			state.BeSlideClampedTransform = followTransform;
			state.SlideClampTransform = beFollowedTransform;
			// The center falls back to zero when no adjusted position is given.
			if (canJointThisPoint.AdjustPosition != null)
			{
				state.LocalCenter = canJointThisPoint.AdjustPosition;
			}
			else
			{
				state.LocalCenter = UnityEngine.Vector3.zero;
			}
			state.LocalExtents = rectanglePlaneJointConstraint.GetMax();
			
			state.SlideClampEdgeBlockState = canJointThisPoint.SlideClampEdgeBlockState;
			state.JointConstraint = rectanglePlaneJointConstraint;

			state.EscapeEvent.AddListener(OnDisjoint);

			SlideClampComponent.ChangeState(state);
		}
		
		public override void OnRemove()
		{
			base.OnRemove();
			// Base cleanup runs first, while canJointThisPoint is still set; then the instance
			// goes back to its pool.
			SimpleObjectPoolManager.Recycle<RectanglePlaneJointSolution>(this);
		}
	}
}
