/*
 * Plays a one-second flip: the owner turns to 180 degrees about x in 0.5 s, turns back in 0.5 s,
 * then removes itself. OnRemove kills the sequence if the state ends early.
 */
using LitJson;
using DG.Tweening;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem {
    public class WipedState : State
    {
        struct ConfigData
        {
            public string resourcePath;
        }

        private ConfigData _config;
        private Sequence seq;

        public override bool InitConfig(JsonData config)
        {
            return true;
        }

        public override void OnAdd(Context context)
        {
            base.OnAdd(context);
            seq = DOTween.Sequence();
            // Both steps target absolute Euler angles, so the flip ends at zero rotation whatever
            // the starting pose.
            seq.Append(owner.transform.DORotate(new Vector3(180, 0, 0), 0.5f));      
            seq.Append(owner.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
            seq.OnComplete(()=> {
                RemoveSelf();
            });
        }

        public override void OnRemove(Context context)
        {
            base.OnRemove(context);
            if (null != seq)
            seq.Kill();
        }
    }
}
