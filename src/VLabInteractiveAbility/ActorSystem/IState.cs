/*
 * Lifecycle contract for a state attached to an actor. Init receives StateCreateParams; then come
 * paired OnAdd/OnAddLate and OnRemove/OnRemoveLate hooks, OnTick with a time delta, and named
 * events. The out overloads let adding or removing hand back a message object.
 */
using LitJson;

namespace VLabInteractiveAbility.ActorSystem
{
    public interface IState
    {
        int id { get; }//状态Id
        string name { get; }
        /// <summary>
        /// 状态效果的作用者
        /// </summary>
        IActor owner { get; }
        /// <summary>
        /// 状态战斗数值传入者
        /// </summary>
        IActorChild childOwner { get; }
        IActor creator { get; }
        int expiredTime { get; }

        bool Init(StateCreateParams param);
        void OnAdd(Context context);
        void OnAdd(Context context, out object msg);
        void OnAddLate(Context context);
        void OnRemove(Context context);
        void OnRemove(Context context, out object msg);
        void OnRemoveLate(Context context);
        void OnTick(float deltaTime);
        void OnEvent(string eventName, object eventData);
        void RemoveSelf();
        bool IsRemoved();
    }
}
