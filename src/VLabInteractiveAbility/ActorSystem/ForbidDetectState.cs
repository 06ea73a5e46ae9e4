/*
 * Declares an empty State subtype with no added behaviour or data.
 */
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
	public class ForbidDetectState:State
	{
	}
}
