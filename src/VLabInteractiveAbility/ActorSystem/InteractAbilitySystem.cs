// Attach with component for the gameobject
// Register component by name

using System;
using System.Collections.Generic;
using System.Reflection;
using Autofac;
using LitJson;
using RalvoRo.LabFramework;
using UnityEngine;
using VLabGeneralAbility;
using Assembly = System.Reflection.Assembly;

namespace VLabInteractiveAbility.ActorSystem
{
    public class InteractAbilitySystem
    {
        /// <summary>
        /// Maps a short class name to a component type, filled from types carrying
        /// ActorComponentAttribute; AddInteractAbility looks names up here.
        /// </summary>
        private Dictionary<string, Type> _interactAbilitMap = new Dictionary<string, Type>();

        /// <summary>
        /// One lazily created manager per class short name, shared through Manager&lt;T&gt;.
        /// </summary>
        private Dictionary<string, object> _mgrs = new Dictionary<string, object>();

        private static InteractAbilitySystem _ins;

        /// <summary>
        /// Read from the rules config by InitConfig; true until then.
        /// </summary>
        private bool _enableRuleLog = true;

        public static InteractAbilitySystem Instance
        {
            get
            {
                // _ins is set before Init runs, so code reached from Init that reads Instance gets
                // this same, partly initialized object rather than building another. The first
                // access also pays for reading the config file and scanning the assembly.
                if (_ins == null)
                {
                    _ins = new InteractAbilitySystem();
                    _ins.Init();
                }

                return _ins;
            }
        }

        /// <summary>
        /// 获取IActor对象实例
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static IActor GetActor(GameObject obj)
        {
            // Looks only at this GameObject, preferring ActorComponent over ActorPoint;
            // GetActorRecursion searches parents.
            var actorCom = obj.GetComponent<ActorComponent>();
            if (actorCom)
            {
                return actorCom.actor;
            }

            var actorPointComp = obj.GetComponent<ActorPoint>();
            if (actorPointComp)
            {
                return actorPointComp.actor;
            }

            return null;
        }

        public static T Manager<T>() where T : class, new()
        {
            return Instance.GetManager<T>();
        }

        /// <summary>
        /// 获取IActor对象实例——向上递归至获取成功
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static IActor GetActorByCollider(Collider obj)
        {
            // Walks up through GetActorRecursion, which checks ActorComponent only, so unlike
            // GetActor it never returns an ActorPoint's actor.
            return GetActorRecursion(obj.gameObject);
        }

        /// <summary>
        /// 根据唯一标识获取IActor对象实例
        /// </summary>
        public static IActor GetActorByGuId(string guid)
        {
            var sceneMgr = DependencyInjection.Container.Resolve<IVLabSceneMgr>();
            var go = sceneMgr.GetObjectByGuid(guid);
            // Returns null when the scene manager has no object for the guid or the object has no
            // actor component.
            return go ? GetActor(go) : null;
        }

        /// <summary>
        /// 获取IActorChild对象实例——向上递归至获取成功
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static ActorPoint GetActorChildByCollider(Collider obj)
        {
            return GetActorChildRecursion(obj.gameObject);
        }


        /// <summary>
        /// 递归向上寻找父节点获取IActor对象实例
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static IActor GetActorRecursion(GameObject obj)
        {
            // Recursion depth equals the distance to the nearest ancestor with an ActorComponent,
            // or to the root when none exists.
            var actorCom = obj.GetComponent<ActorComponent>();
            if (actorCom)
            {
                return actorCom.actor;
            }

            var transform = obj.transform.parent;
            if (!transform)
            {
                return null;
            }

            return GetActorRecursion(transform.gameObject);
        }

        public static ActorPoint GetActorChildRecursion(GameObject obj)
        {
            var actorPointComp = obj.GetComponent<ActorPoint>();
            if (actorPointComp)
            {
                return actorPointComp;
            }

            var transform = obj.transform.parent;
            if (!transform)
            {
                return null;
            }

            return GetActorChildRecursion(transform.gameObject);
        }

        public void Init()
        {
            try
            {
                // Any exception here, from a missing file to bad JSON, is logged and stops the
                // rest of Init, including registration and ActorManager.Start.
                string configPath = Application.streamingAssetsPath + "/Config/InteractAbility.json";
                string content = System.IO.File.ReadAllText(configPath);
                var config = JsonMapper.ToObject(content);
                ActorManager.Instance.SetStateConfig(config);

                //register state
                var types = Assembly.GetExecutingAssembly().GetTypes();
                foreach (var type in types)
                {
                    if (type.IsSubclassOf(typeof(State)))
                    {
                        ActorManager.Instance.RegisterState(type);
                        continue;
                    }

                    var attrs = type.GetCustomAttributes(false);
                    foreach (var attr in attrs)
                    {
                        if (!(attr is ActorComponentAttribute))
                        {
                            continue;
                        }

                        RegisterInteractAbility(type);
                        break;
                    }
                }

                // Called last, after the state config and every state type are in place.
                ActorManager.Instance.Start();
            }
            catch (Exception ex)
            {
                Debug.LogError($"InteractAbilitySystem init fail, err = {ex.Message}");
            }
        }

