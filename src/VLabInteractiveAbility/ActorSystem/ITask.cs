/*
 * Work run for an actor: Init reports readiness, and DoTask executes it with a context.
 */
namespace VLabInteractiveAbility.ActorSystem
{
    public interface ITask
    {
        bool Init(IActor actor);
        void DoTask(IActor actor, Context context);
    }
}
