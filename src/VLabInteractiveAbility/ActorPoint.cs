/*
 * An interaction point of an actor, living on one of its child GameObjects. Both AddState
 * overloads get a state instance from ActorManager and fill StateCreateParams: the creator comes
 * from the context, or is the point's actor when no context is given, the actor is owner and this
 * point is child owner. They then hand the state to the actor and return null on any failure. The
 * nested Pair joins a detector and a detected point under a rule and flattens them into Data.
 */
using System;
using UnityEngine;
using VLabInteractiveAbility.ActorSystem;
using LitJson;

namespace VLabInteractiveAbility {
    public class ActorPoint : MonoBehaviour, IActorChild {
        /// <summary>
        /// Set right after AddComponent by the shown callers; every method here reads it.
        /// </summary>
        public IActor actor;
        public string type;
        public int maxJointCount;
        public bool isRoot;

        public IActor GetActor() {
            return actor;
        }

        public int GetId() {
            // Instance ID of this component, not of its GameObject; Pair.Equals compares by it.
            return GetInstanceID();
        }

        public string GetChildType() {
            return type;
        }

        /// <summary>
        /// Looks the state up by the type's simple name, so AddState&lt;ForbidDetectState&gt;()
        /// requests "ForbidDetectState".
        /// </summary>
        public IState AddState<T>(Context context = null) where T : IState {
            return AddState(typeof(T).Name, context);
        }

        public IState AddState(string name, Context context = null) {
            if(context == null) {
                context = new Context();
                context.creator = actor;
            }
            IState state;
            StateCreateParams stateCreateParams;
            // An exception or a null instance both return null; only the exception is logged.
            try {
                state = ActorManager.Instance.CreateState(name);
                if(state == null) {
                    return null;
                }
            } catch(Exception e) {
                Debug.LogWarning("AddState fail, name = " + name + ", err = " + e.Message);
                return null;
            }
            // StateCreateParams is a struct that must be fully assigned before it is passed; a
            // state made by name has id 0 and no config.
            stateCreateParams.creator = context.creator;
            stateCreateParams.owner = actor;
            stateCreateParams.childOwner = this;
            stateCreateParams.name = name;
            stateCreateParams.id = 0;
            stateCreateParams.config = null;
            if(!actor.AddState(state, stateCreateParams, context)) {
                return null;
            }
            return state;
        }

        public IState AddState(int id, Context context = null) {
            if(context == null) {
                context = new Context();
                context.creator = actor;
            }
            IState state;
            JsonData config;
            string name;

            try {
                // The config entry supplies the class name; a missing entry or a null instance
                // logs and returns null, as does any exception from the lookups.
                config = ActorManager.Instance.GetStateConfig(id);
                if(config == null) {
                    Debug.LogWarning("AddState fail, no found the config, id = " + id);
                    return null;
                }
                name = config["className"].AsString;
                state = ActorManager.Instance.CreateState(name);
                if(state == null) {
                    Debug.LogWarning("AddState fail, get state instance fail, id = " + id);
                    return null;
                }
            } catch(Exception e) {
                Debug.LogWarning("AddState fail, id = " + id + ", err = " + e.Message);
                return null;
            }
            StateCreateParams stateCreateParams;
            stateCreateParams.creator = context.creator;
            stateCreateParams.owner = actor;
            stateCreateParams.childOwner = this;
            stateCreateParams.name = name;
            stateCreateParams.id = id;
            stateCreateParams.config = config;
            if(!actor.AddState(state, stateCreateParams, context)) {
                return null;
            }
            return state;
        }

        /// <summary>
        /// Forbid checks are keyed by type on the actor, so all of an actor's points of one type
        /// answer alike.
        /// </summary>
        public bool IsForbid() {
            return actor.IsPointForbid(type);
        }

        public bool IsForbidDetect(string action) {
            return actor.IsPointForbidDetect(type, action);
        }

        public bool IsForbidDetected(string action) {
            return actor.IsPointForbidDetected(type, action);
        }

        public struct Pair {
            public ActorPoint detector;
            public ActorPoint detected;
            public InteractRuleData rule;

            public float GetWeight() {
                return 1f;
            }
            /// <summary>
            /// Order-sensitive: (A, B) does not equal (B, A).
            /// </summary>
            public bool Equals(ref Pair other) {
                if(detector.GetId() == other.detector.GetId() && detected.GetId() == other.detected.GetId()) {
                    return true;
                }
                return false;
            }
            public Data GetData(bool inverse = false) {
                // Inverse swaps only this copy, leaving the pair unchanged: for detector A and
                // detected B, GetData(true) reports B as detector and A as target.
                Pair pPair = this;
                if(inverse) {
                    pPair.Inverse();
                }
                Data data;
                data.detectorGuid = pPair.detector.actor.GetLuaUid();
                data.detectorLabId = pPair.detector.actor.GetLuaId();
                data.detectorPointType = pPair.detector.type;
                data.targetGuid = pPair.detected.actor.GetLuaUid();
                data.targetLabId = pPair.detected.actor.GetLuaId();
                data.targetPointType = pPair.detected.type;
                // The action comes from the rule, which Inverse leaves in place.
                data.action = rule.GetAction();
                return data;
            }
            public void Inverse() {
                ActorPoint temp = detector;
                detector = detected;
                detected = temp;
            }
            public struct Data {
                public string detectorGuid;
                public string detectorLabId;
                public string detectorPointType;
                public string targetGuid;
                public string targetLabId;
                public string targetPointType;
                public string action;
            }
        }
    }
}
