/*
 * Plays the pestle-grinding animation against a selected actor and brackets it with start and
 * finish notifications. OnAdd takes the target from context.select and the pestle from
 * context.creator, and marks the target with GrindedState. It then tells the MortarComponent that
 * grinding has begun and emits START_GRIND from the pestle. Next it builds a DOTween sequence that
 * moves the owner's transform over the target's bounds. The finish events are sent only in the
 * sequence's completion callback, which also removes GrindState, GrindedState and this state.
 */
using System.Linq;
using VLabGeneralAbility;
using DG.Tweening;
using UnityEngine;

namespace VLabInteractiveAbility.ActorSystem
{
	internal class GrindAnimState : State
	{
		public override void OnAdd(Context context)
		{
			base.OnAdd(context);
			var hitActor = context.select;
			var pestle = context.creator;

			// Without a target there is nothing to animate, so the state removes itself before any
			// event is sent.
			if (hitActor == null)
			{
				Debug.LogWarning("GrindAnimState, no found hitActor");
				RemoveSelf();
				return;
			}

			MortarComponent mortar = hitActor.GetComponent<MortarComponent>();
			var objectId = pestle.GetAttr(ActorAttr.LUA_OBJECT_UUID);
			var targetId =  hitActor.GetAttr(ActorAttr.LUA_OBJECT_UUID);
			
			hitActor.AddState("GrindedState",null);

			// The mortar is given the pestle's id and the pestle's event carries the mortar's id,
			// so each side learns its partner.
			mortar.StartGrindEvent(objectId);
			
			pestle.EmitEvent(ActorEvent.START_GRIND,targetId);


            Bounds parentBounds = VLabGeneralAbility.Util.CaculateBounds(hitActor.gameObject.transform);
            
            Vector3 destination = new Vector3(parentBounds.center.x, parentBounds.min.y, parentBounds.center.z);


            // Press offsets are a fifth of the half-size. For extents (0.1, 0.05, 0.1), movex is
            // 0.02 and movey is 0.01, so the first move ends 0.04 above the bounds centre.
            float movex = parentBounds.extents.x * 0.2f;
            float movey = parentBounds.extents.y * 0.2f;


            Sequence seq = DOTween.Sequence();
            seq.Append(owner.gameObject.transform.DOMove(new Vector3(parentBounds.center.x,parentBounds.center.y + movey*4 ,parentBounds.center.z),0.2f));
			seq.Append(owner.gameObject.transform.DOMove(new Vector3(destination.x,destination.y,destination.z),0.5f));
            // Each following pair of moves lifts by movey and presses back down, stepping left,
            // centre, right, centre and left, with 0.1 s pauses between strokes.
            seq.Append(owner.gameObject.transform.DOMove(new Vector3(destination.x - movex, destination.y + movey,destination.z),0.2f));
            seq.Append(owner.gameObject.transform.DOMove(new Vector3(destination.x - movex, destination.y, destination.z),0.2f));
			seq.AppendInterval(0.1f);

            seq.Append(owner.gameObject.transform.DOMove(new Vector3(destination.x , destination.y + movey, destination.z),0.2f));
			seq.Append(owner.gameObject.transform.DOMove(new Vector3(destination.x , destination.y, destination.z),0.2f));
            seq.AppendInterval(0.1f);

			seq.Append(owner.gameObject.transform.DOMove(new Vector3(destination.x + movex, destination.y + movey,destination.z),0.2f));
			seq.Append(owner.gameObject.transform.DOMove(new Vector3(destination.x + movex, destination.y, destination.z),0.2f));
			seq.AppendInterval(0.1f);

            seq.Append(owner.gameObject.transform.DOMove(new Vector3(destination.x, destination.y + movey, destination.z),0.2f));
            seq.Append(owner.gameObject.transform.DOMove(new Vector3(destination.x, destination.y, destination.z),0.2f));
			seq.AppendInterval(0.1f);

			seq.Append(owner.gameObject.transform.DOMove(new Vector3(destination.x - movex, destination.y + movey, destination.z),0.2f));
            seq.Append(owner.gameObject.transform.DOMove(new Vector3(destination.x - movex,destination.y, destination.z),0.2f));

            // The pestle rises to the top of the bounds. The last move out to 14 movex and the
            // local rotation are joined rather than appended, so they run together.
            seq.Append(owner.gameObject.transform.DOMove(new Vector3(destination.x, parentBounds.center.y + parentBounds.extents.y, destination.z),0.4f));
			seq.AppendInterval(0.1f);
			seq.Join(owner.gameObject.transform.DOMove(new Vector3(destination.x + movex * 14, destination.y ,destination.z),0.2f));
            seq.Join(owner.gameObject.transform.DOLocalRotate(new Vector3(0, -30, 90),1f));

            seq.OnComplete(() => {
                pestle.EmitEvent(ActorEvent.FINISH_GRIND, targetId);
                mortar.FinishGrindEvent(objectId);
                pestle.RemoveState("GrindState");
				hitActor.RemoveState("GrindedState");
                RemoveSelf();
            });
        }

		public override void OnRemove(Context context)
		{
			base.OnRemove(context);
		}

	}
}
