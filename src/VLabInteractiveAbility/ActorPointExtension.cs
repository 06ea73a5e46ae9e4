/*
 * Queries the states of a point's actor and keeps only states whose childOwner has the same id as
 * the point; states with no childOwner never match.
 */
using UnityEngine;
using VLabInteractiveAbility.ActorSystem;


namespace VLabInteractiveAbility
{
	public static class ActorPointExtension
	{
		public static int CountState<T1>(this ActorPoint point)
		{
			return point.actor.CountState(state =>
			{
				if (state.childOwner == null || state.childOwner.GetId() != point.GetId())
					return false;
				return state is T1;
			});
		}

		public static int CountState<T1, T2>(this ActorPoint point)
		{
			return point.actor.CountState(state =>
			{
				if (state.childOwner == null || state.childOwner.GetId() != point.GetId())
					return false;
				// A state that matches both types is still counted once.
				return (state is T1 || state is T2);
			});
		}

		public static IState GetState<T>(this ActorPoint point)
		{
			return point.actor.GetState(state =>
			{
				if (state.childOwner == null || state.childOwner.GetId() != point.GetId())
					return false;
				return state is T;
			});
		}
	}
}
