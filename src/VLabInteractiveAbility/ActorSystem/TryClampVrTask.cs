/*
 * Checks whether the acting actor sits inside the container actor given in context.select and, if
 * so, asks that container to create an element for the actor's UUID. A missing Container
 * component, mouth or bottom logs a warning and stops. An actor without a container radius
 * attribute stops silently.
 */
using UnityEngine;
namespace VLabInteractiveAbility.ActorSystem
{
    public class TryClampVrTask : Task
    {
        ConfigData _config;
        public override bool Init(IActor actor)
        {
            return true;
        }
        public override void DoTask(IActor actor, Context context)
        {
            IActor hitActor = context.select;
            if (hitActor == null)
            {
                Debug.LogWarning("TryClampVrTask, no found hitActor");
                return;
            }
            VLabGeneralAbility.Container container = hitActor.GetComponent<VLabGeneralAbility.Container>();
            if (null == container)
            {
                Debug.LogWarning("TryClampVrTask, no found container ablity");
                return;
            }
            GameObject mouth = container.GetMouth();
            GameObject bottom = container.GetBottom();
            if (null == mouth || null == bottom)
            {
                Debug.LogWarning("TryClampVrTask, no found mouth or bottom");
                return;
            }
            if (!hitActor.HasAttr(ActorAttr.LUA_CONTAINER_RADIUS))  //不是容器
            {
                return;
            }
            float distanceBetweenTwoPoints = Vector3.Distance(mouth.transform.position, bottom.transform.position);
            // The attribute is read through ToString and then parsed, so it must print as a float
            // number.
            float containerRadius = float.Parse(hitActor.GetAttr(ActorAttr.LUA_CONTAINER_RADIUS).ToString());
            // The actor's position in the bottom's local frame; the test treats local y as height
            // above the bottom and x/z as offset from the axis. Example: radius 0.05, mouth 0.1
            // from bottom, local (0.03, 0.05, 0.02). The horizontal offset is 0.036 < 0.05 and 0 <
            // 0.05 < 0.1, so the event fires.
            Vector3 pos = bottom.transform.InverseTransformPoint(actor.transform.position);
            Vector3 horizontal = new Vector3(pos.x, 0, pos.z);
            if (horizontal.magnitude < containerRadius && pos.y < distanceBetweenTwoPoints&& pos.y > 0)
            {
                container.EmitEvent(ActorEvent.DIRECT_CREATEELEMENT_EVENT, actor.GetAttr(ActorAttr.LUA_OBJECT_UUID));
            }
        }
    }
}
