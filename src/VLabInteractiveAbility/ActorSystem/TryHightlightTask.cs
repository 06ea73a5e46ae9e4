/*
 * Gives the actor a HighLightCheckerState unless it is absorbing or already has one, so repeated
 * calls add the state only once.
 */
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
    public class TryHightlightTask : Task
    {
        public override void DoTask(IActor actor, Context context)
        {
            if (actor.HasState("AbsorbState"))
            {
                return;
            }
            if (actor.HasState("HighLightCheckerState"))
            {
                return;
            }
            actor.AddState("HighLightCheckerState");
        }
    }
}
