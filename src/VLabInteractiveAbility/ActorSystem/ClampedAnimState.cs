/*
 * Holds the state passed as context.link and removes it, through that state's own owner, whenever
 * this state is removed.
 */
namespace VLabInteractiveAbility.ActorSystem
{
    public class ClampedAnimState : State
    {
        private IState link;

        public override void OnAdd(Context context)
        {
            base.OnAdd(context);
            link = context.link;
        }

        public override void OnRemove(Context context)
        {
            base.OnRemove(context);
            if (link != null)
            {
                link.RemoveSelf();
            }
        }
    }
}
