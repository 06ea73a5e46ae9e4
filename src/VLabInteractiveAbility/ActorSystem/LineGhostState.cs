/*
 * Shows a ghost copy of a model from the detecting actor, slid along one axis of the detected
 * actor. OnAdd takes the ActorPoint pair from context.data and LineGhostActionData from
 * context.data1. CreateGhost builds the ghost from the child at modelPath, and every tick
 * AdjustGhost repositions it from the manipulator's position.
 */
using System;
using System.Linq;
using UnityEngine;
using LitJson;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
	internal partial class LineGhostState : State
	{
		ActorPoint.Pair? _current;
		LineGhostActionData _actionData;
		GhostComponent _ghost;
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
				Debug.LogWarning("GhostState, no found ActorPoint.Pair");
				RemoveSelf();
			}
			else
			{
				// This is a direct cast, so data1 must hold LineGhostActionData; PreDetectedState
				// supplies it for the "lineGhost" action.
				_actionData = (LineGhostActionData) context.data1;
				CreateGhost();
			}
		}

		public override void OnRemove(Context context)
		{
			base.OnRemove(context);
			if (!_current.HasValue)
			{
			}
			else
			{
				if (_ghost)
				{
					GameObject.Destroy(_ghost.gameObject);
				}
			}
		}

		public override void OnTick()
		{
			AdjustGhost();
		}

		void CreateGhost()
		{
			var current = _current.Value;
			var manipulator = current.detector.actor;
			var facedActor = current.detected;

			var parentTran = manipulator.transform.Find(_actionData.modelPath);
			if (null == parentTran)
			{
				Debug.LogWarning("CreateGhost no found child, path = " + _actionData.modelPath);
				return;
			}

			_ghost = GhostComponent.Create(parentTran, facedActor.transform);

			var adjustRotation = _actionData.GetAdjustRotation();
			_ghost.transform.rotation = facedActor.transform.rotation * adjustRotation;

			AdjustGhost();
		}

		void AdjustGhost()
		{
			if (!_ghost)
			{
				return;
			}

			var current = _current.Value;
			var manipulator = current.detector.actor;
			var facedActor = current.detected;
			// The manipulator is measured in the detected actor's local space, so the limits apply
			// along that actor's own axes.
			var localPosition = facedActor.transform.InverseTransformPoint(manipulator.transform.position);
			var adjustPosition = _actionData.GetAdjustPosition();

			var axis = _actionData.constraintAxis.ToLower();
			var min = _actionData.constraintLimit[0];
			var max = _actionData.constraintLimit[1];
			// Only the named axis follows the manipulator, clamped to constraintLimit; with limits
			// [-0.1, 0.1], a local x of 0.25 gives 0.1. Any other axis name leaves the ghost at
			// the adjust position.
			switch (axis)
			{
				case "x":
					adjustPosition.x = Mathf.Min(Mathf.Max(localPosition.x,min),max);
					break;
				case "y":
					adjustPosition.y = Mathf.Min(Mathf.Max(localPosition.y, min),max);
					break;
				case "z":
					adjustPosition.z = Mathf.Min(Mathf.Max(localPosition.z, min),max);
					break;
			}

			
			
			_ghost.transform.localPosition = adjustPosition;
		}
	}
}
