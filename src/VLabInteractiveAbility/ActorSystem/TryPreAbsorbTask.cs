/*
 * Gives the actor a DROPPERED_PREABSORB_STATE and hands it the preAbsorb table passed to the
 * constructor.
 */
using System.Collections.Generic;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
    public class TryPreAbsorbTask : Task
    {

        private Dictionary<string, PreData> preAbsorb = new Dictionary<string, PreData>();
        public TryPreAbsorbTask(Dictionary<string, PreData> preAbsorb)
        {
            this.preAbsorb = preAbsorb;
        }

        public override void DoTask(IActor actor, Context context)
        {
            // AddState runs on every call, with no check for an existing state.
            var state = actor.AddState(StateId.DROPPERED_PREABSORB_STATE) as PreAbsorbState;
            state.InitPreAbsorb(preAbsorb);
        }
    }
}
