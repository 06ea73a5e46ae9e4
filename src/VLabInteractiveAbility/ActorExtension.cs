/*
 * Extension methods on IActor that read typed values from its attribute store, let state calls be
 * made by type name or by StateId, and keep the per-actor forbid maps that switch off interaction
 * rules and points. Each forbid pair works the same way: the setter creates its dictionary on
 * first use and stores it under an ActorAttr key through SetAttr, and the matching query reads
 * that key back. The query answers false when the map, the key or the inner entry is missing. The
 * other helpers forward to attribute, component, event and movement-performance lookups, and most
 * return an empty string, null or false, or do nothing, when the looked-up value is absent.
 */
using LitJson;
using SRInputEventSystemLib;
using SRInputInteractiveLib;
using SRInputPerformanceLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using VLabGeneralAbility;
using VLabInteractiveAbility.ActorSystem;

namespace VLabInteractiveAbility
{
    public static class ActorExtension{
        /// <summary>
        /// 获取Lua ID
        /// </summary>
        public static string GetLuaId(this IActor actor)
        {
            // A missing attribute and a value of any other type are treated alike, so callers get
            // an empty string rather than null and cannot tell the two cases apart.
            var id = actor.GetAttr(ActorAttr.LUA_OBJECT_ID);
            if (id == null || !(id is string))
            {
                return "";
            }
            return (string)id;
        }
        /// <summary>
        /// 获取Lua UId
        /// </summary>
        public static string GetLuaUid(this IActor actor)
        {
            // Same rule as GetLuaId, applied to the LUA_OBJECT_UUID attribute, so an absent or
            // non-string value also comes back as an empty string.
            var id = actor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
            if (id == null || !(id is string))
            {
                return "";
            }
            return (string)id;
        }

        /// <summary>
        /// 获取属性，转换为Vector3类型
        /// </summary>
        public static Vector3? GetAttrAsVector3(this IActor actor, string attr)
        {
            // Returns null both when the attribute is absent and when it holds anything other than
            // a boxed Vector3, so a JsonData or other stored value does not convert.
            var val = actor.GetAttr(attr);
            if (val == null || !(val is Vector3))
            {
                return null;
            }
            return (Vector3)val;
        }

        /// <summary>
        /// 判断Actor持有状态的数量
        /// </summary>
        /// <typeparam name="T1">状态1</typeparam>
        /// <typeparam name="T2">状态2</typeparam>
        public static int CountState<T1, T2>(this IActor actor) where T1 : IState where T2: IState
        {
            // The predicate uses ||, so a state that is both a T1 and a T2 matches once and adds
            // one to the count, not two.
            return actor.CountState(state => state is T1 || state is T2);
        }

        /// <summary>
        /// 添加指定类型的状态
        /// </summary>
        /// <typeparam name="T">指定状态类型</typeparam>
        /// <param name="actor"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static IState AddState<T>(this IActor actor, Context context = null)
        {
            // The state is addressed by the short class name of T without its namespace, so two
            // state types with the same name in different namespaces share one key, and renaming
            // the class changes the key.
            return actor.AddState(typeof(T).Name, context);
        }

        /// <summary>
        /// 移除指定类型的状态
        /// </summary>
        /// <typeparam name="T">指定状态类型</typeparam>
        /// <param name="actor"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static bool RemoveState<T>(this IActor actor, Context context = null)
        {
            // Uses the same typeof(T).Name key as AddState<T>, so a state added by type can be
            // removed by type.
            return actor.RemoveState(typeof(T).Name, context);
        }

        /// <summary>
        /// 指定类型的状态是否存在
        /// </summary>
        /// <typeparam name="T">指定状态类型</typeparam>
        /// <param name="actor"></param>
        /// <returns></returns>
        public static bool HasState<T>(this IActor actor)
        {
            return actor.HasState(typeof(T).Name);
        }

