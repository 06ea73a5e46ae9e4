/*
 * While added, places the state chosen by pourStateId on the selected target, with this owner as
 * creator and this state as link, and removes that linked state when it ends. The state ends
 * itself once the owner's position differs from the one recorded in OnAddLate, or when a drag
 * begins.
 */
using System;
using UnityEngine;
using LitJson;

namespace VLabInteractiveAbility.ActorSystem
{
    /// <summary>
    /// 吸收液体的动画
    /// </summary>
    public class PourAbsorbState : State
    {
        struct Config
        {
            public int pourStateId;
        }

        IState link;
        private Vector3 originPos;

        private Config _config;

        public override bool InitConfig(JsonData config)
        {
            _config.pourStateId = config["pourStateId"].AsInt;
            return true;
        }

        public override void OnAdd(Context context)
        {
            base.OnAdd(context);
            IActor target = context.select;
            context.creator = owner;
            context.link = this;
            this.link = target.AddState(this._config.pourStateId, context);
        }

        public override void OnAddLate(Context context)
        {
            base.OnAddLate(context);
            this.originPos = owner.transform.position;
        }

        public override void OnTick()
        {
            base.OnTick();
            // Unity's Vector3 comparison is approximate, so drift below its tolerance does not end
            // the state.
            if(this.originPos != owner.transform.position)
            {
                this.RemoveSelf();
            }
        }

        public override void OnRemove(Context context)
        {
            base.OnRemove(context);
            if (this.link != null)
            {
                this.link.RemoveSelf();
            }
        }

        public override void OnEvent(string eventName, object eventData)
        {
            if (eventName.Equals("OnBeginDrag"))
            {
                this.RemoveSelf();
            }
        }
    }
}
