/*
 * Adds nothing over State; GrindAnimState removes it by name from the pestle when grinding ends.
 */
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
	public class GrindState : State
    {
		public override void OnAdd(Context context)
		{
			base.OnAdd(context);
		}

		public override void OnRemove(Context context)
		{
			base.OnRemove(context);
		}
	}
}
