/*
 * While an actor holds a ClampState, probes the space around its colliders for a placing actor. On
 * a hit it either drops the clamped object or hands it to a hang-up absorb state. Pick filters the
 * hits by tag and by an optional whitelist of Lua ids of the clamped actor.
 */
using UnityEngine;
using VLabGeneralAbility;
namespace VLabInteractiveAbility.ActorSystem
{
    public class TryClampPlaceTask : Task
    {
        public override bool Init(IActor actor)
        {
            return true;
        }
        public override void DoTask(IActor actor, Context context)
        {
            if (!actor.HasState("ClampState"))
                return;
            ClampState state = actor.GetState<ClampState>() as ClampState;
            if(state == null)
            {
                Debug.LogWarning("TryClampPlaceTask, no found ClampState");
                return;
            }
            Bounds bounds = VLabGeneralAbility.Util.CaculateColliderBounds(actor.gameObject.transform);
            // Extents are half sizes, so 0.02 widens the box by 0.04 on each axis: a 0.10 m wide
            // actor is probed with a 0.14 m box. With zero cast distance the box is not swept.
            bounds.extents += new Vector3(0.02f, 0.02f, 0.02f);
            RaycastHit[] hits = Physics.BoxCastAll(bounds.center, bounds.extents, new Vector3(1, 0, 0), new Quaternion(), 0);         
            IActor hitActor = Pick(hits, actor, state.GetTarget());
            if (hitActor != null)
            {
                // CLAMPED_PLACE is checked first, so an actor carrying both tags releases the
                // clamp.
                if(hitActor.HasTag(ActorTag.CLAMPED_PLACE))
                {
                    actor.RemoveState("ClampState");
                }
                else if(hitActor.HasTag(ActorTag.CLAMPED_HANGUP_PLACE))
                {
                    // The clamping actor travels in context.select to the absorb state added on
                    // the place actor.
                    context.select = actor;
                    hitActor.AddState("ClampHangupAbsorbState",context);
                }
                
            }
        }
        IActor Pick(RaycastHit[] hits, IActor owner, IActor clampedActor)
        {
            string key = ActorExtension.GetLuaId(clampedActor);
            foreach (RaycastHit hit in hits)
            {
                IActor hitActor = InteractAbilitySystem.GetActorByCollider(hit.collider);
                // The clamping actor and its clamped target are excluded, so only a third actor
                // can serve as the place.
                if (hitActor != null && hitActor.GetId() != owner.GetId() && hitActor.GetId() != clampedActor.GetId())
                {
                    if (!hitActor.HasTag(ActorTag.CLAMPED_PLACE) && !hitActor.HasTag(ActorTag.CLAMPED_HANGUP_PLACE))
                        continue;
                    string[] ids = ActorExtension.GetAttrForStringList(hitActor, ActorAttr.CLAMP_PLACE_PICK_IDS);
                    // A null id list accepts any clamped actor. A non-null list accepts only one
                    // whose Lua id is listed, so an empty list accepts none. The first qualifying
                    // hit in array order wins.
                    if (null == ids)
                        return hitActor;
                    foreach (string id in ids)
                    {
                        if (id.Equals(key))
                            return hitActor;
                    }   
                }
            }
            return null;
        }
    }
}
