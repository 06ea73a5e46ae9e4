using VLabInteractiveAbility.ActorSystem;
using UnityEngine;

namespace VLabInteractiveAbility {
    /// <summary>
    /// Bridges a GameObject to its actor; Init must run before Update or OnDestroy, which use
    /// _actor. OnDrawGizmos, which the editor also calls before Init, skips a missing actor.
    /// </summary>
    public class ActorComponent : MonoBehaviour {

        private IActor _actor;

        public IActor actor {
            get {
                return _actor;
            }
        }

        void Awake() {
        }

        void Update() {
            actor.OnUpdate(Time.deltaTime);
        }

        void FixedUpdate() {
        }

        void OnDestroy() {
            _actor.RemoveAllState();
        }

        void OnDrawGizmos() {
            _actor?.EmitStateEvent("OnDrawGizmos", null);
        }

        public void Init() {
            _actor = new Actor(gameObject);

            _actor.RegisterEvent(ActorEvent.CLEAR_ALL_STATUS, msg => {
                _actor.RemoveAllState();
            });

            _actor.RegisterEvent(ActorEvent.FORBID_DETECT_EVENT, msg => {
                OnForbidStateEvent(msg);
            });

            _actor.RegisterEvent(ActorEvent.FORBID_DETECTED_EVENT, msg => {
                OnForbidedStateEvent(msg);
            });

        }

        private void OnForbidStateEvent(object b)
        {
            if (b is bool)
            {
                if ((bool)b)
                {
                    // Ensures at most one ForbidDetectState; payloads that are not bool are
                    // ignored.
                    if (!_actor.HasState<ForbidDetectState>())
                    {
                        _actor.AddState<ForbidDetectState>();
                    }
                }
                else
                {
                    _actor.RemoveState<ForbidDetectState>();
                }
            }
        }

        private void OnForbidedStateEvent(object b)
        {
            if (b is bool)
            {
                if ((bool)b)
                {
                    if (!_actor.HasState<ForbidDetectedState>())
                    {
                        _actor.AddState<ForbidDetectedState>();
                    }
                }
                else
                {
                    _actor.RemoveState<ForbidDetectedState>();
                }
            }
        }

        /// <summary>
        /// Adds an interaction point of the given type on the child at path and registers it
        /// with the actor; false when no such child exists.
        /// </summary>
        public bool AddChild(string path, string type = "") {
            Transform child = transform.Find(path);
            if (!child) {
                return false;
            }
            ActorPoint actorPoint = child.gameObject.AddComponent<ActorPoint>();
            actorPoint.actor = _actor;
            actorPoint.type = type;
            actorPoint.maxJointCount = 1;
            actorPoint.isRoot = child == transform;
            _actor.AddActorChild(actorPoint);
            return true;
        }
    }
}