        /// <summary>
        /// 根据枚举查询ID
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static IState GetState(this IActor actor, StateId id)
        {
            // The enum is cast to its underlying int, so StateId values must match the integer ids
            // the actor's int-based state calls use.
            return actor.GetState((int)id);
        }

        /// <summary>
        /// 添加指定状态
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="id"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static IState AddState(this IActor actor, StateId id, Context context = null)
        {
            return actor.AddState((int)id, context);
        }

        /// <summary>
        /// 移除指定状态
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="id"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static void RemoveState(this IActor actor, StateId id, Context context = null)
        {
            actor.RemoveState((int)id, context);
        }

        /// <summary>
        /// 查询是否存在状态
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool HasState(this IActor actor, StateId id)
        {
            return actor.HasState((int)id);
        }

        /// <summary>
        /// Checking first keeps a second add of a state that is already present from reaching
        /// AddState; unlike AddState, this returns nothing, so the caller cannot get the state back
        /// from it.
        /// </summary>
        public static void AddStateIfNo(this IActor actor, StateId id, Context context = null) {
            if (HasState(actor, id)) return;
            AddState(actor, id, context);
        }

        /// <summary>
        /// 获取json数组属性转换为string数组
        /// </summary>
        public static string[] GetAttrForStringList(this IActor actor, string attr)
        {
            // Any value that is not a JsonData, including a missing attribute, yields null rather
            // than an empty array.
            var jsonObj = actor.GetAttr(attr) as JsonData;
            if (jsonObj != null)
            {
                // The array is sized from the entries of Inst_object and filled with their values
                // in the order its Values collection enumerates them; the keys are dropped.
                var len = jsonObj.Inst_object.Count;
                var strs = new string[len];
                int i = 0;
                foreach(var val in jsonObj.Inst_object.Values)
                {
                    // Each value is read through AsString with no type check here.
                    strs[i] = val.AsString;
                    i++;
                }
                return strs;
            }
            return null;
        }

        /// <summary>
        /// 判断容器是否已打开
        /// </summary>
        public static bool IsContainerOpen(this IActor actor)
        {
            // An actor with no Container component counts as closed.
            var con = actor.GetComponent<Container>();
            if (con == null || !con.GetOpenStatus())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 注册Json事件
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="eventName"></param>
        /// <param name="cb"></param>
        public static void RegisterJsonEvent(this IActor actor, string eventName, Action<JsonData> cb)
        {
            // The raw object payload is cast with as, so a payload that is not JsonData reaches cb
            // as null, and cb must handle that.
            actor.RegisterEvent(eventName, new Action<object>((eventData) =>
            {
                // Any exception thrown by cb is caught and logged as a warning with the event
                // name, so it does not propagate out of the wrapper to whoever raised the event.
                try
                {
                    cb.Invoke(eventData as JsonData);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"RegisterJsonEvent, eventName = {eventName}, err = {e}");
                }
            }));
        }

        /// <summary>
        /// 设定攀爬速度（限制移动速度）
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="otherActor"></param>
        public static void AddClimbIgnoreObject(this IActor actor, IActor otherActor)
        {
            // Both lookups are keyed by GameObject; if the actor has no ISRMoveComponent or the
            // other actor has no registered event object, the call does nothing and reports
            // nothing.
            var moveComponent = SRPerformanceFacade.GetPerformance<ISRMoveComponent>(actor.gameObject);
            var eventObj = SREventFacade.eventObjManager.GetEventObjectByGameObject(otherActor.gameObject);
            if (moveComponent != null && eventObj != null)
            {
                moveComponent.AddClimbIgnoreObject(eventObj);
            }
        }

