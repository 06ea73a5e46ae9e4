/*
 * Works like the line-constrained ghost, but lets the ghost follow the manipulator across a plane
 * of the detected actor. OnAdd expects an ActorPoint pair in context.data and PlaneGhostActionData
 * in context.data1. CreateGhost builds the ghost under the detector's modelPath child and sets its
 * rotation. AdjustGhost, run on creation and on every tick, clamps two local coordinates.
 */
using System.Linq;
using UnityEngine;
using LitJson;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
	internal partial class PlaneGhostState : State
	{
		ActorPoint.Pair? _current;
		PlaneGhostActionData _actionData;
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
				_actionData = (PlaneGhostActionData) context.data1;
				CreateGhost();
			}
		}

		public override void OnRemove(Context context)
		{
			base.OnRemove(context);
			// A ghost can only exist when a pair was supplied, so without one there is nothing to
			// destroy.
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
			// Converting to the detected actor's local space makes the min and max limits into
			// per-axis bounds in that frame.
			var localPosition = facedActor.transform.InverseTransformPoint(manipulator.transform.position);
			var adjustPosition = _actionData.GetAdjustPosition();

			var axis = _actionData.GetPlaneAxis();
			var min = _actionData.GetMinLimit();
			var max = _actionData.GetMaxLimit();
			// Both orderings of a plane name clamp the same two components, each to its own min
			// and max, and the third keeps its adjust value. For XY with min (-0.1, -0.1, 0) and
			// max (0.1, 0.1, 0), a local (0.3, 0.05, 0.2) gives x 0.1 and y 0.05.
			switch (axis)
			{
				case JointPlane.XY:
				case JointPlane.YX:
					adjustPosition.x = Mathf.Min(Mathf.Max(localPosition.x, min.x), max.x);
					adjustPosition.y = Mathf.Min(Mathf.Max(localPosition.y, min.y), max.y);
					break;
				case JointPlane.XZ:
				case JointPlane.ZX:
					adjustPosition.x = Mathf.Min(Mathf.Max(localPosition.x, min.x), max.x);
					adjustPosition.z = Mathf.Min(Mathf.Max(localPosition.z, min.z), max.z);
					break;
				case JointPlane.ZY:
				case JointPlane.YZ:
					adjustPosition.z = Mathf.Min(Mathf.Max(localPosition.z, min.z), max.z);
					adjustPosition.y = Mathf.Min(Mathf.Max(localPosition.y, min.y), max.y);
					break;
			}

			_ghost.transform.localPosition = adjustPosition;
		}
	}
}
