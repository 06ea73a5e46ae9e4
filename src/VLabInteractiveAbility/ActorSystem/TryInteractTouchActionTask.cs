/*
 * Touch-driven form of the interact task. The pair comes from the actor's PreDetectorState current
 * selection instead of context.data, and only clamp and clampContainer are handled.
 */
using UnityEngine;
using LitJson;
namespace VLabInteractiveAbility.ActorSystem{
    public class TryInteractTouchActionTask:Task{
        ConfigData _config;
        public override bool Init(IActor actor){    
            return true;
        }
        public override void DoTask(IActor actor, Context context){
            PreDetectorState state=actor.GetState<PreDetectorState>() as PreDetectorState;
            if(state==null){
                return;
            }
            ActorPoint.Pair? res=state.GetCurrentSelect();
            if(res==null){
                return;
            }
            ActorPoint.Pair pair=res.Value;
            string action=pair.rule.onDetect["action"].AsString;
            if(action.Equals("clamp")){
                // The selection is already held in res, so the detector state can be removed
                // first. context.data is not set in this branch.
                ActorExtension.RemoveState<PreDetectorState>(actor);
                IActor root=pair.detector.actor;
                IActor clamped=pair.detected.actor;
                context.select=clamped;
                clamped.RemoveState(state => state is IJointedState, context);
                ActorExtension.AddState<ClampState>(root, context);
            }else if(action.Equals("clampContainer")){
                ActorExtension.RemoveState<PreDetectorState>(actor);
                IActor op = pair.detector.actor;
                IActor target = pair.detected.actor;
                context.select = target;
                // Instead of a clamp animation, the actor runs TryClampVrTask at once, testing
                // whether it sits inside the selected container.
                actor.DoTask(new TryClampVrTask(),context);
            }
        }
    }
}