        /// <summary>
        /// 移除攀爬速度限制
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="otherActor"></param>
        public static void RemoveClimbIgnoreObject(this IActor actor, IActor otherActor)
        {
            // Looks up the same two objects as AddClimbIgnoreObject and does nothing when either
            // lookup fails.
            var moveComponent = SRPerformanceFacade.GetPerformance<ISRMoveComponent>(actor.gameObject);
            var eventObj = SREventFacade.eventObjManager.GetEventObjectByGameObject(otherActor.gameObject);
            if (moveComponent != null && eventObj != null)
            {
                moveComponent.RemoveClimbIgnoreObject(eventObj);
            }
        }

        /// <summary>
        /// 设置Actor的规则禁止
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="actorType1"></param>
        /// <param name="actorPointType1"></param>
        /// <param name="actorType2"></param>
        /// <param name="actorPointType2"></param>
        /// <param name="flag"></param>
        public static void ForbidRule(this IActor actor, string actorType1, string actorPointType1, string actorType2, string actorPointType2, bool flag)
        {
            // If the attribute is missing or holds another type, the as cast yields null and a
            // fresh map replaces it through SetAttr; later calls write into the map that GetAttr
            // returns.
            var forbidMap = actor.GetAttr(ActorAttr.RULES_FORBID_MAP) as Dictionary<string, bool>;
            if (forbidMap == null)
            {
                forbidMap = new Dictionary<string, bool>();
                actor.SetAttr(ActorAttr.RULES_FORBID_MAP, forbidMap);
            }
            // The four strings go through RuleManager.GenerateKey, the same function the query
            // overload uses, so the setter and the query agree on the key.
            var key = RuleManager.GenerateKey(actorType1, actorPointType1, actorType2, actorPointType2);
            // Writing false keeps the entry but has the same effect as no entry, because
            // IsRuleForbid treats a missing key as not forbidden.
            forbidMap[key] = flag;
            Debug.Log($"ForbidRule, key = {key}, flag = {flag}");
        }

        /// <summary>
        /// 判断Actor的规则是否被禁止
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="actorType1"></param>
        /// <param name="actorPointType1"></param>
        /// <param name="actorType2"></param>
        /// <param name="actorPointType2"></param>
        /// <returns></returns>
        public static bool IsRuleForbid(this IActor actor, string actorType1, string actorPointType1, string actorType2, string actorPointType2)
        {
            var key = RuleManager.GenerateKey(actorType1, actorPointType1, actorType2, actorPointType2);
            // Builds the key exactly as ForbidRule does and defers to the string overload below.
            return actor.IsRuleForbid(key);
        }

        /// <summary>
        /// 判断Actor的规则是否被禁止
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool IsRuleForbid(this IActor actor, string key)
        {
            var forbidMap = actor.GetAttr(ActorAttr.RULES_FORBID_MAP) as Dictionary<string, bool>;
            // A rule is reported as forbidden only after ForbidRule has stored true for its key.
            if (forbidMap == null || !forbidMap.ContainsKey(key))
            {
                //默认值
                return false;
            }
            return forbidMap[key];
        }

        /// <summary>
        /// 设置Actor的交互点单独禁止
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="pointType"></param>
        /// <param name="flag"></param>
        public static void ForbidPoint(this IActor actor, string pointType, bool flag)
        {
            // Keyed directly by point type with no rule key, using the same lazy creation as
            // ForbidRule but under its own attribute.
            var forbidMap = actor.GetAttr(ActorAttr.POINTS_FORBID_MAP) as Dictionary<string, bool>;
            if (forbidMap == null)
            {
                forbidMap = new Dictionary<string, bool>();
                actor.SetAttr(ActorAttr.POINTS_FORBID_MAP, forbidMap);
            }
            forbidMap[pointType] = flag;
            Debug.Log($"ForbidPoint, pointType = {pointType}, flag = {flag}");
        }

        /// <summary>
        /// 判断Actor的交互点单独是否被禁止
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="pointType"></param>
        /// <returns></returns>
        public static bool IsPointForbid(this IActor actor, string pointType)
        {
            var forbidMap = actor.GetAttr(ActorAttr.POINTS_FORBID_MAP) as Dictionary<string, bool>;
            if (forbidMap == null || !forbidMap.ContainsKey(pointType))
            {
                //默认值
                return false;
            }
            return forbidMap[pointType];
        }

