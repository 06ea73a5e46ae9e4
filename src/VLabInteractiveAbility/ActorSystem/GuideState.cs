/*
 * Shows a guide object on the detected actor of an ActorPoint pair when the pair's move rule has
 * the action "guide". The guide is hidden whenever a matching PreDetectedState is on the owner.
 * OnAdd reads the pair, CreateGuide places the guide relative to the detected actor, OnTick
 * toggles its visibility, and OnRemove destroys it.
 */
using System;
using UnityEngine;
using LitJson;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
	internal partial class GuideState:State
	{
		ActorPoint.Pair? _current;
		GuideComponent _guide;
		ConfigData _config;

		public override bool InitConfig(JsonData config)
		{
			
			return true;
		}

		public override void OnAdd(Context context)
		{
			base.OnAdd(context);
			_current = context.data as ActorPoint.Pair?;
			if (!_current.HasValue)
			{
				Debug.LogWarning("GuideState, no found ActorPoint.Pair");
				RemoveSelf();
			}
			else
			{
				var curAction = _current.Value.rule.onMove;
				// A rule without onMove shows no guide, but the state stays added.
				if(curAction == null)
				{
					return;
				}
				var action = _current.Value.rule.onMove["action"].AsString;
				if(action.Equals("guide"))
				{
					CreateGuide();
				}
				
			}
		}

		public override void OnTick()
		{
			base.OnTick();

			if(!_current.HasValue || null == _guide)
			{
				return;
			}
			// Looks for a PreDetectedState on the owner whose detected actor has the same id as
			// this pair's detected actor.
			var hasChildState = owner.HasState(state =>
			{
				PreDetectedState pds = state as PreDetectedState;
				if(pds != null)
				{
					if (pds.GetDetectedId() == _current.Value.detected.GetId())
					{
						return true;
					}
				}

				return false;
			});
			// SetActive is called only when the visibility has to change, not on every tick.
			if(hasChildState && _guide.gameObject.activeSelf)
			{
				_guide.gameObject.SetActive(false);
			}
			else if(hasChildState == false && _guide.gameObject.activeSelf == false)
			{
				_guide.gameObject.SetActive(true);
			}
		}

		public override void OnRemove(Context context)
		{
			base.OnRemove(context);
			if(null != _guide)
			{
				GuideComponent.Destroy(_guide);
			}
		}

		void CreateGuide()
		{
			var current = _current.Value;
			var actionData = JsonMapper.ToObject<GuideActionData>(current.rule.onMove.ToJson());
			var facedActor = current.detected;

			_guide = GuideComponent.Create(facedActor.transform);
			if(!_guide)
			{
				return;
			}

			var adjustPosition = actionData.GetAdjustPosition();
			var adjustRotation = actionData.GetAdjustRotation();
			// adjustPosition is given in the detected actor's local space, and the adjust rotation
			// is applied after the actor's own rotation.
			_guide.transform.position = facedActor.transform.TransformPoint(adjustPosition);
			_guide.transform.rotation = facedActor.transform.rotation * adjustRotation;

		}
	}
}
