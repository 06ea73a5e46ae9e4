/*
 * Carries out the action named in a detected point pair's rule. context.data must hold an
 * ActorPoint.Pair whose rule.onDetect["action"] chooses joint, line joint, plane joint, clamp,
 * container clamp, clamp release, pour or slice. Each branch writes the actors or points and the
 * pair into the context, then adds or removes a state on the matching actor, which reads its
 * inputs from those context slots. Every non-joint action except slice does nothing on PSVR, and
 * an unknown action does nothing.
 */
using UnityEngine;
using LitJson;
namespace VLabInteractiveAbility.ActorSystem{
    public class TryInteractActionTask:Task{
        ConfigData _config;
        public override bool Init(IActor actor){    
            return true;
        }
        public override void DoTask(IActor actor, Context context){
            // Both checks return quietly: there is either no data or data that is not a pair.
            if(context.data==null)
                return;
            ActorPoint.Pair? res=context.data as ActorPoint.Pair?;
            if(res==null){
                return;
            }
            ActorPoint.Pair pair=res.Value;
            string action=pair.rule.onDetect["action"].AsString;
            if(action.Equals("joint")){
                // The whole onDetect object is deserialised into the action's data type, so its
                // keys must map onto that type's fields.
                JointActionData data=JsonMapper.ToObject<JointActionData>(pair.rule.onDetect.ToJson());
                ActorPoint jointPoint=pair.detector;
            ActorPoint jointedPoint=pair.detected;
            // By default the detector point is the one joined to and the detected point is the one
            // that moves; inverse swaps the roles.
            if(data.inverse){
                jointPoint=pair.detected;
                jointedPoint=pair.detector;
            }
            // The joint state reads these slots: the two points, the pair in data and the action
            // config in data1.
            context.selectChild1=jointPoint;
            context.selectChild2=jointedPoint;
            context.data=res;
            context.data1=data;
                // Any clamp on the joint point's actor is removed before the joint state is added
                // to the jointed point.
                ActorExtension.RemoveState<ClampedState>(jointPoint.actor,context);
                jointedPoint.AddState<JointState>(context);   
            }else if(action.Equals("lineJoint")){
            // Same steps as the joint branch, using LineJointActionData and LineJointState.
            LineJointActionData data=JsonMapper.ToObject<LineJointActionData>(pair.rule.onDetect.ToJson());
            ActorPoint jointPoint=pair.detector;
            ActorPoint jointedPoint=pair.detected;
            if(data.inverse){
                jointPoint=pair.detected;
                jointedPoint=pair.detector;
            }
            context.selectChild1=jointPoint;
            context.selectChild2=jointedPoint;
            context.data=res;
            context.data1=data;
            ActorExtension.RemoveState<ClampedState>(jointPoint.actor,context);
            jointedPoint.AddState<LineJointState>(context);   
            }else if(action.Equals("planeJoint")){
            // Same steps as the joint branch, using PlaneJointActionData and PlaneJointState.
            PlaneJointActionData data=JsonMapper.ToObject<PlaneJointActionData>(pair.rule.onDetect.ToJson());
            ActorPoint jointPoint=pair.detector;
            ActorPoint jointedPoint=pair.detected;
            if(data.inverse){
                jointPoint=pair.detected;
                jointedPoint=pair.detector;
            }
            context.selectChild1=jointPoint;
            context.selectChild2=jointedPoint;
            context.data=res;
            context.data1=data;
            ActorExtension.RemoveState<ClampedState>(jointPoint.actor,context);
            jointedPoint.AddState<PlaneJointState>(context);    
            }else if(action.Equals("clamp")){
                if (VLabGeneralAbility.PlatformUtl.IsPSVR())
                    return;
                // The detector actor clamps the detected one. Any jointed state on the clamped
                // actor is removed first, so it is free to be held.
                IActor root=pair.detector.actor;
                IActor clamped=pair.detected.actor;
                context.select=clamped;
                context.data=res;
                clamped.RemoveState(state => state is IJointedState, context);
                ActorExtension.AddState<ClampState>(root, context);
            }else if(action.Equals("clampContainer")){
                if (VLabGeneralAbility.PlatformUtl.IsPSVR())
                    return;
                IActor op = pair.detector.actor;
                IActor target = pair.detected.actor;
                // ClampAnimState goes on the detector actor, with the detected container in
                // context.select.
                context.select = target;
                context.data = res;
                ActorExtension.AddState<ClampAnimState>(op, context);
            }else if(action.Equals("clampPlace")){
                if (VLabGeneralAbility.PlatformUtl.IsPSVR())
                    return;
                IActor bottle = pair.detector.actor;
                IActor hodler = pair.detected.actor;
                // Releasing onto a place only removes the detector actor's ClampState; the
                // detected holder is not touched.
                ActorExtension.RemoveState<ClampState>(bottle);
            }else if(action.Equals("pour")){
                if (VLabGeneralAbility.PlatformUtl.IsPSVR())
                    return;
                IActor op = pair.detector.actor;
                IActor target = pair.detected.actor;
                // Here the state goes on the detected target, and context.select carries the
                // detector actor.
                context.select = op;
                context.data = res;
                ActorExtension.AddState(target, StateId.POURED_STATE, context);
            }else if (action.Equals("slice"))
            {
                IActor root = pair.detector.actor;
                IActor clamped = pair.detected.actor;
                context.select = clamped;
                context.data = res;
                // The slice state goes on the detector actor, whichever actor runs the task.
                ActorExtension.AddState(root, StateId.SLICE_STATE, context);
            }
        }
    }
}