        /// <summary>
        /// 禁止交互点的检测指定交互
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="pointType"></param>
        /// <param name="action"></param>
        /// <param name="flag"></param>
        public static void ForbidPointDetect(this IActor actor, string pointType, string action, bool flag)
        {
            // Two-level map from point type to a map of action to flag; the inner map is created
            // the first time a point type is forbidden or allowed.
            var forbidMap = actor.GetAttr(ActorAttr.POINTS_ACTION_FORBID_MAP_ON_DETECT) as Dictionary<string, Dictionary<string, bool>>;
            if (forbidMap == null)
            {
                forbidMap = new Dictionary<string, Dictionary<string, bool>>();
                actor.SetAttr(ActorAttr.POINTS_ACTION_FORBID_MAP_ON_DETECT, forbidMap);
            }
            if (!forbidMap.ContainsKey(pointType))
            {
                forbidMap[pointType] = new Dictionary<string, bool>();
            }
            forbidMap[pointType][action] = flag;
            Debug.Log($"ForbidPointDetectAction, pointType = {pointType}, action = {action}, flag = {flag}");
        }

        /// <summary>
        /// 判断交互点的检测指定交互是否禁止
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="pointType"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static bool IsPointForbidDetect(this IActor actor, string pointType, string action)
        {
            var forbidMap = actor.GetAttr(ActorAttr.POINTS_ACTION_FORBID_MAP_ON_DETECT) as Dictionary<string, Dictionary<string, bool>>;
            // The three checks short-circuit in order, so the inner indexer is reached only when
            // the point type exists; any missing level means not forbidden.
            if (forbidMap == null || !forbidMap.ContainsKey(pointType) || !forbidMap[pointType].ContainsKey(action))
            {
                //默认值
                return false;
            }
            return forbidMap[pointType][action];
        }

        /// <summary>
        /// 禁止交互点的被检测指定交互
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="pointType"></param>
        /// <param name="action"></param>
        /// <param name="flag"></param>
        public static void ForbidPointDetected(this IActor actor, string pointType, string action, bool flag)
        {
            // Stored under its own attribute, separate from ForbidPointDetect, so forbidding an
            // action on the detecting side leaves the detected side unchanged and vice versa.
            var forbidMap = actor.GetAttr(ActorAttr.POINTS_ACTION_FORBID_MAP_ON_DETECTED) as Dictionary<string, Dictionary<string, bool>>;
            if (forbidMap == null)
            {
                forbidMap = new Dictionary<string, Dictionary<string, bool>>();
                actor.SetAttr(ActorAttr.POINTS_ACTION_FORBID_MAP_ON_DETECTED, forbidMap);
            }
            if (!forbidMap.ContainsKey(pointType))
            {
                forbidMap[pointType] = new Dictionary<string, bool>();
            }
            forbidMap[pointType][action] = flag;
            Debug.Log($"ForbidPointActionOnDetected, pointType = {pointType}, action = {action}, flag = {flag}");
        }

        /// <summary>
        /// 判断交互点的被检测指定交互是否禁止
        /// </summary>
        /// <param name="actor"></param>
        /// <param name="pointType"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static bool IsPointForbidDetected(this IActor actor, string pointType, string action)
        {
            var forbidMap = actor.GetAttr(ActorAttr.POINTS_ACTION_FORBID_MAP_ON_DETECTED) as Dictionary<string, Dictionary<string, bool>>;
            // Same lookup as IsPointForbidDetect but on the detected-side map, and a missing level
            // again means not forbidden.
            if (forbidMap == null || !forbidMap.ContainsKey(pointType) || !forbidMap[pointType].ContainsKey(action))
            {
                //默认值
                return false;
            }
            return forbidMap[pointType][action];
        }
    }
}
