/*
 * Keeps the context's selected actor as target when added; removal only calls the base State.
 */
using LitJson;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem {
    public class ScoopDownState : State
    {
        private IActor target;

        public override void OnAdd(Context context)
        {
            base.OnAdd(context);
            target = context.select;
        }

        public override void OnRemove(Context context)
        {
            base.OnRemove(context);
        }
    }
}
