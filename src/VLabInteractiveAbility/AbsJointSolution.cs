/*
 * Base for joint solutions, which bind a joint point and a be-jointed point through a slide-clamp
 * component. OnSet uses LinkReversal to decide which side is followed and which side follows. The
 * following side supplies the slide-clamp component and is marked IsSlideClamped. Subclasses call
 * base.OnSet first and then push a clamp state into that component. OnRemove undoes the clamp and
 * the flag on the same side, so it must run before OnRecycle, which nulls canJointThisPoint, the
 * field LinkReversal reads.
 */
using UnityEngine;

namespace VLabInteractiveAbility
{
	internal abstract class AbsJointSolution : IJointSolution, IPoolableObject
	{
		protected SlideClampComponent SlideClampComponent;

		protected CanJointThisPoint canJointThisPoint;
		protected JointPointConstraint constraint;
		
		protected Transform beFollowedTransform;
		protected Transform followTransform;
		
		
		public JointStateType JointStateType { get; protected set; }

		public bool LinkReversal { get { return canJointThisPoint.LinkReversal; }}

		public JointPointComponent JointPointComponent { get; protected set; }
		public BeJointedPointComponent BeJointedPointComponent { get; protected set; }

		public virtual void OnRemove()
		{
			if( SlideClampComponent != null)
			{
				SlideClampComponent.ClearState();
			}
			if (LinkReversal)
			{
				JointPointComponent.IsSlideClamped = false;
			}
			else
			{
				BeJointedPointComponent.IsSlideClamped = false;
			}
		}

		public virtual void OnGet()
		{
		}

		public virtual void OnRecycle()
		{
			JointPointComponent = null;
			BeJointedPointComponent = null;
			canJointThisPoint = null;
			constraint = null;
		}

		public virtual void OnSet(JointPointComponent jointPointComponent, BeJointedPointComponent beJointedPointComponent,
			CanJointThisPoint canJointThisPoint, JointPointConstraint constraint)
		{
			JointPointComponent = jointPointComponent;
			BeJointedPointComponent = beJointedPointComponent;
			this.canJointThisPoint = canJointThisPoint;
			this.constraint = constraint;

			// Reversed: the be-jointed transform leads and the joint point's transform follows, so
			// the joint point owns the clamp. Otherwise the roles swap.
			if (canJointThisPoint.LinkReversal)
			{
				this.beFollowedTransform = beJointedPointComponent.FollowTransform;
				this.followTransform = jointPointComponent.FollowTransform;
				SlideClampComponent = jointPointComponent.GetSlideClampComponent();
				JointPointComponent.IsSlideClamped = true;
			}
			else
			{
				this.beFollowedTransform = jointPointComponent.FollowTransform;
				this.followTransform = beJointedPointComponent.FollowTransform;
				SlideClampComponent = beJointedPointComponent.GetSlideClampComponent();
				BeJointedPointComponent.IsSlideClamped = true;
			}
		}

		/// <summary>
		/// Subclasses hook this to their clamp state's EscapeEvent, so escaping the clamp disjoins
		/// the pair.
		/// </summary>
		protected virtual void OnDisjoint()
		{
			BeJointedPointComponent.Disjoint(JointPointComponent, true);
		}
	}
}
