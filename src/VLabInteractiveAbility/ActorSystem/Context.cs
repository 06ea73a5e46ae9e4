/*
 * Bundle of optional values passed to state and task hooks; actors create one with themselves as
 * creator when none is passed.
 */
namespace VLabInteractiveAbility.ActorSystem
{
    public class Context
    {
        public IActor creator;
        public IActor select;
        public IState link;
        public IActorChild selectChild1;
        public IActorChild selectChild2;
        public object data;
        public object data1;
    }
}
