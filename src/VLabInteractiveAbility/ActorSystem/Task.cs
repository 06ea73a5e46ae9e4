namespace VLabInteractiveAbility.ActorSystem
{
    /// <summary>
    /// Tasks are checked with Init before DoTask runs; the default accepts every actor.
    /// </summary>
    public abstract class Task : ITask
    {
        /// <summary>
        /// Execute task
        /// Can do any thing
        /// </summary>
        /// <param name="actor"></param>
        public abstract void DoTask(IActor actor,Context context);

        public virtual bool Init(IActor actor)
        {
            return true;
        }
    }
}
