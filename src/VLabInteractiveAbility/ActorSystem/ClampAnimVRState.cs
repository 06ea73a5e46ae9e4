/*
 * When the state is added, it checks whether the owner's position lies inside the cylinder of the
 * selected actor's Container, measured in the bottom point's local space. The position must be
 * within the radius attribute of the vertical axis and between the bottom and the mouth height. If
 * it is, the container emits its create-element event with the owner's UUID attribute. Every
 * failed lookup and the inside case remove the state; only the outside case leaves it in place.
 */
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
    public class ClampAnimVRState : State
    {
        private IActor targetActor = null;

        public override void OnAdd(Context context)
        {
            base.OnAdd(context);
            targetActor = context.select;
            if (targetActor == null)
            {
                Debug.LogWarning("ClampAnimState, no found hitActor");
                RemoveSelf();
                return;
            }

            var container = targetActor.GetComponent<Container>();
            if (null == container)
            {
                Debug.LogWarning("ClampAnimState, no found container ablity");
                RemoveSelf();
                return;
            }

            var mouth = container.GetMouth();
            var bottom = container.GetBottom();
            if (null == mouth || null == bottom)
            {
                Debug.LogWarning("ClampAnimState, no found mouth or bottom");
                RemoveSelf();
                return;
            }

            if (!targetActor.HasAttr(ActorAttr.LUA_CONTAINER_RADIUS))
            {
                RemoveSelf();
                return;
            }

            float height = Vector3.Distance(mouth.transform.position, bottom.transform.position);
            // float.Parse throws on non-numeric text; Actor.AddState catches and logs the
            // exception, and the state stays added.
            float radiusVal = float.Parse(targetActor.GetAttr(ActorAttr.LUA_CONTAINER_RADIUS).ToString());
            var localPosition = bottom.transform.InverseTransformPoint(owner.transform.position);
            var axisDistance = new Vector3(localPosition.x, 0.0f, localPosition.z).magnitude;

            // Example: radius 0.05 and local position (0.03, 0.1, 0.04) give an axis distance of
            // 0.05, which is not below the radius, so the point counts as outside.
            if (axisDistance < radiusVal && localPosition.y < height && localPosition.y > 0)
            {
                container.EmitEvent(ActorEvent.DIRECT_CREATEELEMENT_EVENT,owner.GetAttr(ActorAttr.LUA_OBJECT_UUID));
                RemoveSelf();
            }
        }
    }
}
