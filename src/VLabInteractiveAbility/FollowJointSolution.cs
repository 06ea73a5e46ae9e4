/*
 * Following joint solution: after the base binding it sets up a pooled FollowSlideClampState with
 * only the leader and follower transforms and the root flag. It sets no constraint, center or
 * escape listener, and applies the state to the slide-clamp component.
 */
using VLabInteractiveAbility.ActorSystem;

namespace VLabInteractiveAbility
{
	internal class FollowJointSolution : AbsJointSolution
	{
		public FollowJointSolution()
		{
			JointStateType = JointStateType.Following;
		}

		public override void OnSet(JointPointComponent jointPointComponent, BeJointedPointComponent beJointedPointComponent, CanJointThisPoint canJointThisPoint,
			JointPointConstraint constraint)
		{
			base.OnSet(jointPointComponent, beJointedPointComponent, canJointThisPoint, constraint);

			var state = SimpleObjectPoolManager.Get<FollowSlideClampState>();
			state.IsRootTransform = canJointThisPoint.LinkReversal
				? beJointedPointComponent.IsRootTransform
					: jointPointComponent.IsRootTransform;
			state.SlideClampTransform = beFollowedTransform;
			state.BeSlideClampedTransform = followTransform;
			SlideClampComponent.ChangeState(state);
		}

		public override void OnRemove()
		{
			base.OnRemove();
			SimpleObjectPoolManager.Recycle<FollowJointSolution>(this);
		}
	}
}
