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
            GameObject mouse = container.GetMouth();
            GameObject bottle = container.GetBottom();
            if (null == mouse || null == bottle)
            {
                Debug.LogWarning("TryClampVrTask, no found mouth or bottom");
                return;
            }
            if (!hitActor.HasAttr(ActorAttr.LUA_CONTAINER_RADIUS))  //不是容器
            {
                return;
            }
            float distanceBetweenTwoPoints = Vector3.Distance(mouse.transform.position, bottle.transform.position);
            float containerRadius = float.Parse(hitActor.GetAttr(ActorAttr.LUA_CONTAINER_RADIUS).ToString());
            Vector3 pos = bottle.transform.InverseTransformPoint(actor.transform.position);
            Vector3 temp = new Vector3(pos.x, 0, pos.z);
            if (temp.magnitude < containerRadius && pos.y < distanceBetweenTwoPoints&& pos.y > 0)
            {
                container.EmitEvent(ActorEvent.DIRECT_CREATEELEMENT_EVENT, actor.GetAttr(ActorAttr.LUA_OBJECT_UUID));
            }
        }
    }
}