        public bool InitConfig(string path)
        {
            try
            {
                // Returns false when the file is missing or when reading or deserializing throws;
                // rules added before a failure are not rolled back.
                if (!System.IO.File.Exists(path))
                {
                    Debug.LogError($"InitConfig fail, file is no exist, path = {path}");
                    return false;
                }

                var content = System.IO.File.ReadAllText(path);
                var config = JsonMapper.ToObject<UnionInteractConfigData>(content);

                // Rules go to the shared RuleManager from Manager<T>, which is created here if
                // nothing has asked for it yet.
                _enableRuleLog = config.enableRuleLog;
                foreach (var rule in config.rules)
                {
                    Manager<RuleManager>().AddRule(rule);
                }

                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError($"InitConfig fail, err = {ex.Message}");
            }

            return false;
        }

        /// <summary>
        /// register InteractAbility through generics
        /// </summary>  
        private void RegisterInteractAbility<T>() where T : MonoBehaviour
        {
            var type = typeof(T);
            if (_interactAbilitMap.ContainsKey(type.Name))
            {
                Debug.LogWarning($"RegisterInteractAbility fail, has the same {type.Name}");
                return;
            }

            _interactAbilitMap[type.Name] = type;
        }

        /// <summary>
        /// register InteractAbility through inherit 
        /// </summary>     
        private void RegisterInteractAbility(Type type)
        {
            // Non-MonoBehaviour types are skipped silently, since AddComponent needs a component
            // type; on a duplicate name the first registration wins.
            if (!type.IsSubclassOf(typeof(UnityEngine.MonoBehaviour)))
            {
                return;
            }

            if (_interactAbilitMap.ContainsKey(type.Name))
            {
                Debug.LogWarning($"RegisterInteractAbility fail, has the same {type.Name}");
                return;
            }

            _interactAbilitMap[type.Name] = type;
        }

        public bool AddInteractAbility(GameObject obj, string name)
        {
            Debug.Log("AddInteractAbility name = " + name);
            // Falls back to the name plus Component, so a call with Foo finds a type registered as
            // FooComponent.
            if (!_interactAbilitMap.ContainsKey(name))
            {
                name = name + "Component";
                if (!_interactAbilitMap.ContainsKey(name))
                {
                    Debug.LogWarning($"AddInteractAbility fail,no found the interact ability {name}");
                    return false;
                }
            }

            // Ensures the GameObject has an initialized ActorComponent before the ability is
            // added; the returned component is not needed here.
            GetActorComponent(obj);
            obj.AddComponent(_interactAbilitMap[name]);
            return true;
        }

        public bool AddInteractCollider(GameObject obj, string name, string type)
        {
            Debug.Log($"AddInteractCollider name = {name}");
            var actorCom = GetActorComponent(obj);
            // Creates the ActorComponent first if it is absent; the result is whatever its
            // AddChild returns.
            return actorCom.AddChild(name, type);
        }

        public bool SetInteractAttrbute(GameObject obj, string name, object val)
        {
            Debug.Log($"SetInteractAttrbute, name = {name}, val = {val}");
            var actorCom = GetActorComponent(obj);
            // Stores the value on the actor, creating the ActorComponent first if it is absent;
            // SetAttr always returns true.
            return actorCom.actor.SetAttr(name, val);
        }

        public T GetManager<T>() where T : class, new()
        {
            // Example: the first Manager<RuleManager>() call creates and caches an instance, and
            // later calls return it. A different type with the same short name would get null from
            // the as cast.
            var name = typeof(T).Name;
            if (_mgrs.TryGetValue(name, out object val))
            {
                return val as T;
            }

            val = new T();
            _mgrs[name] = val;
            return val as T;
        }

        public bool EnableRuleLog()
        {
            return _enableRuleLog;
        }

        private ActorComponent GetActorComponent(GameObject obj)
        {
            var actorCom = obj.GetComponent<ActorComponent>();
            // Unity's overloaded == makes a destroyed component count as null here; Init runs
            // once, right after AddComponent.
            if (null == actorCom)
            {
                actorCom = obj.AddComponent<ActorComponent>();
                actorCom.Init();
            }

            return actorCom;
        }
    }
}
