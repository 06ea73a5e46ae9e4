/*
 * Highlights nearby actors while this state is active. Each tick, every configured tag runs its
 * check, and only ViewCheckBox does any work: it box-casts from a point on the owner and collects
 * actors that carry the tag. Hits from all tags pool into newSelects by id. Hightlight then
 * compares them with selects, which persists across ticks, so actors no longer found are
 * unhighlighted and new ones are highlighted. Without InitPreAbsorb the map stays empty and ticks
 * do nothing; OnRemove unhighlights everything.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem{
    public class PreAbsorbState : State
    {
        public void InitPreAbsorb(Dictionary<string, PreData> preAbsorb)
        {
            this.preAbsorb = preAbsorb;
        }

        public override void OnTick()
        {
            // 碰撞检测
           foreach (var item in preAbsorb.Keys)
            {
               HandleCheck(item, preAbsorb[item].preCheck);
            }

            Hightlight();
        }

        public override void OnRemove(Context context)
        {
            base.OnRemove(context);
            foreach (IActor actor in selects.Values)
            {
                actor.Highlight(false);
            }
            selects.Clear();
        }

        void Hightlight()
        {
            // Ids already selected and still found by any tag are dropped from newSelects so they
            // are not highlighted again; ids found by none are queued for removal.
            foreach (var item in selects.Keys)
            {
                if(!newSelects.ContainsKey(item))
                {
                    removeSelects.Add(item);
                }
                else
                {
                    newSelects.Remove(item);
                }
            }

            // Removal runs in a second loop because selects cannot change while its Keys are being
            // enumerated. Example: selects {1,2} with found {2,3} unhighlights 1, leaves 2 alone
            // and highlights 3, ending with {2,3}.
            foreach (var item in removeSelects)
            {
                selects[item].Highlight(false);
                selects.Remove(item);
            }

            removeSelects.Clear();
            
            foreach (var item in newSelects.Values)
            {
                selects[item.GetId()] = item;
                item.Highlight(true);
            }

            newSelects.Clear();
        }

        /// <summary>
        /// Actors currently highlighted, keyed by GetId; this is the only selection set kept
        /// between ticks.
        /// </summary>
        private Dictionary<int, IActor> selects = new Dictionary<int, IActor>();
        /// <summary>
        /// Per-tick scratch filled by CheckBox and emptied at the end of Hightlight, as is
        /// removeSelects.
        /// </summary>
        private Dictionary<int, IActor> newSelects = new Dictionary<int, IActor>();
        private List<int> removeSelects = new List<int>();
        /// <summary>
        /// Reused result buffer for HandleViewCheckBox, which clears it before each cast.
        /// </summary>
        private List<IActor> tmpCheck = new List<IActor>();

        void HandleCheck(string tag, PreAbsorbCheckType type)
        {
            switch (type)
            {
               case PreAbsorbCheckType.NONE:
               break;
               case PreAbsorbCheckType.CheckPoint:
               break;
               case PreAbsorbCheckType.CheckLine:
               break;
               case PreAbsorbCheckType.ViewCheckBox:
               // TransformPoint applies the owner's position, rotation and scale, so viewLocalPos
               // follows the owner.
               Vector3 pos = owner.gameObject.transform.TransformPoint(preAbsorb[tag].viewLocalPos);
               CheckBox(owner, tag, pos, preAbsorb[tag].viewHalfExtents);
               break;
            }
        }

        void CheckBox(IActor actor, string tag, Vector3 center, Vector3 halfExtents)
        {
            CheckWayUtl.HandleViewCheckBox(actor, tag, center, halfExtents, ref tmpCheck);

            for (int i = 0; i < tmpCheck.Count; i++)
            {
                // When several tags find the same actor, the first entry is kept.
                if(newSelects.ContainsKey(tmpCheck[i].GetId()))
                {

                }
                else
                    newSelects[tmpCheck[i].GetId()] = tmpCheck[i];
            }
        }

        Dictionary<string, PreData> preAbsorb = new Dictionary<string, PreData>();

        void HandleShow(string tag, PreAbsorbShowType type)
        {
           switch (type)
            {
               case PreAbsorbShowType.NONE:
               break;
               case PreAbsorbShowType.HighLighting:
               break;
               case PreAbsorbShowType.GHost:
               break;
            }
        }
    }


    public class CheckWayUtl
    {
        public static void HandleViewCheckBox(IActor actor, string tag, Vector3 center, Vector3 halfExtents, ref List<IActor> list)
        {
            list.Clear();
            // The box sweeps from center along the camera-to-center line, away from the camera; no
            // distance is given, so the sweep is unbounded.
            Vector3 direction = center - Camera.main.transform.position;
            RaycastHit[] hits = Physics.BoxCastAll(center, halfExtents, direction);

            foreach (var hit in hits)
            {                
                IActor tmpActor = InteractAbilitySystem.GetActor(hit.collider.gameObject);
                // Skips colliders that belong to no actor, and skips the caller's own actor,
                // compared by id.
                if (tmpActor == null || tmpActor.GetId() == actor.GetId())
                    continue;

                if (!tmpActor.HasTag(tag))
                    continue;

                list.Add(tmpActor);
            }
        }
    }
}
