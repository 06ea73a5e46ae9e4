/*
 * Base for per-actor abilities; Actor.AddAbility calls Init once to bind the owning actor.
 */
using UnityEngine;

namespace VLabInteractiveAbility.ActorSystem
{
    public class ActorAbility
    {
        private IActor _owner;

        public IActor owner => _owner;

        public GameObject gameObject => _owner.gameObject;
        
        public void Init(IActor actor)
        {
            this._owner = actor;
        }
    }
}
