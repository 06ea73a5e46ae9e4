/*
 * Looks for something a dropper can draw from and, on a match, pairs the dropper and the target
 * through states. For each tag in the preAbsorb table it runs that entry's check; only the
 * ViewCheckBox kind actually searches, using a box placed relative to the dropper. The first
 * acceptable target gets DROPPERED_STATE and the dropper gets DROPPER_STATE. targetObj keeps the
 * target's GameObject until the next call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VLabGeneralAbility;
using Vector3 = UnityEngine.Vector3;

namespace VLabInteractiveAbility.ActorSystem
{
    public class TryDropperTask : Task
    {
        private struct ConfigData
        {
            public string[] pickIds;
        }
        private ConfigData _config;
        public override bool Init(IActor actor)
        {
            _config.pickIds = actor.GetAttrForStringList(ActorAttr.DROPPER_PICK_IDS);
            return true;
        }

        /// <summary>
        /// Keyed by tag; the constructor replaces this with the caller's dictionary reference, so
        /// the table is shared with the caller.
        /// </summary>
        private Dictionary<string, PreData> preAbsorb = new Dictionary<string, PreData>();
        /// <summary>
        /// Reused between calls and filled by CheckWayUtl through ref.
        /// </summary>
        private List<IActor> actorCheckList = new List<IActor>();

        public GameObject targetObj = null;
        public TryDropperTask(Dictionary<string, PreData> preAbsorb)
        {
            this.preAbsorb = preAbsorb;
        }

        public override void DoTask(IActor actor, Context context)
        {
            if (actor.HasState<ForbidDetectState>()) return;
            // Cleared on each call past the ForbidDetect check, so a call that finds nothing
            // leaves it null.
            targetObj = null;
            // The Dictionary's iteration order decides which tag wins when several match, because
            // the loop stops at the first target.
            foreach (var tag in preAbsorb.Keys)
            {
                IActor target = HandleCheck(actor, tag, preAbsorb[tag].preCheck);
                if (target != null)
                {
                    //打开的容器才可以滴管抽取
                    Container container = target.GetComponent<Container>();
                    if (container != null)
                    {
                        if (container.GetOpenStatus() == false)
                        {
                            // A closed container ends the whole call, so later tags are not tried.
                            return;
                        }
                    }
                    // context.select is set to the target for the dropper's state, then switched
                    // to the dropper for the target's state, so each side's state gets its
                    // partner.
                    context.select = target;
                    var state = actor.AddState(StateId.DROPPER_STATE, context) as DropperState;
                    context.select = actor;
                    target.AddState(StateId.DROPPERED_STATE, context);
                    targetObj = target.gameObject;
                    break;
                    
                }
            }
        }

        /// <summary>
        /// Only ViewCheckBox performs a search; NONE, CheckPoint, CheckLine and any other value
        /// give null.
        /// </summary>
        private IActor HandleCheck(IActor actor, string tag, PreAbsorbCheckType type)
        {
            switch(type)
            {
                case PreAbsorbCheckType.NONE :
                    break;
                case PreAbsorbCheckType.CheckPoint :
                    break;
                case PreAbsorbCheckType.CheckLine : 
                    break;
                case PreAbsorbCheckType.ViewCheckBox : 
                    // viewLocalPos is in the dropper's local space; TransformPoint turns it into a
                    // world position that moves and turns with the dropper.
                    Vector3 center = actor.gameObject.transform.TransformPoint(preAbsorb[tag].viewLocalPos);
                    return CheckBox(actor, tag, center, preAbsorb[tag].viewHalfExtents);
            }
            return null;
        }

        private IActor CheckBox(IActor actor, string tag, Vector3 center, Vector3 halfExtents)
        {
            CheckWayUtl.HandleViewCheckBox(actor, tag, center, halfExtents, ref actorCheckList);

            for (var i = 0; i < actorCheckList.Count; ++i)
            {
                IActor target = actorCheckList[i];
                if (target == null)
                {
                    continue;
                }
                if (target.HasState<ForbidDetectedState>())
                {
                    continue;
                }
                object lua_id = target.GetAttr(ActorAttr.LUA_OBJECT_ID);
                if (lua_id == null)
                {
                    continue;
                }
                // A target that is already droppered is skipped.
                if (target.HasState(StateId.DROPPERED_STATE))
                {
                    continue;
                }
                // No configured pick ids means any target that passed the filters above is
                // accepted.
                if (_config.pickIds == null)
                {
                    return target;
                }
                foreach (string id in _config.pickIds)
                {
                    // string.Equals(object) is true only when lua_id is a string with the same
                    // characters, so a non-string id never matches.
                    if (id.Equals(lua_id))
                    {
                        return target;
                    }
                }
            }
            return null;
        }
    }
}
