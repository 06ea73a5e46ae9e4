/*
 * Contract for a part owned by an actor, identified by an id and a type string, which can add
 * states by generic type, name or numeric id.
 */
using UnityEngine;

namespace VLabInteractiveAbility.ActorSystem
{
    public interface IActorChild
    {
        int GetId();
        IActor GetActor();
        string GetChildType();
        IState AddState<T>(Context context = null) where T : IState;
        IState AddState(string name, Context context = null);
        IState AddState(int id, Context context = null);
    }
}
