/*
 * Sets up an object's interactions from a JSON config whose path is an actor attribute. Each
 * configured child path gets an ActorPoint registered with the actor and the PointManager, and
 * rules and stir entries go to their managers. Master-controller move begin and end on the points,
 * or on the object itself when no point is root, start detection over own and linked points and
 * then try an interaction. Touchpad presses try touch actions. JSON events let script drive direct
 * interactions, state removal, rule and point enabling, and joint constraint limits.
 */
using LitJson;
using SRInputInteractiveLib;
using SRInputPerformanceLib;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using VLabInteractiveAbility.ActorSystem;

namespace VLabInteractiveAbility {
	[ActorComponent]
	public class UnionInteractComponent : MonoBehaviour {

		private ActorComponent _actorCom;
		private LabObjectInteractConfigData _config;

		/// <summary>
		/// ActorComponent.Init must have run before this Awake; InitConfig comes before
		/// InitSRInput, which reads the points it adds.
		/// </summary>
		private void Awake() {
			_actorCom = GetComponent<ActorComponent>();
			InitConfig();
			InitSRInput();
			InitEvent();
		}

		private void InitConfig() {
			string strConfigPath = _actorCom.actor.GetAttrAsString(ActorAttr.INTERACT_CONFIG_PATH);
			// A missing file or bad JSON is logged and ends setup here, so no points, rules, stir
			// entries or LUA_OBJECT_ID are added.
			try {
				string strText = File.ReadAllText(strConfigPath);
				_config = JsonMapper.ToObject<LabObjectInteractConfigData>(strText);
			} catch (System.Exception e) {
				Debug.LogError("InteractComponent, parse InteractConfigData fail, err = " + e.Message);
				return;
			}

			if (_config.points != null) {
				for (int i = 0; i < _config.points.Length; ++i) {
					InteractPointData pointData = _config.points[i];
					Transform child = transform.Find(pointData.path);
					// A path with no matching child is logged and skipped; the remaining points
					// are still made.
					if (!child) {
						Debug.LogWarning("InteractComponent, no found child, path = " + pointData.path);
						continue;
					}
					ActorPoint actorPoint = child.gameObject.AddComponent<ActorPoint>();
					actorPoint.actor = _actorCom.actor;
					actorPoint.type = pointData.type;
					// At least 1: a configured 0 or -2 becomes 1, while 3 stays 3.
					actorPoint.maxJointCount = Mathf.Max(pointData.maxJointCount, 1);
					// Marks a point placed on this GameObject itself; InitSRInput then gives the
					// object no separate move listener.
					if (actorPoint.gameObject.GetInstanceID() == gameObject.GetInstanceID()) {
						actorPoint.isRoot = true;
					}

					// Registered under labId; OnDestroy removes it with the same labId.
					InteractAbilitySystem.Manager<PointManager>().Add(_config.labId, actorPoint);
					_actorCom.actor.AddActorChild(actorPoint);
				}
			}

			if (_config.rules != null) {
				for (int i = 0; i < _config.rules.Length; ++i) {
					InteractAbilitySystem.Manager<RuleManager>().AddRule(_config.rules[i]);
				}
			}

			if (_config.stir != null) {
				for (int i = 0; i < _config.stir.Length; ++i) {
					InteractAbilitySystem.Manager<StirManager>().AddStir(_config.stir[i], _config.labId);
				}
			}

			_actorCom.actor.SetAttr(ActorAttr.LUA_OBJECT_ID, _config.labId);
		}

		private void InitSRInput() {
			// Fetched once and captured by every input handler below.
			ActorPoint[] actorPoints = _actorCom.actor.GetActorChilds<ActorPoint>();
			bool hasRoot = false;
			foreach (var actorPoint in actorPoints) {
				if (actorPoint.isRoot) {
					hasRoot = true;
				}
				// Each point with a move component listens to the master controller only and
				// reports itself as the moved point; points without one get no listener.
				var moveCom = SRPerformanceFacade.GetPerformance<ISRMoveComponent>(actorPoint.gameObject);
				if (null != moveCom) {
					moveCom.SetSupport(SupportDevice.MasterControlOnly);
					moveCom.SetCallBack("mastercontrol0",
					info => {
						if (info.m_strType == "BeginMove") {
							OnBeginDrag(actorPoint, actorPoints);
						} else if (info.m_strType == "EndMove") {
							OnEndDrag(actorPoint, actorPoints);
						}
					});
				}
			}
			// With no root point, the object itself listens and reports a null moved point, so
			// dragging its body still starts detection.
			if (!hasRoot) {
				var moveCom = SRPerformanceFacade.GetPerformance<ISRMoveComponent>(gameObject);
				if (null != moveCom) {
					moveCom.SetSupport(SupportDevice.MasterControlOnly);
					moveCom.SetCallBack("mastercontrol0",
					info => {
						if (info.m_strType == "BeginMove") {
							OnBeginDrag(null, actorPoints);	
						} else if (info.m_strType == "EndMove") {
							OnEndDrag(null, actorPoints);
						}
					});
				}
			}

			HashSet<string> axisKeySet = new HashSet<string>();
			axisKeySet.Add("touchpad");

			// Touchpad presses are subscribed globally, so every instance receives every press;
			// the input library keeps the listener after this object is destroyed, so it is
			// ignored then.
			SRPerformanceFacade.AddAxisKeyClick(axisKeySet, info => {
				if (!this) {
					return;
				}
				// KeysDown tries a touch action, KeysUp only emits OnTouchUp, and KeysContinue is
				// ignored.
				if (info.m_strType == "KeysDown") {
					OnTouchDown(null, actorPoints);
				} else if (info.m_strType == "KeysUp") {
					OnTouchUp(null, actorPoints);
				} else if (info.m_strType == "KeysContinue") {
				}
			}, 0f);
		}

