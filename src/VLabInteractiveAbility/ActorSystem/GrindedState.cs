/*
 * Adds nothing over State; GrindAnimState adds it to the ground actor at grind start and removes
 * it on completion.
 */
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
	public class GrindedState : State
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
