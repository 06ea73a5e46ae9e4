/*
 * Marks a target being washed. It records the washer as target and the WashState as link, and
 * removing this state also removes that linked state.
 */
using LitJson;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem {
    public class WashedState : State
    {
        private IActor target;
        private IState link;

        public override void OnAdd(Context context)
        {
            base.OnAdd(context);
            target = context.creator;
            link = context.link;
        }

        public override void OnRemove(Context context)
        {
            base.OnRemove(context);

            if(link != null)
            {
                link.RemoveSelf();
            }
        }
    }
}