		private void InitEvent() {
			// Expects selfGuid, selfType, targetGuid and targetType string fields.
			_actorCom.actor.RegisterJsonEvent(ActorEvent.UNION_DIRECT_INTERACT, jsonData => {
				string selfGuid = jsonData["selfGuid"].AsString;
				string selfType = jsonData["selfType"].AsString;
				string targetGuid = jsonData["targetGuid"].AsString;
				string targetType = jsonData["targetType"].AsString;
				DirectInteract(selfGuid, selfType, targetGuid, targetType);
			});

			_actorCom.actor.RegisterJsonEvent(ActorEvent.UNION_CLEAR_STATE, jsonData => {
				string stateName = jsonData["stateName"].AsString;
				// Removes every state whose class simple name exactly equals stateName,
				// case-sensitively.
				_actorCom.actor.RemoveState(state => state.GetType().Name.Equals(stateName));
			});

			_actorCom.actor.RegisterJsonEvent(ActorEvent.UNION_CLEAR_JOINT_STATE, jsonData => {
				string pointType = jsonData["pointType"].AsString;
				// Removes only jointed or joint states owned by a point of the given type; states
				// without a point owner are kept.
				_actorCom.actor.RemoveState(state =>
				{
					if (state.childOwner != null && state.childOwner.GetChildType() == pointType)
					{
						if (state is IJointedState
							|| state is IJointState)
						{
							return true;
						}
					}
					return false;
				});
			});

			_actorCom.actor.RegisterJsonEvent(ActorEvent.UNION_ENABLE_RULE, jsonData => {
				string selfLabId = jsonData["selfLabId"].AsString;
				string selfType = jsonData["selfPointType"].AsString;
				string targetLabId = jsonData["targetLabId"].AsString;
				string targetType = jsonData["targetPointType"].AsString;
				bool flag = jsonData["flag"].AsBool;
				// The events carry an enable flag while the helpers take forbid, hence the
				// negation: flag true lifts the ban, false imposes it.
				ActorExtension.ForbidRule(_actorCom.actor, selfLabId, selfType, targetLabId, targetType, !flag);
			});

			_actorCom.actor.RegisterJsonEvent(ActorEvent.UNION_ENABLE_POINT, jsonData => {
				string pointType = jsonData["pointType"].AsString;
				bool flag = jsonData["flag"].AsBool;
				ActorExtension.ForbidPoint(_actorCom.actor, pointType, !flag);
			});

			_actorCom.actor.RegisterJsonEvent(ActorEvent.UNION_ENABLE_POINT_ACTION_ON_DETECT, jsonData => {
				string pointType = jsonData["pointType"].AsString;
				string action = jsonData["action"].AsString;
				bool flag = jsonData["flag"].AsBool;
				ActorExtension.ForbidPointDetect(_actorCom.actor, pointType, action, !flag);
			});

			_actorCom.actor.RegisterJsonEvent(ActorEvent.UNION_ENABLE_POINT_ACTION_ON_DETECTED, jsonData => {
				string pointType = jsonData["pointType"].AsString;
				string action = jsonData["action"].AsString;
				bool flag = jsonData["flag"].AsBool;
				ActorExtension.ForbidPointDetected(_actorCom.actor, pointType, action, !flag);
			});

			_actorCom.actor.RegisterJsonEvent(ActorEvent.LINE_CONSTRAINT_LIMIT, jsonData => {
				// Type names the point. If it holds a LineJointedState, each value of
				// constraintLimit is parsed as a float in the order the JSON object enumerates
				// them, so {"a":0.5,"b":2} gives [0.5, 2].
				var type = jsonData["Type"].AsString;
				if (type == null)
				{
					Debug.LogError("Error :type is null");
					return;
				}
				
				var point = _actorCom.actor.GetActorChild(type) as ActorPoint;
				LineJointedState lineJointed = point.GetState<LineJointedState>() as LineJointedState;
				if (lineJointed != null)
				{
					var constraintLimitData = jsonData["constraintLimit"].Inst_object;
					float[] limitData = new float[constraintLimitData.Count];
					int i = 0;
					foreach (JsonData data in constraintLimitData.Values)
					{
						limitData[i] = Single.Parse(data.ToString());
						++i;
					}
					lineJointed.SetLineConstraintLimit(limitData);
				}
			});

			_actorCom.actor.RegisterJsonEvent(ActorEvent.PLANE_CONSTRAINT_LIMIT, jsonData => {
				// Same parsing as the line constraint handler, applied to the point's
				// PlaneJointedState.
				var type = jsonData["Type"].AsString;
				if (type == null)
				{
					Debug.LogError("Error :type is null");
					return;
				}

				var point = _actorCom.actor.GetActorChild(type) as ActorPoint;
				PlaneJointedState planeJointed = point.GetState<PlaneJointedState>() as PlaneJointedState;
				if (planeJointed != null)
				{
					var constraintLimitData = jsonData["constraintLimit"].Inst_object;
					float[] limitData = new float[constraintLimitData.Count];
					int i = 0;
					foreach (JsonData data in constraintLimitData.Values)
					{
						limitData[i] = Single.Parse(data.ToString());
						++i;
					}
					planeJointed.SetLineConstraintLimit(limitData);
				}
			});
		}

