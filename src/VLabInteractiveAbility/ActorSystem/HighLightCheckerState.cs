/*
 * Each tick, finds actors overlapping an enlarged box around the owner or its head collider and
 * filters them by tags, pick ids and open status. It then keeps the highlighted set in sync with
 * what was found. Detect fills newSelects and removeSelects by diffing against selects, and
 * Hightlight applies and empties those diffs, so they must run in that order. On late removal, the
 * first highlighted actor without ForbidDetectedState, possibly none, is handed to a TryClampTask,
 * and every highlight is cleared.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
    /// <summary>
    /// 高亮状态，进入拿起的第一个状态
    /// 作用是实时检查场景匹配的选定物体
    /// </summary>
    public class HighLightCheckerState : State
    {
        private struct ConfigData
        {
            public string[] checkTags;
            public string[] pickIds;
            public Vector3 boundExtent;
            public bool checkOpenStatus;
            public bool checkSelfOpenStatus;
        }

        /// <summary>
        /// Actors currently highlighted, keyed by actor id.
        /// </summary>
        private Dictionary<int, IActor> selects = new Dictionary<int, IActor>();
        /// <summary>
        /// Actors found this tick that are not yet in selects; emptied by Hightlight.
        /// </summary>
        private Dictionary<int, IActor> newSelects = new Dictionary<int, IActor>();
        /// <summary>
        /// Ids in selects that were not found this tick; emptied by Hightlight.
        /// </summary>
        private List<int> removeSelects = new List<int>();


        /// <summary>
        /// Collider at the path in the owner's SPOON_COL_PATH attribute; when present, its bounds
        /// replace the owner's full bounds in Detect.
        /// </summary>
        private Collider head;

        private ConfigData _config;

        public override bool InitConfig(JsonData config)
        {
            if (config.ContainsKey("checkTags"))
            {
                JsonData data = config["checkTags"];
                _config.checkTags = new string[data.Count];
                for (int i = 0; i < data.Count;i ++ )
                {
                    _config.checkTags[i] = data[i].AsString;
                }
            }

            if (config.ContainsKey("pickIDsFrom"))
            {
                // pickIDsFrom names an owner attribute holding the allowed object ids, not the ids
                // themselves.
                string attrName = config["pickIDsFrom"].AsString;
                _config.pickIds = owner.GetAttrForStringList(attrName);
            }

            if (config.ContainsKey("boundExtent"))
            {
                JsonData data = config["boundExtent"];
                _config.boundExtent.x = data["x"].AsFloat;
                _config.boundExtent.y = data["y"].AsFloat;
                _config.boundExtent.z = data["z"].AsFloat;
            }
            else
            {
                // Default padding of 0.02 per axis, added to the owner's bound extents in Detect.
                _config.boundExtent = new Vector3(0.02f, 0.02f, 0.02f);
            }

            if (config.ContainsKey("checkOpenStatus"))
            {
                _config.checkOpenStatus = config["checkOpenStatus"].AsBool;
            }
            if(config.ContainsKey("checkSelfOpenStatus"))
            {
                _config.checkSelfOpenStatus = config["checkSelfOpenStatus"].AsBool;
            }
            object colPath = owner.GetAttr(ActorAttr.SPOON_COL_PATH);
            if (colPath!=null)
            {
                string path = colPath.ToString();
                Transform headTrans = owner.transform.Find(path);
                if (null!=headTrans)
                {
                    head = headTrans.GetComponent<Collider>();
                }
            }
            return true;
        }

        public override void OnTick()
        {
            this.Detect();
            this.Hightlight();
        }

        public override void OnAdd(Context context)
        {
            base.OnAdd(context);

            // With checkSelfOpenStatus set, the state removes itself at once unless the owner has
            // a Container that reports open.
            if (_config.checkSelfOpenStatus)
            {
                Container container = owner.GetComponent<Container>();
                if (null == container)
                {
                    RemoveSelf();
                    return;
                }
                if (container.GetOpenStatus() == false)
                {
                    RemoveSelf();
                }
            }
        }

        public override void OnRemove(Context context)
        {
            base.OnRemove(context);
        }
        public override void OnRemoveLate(Context context)
        {
            base.OnRemoveLate(context);
            IActor candidate = null;
            foreach (IActor actor in selects.Values)
            {
                if (null==candidate && !actor.HasState<ForbidDetectedState>())
                {
                    candidate = actor;
                }
                actor.Highlight(false);
            }

            Context newContext = new Context();
            newContext.creator = owner;
            newContext.select = candidate;
            
            // The task runs even when no candidate was found, with a null select.
            owner.DoTask(new TryClampTask(), newContext);
            selects.Clear();
        }

        private IActor GetActor(GameObject obj) {
            Debug.Log(obj.name);
            ActorComponent actComp = obj.GetComponent<ActorComponent>();
            if(actComp) {
                return actComp.actor;
            }
            else {
                ActorPoint actPoint = obj.GetComponent<ActorPoint>();    
                if(actPoint) {
                    return actPoint.actor;
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// 系统的检查，头的部分由于需要加宽，找不到对应的罐子，但是需要加罐子的碰撞盒
        /// </summary>
        private void Detect()
        {
            Bounds checkBounds;
            if (head)
            {
                checkBounds = head.bounds;
                // The head box is widened by 0.04 in y and 0.02 in z. For example, extents of
                // (0.01, 0.01, 0.01) become (0.01, 0.05, 0.03).
                checkBounds.extents += new Vector3(0, 0.04f, 0.02f);
            }
            else
            {
                checkBounds = Util.CaculateBounds(owner.gameObject.transform);
                checkBounds.extents += this._config.boundExtent;
            }

            IActor[] results = ActorMap.FindActor(checkBounds, Filter);
            for (var i = 0; i < results.Length ; i ++)
            {
                // Duplicate ids among the results are kept once.
                if (newSelects.ContainsKey(results[i].GetId()))
                {
                    continue;
                }

                newSelects[results[i].GetId()] = results[i];
            }

            // Ids still found are dropped from newSelects so they are not highlighted again; ids
            // no longer found are queued for removal.
            foreach(int key in selects.Keys)
            {
                if (! newSelects.ContainsKey(key))
                {
                    removeSelects.Add(key);
                }
                else
                {
                    newSelects.Remove(key);
                }
            }
        }

        /// <summary>
        /// Rejects null, the owner itself and actors with ForbidDetectedState. With no checkTags,
        /// every other actor passes and the later checks are skipped. Otherwise, with
        /// checkOpenStatus set, a Container that reports closed rejects the actor, but an actor
        /// with no Container is not rejected. The actor must then carry one of the tags and, if
        /// pickIds is set, have a LUA_OBJECT_ID matching one of them.
        /// </summary>
        private bool Filter(IActor actor)
        {
            if (actor == null || actor.GetId() == owner.GetId())
            {
                return false;
            }

            if (actor.HasState<ForbidDetectedState>())
            {
                return false;
            }

            if (_config.checkTags == null)
            {
                return true;
            }

            if (this._config.checkOpenStatus)
            {
                Container container = actor.GetComponent<Container>();
                if (null != container)
                {
                    bool isOpen = container.GetOpenStatus();
                    if(!isOpen)
                    {
                        return false;
                    }
                }
            }

            foreach (string tag in _config.checkTags)
            {
                if (!actor.HasTag(tag))
                {
                    continue;
                }
                if(_config.pickIds == null)
                {
                    return true;
                }

                object id = actor.GetAttr(ActorAttr.LUA_OBJECT_ID);
                if (id == null)
                {
                    continue;
                }

                foreach (string pickId in _config.pickIds)
                {
                    // string.Equals(object) is true only when id is a string with the same text.
                    if (pickId.Equals(id))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 控制关闭和打开状态
        /// </summary>
        private void Hightlight()
        {
            // Each id queued by Detect is unhighlighted and dropped before the new actors are
            // added.
            foreach (int key in removeSelects)
            {
                selects[key].Highlight(false);
                selects.Remove(key);
            }

            removeSelects.Clear();

            foreach (IActor actor in newSelects.Values)
            {
                selects[actor.GetId()] = actor;
                actor.Highlight(true);
            }
            newSelects.Clear();
        }
    }
}
