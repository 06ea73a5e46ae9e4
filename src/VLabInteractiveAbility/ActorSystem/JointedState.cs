/*
 * Joints one actor point to another for as long as the state lives. OnAdd takes the detected point
 * pair, the joint action config and both points from the context. OnAddLate then snaps the moving
 * side into place and links it to the joint point with the lock on. A drag start or removal of the
 * state tears the link down again. OnAdd must run before OnAddLate and Adjust, which read the
 * fields it fills, and the detector and detected id accessors need a pair to have been found.
 */
using UnityEngine;
using VLabGeneralAbility;
namespace VLabInteractiveAbility.ActorSystem{
    public class JointedState:State,IJointedState{
        IState _link;
        ActorPoint _jointedPoint;
        ActorPoint _jointPoint;
        /// <summary>
        /// Nullable so OnAdd can tell whether context.data held a pair at all; OnRemove and Adjust
        /// check it before touching the pair or the config.
        /// </summary>
        ActorPoint.Pair? _pair;
        JointActionData _actionConfig;
        LinkRelationParent linkParent;
        LinkRelationChild linkChild;
        public override void OnAdd(Context context,out object data){
            base.OnAdd(context);
            _pair=context.data as ActorPoint.Pair?;
            if(_pair==null){
                Debug.LogWarning("JointedState, no found ActorPoint.Pair");
                // With no pair the state removes itself and returns null data, leaving
                // _actionConfig and both points unset.
                RemoveSelf();
                data=null;
                return;
            }
            _link=context.link;
            _actionConfig=(JointActionData)context.data1;
 
            _jointedPoint=context.selectChild1 as ActorPoint;
            _jointPoint=context.selectChild2 as ActorPoint;
            // The data handed back is the pair's GetData for the config's inverse flag; OnRemove
            // hands back the result of the same call.
            data=_pair.Value.GetData(_actionConfig.inverse);
            
        }
        public override void OnAddLate(Context context){
            base.OnAddLate(context);
            Adjust();
            // The pose is snapped first, then linked. The child component goes on the same object
            // Adjust moved: the jointed actor's root when childFollow is false, or the jointed
            // point itself when it is true.
            linkParent= _jointPoint.gameObject.AddComponent<LinkRelationParent>();
            if (!_actionConfig.childFollow)
                linkChild=_jointedPoint.actor.gameObject.AddComponent<LinkRelationChild>();
            else
                linkChild = _jointedPoint.gameObject.AddComponent<LinkRelationChild>();
            linkParent.BiuldLinkRelation(linkChild);
            linkParent.SetLock(true);
        }
        public override void OnTick(){
        }
        public override void OnRemove(Context context,out object data){
            base.OnRemove(context);
            // Both link components are destroyed and the linked state is removed; if OnAdd bailed
            // out early they are null and skipped.
            if(null!=linkParent){
                Object.Destroy(linkParent);
            }
            if(null!=linkChild){
                Object.Destroy(linkChild);
            }
            if(_link!=null){
                _link.RemoveSelf();
            }
            data=null;
            // This guard also keeps _actionConfig from being read when OnAdd found no pair,
            // because it is only set after the pair check.
            if(_pair!=null){
                data=_pair.Value.GetData(_actionConfig.inverse);
            }
        }
        public override void OnEvent(string eventName,object eventData){
            if(eventName.Equals("OnBeginDrag")){
                // Without the detector-only flag, any drag start removes the joint. With it, only
                // a drag whose event data is the detector point, matched by id, does.
                if(!IsOnlyRemoveByDetectorMove()){
                    RemoveSelf();
                }else{
                    ActorPoint point=eventData as ActorPoint;
                    if(point!=null&&point.GetId()==GetDetectorId()){
                        RemoveSelf();
                    }
                }
            }else if(eventName.Equals("OnDrawGizmos")){

            }
        }
        public int GetDetectorId(){
            return _pair.Value.detector.GetId();
        }
        public int GetDetectedId(){
            return _pair.Value.detected.GetId();
        }
        public bool IsOnlyRemoveByDetectorMove(){
            return _actionConfig.onlyRemoveByDetectorMove;
        }
        void Adjust(){
            if(_pair==null)
                return;
            // Example: with localPos (0, 0.1, 0), the moved transform lands 0.1 along the joint
            // point's local y, scaled by that transform. Its rotation becomes the joint point's
            // rotation followed by localRot.
            Vector3 localPos=_actionConfig.GetAdjustPosition();
            Quaternion localRot=_actionConfig.GetAdjustRotation();
             ActorPoint point=_jointPoint;
            ActorPoint selfPoint=_jointedPoint;
            Transform adjustTrans=_actionConfig.childFollow?selfPoint.transform:selfPoint.actor.transform;
            adjustTrans.position=point.transform.TransformPoint(localPos);
            adjustTrans.rotation=point.transform.rotation*localRot;
        }
    }
}