		void OnDestroy() {
			// Unregisters each of the actor's points from the PointManager under the config's
			// labId.
			ActorPoint[] actorPoints = _actorCom.actor.GetActorChilds<ActorPoint>();
			foreach (var actorPoint in actorPoints) {
				InteractAbilitySystem.Manager<PointManager>().Remove(_config.labId, actorPoint);
			}
		}

		public void OnBeginDrag(ActorPoint movePoint, ActorPoint[] points) {

			// States receive the moved point, or null when the object itself was grabbed.
			_actorCom.actor.EmitStateEvent("OnBeginDrag", movePoint);

			// Candidates are this actor's points plus those of every linked actor, handed to the
			// pre-detector state as context data; e.g. 2 own points and one linked actor with 3
			// give 5.
			List<ActorPoint> actorPoints = new List<ActorPoint>(points);
			IActor[] acts = _actorCom.actor.GetLinkActors();
			foreach (var act in acts) {
				actorPoints.AddRange(act.GetActorChilds<ActorPoint>());
			}

			Context context = new Context();
			context.data = actorPoints.ToArray();
			_actorCom.actor.AddState(StateId.PRE_DETECTOR_STATE, context);
		}

		public void OnEndDrag(ActorPoint movePoint, ActorPoint[] points) {
			_actorCom.actor.EmitStateEvent("OnEndDrag", movePoint);

			Context context = new Context();

			// One Context instance goes first to the removal of PreDetectorState and then to
			// TryInteractActionTask.
			_actorCom.actor.RemoveState<PreDetectorState>(context);

			_actorCom.actor.DoTask(new TryInteractActionTask(), context);
		}

		public void OnTouchDown(ActorPoint movePoint, ActorPoint[] points) {
			_actorCom.actor.EmitStateEvent("OnTouchDown", movePoint);
			Context context = new Context();
			// Touch down runs the touch task with an empty context; OnTouchUp only emits its
			// event.
			_actorCom.actor.DoTask(new TryInteractTouchActionTask(), context);
		}

		public void OnTouchUp(ActorPoint movePoint, ActorPoint[] points) {
			_actorCom.actor.EmitStateEvent("OnTouchUp", movePoint);
		}

		private void DirectInteract(string selfGuid, string selfType, string targetGuid, string targetType) {
			// Both actors are resolved by guid and their points by type; any miss logs a warning
			// and stops.
			IActor selfActor = InteractAbilitySystem.GetActorByGuId(selfGuid);
			IActor targetActor = InteractAbilitySystem.GetActorByGuId(targetGuid);
			if (selfActor == null || targetActor == null) {
				Debug.LogWarning("no found selfActor or targetActor ");
				return;
			}

			ActorPoint selfPoint = selfActor.GetActorChild(selfType) as ActorPoint;
			ActorPoint targetPoint = targetActor.GetActorChild(targetType) as ActorPoint;
			if (null == selfPoint || null == targetPoint) {
				Debug.LogWarning("no found selfPoint or targetPoint ");
				return;
			}

			ActorPoint.Pair? pair = ActorMap.CreatePair(selfPoint, targetPoint);
			if (!pair.HasValue) {
				Debug.LogWarning("CreatePair fail, please check the rules");
				return;
			}

			Context context = new Context();
			// The pair goes into context.data boxed as a Pair, and the task runs on this
			// component's actor, which need not be selfActor.
			context.data = pair;
			_actorCom.actor.DoTask(new TryInteractActionTask(), context);
		}
	}
}
