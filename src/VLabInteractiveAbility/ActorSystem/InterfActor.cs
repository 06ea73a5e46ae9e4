/*
 * Actor contract for scene entities. An actor wraps a GameObject and exposes abilities, linked
 * actors, child parts, tags, loosely typed attributes, tasks, states and named events.
 * StateCreateParams carries what a state receives in Init: name, creator, owner, optional child
 * owner, numeric id and JSON config. States are added by name, id or a prebuilt instance and
 * removed by name, id, instance or filter. SetStateCallBack registers observers for adds and
 * removes, which also receive an extra object argument.
 */
using Autofac;
using LitJson;
using System;
using UnityEngine;

namespace VLabInteractiveAbility.ActorSystem
{
    public struct StateCreateParams
    {
        public string name;
        public IActor creator;
        public IActor owner;
        public IActorChild childOwner;
        public int id;
        /// <summary>
        /// LitJson configuration, passed to the state's Init together with the rest of this struct.
        /// </summary>
        public JsonData config;
    }

    public interface IActor
    {
        GameObject gameObject { get; }
        Transform transform { get; }
        int GetId();

        bool Equals(IActor other);

        /// <summary>
        /// The new() constraint lets the actor construct the ability itself.
        /// </summary>
        T AddAbility<T>() where T : ActorAbility, new();

        T GetAbility<T>() where T : ActorAbility;


        /// <summary>
        /// Limited to MonoBehaviour types, a narrower constraint than Unity's own GetComponent.
        /// </summary>
        T GetComponent<T>() where T : MonoBehaviour;
        T GetComponentInChildren<T>() where T : MonoBehaviour;

        //关联物的增删改查
        void AddLinkActor(IActor linkActor);
        void RemoveLinkActor(IActor linkActor);
        IActor[] GetLinkActors();

        //子物体的增删改查
        void AddActorChild(IActorChild actorChild);
        /// <summary>
        /// child本身有type字段 不用传类型给Actor
        /// </summary>
        /// <param name="actorChild"></param>
        void RemoveActorChild(IActorChild actorChild);
        /// <summary>
        /// Looked up by the type string that IActorChild.GetChildType returns, matching the note on
        /// RemoveActorChild.
        /// </summary>
        IActorChild GetActorChild(string type);
        IActorChild[] GetActorChilds();
        T[] GetActorChilds<T>() where T : class;

        //tag的增删改查
        void AddTag(string tag);
        bool HasTag(string tag);
        void RemoveTag(string tag);

        //attr的增删改查
        //insert\modify\remove\get few attrs
        bool HasAttr(string attr);
        bool SetAttr(string attr, object val);
        object GetAttr(string attr);
        /// <summary>
        /// Typed forms of GetAttr for int, string, float and bool values.
        /// </summary>
        int GetAttrAsInt(string attr);
        string GetAttrAsString(string attr);
        float GetAttrAsFloat(string attr);
        bool GetAttrAsBool(string attr);
        /// <summary>
        /// Resolve an attribute to a scene Transform or GameObject instead of a plain value.
        /// </summary>
        Transform GetTransformByAttr(string attr);
        GameObject GetGameObjectByAttr(string attr);

        //Actor能力
        bool DoTask(ITask task, Context context = null);

        //状态的增删改查
        int CountState(Func<IState, bool> filter);
        int CountState<T>() where T : IState;

        IState GetState<T>() where T : IState;
        IState GetState(string name);
        IState GetState(int id);

        IState GetState(Func<IState, bool> filter);
        IState AddState(string name, Context context = null);
        IState AddState(int id, Context context = null);
        /// <summary>
        /// Adds an instance the caller built, with the parameters for its Init; the bool reports
        /// whether it was added.
        /// </summary>
        bool AddState(IState state, StateCreateParams createParams, Context context);

        bool RemoveState(string name, Context context = null);
        bool RemoveState(int id, Context context = null);
        bool RemoveState(Func<IState, bool> filter, Context context = null);
        bool RemoveState(IState state, Context context = null);
        /// <summary>
        /// Unlike the other removals, this takes no context.
        /// </summary>
        void RemoveAllState();

        bool HasState(string name);
        bool HasState(int id);

        bool HasState(Func<IState, bool> filter);

        //包括了Add和Remove输出补丁的函数
        void SetStateCallBack(Action<IActor, IState, object> onAdd, Action<IActor, IState, object> onRemove);

        //注册、移除和传输事件
        void RegisterEvent(string eventName, Action<object> fn);
        void RemoveEvent(string eventName, Action<object> fn);
        void RemoveEvent(string eventName);
        void EmitEvent(string eventName, object param);
        void EmitStateEvent(string eventName, object param);
        bool HasEvent(string eventName);

        void OnUpdate(float deltaTime);

        void Highlight(bool flag);
    }

}
