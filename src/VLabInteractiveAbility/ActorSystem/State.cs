/*
 * Base IState that stores its creation parameters and a removed flag. The actor calls Init, then
 * the out-message OnAdd and OnAddLate; on removal it calls the out-message OnRemove and
 * OnRemoveLate. The out-message and timed overloads forward to the simpler ones, so subclasses
 * usually override OnAdd, OnRemove or OnTick.
 */
using LitJson;

namespace VLabInteractiveAbility.ActorSystem
{
    public abstract class State : IState
    {
        /// <summary>
        /// Actor fills StateCreateParams field by field without new, so it is a struct and Init
        /// keeps its own copy.
        /// </summary>
        private StateCreateParams _createParams;

        public int id => _createParams.id;

        public string name => _createParams.name;
        public IActor creator => _createParams.creator;

        public IActor owner => _createParams.owner;

        public IActorChild childOwner => _createParams.childOwner;

        /// <summary>
        /// Set only by the base OnRemove; an override that skips base.OnRemove leaves the state
        /// looking live to the actor.
        /// </summary>
        private bool removed = false;
        /// <summary>
        /// Always -1, which Actor.OnUpdate treats as never expiring.
        /// </summary>
        public int expiredTime => -1;

        public bool Init(StateCreateParams param)
        {
            _createParams = param;
            // Without config, InitConfig is skipped; if InitConfig throws, Init returns false and
            // the actor rejects the state.
            if (_createParams.config != null)
            {
                try
                {
                    return InitConfig(_createParams.config);
                }
                catch (System.Exception ex)
                {
                    UnityEngine.Debug.LogWarning($"state InitConfig fail, err = {ex.Message}");
                    return false;
                }
            }

            return true;
        }

        public virtual bool InitConfig(JsonData config)
        {
            return true;
        }

        public virtual void OnAdd(Context context)
        {
        }

        public virtual void OnRemove(Context context)
        {
            removed = true;
        }

        public virtual void OnAdd(Context context, out object msg)
        {
            OnAdd(context);
            msg = null;
        }

        public virtual void OnRemove(Context context, out object msg)
        {
            OnRemove(context);
            msg = null;
        }

        public virtual void OnAddLate(Context context)
        {
        }

        public virtual void OnRemoveLate(Context context)
        {
        }

        public virtual void OnTick()
        {
        }

        public virtual void OnTick(float deltaTime)
        {
            OnTick();
        }

        public virtual void OnEvent(string eventName, object eventData)
        {
        }

        /// <summary>
        /// Goes through the owner, so removal is deferred like any other; a second call finds the
        /// state already removed and does nothing.
        /// </summary>
        public void RemoveSelf()
        {
            owner.RemoveState(this, null);
        }

        public bool IsRemoved()
        {
            return removed;
        }
    }
}
