/*
 * Starts a pre-detection from the detector side. Given an ActorPoint pair, it adds a linked
 * PreDetectedState to the detected actor, and removes that state again when it is removed itself.
 */
using UnityEngine;
using LitJson;

namespace VLabInteractiveAbility.ActorSystem
{
	internal class PreDetectState:State
	{
		ActorPoint.Pair? _pair;
		private IState _link;
		
		public override bool InitConfig(JsonData config)
		{
			return true;
		}

		public override void OnAdd(Context context,out object data)
		{
			base.OnAdd(context);
			_pair = context.data as ActorPoint.Pair?;
			if (!_pair.HasValue)
			{
				Debug.LogWarning("PreDetectState, no found ActorPoint.Pair");
				RemoveSelf();
				data = null;
			}
			else
			{
				var actionType = _pair.Value.rule.GetPreDetectAction();
				var detector = _pair.Value.detector.actor;
				var detected = _pair.Value.detected.actor;

				// The incoming Context is changed in place and passed on, so the PreDetectedState
				// receives this state as its link, together with the same pair.
				context.creator = owner;
				context.link = this;
				context.data = _pair;
				_link =detected.AddState<PreDetectedState>(context:context);
				data = _pair.Value.GetData();
			}
		}

		public override void OnRemove(Context context, out object data)
		{
			base.OnRemove(context);
			// _link is cleared after use so that a later OnRemove does not touch the removed
			// partner.
			if (_link != null)
			{
				_link.RemoveSelf();
				_link = null;
			}

			if (!_pair.HasValue)
			{
				data = null;
			}
			else
			{
				data = _pair.Value.GetData();
			}
		}


	}
}
