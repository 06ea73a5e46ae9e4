/*
 * Removes itself once about three seconds of frame time have accumulated across its ticks, summed
 * from Time.deltaTime rather than the tick's argument.
 */
using UnityEngine;

namespace VLabInteractiveAbility.ActorSystem
{
    public class DirpHuoState : State
    {
        private float timer = 0.0f;

        public override void OnAdd(Context context)
        {
            base.OnAdd(context);
        }

        public override void OnTick()
        {
            base.OnTick();

            timer += Time.deltaTime;
            if (timer >= 3.0f)
            {
                RemoveSelf();
            }
        }
    }
}
