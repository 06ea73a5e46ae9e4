/*
 * Keeps everything the interaction system attaches to one GameObject: tags, loose attributes,
 * abilities keyed by class name, ref-counted linked actors, child points, an event emitter and,
 * above all, a set of states. States pass through three lists. AddState puts a state in a pending
 * list and runs its add hooks at once. RemoveState runs the remove hooks and queues the state.
 * OnUpdate later merges pending states into the live list, drops queued ones and ticks the rest.
 * Lookups, counts and state events read both the pending and live lists and skip any state whose
 * IsRemoved is true, so changes show up before the next update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using HighlightingSystem;
using RalvoRo.LabFramework;
using UnityEngine;
using VLabGeneralAbility;
using String = System.String;

namespace VLabInteractiveAbility.ActorSystem
{
    /// <summary>
    /// Identity is the GameObject's instance id, so two Actor objects built on the same GameObject
    /// compare equal through Equals.
    /// </summary>
    class Actor : IActor
    {
        private GameObject _gameObject;
        /// <summary>
        /// Returned by the context property and passed by RemoveAllState; only the property setter
        /// assigns it here.
        /// </summary>
        private Context _context;
        /// <summary>
        /// Invoked by AddState after the state's OnAdd and before OnAddLate, with the message OnAdd
        /// produced; null means no callback.
        /// </summary>
        private Action<IActor, IState, object> _onAdd = null;
        /// <summary>
        /// Same as the add callback but for RemoveState, run between OnRemove and OnRemoveLate.
        /// </summary>
        private Action<IActor, IState, object> _onRemove = null;
        private HashSet<string> _tags = new HashSet<string>();
        /// <summary>
        /// States added since the last OnUpdate. Their OnAdd has already run and lookups already
        /// see them, but they are not ticked until OnUpdate moves them into the live list.
        /// </summary>
        private List<IState> _addStates = new List<IState>();
        /// <summary>
        /// Live states. Only OnUpdate changes this list, so hooks that add or remove states never
        /// alter it while other methods enumerate it.
        /// </summary>
        private List<IState> _states = new List<IState>();
        /// <summary>
        /// States whose OnRemove has run. They stay in _states, flagged removed, until the next
        /// OnUpdate takes them out.
        /// </summary>
        private List<IState> _removeStates = new List<IState>();
        /// <summary>
        /// Keyed by the class's short name, so two ability classes with the same name in different
        /// namespaces share one slot.
        /// </summary>
        private Dictionary<string, ActorAbility> _abilityMap = new Dictionary<string, ActorAbility>();
        private Dictionary<string, object> _attibutes = new Dictionary<string, object>();
        /// <summary>
        /// Keyed by the linked actor's instance id; the count records how many times it was added.
        /// </summary>
        private Dictionary<int, LinkActorData> _linkActorMap = new Dictionary<int, LinkActorData>();
        /// <summary>
        /// Keyed by the child's own id; adding another child with the same id replaces the old one.
        /// </summary>
        private Dictionary<int, IActorChild> _actorChilds = new Dictionary<int, IActorChild>();
        private EventEmitter _event = new EventEmitter();

        /// <summary>
        /// Pairs a linked actor with its reference count. For example, two AddLinkActor calls and
        /// one RemoveLinkActor leave count 1 and the link in place.
        /// </summary>
        public class LinkActorData
        {
            public IActor actor;
            public int count;
        }

        public Actor(GameObject gameObject)
        {
            this._gameObject = gameObject;
            // The field is assigned before the check, but the throw still stops construction;
            // Unity's bool test also fails for a destroyed GameObject.
            if (!gameObject)
            {
                throw new Exception("params error");
            }
        }

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;

        public Context context
        {
            get { return this._context; }
            set { this._context = value; }
        }

        /// <summary>
        /// Unity's instance id of the GameObject, also the key other actors use in their link maps.
        /// </summary>
        public int GetId()
        {
            return _gameObject.GetInstanceID();
        }

        public bool Equals(IActor other)
        {
            return GetId() == other.GetId();
        }
        
        public T AddAbility<T>() where T : ActorAbility, new()
        {
            var ty = typeof(T);
            // A second ability with the same class name is refused: the existing one is kept and
            // null is returned, not the existing instance.
            if (_abilityMap.ContainsKey(ty.Name))
            {
                Debug.LogWarning("actor has same ability");
                return default(T);
            }

            var ability = new T();
            // Init runs before storing, so the ability already knows its owner when GetAbility
            // hands it out.
            ability.Init(this);
            this._abilityMap[ty.Name] = ability;
            return ability;
        }

        public T GetAbility<T>() where T : ActorAbility
        {
            string abilityName = typeof(T).Name;
            if (_abilityMap.ContainsKey(abilityName))
            {
                // The as cast yields null if a different ability type with the same short name
                // holds the slot.
                return _abilityMap[abilityName] as T;
            }

            return default(T);
        }

        public T GetComponent<T>() where T : MonoBehaviour
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : MonoBehaviour
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public void AddLinkActor(IActor linkActor)
        {
            // Ids rather than references decide identity, matching Equals.
            if (_linkActorMap.TryGetValue(linkActor.GetId(), out LinkActorData data))
            {
                data.count++;
            }
            else
            {
                data = new LinkActorData();
                data.actor = linkActor;
                data.count = 1;
                _linkActorMap[linkActor.GetId()] = data;
            }
        }

        public void RemoveLinkActor(IActor linkActor)
        {
            // Unknown actors are ignored. The entry is dropped only when the count reaches zero,
            // so each AddLinkActor needs a matching RemoveLinkActor.
            if (_linkActorMap.TryGetValue(linkActor.GetId(), out LinkActorData data))
            {
                data.count--;
                if (data.count <= 0)
                {
                    _linkActorMap.Remove(linkActor.GetId());
                }
            }
        }

        /// <summary>
        /// Each linked actor appears once, however many times it was added.
        /// </summary>
        public IActor[] GetLinkActors()
        {
            var list = new List<IActor>();
            foreach (var kv in _linkActorMap)
            {
                list.Add(kv.Value.actor);
            }

            return list.ToArray();
        }

        public void AddActorChild(IActorChild actorChild)
        {
            _actorChilds[actorChild.GetId()] = actorChild;
        }

        public void RemoveActorChild(IActorChild actorChild)
        {
            _actorChilds.Remove(actorChild.GetId());
        }

        /// <summary>
        /// Returns the first child whose GetChildType equals type, or null when none match. With
        /// several such children, which one comes first depends on dictionary enumeration order.
        /// </summary>
        public IActorChild GetActorChild(string type)
        {
            foreach (var kv in _actorChilds)
            {
                if (kv.Value.GetChildType().Equals(type))
                {
                    return kv.Value;
                }
            }

            return null;
        }

        public IActorChild[] GetActorChilds()
        {
            return _actorChilds.Values.ToArray();
        }

        /// <summary>
        /// Filters by runtime type, so T can be an interface or base class shared by several child
        /// kinds.
        /// </summary>
        public T[] GetActorChilds<T>() where T : class
        {
            var list = new List<T>();
            foreach (var kv in _actorChilds)
            {
                if (kv.Value is T actorChild)
                {
                    list.Add(actorChild);
                }
            }

            return list.ToArray();
        }

        public void AddTag(string tag)
        {
            _tags.Add(tag);
        }

        public bool HasTag(string tag)
        {
            return _tags.Contains(tag);
        }

        public bool HasAttr(string attr)
        {
            return _attibutes.ContainsKey(attr);
        }

        public void RemoveTag(string tag)
        {
            _tags.Remove(tag);
        }

        /// <summary>
        /// Always overwrites and always returns true; a null value is stored and still counts for
        /// HasAttr.
        /// </summary>
        public bool SetAttr(string attr, object val)
        {
            _attibutes[attr] = val;
            return true;
        }

        /// <summary>
        /// Returns null both for a missing key and for a stored null; HasAttr tells them apart.
        /// </summary>
        public object GetAttr(string attr)
        {
            if (!_attibutes.ContainsKey(attr))
            {
                return null;
            }

            return _attibutes[attr];
        }

        public int GetAttrAsInt(string attr)
        {
            try
            {
                // Convert.ToInt32 turns a missing attribute (null) into 0 and rounds doubles to
                // the nearest even on ties, so 2.5 gives 2 and 3.5 gives 4. Text like abc throws,
                // lands in the catch and also yields 0.
                return Convert.ToInt32(GetAttr(attr));
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"parse actor attr fail, err = {ex.Message}, attr = {attr}");
            }

            return 0;
        }

        public string GetAttrAsString(string attr)
        {
            try
            {
                // Convert.ToString gives an empty string for a missing attribute, so the null case
                // and the catch fallback return the same value.
                return Convert.ToString(GetAttr(attr));
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"parse actor attr fail, err = {ex.Message}, attr = {attr}");
            }

            return "";
        }

        public float GetAttrAsFloat(string attr)
        {
            try
            {
                // A missing attribute converts to 0. Strings are parsed with the current culture,
                // so 1.5 can fail where the decimal separator is a comma, and the method then
                // falls back to 0.
                return Convert.ToSingle(GetAttr(attr));
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"parse actor attr fail, err = {ex.Message}, attr = {attr}");
            }

            return 0;
        }

        public bool GetAttrAsBool(string attr)
        {
            try
            {
                // A missing attribute gives false. Numbers are true when non-zero; strings must
                // read True or False in any letter case, and anything else is logged and gives
                // false.
                return Convert.ToBoolean(GetAttr(attr));
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"parse actor attr fail, err = {ex.Message}, attr = {attr}");
            }

            return false;
        }

        public Transform GetTransformByAttr(string attr)
        {
            object val = GetAttr(attr);
            // The attribute holds a path relative to this actor's GameObject, such as
            // Child/Grandchild, for Transform.Find; null and non-string values give null.
            if (val == null || !(val is String))
            {
                return null;
            }

            return gameObject.transform.Find(val as string);
        }

        /// <summary>
        /// Returns null when the attribute is missing, is not a string, or names no child.
        /// </summary>
        public GameObject GetGameObjectByAttr(string attr)
        {
            var transform = GetTransformByAttr(attr);
            if (!transform)
            {
                return null;
            }

            return transform.gameObject;
        }

        /// <summary>
        /// Checks pending states before live ones and skips removed ones, so a state added this
        /// frame counts and one removed this frame does not.
        /// </summary>
        public int CountState(Func<IState, bool> filter)
        {
            int count = 0;
            foreach (var state in _addStates)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (filter(state))
                {
                    count++;
                }
            }

            foreach (var state in _states)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (filter(state))
                {
                    count++;
                }
            }

            return count;
        }

        public int CountState<T>() where T : IState
        {
            var stateName = typeof(T).Name;
            // Matches the exact class name, not inheritance: a subclass of T is not counted, while
            // a class with the same short name in another namespace is.
            return CountState(state => state.GetType().Name.Equals(stateName));
        }


        public IState GetState<T>() where T : IState
        {
            return GetState(typeof(T).Name);
        }

        /// <summary>
        /// Matches the class name, not the state's name property, and returns the first hit,
        /// searching pending states first.
        /// </summary>
        public IState GetState(string name)
        {
            foreach (var state in _addStates)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (state.GetType().Name.Equals(name))
                {
                    return state;
                }
            }

            foreach (var state in _states)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (state.GetType().Name.Equals(name))
                {
                    return state;
                }
            }

            return null;
        }

        /// <summary>
        /// States added by name carry id 0, so GetState(0) returns the first of those rather than
        /// failing.
        /// </summary>
        public IState GetState(int id)
        {
            foreach (var state in _addStates)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (state.id == id)
                {
                    return state;
                }
            }

            foreach (var state in _states)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (state.id == id)
                {
                    return state;
                }
            }

            return null;
        }

        public IState GetState(Func<IState, bool> filter)
        {
            foreach (var state in _addStates)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (filter(state))
                {
                    return state;
                }
            }

            foreach (var state in _states)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (filter(state))
                {
                    return state;
                }
            }

            return null;
        }

        public IState AddState(string name, Context context)
        {
            // A missing context is replaced by one whose creator is this actor, which then becomes
            // the state's creator.
            if (context == null)
            {
                context = new Context();
                context.creator = this;
            }

            IState state;
            try
            {
                // CreateState returning null or throwing both give null; only the throw is logged.
                state = ActorManager.Instance.CreateState(name);
                if (state == null)
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"AddState fail, name = {name}, err = {ex.Message}");
                return null;
            }

            // No config is passed, so State.Init skips InitConfig and the state gets id 0.
            StateCreateParams p;
            p.creator = context.creator;
            p.owner = this;
            p.childOwner = null;
            p.name = name;
            p.id = 0;
            p.config = null;
            if (!AddState(state, p, context))
            {
                return null;
            }

            return state;
        }

        public IState AddState(int id, Context context)
        {
            if (context == null)
            {
                context = new Context();
                context.creator = this;
            }

            IState state;
            JsonData config;
            string name;
            try
            {
                // The config entry's className field names the class to instantiate. A missing
                // config or a failed creation gives null with a warning, and any exception while
                // reading the config is caught and logged.
                config = ActorManager.Instance.GetStateConfig(id);
                if (config == null)
                {
                    Debug.LogWarning($"AddState fail, no found the config, id = " + id);
                    return null;
                }

                name = config["className"].AsString;
                state = ActorManager.Instance.CreateState(name);
                if (state == null)
                {
                    Debug.LogWarning($"AddState fail, get state instance fail, id = " + id);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"AddState fail, id = {id}, err = {ex.Message}");
                return null;
            }

            StateCreateParams p;
            p.creator = context.creator;
            p.owner = this;
            p.childOwner = null;
            p.name = name;
            p.id = id;
            // The config goes to State.Init, which hands it to InitConfig; returning false there
            // rejects the state.
            p.config = config;
            if (!AddState(state, p, context))
            {
                return null;
            }

            return state;
        }

        public bool AddState(IState state, StateCreateParams createParams, Context context)
        {
            // A state whose Init fails is never queued, and none of its hooks run.
            if (!state.Init(createParams))
            {
                return false;
            }

            Debug.Log($"AddState, name = {state.name}, id = {state.id}");
            // Queued before the hooks so the state is already visible to GetState and HasState
            // while its OnAdd, the add callback and OnAddLate run.
            _addStates.Add(state);
            // An exception from any of the three steps is logged and skips the remaining steps,
            // but the state stays queued and true is still returned.
            try
            {
                object msg;
                state.OnAdd(context, out msg);
                if (_onAdd != null)
                {
                    _onAdd(this, state, msg);
                }

                state.OnAddLate(context);
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"AddState catch exception, err = {ex}");
            }

            return true;
        }

        /// <summary>
        /// Removes every matching state, pending and live, not just the first, and returns true
        /// even when nothing matched.
        /// </summary>
        public bool RemoveState(string name, Context context)
        {
            foreach (var state in _addStates)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (state.GetType().Name.Equals(name))
                {
                    RemoveState(state, context);
                }
            }

            foreach (var state in _states)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (state.GetType().Name.Equals(name))
                {
                    RemoveState(state, context);
                }
            }

            return true;
        }

        /// <summary>
        /// Like the name overload, every state with this id is removed and true is returned
        /// regardless.
        /// </summary>
        public bool RemoveState(int id, Context context)
        {
            foreach (var state in _addStates)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (state.id == id)
                {
                    RemoveState(state, context);
                }
            }

            foreach (var state in _states)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (state.id == id)
                {
                    RemoveState(state, context);
                }
            }

            return true;
        }

        public bool RemoveState(Func<IState, bool> filter, Context context = null)
        {
            foreach (var state in _addStates)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (filter(state))
                {
                    RemoveState(state, context);
                }
            }

            foreach (var state in _states)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (filter(state))
                {
                    RemoveState(state, context);
                }
            }

            return true;
        }

        public bool RemoveState(IState state, Context context)
        {
            if (state == null)
            {
                return false;
            }

            // Already-removed states return false, so removing twice runs the hooks only once.
            if (state.IsRemoved())
            {
                return false;
            }

            Debug.Log($"RemoveState, name = {state.name}, id = {state.id}");
            if (context == null)
            {
                context = new Context();
                context.creator = this;
            }

            // Queued before OnRemove. State.OnRemove sets the removed flag, so lookups skip the
            // state at once while it stays in _states until the next OnUpdate.
            _removeStates.Add(state);
            // As in AddState, exceptions are logged and true is still returned.
            try
            {
                object msg;
                state.OnRemove(context, out msg);
                if (_onRemove != null)
                {
                    _onRemove(this, state, msg);
                }

                state.OnRemoveLate(context);
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"RemoveState catch exception, err = {ex}");
            }

            return true;
        }

        public void RemoveAllState()
        {
            foreach (var state in _addStates)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                // Uses the actor's own context, which may be null; RemoveState then builds one
                // with this actor as creator.
                RemoveState(state, context);
            }

            foreach (var state in _states)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                RemoveState(state, context);
            }
        }

        public bool HasState(string name)
        {
            foreach (var state in _addStates)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (state.GetType().Name == name)
                {
                    return true;
                }
            }

            foreach (var state in _states)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (state.GetType().Name == name)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasState(int id)
        {
            foreach (var state in _addStates)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (state.id == id)
                {
                    return true;
                }
            }

            foreach (var state in _states)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (state.id == id)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasState(Func<IState, bool> filter)
        {
            foreach (var state in _addStates)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (filter(state))
                {
                    return true;
                }
            }

            foreach (var state in _states)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                if (filter(state))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null argument leaves the current callback in place, so neither callback can be cleared
        /// through this method.
        /// </summary>
        public void SetStateCallBack(Action<IActor, IState, object> onAdd, Action<IActor, IState, object> onRemove)
        {
            if (onAdd != null)
            {
                _onAdd = onAdd;
            }

            if (onRemove != null)
            {
                _onRemove = onRemove;
            }
        }

        #region Event
        public void RegisterEvent(string eventName, Action<object> fn)
        {
            _event.RegisterEvent(eventName, fn);
        }

        public void RemoveEvent(string eventName, Action<object> fn)
        {
            _event.RemoveEvent(eventName, fn);
        }

        public void RemoveEvent(string eventName)
        {
            _event.RemoveEvent(eventName);
        }

        public void EmitEvent(string eventName, object param)
        {
            _event.EmitEvent(eventName, param);
        }

        /// <summary>
        /// Delivered to the pending and live states listed when it is emitted, skipping those
        /// already removed; a state added by a handler hears the next event.
        /// </summary>
        public void EmitStateEvent(string eventName, object param)
        {
            foreach (var state in _addStates.ToArray())
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                state.OnEvent(eventName, param);
            }

            // _states can be enumerated directly because handlers that add or remove states only
            // touch the pending and removal lists.
            foreach (var state in _states)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                state.OnEvent(eventName, param);
            }
        }
        #endregion


        public void OnUpdate(float deltaTime)
        {
            // Merge first, then drop removals. A state added and removed within one frame is moved
            // into _states and taken out again in the same pass, instead of lingering in the live
            // list.
            foreach (var state in _addStates)
            {
                _states.Add(state);
            }

            _addStates.Clear();

            foreach (var state in _removeStates)
            {
                _states.Remove(state);
            }

            _removeStates.Clear();

            // Unscaled seconds since startup, the clock expiredTime is compared with; a negative
            // expiredTime means the state never expires.
            float now = Time.realtimeSinceStartup;
            foreach (var state in _states)
            {
                if (state.IsRemoved())
                {
                    continue;
                }

                // Example: expiredTime 12.0 and now 12.3 removes the state without a final tick.
                // RemoveState only queues it, so this loop's enumeration stays valid, and the
                // state leaves _states on the next OnUpdate.
                if (state.expiredTime >= 0 && now >= state.expiredTime)
                {
                    RemoveState(state, null);
                    continue;
                }

                state.OnTick(deltaTime);
            }
        }

        /// <summary>
        /// Returns false only when the task's Init fails or throws; exceptions from DoTask itself
        /// are not caught and reach the caller.
        /// </summary>
        public bool DoTask(ITask task, Context context)
        {
            Debug.Log($"actor DoTask, name = {task.GetType().Name}");
            if (context == null)
            {
                context = new Context();
                context.creator = this;
            }

            try
            {
                if (!task.Init(this))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning($"task Init fail, err = {ex.Message}");
                return false;
            }

            task.DoTask(this, context);

            return true;
        }

        /// <summary>
        /// Does nothing without a Highlighter component; the highlight colour is a fixed cyan.
        /// </summary>
        public void Highlight(bool flag)
        {
            var highlight = this.GetComponent<Highlighter>();
            if (highlight)
            {
                highlight.Highlight(flag, new Color(0.039215688f, 0.9411765f, 0.9411765f));
            }
        }

        public bool HasEvent(string eventName)
        {
            return _event.HasEvent(eventName);
        }
    }
}
