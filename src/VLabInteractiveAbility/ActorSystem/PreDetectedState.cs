/*
 * Runs on the detected actor during pre-detection and picks the visual effect from the rule's
 * pre-detect action. For "highlight", "ghost", "lineGhost" or "planeGhost" it adds the matching
 * state to the detected actor, passing a sub-context with the pair. For the ghost actions, that
 * sub-context also carries action data parsed from onPreDetect; any other action adds no state. On
 * removal it removes both the linking state and the effect state, and its id getters let others
 * match it to a pair.
 */
using System;
using UnityEngine;
using LitJson;

namespace VLabInteractiveAbility.ActorSystem
{
	internal partial class PreDetectedState:State
	{
		ActorPoint.Pair? _curSelect;
		IState _link;
		IState _childState;
		ConfigData _config;
		public override bool InitConfig(JsonData config)
		{
			return true;
		}

		public override void OnAdd(Context context, out object data)
		{
			base.OnAdd(context);
			_curSelect = context.data as ActorPoint.Pair?;
			// Without a pair the state stays added, but it has no link and no child effect.
			if (!_curSelect.HasValue)
			{
				data = null;
			}
			else
			{
				_link = context.link;
				var currentPair = _curSelect.Value;
				//添加预对焦效果状态
				var action = currentPair.rule.GetPreDetectAction();
				if (action.Equals("highlight"))
				{
					Context sub = new Context();
					sub.creator = owner;
					sub.data = currentPair;
					_childState = currentPair.detected.actor.AddState<HighlightState>(context:sub);
				}
				else if (action.Equals("ghost"))
				{
					// onPreDetect is serialised back to JSON and mapped onto the typed action data
					// that the ghost state casts from data1.
					var actionData = JsonMapper.ToObject<GhostActionData>(currentPair.rule.onPreDetect.ToJson());
					var sub = new Context();
					sub.creator = owner;
					sub.data = currentPair;
					sub.data1 = actionData;
					_childState = currentPair.detected.actor.AddState<GhostState>(context:sub);
				}
				else if(action.Equals("lineGhost"))
				{
					var actionData = JsonMapper.ToObject<LineGhostActionData>(currentPair.rule.onPreDetect.ToJson());
					var sub = new Context();
					sub.creator = owner;
					sub.data = currentPair;
					sub.data1 = actionData;
					_childState = currentPair.detected.actor.AddState<LineGhostState>(context:sub);
				}
				else if(action.Equals("planeGhost"))
				{
					var actionData = JsonMapper.ToObject<PlaneGhostActionData>(currentPair.rule.onPreDetect.ToJson());
					var sub = new Context();
					sub.creator = owner;
					sub.data = currentPair;
					sub.data1 = actionData;
					_childState = currentPair.detected.actor.AddState<PlaneGhostState>(context:sub);
				}

				data = _curSelect.Value.GetData();
			}
		}

		public override void OnRemove(Context context, out object data)
		{
			base.OnRemove(context);
			if (_link != null)
			{
				_link.RemoveSelf();
			}

			if (_childState != null)
			{
				_childState.RemoveSelf();
			}

			if (!_curSelect.HasValue)
			{
				data = null;
			}
			else
			{
				data = _curSelect.Value.GetData();
			}
			
		}

		/// <summary>
		/// Both getters read _curSelect.Value, so calling them on a state added without a pair
		/// throws InvalidOperationException.
		/// </summary>
		public int GetDetectorId()
		{
			return _curSelect.Value.detector.GetId();
		}

		public int GetDetectedId()
		{
			return _curSelect.Value.detected.GetId();
		}
	}
}
