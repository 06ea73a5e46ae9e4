using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using RalvoRo;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = System.Object;

namespace VLabInteractiveAbility
{
    
    /// <summary>
    /// JointComponent作为一个中枢节点，
    /// 用于在初始化时对当前actor下的所有JointPointComponent与BeJointedPointComponent进行初始化
    /// 并维护对这些组件对象的引用
    /// 最后，在初始化与析构时进行全局静态Map与当前所属Actor的实例id的注册与移除。
    /// </summary>
    [ActorComponent]
    public class JointComponent : MonoBehaviour
    {
        private readonly List<JointPointComponent> jointPoints = new List<JointPointComponent>();
        private readonly List<BeJointedPointComponent> beJointedPoints = new List<BeJointedPointComponent>();
        /// <summary>
        /// JSON field names read from event payloads. The spellings must match the senders exactly.
        /// </summary>
        private static readonly string SELF_TAG            = "selfTag";
        private static readonly string OTHER_TAG           = "otherTag";
        private static readonly string OTHER_ENTITY_ID     = "otherId";
        private static readonly string MAX_COUNT           = "maxCount";
        private static readonly string OTHER_OBJ_TYPE      = "otherObjType";
        private static readonly string ENABLE              = "enable";
        private static readonly string TAG                 = "tag";
        private static readonly string CONSTRIANT          = "constriant";
        private string[] eventNames = new string[] { "OnJoint", "OnDisjoint", "OnBeforePreJoint", "OnPreJoint", "OnEndPreJoint", "OnBeJointed", "OnBeDisjointed" };
        private string luaObjId;
        private ActorComponent actorComponent;
        /// <summary>
        /// Actor attribute names: a config file path, and an integer detection type.
        /// </summary>
        private static readonly string JOINT_POINT_CONFIG   = "JointPointConfig";
        private static readonly string JOINT_DETECT_TYPE    = "JointDetectType";
    
        /// <summary>
        /// Registry shared by every JointComponent, keyed by the owning actor's LUA_OBJECT_UUID.
        /// Joint, Disjoint and BeDisjoint use it to reach the other entity's component from the id
        /// in an event payload. An entry only exists between a successful Awake and OnDestroy.
        /// </summary>
        private static readonly Dictionary<string, JointComponent> jointComponents = new Dictionary<string, JointComponent>();
        void Awake()
        {
            actorComponent = GetComponent<ActorComponent>();
            if (actorComponent != null)
            {
                 try
                {
                    // Each handler reads its fields from a JsonData payload. A payload that is not
                    // JsonData becomes null, and indexing it throws inside the try, so the error
                    // is logged and nothing is changed.
                    actorComponent.actor.RegisterEvent(ActorEvent.JOINT, data =>
                    {
                        var ld = data as LitJson.JsonData;
                        try
                        {
                            Joint(ld[SELF_TAG].AsString, ld[OTHER_ENTITY_ID].AsString,ld[OTHER_TAG].AsString);
                        }
                        catch (Exception ex)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.JOINT}, Error = {ex.Message}");
                        }
                        
                    } );
                    
                    // No payload is read, so any data is accepted.
                    actorComponent.actor.RegisterEvent(ActorEvent.DISJOINT_ALL, data =>
                    {
                            DisjointAll();
                    } );

                    actorComponent.actor.RegisterEvent(ActorEvent.DISJOINT_ALL_BY_TAG, data =>
                    {
                        var ld = data as LitJson.JsonData;
                        try
                        {
                             DisjointAll(ld[SELF_TAG].AsString);
                        }
                        catch (Exception ex)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.DISJOINT_ALL_BY_TAG}, Error = {ex.Message}");
                        }
                        
                        
                    } );                    
                    
                    actorComponent.actor.RegisterEvent(ActorEvent.DISJOINT_ALL_BY_ENTITYID_AND_TAG, data =>
                    {
                        var ld = data as LitJson.JsonData;
                        try
                        {
                             Disjoint(ld[SELF_TAG].AsString, ld[OTHER_ENTITY_ID].AsString, ld[OTHER_TAG].AsString);
                        }
                        catch (Exception ex)
                        {
                             RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.DISJOINT_ALL_BY_ENTITYID_AND_TAG}, Error = {ex.Message}");
                        }                        
                    } );
                    
                    // No payload is read; every be-jointed point on this actor is detached.
                    actorComponent.actor.RegisterEvent(ActorEvent.BE_JOINTED_POINT_DISJOINT_ALL, data =>
                    {
                        BeDisjointAll();
                    } );

                    actorComponent.actor.RegisterEvent(ActorEvent.BE_JOINTED_POINT_DISJOINT_ALL_BY_TAG, data =>
                    {
                        var ld = data as LitJson.JsonData;
                        try
                        {
                            BeDisjointAll(ld[SELF_TAG].AsString);
                        }
                        catch (Exception ex)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.BE_JOINTED_POINT_DISJOINT_ALL_BY_TAG}, Error = {ex.Message}");
                        }
                        
                        
                    } );                    
                    
                    actorComponent.actor.RegisterEvent(ActorEvent.BE_JOINTED_POINT_DISJOINT_ALL_BY_ENTITYID_AND_TAG, data =>
                    {
                        var ld = data as LitJson.JsonData;
                        try
                        {
                            BeDisjoint(ld[SELF_TAG].AsString, ld[OTHER_ENTITY_ID].AsString, ld[OTHER_TAG].AsString);
                        }
                        catch (Exception ex)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.BE_JOINTED_POINT_DISJOINT_ALL_BY_ENTITYID_AND_TAG}, Error = {ex.Message}");
                        }                         
                    } );                    
                    actorComponent.actor.RegisterEvent(ActorEvent.MODIFY_JOINT_POINT_JOINT_MAX_COUNT, data =>
                    {
                        var ld = data as LitJson.JsonData;
                        try
                        {
                            ModifyJointPointMaxJointCount(ld[SELF_TAG].AsString, ld[MAX_COUNT].AsInt);
                        }
                        catch (Exception ex)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.MODIFY_JOINT_POINT_JOINT_MAX_COUNT}, Error = {ex.Message}");
                        }

                    } );
                    
                    actorComponent.actor.RegisterEvent(ActorEvent.MODIFY_BE_JOINTED_POINT_JOINT_MAX_COUNT, data =>
                    {
                        var ld = data as LitJson.JsonData;
                        try
                        {
                            ModifyBeJointedPointMaxJointCount(ld[SELF_TAG].AsString, ld[OTHER_TAG].AsString, ld[OTHER_OBJ_TYPE].AsInt, ld[MAX_COUNT].AsInt);
                        }
                        catch (Exception ex)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.MODIFY_BE_JOINTED_POINT_JOINT_MAX_COUNT}, Error = {ex.Message}");
                        }
                    } );
                    
                    actorComponent.actor.RegisterEvent(ActorEvent.JOINT_POINT_OPEN_DETECT, data =>
                    {
                        var ld = data as LitJson.JsonData;
                        try
                        {
                            JointPointOpenDetect(ld[SELF_TAG].AsString, ld[ENABLE].AsBool);
                        }
                        catch (Exception ex)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.JOINT_POINT_OPEN_DETECT}, Error = {ex.Message}");
                        }                         
                    } );
                    
                    actorComponent.actor.RegisterEvent(ActorEvent.BE_JOINTED_POINT_OPEN_DETECT, data =>
                    {
                        var ld = data as LitJson.JsonData;
                        try
                        {
                            BeJointedPointOpenDetect(ld[SELF_TAG].AsString, ld[ENABLE].AsBool);
                            
                        }
                        catch (Exception ex)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.BE_JOINTED_POINT_OPEN_DETECT}, Error = {ex.Message}");
                        }                         
                    } );                   
                    
                    actorComponent.actor.RegisterEvent(ActorEvent.JOINT_POINT_EXECUTE_JOINT_DETECT, data =>
                    {
                        try
                        {
                            // The payload may be the tag as a plain string or a JsonData object
                            // with a "tag" field. An empty string falls through to the JsonData
                            // path, which then throws and is logged.
                            var tag = data as string;
                            if (string.IsNullOrEmpty(tag))
                            {
                                var ld = data as LitJson.JsonData;
                                tag = ld[TAG].AsString;
                            }
                            JointPointExecuteJointDetect(tag);

                        }
                        catch (Exception ex)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.JOINT_POINT_EXECUTE_JOINT_DETECT}, Error = {ex.Message}");
                        }

                    } );
                    
                    actorComponent.actor.RegisterEvent(ActorEvent.BE_JOINTED_POINT_EXECUTE_JOINT_DETECT, data =>
                    {
                        try
                        {
                            // Accepts the same two payload forms as
                            // JOINT_POINT_EXECUTE_JOINT_DETECT.
                            var tag = data as string;
                            if (string.IsNullOrEmpty(tag))
                            {
                                var ld = data as LitJson.JsonData;
                                tag = ld[TAG].AsString;
                            }
                            
                            BeJointedPointExecuteJointDetect(tag);
                        }
                        catch (Exception ex)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.BE_JOINTED_POINT_EXECUTE_JOINT_DETECT}, Error = {ex.Message}");
                        }

                    } );                    

                    //设置拼接条件
                    actorComponent.actor.RegisterEvent(ActorEvent.MODIFY_OVERRIDE_JOINT_CONSTRIANT, data =>
                    {
                        try
                        {
                           var ld = data as LitJson.JsonData;
                            string mySelfTag  = ld[SELF_TAG].AsString;
                            string otherTag   = ld[OTHER_TAG].AsString;
                            int otherObjType  = ld[OTHER_OBJ_TYPE].AsInt;
                            string constriant = ld[CONSTRIANT].AsString;
                            
                            ModifyOverrideJointConstriant(mySelfTag, otherTag, otherObjType, constriant);
                        }
                        catch (Exception ex)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.MODIFY_OVERRIDE_JOINT_CONSTRIANT}, Error = {ex.Message}");
                        }

                    } );
                    
                    //设置滑动卡扣的辅助约束
                    actorComponent.actor.RegisterEvent(ActorEvent.MODIFY_SLIDE_CLAMP_CONSTRIANT, data =>
                    {
                        try
                        {
                            var ld = data as LitJson.JsonData;
                            string mySelfTag  = ld[SELF_TAG].AsString;
                            string otherTag   = ld[OTHER_TAG].AsString;
                            int otherObjType  = ld[OTHER_OBJ_TYPE].AsInt;
                            string constriant = ld[CONSTRIANT].AsString;
                            
                            ModifySlideClampConstriant(mySelfTag, otherTag, otherObjType, constriant);
                        }
                        catch (Exception ex)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.MODIFY_SLIDE_CLAMP_CONSTRIANT}, Error = {ex.Message}");
                        }

                    } );
                    
                    actorComponent.actor.RegisterEvent(ActorEvent.OPEN_SLIDE_CLAMP, data =>
                    {
                        try
                        {
                            var ld = data as LitJson.JsonData;
                            string mySelfTag  = ld[SELF_TAG].AsString;
                            string otherTag   = ld[OTHER_TAG].AsString;
                            int otherObjType  = ld[OTHER_OBJ_TYPE].AsInt;
                            bool enable       = ld[ENABLE].AsBool;
                            
                            BeJointedPointOpenSlideClamp(mySelfTag, otherTag, otherObjType, enable);
                        }
                        catch (Exception ex)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"[JointComponent] Receive Event {ActorEvent.OPEN_SLIDE_CLAMP}, Error = {ex.Message}");
                        }

                    } );                    

                    string jointSetting = actorComponent.actor.GetAttr(JOINT_POINT_CONFIG) as string;
                    int jointDetectType = 0;
                    // If the attribute is missing (null ToString) or not an integer, the error is
                    // only logged. jointDetectType stays 0, which ParseJointSetting turns into
                    // (FinderStrategyType)0.
                    try
                    {
                        Object attr = actorComponent.actor.GetAttr(JOINT_DETECT_TYPE);
                        jointDetectType = Int32.Parse(attr.ToString());
                    }
                    catch (Exception e)
                    {
                        Debug.LogErrorFormat("[JointPointComponent Parse DetectType error = {0}]", e.Message);
                    }

                    //1. 从Actor中取仿真ID.
                    luaObjId = actorComponent.actor.GetAttr(ActorAttr.LUA_OBJECT_UUID).ToString();
                    
                    //2. 初始化拼接组件.
                    ParseJointSetting(GetJointSetting(jointSetting), jointDetectType, luaObjId);
                    
                    //3. 注册到全局使用
                    if (luaObjId == null)
                    {
                        RalvoRo.U3DUtil.LogAppError("Before Init JointComponent must set LUA_OBJECT_UUID.");
                        return;
                    }
                    // Dictionary.Add throws on a duplicate id. The catch below then logs it and
                    // destroys this component, so two actors with the same id cannot both be
                    // registered.
                    jointComponents.Add(luaObjId, this);
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("[JointPointComponent ParseJointSetting error = {0}]", e.Message);
                    Destroy(this);
                }
            }
        }

        private JointSetting GetJointSetting(string path)
        {
            // An empty or null path yields no setting rather than an exception, and
            // ParseJointSetting rejects that.
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            // ReadAllText throws if the file is missing or unreadable. Awake catches that and
            // destroys the component.
            string setting          = File.ReadAllText(path);
            //解析json到实体对象.
            JointSetting jointSetting = JsonMapper.ToObject<JointSetting>(setting);
            return jointSetting;
        }
        
        /// <summary>
        /// 在解析JointSetting的时候会对挂载的组件标记拼接类型
        /// </summary>
        /// <exception cref="ArgumentException"></exception>
        private void ParseJointSetting(JointSetting js, int detectType, object luaObjId)
        {
            FinderStrategyType type = FinderStrategyType.Visual;
            // Only 0 and 1 are cast straight to the enum; any other value falls back to Visual.
            // For example, 1 gives (FinderStrategyType)1, while 5 or -1 give Visual.
            if (detectType >= 0 && detectType < 2)
            {
                type = (FinderStrategyType) detectType;
            }
            Transform tr = transform;
            // A null setting comes from an empty JOINT_POINT_CONFIG path. Throwing here ends Awake
            // in its catch, which destroys this component.
            if (js == null)
            {
                throw new ArgumentException("JointComponent Parse Setting Argument of jps is error.");
            }

            if (js.JointPoints != null && js.JointPoints.Length > 0)
            {
                foreach (var jp in js.JointPoints)
                {
                    if (jp == null)
                    {
                        continue;
                    }
                    
                    // The tag is combined with the lab object type before the config reaches Init,
                    // so Init sees the combined form.
                    jp.CombineTag(js.LabObjType);

                    JointPointComponent jointPointComponent = null;
                    // An empty path mounts the point on this object itself. GetOrAddComponent
                    // reuses a component that is already there, so several configs with an empty
                    // path end up on one component, and each of them adds it to the list again.
                    if (string.IsNullOrEmpty(jp.JointPointPath))
                    {
                        jointPointComponent = gameObject.GetOrAddComponent<JointPointComponent>();
                        jointPointComponent.IsRootTransform = true;
                    }
                    else
                    {
                        Transform jointPointTransform = tr.Find(jp.JointPointPath);
                        if (jointPointTransform == null)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"添加拼接点脚本时候找不到挂载节点 ： {jp.JointPointPath}");
                            // A path that cannot be resolved skips only this point; the remaining
                            // configs are still processed.
                            continue;
                        }
                        
                        jointPointComponent = jointPointTransform.gameObject.GetOrAddComponent<JointPointComponent>();
                        jointPointComponent.IsRootTransform = false;
                        
                        if (jp.NeedReplaceFollowTransform)
                        {
                            // An empty follow path makes the point follow this actor's root
                            // transform.
                            if (string.IsNullOrEmpty(jp.FollowTransformPath))
                            {
                                jointPointComponent.FollowTransform = tr;
                            }
                            else
                            {
                                var followTransform = tr.Find(jp.FollowTransformPath);
                                // If the follow node is not found, the error is logged and
                                // FollowTransform is left as it was.
                                if (followTransform == null)
                                {
                                    RalvoRo.U3DUtil.LogEngineError($"拼接点路径：{jp.JointPointPath}, 替换跟随节点的时候未找到对应的节点：{jp.FollowTransformPath}");
                                }
                                else
                                {
                                    jointPointComponent.FollowTransform = followTransform;
                                }
                            }
                        }
                    }
                        
                    jointPointComponent.FinderStrategyType = type;
                    // Joint points are listed before Init, but be-jointed points are listed after
                    // it. If Init throws, a joint point is already in the list while a be-jointed
                    // point is not.
                    jointPoints.Add(jointPointComponent);

                    jointPointComponent.Init(jp, actorComponent, this, js.LabObjType);
                }
            }

            if (js.BeJointedPoints != null && js.BeJointedPoints.Length > 0)
            {
                foreach (var bp in js.BeJointedPoints)
                {
                    if (bp == null)
                    {
                        continue;
                    }
                    bp.CombineTag(js.LabObjType);

                    BeJointedPointComponent beJointedPointComponent = null;
                    
                    // An empty path mounts the be-jointed point on this object and reuses an
                    // existing component, the same as for joint points.
                    if (string.IsNullOrEmpty(bp.BeJointedPointPath))
                    {
                        beJointedPointComponent = gameObject.GetOrAddComponent<BeJointedPointComponent>();
                        beJointedPointComponent.IsRootTransform = true;
                    }
                    else
                    {
                        Transform beJointedPointTransform = tr.Find(bp.BeJointedPointPath);
                        if (beJointedPointTransform == null)
                        {
                            RalvoRo.U3DUtil.LogEngineError($"添加被拼接点脚本时候找不到挂载节点 ： {bp.BeJointedPointPath}");
                            // A missing mount node skips only this be-jointed point.
                            continue;
                        }
                        
                        beJointedPointComponent = beJointedPointTransform.gameObject.GetOrAddComponent<BeJointedPointComponent>();
                        beJointedPointComponent.IsRootTransform = false;
                        
                        if (bp.NeedReplaceFollowTransform)
                        {
                            // An empty follow path means the point follows the root transform.
                            if (string.IsNullOrEmpty(bp.FollowTransformPath))
                            {
                                beJointedPointComponent.FollowTransform = tr;
                            }
                            else
                            {
                                var followTransform = tr.Find(bp.FollowTransformPath);
                                if (followTransform == null)
                                {
                                    RalvoRo.U3DUtil.LogEngineError($"被拼接点路径：{bp.BeJointedPointPath}, 替换跟随节点的时候未找到对应的节点：{bp.FollowTransformPath}");
                                }
                                else
                                {
                                    beJointedPointComponent.FollowTransform = followTransform;
                                }
                            }
                        }                        
                    }

                    beJointedPointComponent.FinderStrategyType = type;
                    // The collider path name is set before Init and built from the actor id plus
                    // the configured path. FindBeJointedPointComponentByColliderPathName matches
                    // on this value.
                    beJointedPointComponent.CombinedColliderPathName = ActorSystem.TagCombineHelper.CombineColliderPath(luaObjId, bp.BeJointedPointPath);
                    beJointedPointComponent.Init(bp, actorComponent, this, js.LabObjType);
                    beJointedPoints.Add(beJointedPointComponent);
                }
            }
            
        }

        void OnDestroy()
        {
            // Clearing the lists does not remove the point components themselves; only this
            // component's references to them are dropped.
            jointPoints.Clear();
            beJointedPoints.Clear();
            // luaObjId is null when Awake never reached the attribute read, and then there is
            // nothing to remove. An id registered by another actor stays with that actor.
            if (luaObjId != null && jointComponents.TryGetValue(luaObjId, out var registered) && registered == this)
            {
                jointComponents.Remove(luaObjId);
            }
        }
        
        /// <summary>
        /// Returns the live list, not a copy, so a caller that changes it changes this component's
        /// state.
        /// </summary>
        public List<BeJointedPointComponent> GetBeJointedPointComponents()
        {
            return beJointedPoints;
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<JointPointComponent> GetJointPointComponents()
        {
            return jointPoints;
        }

        /// <summary>
        /// Matches on the combined tag and returns the first match. Points with a null or empty
        /// combined tag are never returned.
        /// </summary>
        public JointPointComponent FindJointPointComponent(string combinedTag)
        {
            foreach (var joinitPoint in jointPoints)
            {
                if (string.IsNullOrEmpty(joinitPoint.CombinedTag))
                {
                    continue;
                }
                if (joinitPoint.CombinedTag.Equals(combinedTag))
                {
                    return joinitPoint;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Matches on the configured tag, not the combined tag. The event handlers use this form.
        /// The first match wins.
        /// </summary>
        public JointPointComponent FindJointPointComponentByRealTag(string realTag)
        {
            foreach (var joinitPoint in jointPoints)
            {
                if (string.IsNullOrEmpty(joinitPoint.JointPointTag))
                {
                    continue;
                }
                if (joinitPoint.JointPointTag.Equals(realTag))
                {
                    return joinitPoint;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Matches on the combined tag; the first match wins and empty tags are skipped.
        /// </summary>
        public BeJointedPointComponent FindBeJointedPointComponent(string combineTag)
        {
            foreach (var beJointedPointComponent in beJointedPoints)
            {
                if (string.IsNullOrEmpty(beJointedPointComponent.CombinedTag))
                {
                    continue;
                }
                if (beJointedPointComponent.CombinedTag.Equals(combineTag))
                {
                    return beJointedPointComponent;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Matches on the configured tag. The first match wins.
        /// </summary>
        public BeJointedPointComponent FindBeJointedPointComponentByRealTag(string realTag)
        {
           foreach (var beJointedPoint in beJointedPoints)
            {
                if (string.IsNullOrEmpty(beJointedPoint.BeJointedPointTag))
                {
                    continue;
                }

                if (beJointedPoint.BeJointedPointTag.Equals(realTag))
                {
                    return beJointedPoint;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Compares against the value set in ParseJointSetting; the first match wins.
        /// </summary>
        public BeJointedPointComponent FindBeJointedPointComponentByColliderPathName(string combinedColliderPathName)
        {
            foreach (var beJointedPoint in beJointedPoints)
            {
                if (beJointedPoint.CombinedColliderPathName.Equals(combinedColliderPathName))
                {
                    return beJointedPoint;
                }
            }

            return null;
        }

        /// <summary>
        /// 根据交互框架传入的数据，分配到当前Entity下的JointPointComponent的拼接处理函数。
        /// </summary>
        private void Joint(string myTag, string otherEntityId, string otherTag)
        {
            // Three lookups must all succeed: our joint point, the other entity, and its
            // be-jointed point. Any miss is logged and returns without changing anything.
            JointPointComponent jointPointComponent = FindJointPointComponentByRealTag(myTag);
            if (jointPointComponent == null)
            {
                RalvoRo.U3DUtil.LogAppError($"[JointComponent -> JOINT] tag = {myTag} of JointPointComponent not found.");
                return;
            }

            JointComponent jointComponent = null;
            // TryGetValue throws on a null id. The JOINT handler catches that and logs it.
            jointComponents.TryGetValue(otherEntityId, out jointComponent);
            if (jointComponent == null)
            {
                RalvoRo.U3DUtil.LogAppError($"[JointComponent -> JOINT] entityid = {otherEntityId} of JointComponent not found.");
                return;
            }

            // The other tag is looked up on the other entity's be-jointed points, so the events
            // must name a joint point on this side and a be-jointed point on the other.
            BeJointedPointComponent beJointedPointComponent = jointComponent.FindBeJointedPointComponentByRealTag(otherTag);
            if (beJointedPointComponent  == null)
            {
                RalvoRo.U3DUtil.LogAppError($"[JointComponent -> JOINT] tag = {otherTag} of BeJointedPointComponent not found.");
                return;
            }
            
            //可以拼接完成后，改变物体的拼接关系
            beJointedPointComponent.Joint(jointPointComponent, true);
        }
        
        private void Disjoint(string myTag, string otherEntityId, string otherTag)
        {
            JointPointComponent jointPointComponent = FindJointPointComponentByRealTag(myTag);
            if (jointPointComponent == null)
            {
                RalvoRo.U3DUtil.LogAppError($"[JointComponent -> DISJOINT_BY_ENTITY_ID_AND_TAG] tag = {myTag} of JointPointComponent not found.");
                return;
            }
            
            JointComponent jointComponent = null;
            jointComponents.TryGetValue(otherEntityId, out jointComponent);
            if (jointComponent == null)
            {
                RalvoRo.U3DUtil.LogAppError($"[JointComponent -> DISJOINT_BY_ENTITY_ID_AND_TAG] entityid = {otherEntityId} of JointComponent not found.");
                return;
            }

            // As in Joint, the disjoint is carried out by the other entity's be-jointed point.
            BeJointedPointComponent beJointedPointComponent = jointComponent.FindBeJointedPointComponentByRealTag(otherTag);
            if (beJointedPointComponent  == null)
            {
                RalvoRo.U3DUtil.LogAppError($"[JointComponent -> DISJOINT_BY_ENTITY_ID_AND_TAG] tag = {otherTag} of BeJointedPointComponent not found.");
                return;
            }
            //可以拼接完成后，改变物体的拼接关系
            beJointedPointComponent.Disjoint(jointPointComponent, true);
        }
        
        /// <summary>
        /// Detaches only the first joint point whose configured tag matches.
        /// </summary>
        private void DisjointAll(string myTag)
        {
            //可以拼接完成后，改变物体的拼接关系
            JointPointComponent jointPointComponent = FindJointPointComponentByRealTag(myTag);
            if (jointPointComponent == null)
            {
                RalvoRo.U3DUtil.LogAppError($"[JointComponent -> DISJOINT_ALL_BY_TAG] tag = {myTag} of JointPointComponent not found.");
                return;
            }
            
            jointPointComponent.DisjointAll();
        }
        
                
        /// <summary>
        /// Detaches every joint point on this actor; null entries are skipped.
        /// </summary>
        private void DisjointAll()
        {
            //可以拼接完成后，改变物体的拼接关系
            foreach (var jointPoint in jointPoints)
            {
                jointPoint?.DisjointAll();
            }
        }
        
        /// <summary>
        /// This is the mirror of Disjoint. Our be-jointed point is matched by myTag, and the other
        /// entity's joint point is matched by otherTag.
        /// </summary>
        private void BeDisjoint(string myTag, string otherEntityId, string otherTag)
        {
            BeJointedPointComponent beJointedPointComponent = FindBeJointedPointComponentByRealTag(myTag);
            if (beJointedPointComponent  == null)
            {
                RalvoRo.U3DUtil.LogAppError($"[JointComponent -> BE_JOINTED_POINT_DISJOINT_ALL_BY_ENTITYID_AND_TAG] tag = {myTag} of JointPointComponent not found.");
                return;
            }
            
            JointComponent jointComponent = null;
            jointComponents.TryGetValue(otherEntityId, out jointComponent);
            if (jointComponent == null)
            {
                RalvoRo.U3DUtil.LogAppError($"[JointComponent -> BE_JOINTED_POINT_DISJOINT_ALL_BY_ENTITYID_AND_TAG] entityid = {otherEntityId} of JointComponent not found.");
                return;
            }

            // otherTag is resolved against the other entity's joint points here, not its
            // be-jointed points.
            JointPointComponent jointPointComponent = jointComponent.FindJointPointComponentByRealTag(otherTag);
            if (jointPointComponent == null)
            {
                RalvoRo.U3DUtil.LogAppError($"[JointComponent -> BE_JOINTED_POINT_DISJOINT_ALL_BY_ENTITYID_AND_TAG] tag = {otherTag} of BeJointedPointComponent not found.");
                return;
            }
            //可以拼接完成后，改变物体的拼接关系
            beJointedPointComponent.Disjoint(jointPointComponent, true);
        }
        
        private void BeDisjointAll(string myTag)
        {
            BeJointedPointComponent beJointedPointComponent = FindBeJointedPointComponentByRealTag(myTag);
            if (beJointedPointComponent  == null)
            {
                RalvoRo.U3DUtil.LogAppError($"[JointComponent -> BE_JOINTED_POINT_DISJOINT_ALL_BY_TAG] tag = {myTag} of JointPointComponent not found.");
                return;
            }
            
            beJointedPointComponent.DisjointAll();
        }
        
        /// <summary>
        /// Detaches every be-jointed point on this actor; null entries are skipped.
        /// </summary>
        private void BeDisjointAll()
        {
            //可以拼接完成后，改变物体的拼接关系
            foreach (var beJointedPoint in beJointedPoints)
            {
                beJointedPoint?.DisjointAll();
            }
        }

        /// <summary>
        /// Only the first joint point with a matching tag is changed, because the loop breaks. An
        /// unknown tag changes nothing and logs nothing.
        /// </summary>
        private void JointPointOpenDetect(String tag, bool enable)
        {
            foreach (var joinitPoint in jointPoints)
            {
                if (joinitPoint.JointPointTag != null && joinitPoint.JointPointTag.Equals(tag))
                {
                    joinitPoint.OpenDetect = enable;
                    break;
                }
            }
        }
        
        private void BeJointedPointOpenDetect(string tag, bool enable)
        {
            foreach (var beJointedPoint in beJointedPoints)
            {
                if (beJointedPoint.BeJointedPointTag != null && beJointedPoint.BeJointedPointTag.Equals(tag))
                {
                    beJointedPoint.OpenDetect = enable;
                    break;
                }
            }
        }
        
        /// <summary>
        /// Updates only the first matching joint point. The value is passed through without any
        /// range check here.
        /// </summary>
        private void ModifyJointPointMaxJointCount(String jointPointTag, int maxCount)
        {
            foreach (var joinitPoint in jointPoints)
            {
                if (joinitPoint.JointPointTag != null && joinitPoint.JointPointTag.Equals(jointPointTag))
                {
                    joinitPoint.JointMaxCount = maxCount;
                    break;
                }
            }
        }
        
        //根据实验对象类型+拼接点Tags，修改最大拼接数量.
        private void ModifyBeJointedPointMaxJointCount(String beJointedPointTag, String jointPointTag, int labObjType, int maxCount)
        {
            foreach (var beJointedPoint in beJointedPoints)
            {
                if (beJointedPoint.BeJointedPointTag != null && beJointedPoint.BeJointedPointTag.Equals(beJointedPointTag))
                {
                    beJointedPoint.ModifyJointMaxCount(jointPointTag, labObjType, maxCount);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Runs detection on the first matching joint point only.
        /// </summary>
        private void JointPointExecuteJointDetect(String tag)
        {
            foreach (var joinitPoint in jointPoints)
            {
                if (joinitPoint.JointPointTag != null && joinitPoint.JointPointTag.Equals(tag))
                {
                    joinitPoint.FindUsefulBeJointedPoints();
                    joinitPoint.ExecuteJointDetect();
                    break;
                }
            }
        }
        
        /// <summary>
        /// Runs detection on the first matching be-jointed point only.
        /// </summary>
        private void BeJointedPointExecuteJointDetect(String tag)
        {
            foreach (var beJointedPoint in beJointedPoints)
            {
                if (beJointedPoint.BeJointedPointTag != null && beJointedPoint.BeJointedPointTag.Equals(tag))
                {
                    beJointedPoint.ExecuteJointDetect();
                    break;
                }
            }
        }

        private void ModifyOverrideJointConstriant(string selfTag, string otherTag, int otherObjType, string constriant)
        {
            foreach (var beJointedPoint in beJointedPoints)
            {
                if (beJointedPoint.BeJointedPointTag != null && beJointedPoint.BeJointedPointTag.Equals(selfTag))
                {
                    // Partner key format is "{type}-{tag}". For example, type 3 with tag "Lid"
                    // becomes "3-Lid".
                    String otherTagAndObjType = $"{otherObjType}-{otherTag}";
                    var canJointThisPoint = beJointedPoint.FindCanJointThisPoint(otherTagAndObjType);
                    JointPointConstraint jointConstraint = JointPointConstraintDecodeUtil.ToConstraint(constriant);
                    // If the string does not decode or the partner is unknown, nothing changes and
                    // no rejoint happens. The loop still stops at the first tag match.
                    if (jointConstraint != null && canJointThisPoint != null)
                    {
                        canJointThisPoint.JointConstraint = jointConstraint;
                        // Rejoint applies the new constraint to the current joint state.
                        beJointedPoint.Rejoint();
                    }
                    break;
                }
            }
        }
        
        private void ModifySlideClampConstriant(string selfTag, string otherTag, int otherObjType, string constriant)
        {
            foreach (var beJointedPoint in beJointedPoints)
            {
                if (beJointedPoint.BeJointedPointTag != null && beJointedPoint.BeJointedPointTag.Equals(selfTag))
                {
                    // Uses the same "{type}-{tag}" partner key as ModifyOverrideJointConstriant.
                    String otherTagAndObjType = $"{otherObjType}-{otherTag}";
                    var canJointThisPoint = beJointedPoint.FindCanJointThisPoint(otherTagAndObjType);
                    JointPointConstraint clampConstraint = JointPointConstraintDecodeUtil.ToConstraint(constriant);
                    if (clampConstraint != null && canJointThisPoint != null)
                    {
                        // Only the clamp constraint is replaced; the joint constraint is left as
                        // it is.
                        canJointThisPoint.ClampConstriant = clampConstraint;
                        beJointedPoint.Rejoint();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Needs no decoding: it only toggles the flag, then rejoints so the change takes effect.
        /// </summary>
        private void BeJointedPointOpenSlideClamp(string selfTag, string otherTag, int otherObjType, bool enable)
        {
            foreach (var beJointedPoint in beJointedPoints)
            {
                if (beJointedPoint.BeJointedPointTag != null && beJointedPoint.BeJointedPointTag.Equals(selfTag))
                {
                    String otherTagAndObjType = $"{otherObjType}-{otherTag}";
                    var canJointThisPoint = beJointedPoint.FindCanJointThisPoint(otherTagAndObjType);
                    if (canJointThisPoint != null)
                    {
                        canJointThisPoint.OpenSlideClamp = enable;
                        beJointedPoint.Rejoint();
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Payload holder used only by Update below.
        /// </summary>
        private class ModifyConstriant
        {
            public string selfTag;
            public string otherTag;
            public int otherObjType;
            public string constriant;

            public ModifyConstriant(string selfTag, string otherTag, int otherObjType, string constriant)
            {
                this.selfTag = selfTag;
                this.otherTag = otherTag;
                this.otherObjType = otherObjType;
                this.constriant = constriant;
            }
        }
        
        /// <summary>
        /// Payload holder used only by Update below.
        /// </summary>
        private class OpenSlideClamp
        {
            public string selfTag;
            public string otherTag;
            public int otherObjType;
            public bool enable;

            public OpenSlideClamp(string selfTag, string otherTag, int otherObjType, bool enable)
            {
                this.selfTag = selfTag;
                this.otherTag = otherTag;
                this.otherObjType = otherObjType;
                this.enable = enable;
            }
        }

        /// <summary>
        /// Editor test keys: A to D act only on an object with this exact name. They call the
        /// handlers directly instead of raising actor events, and a built lab has none of them.
        /// </summary>
        void Update()
        {
#if UNITY_EDITOR
            if (Input.GetKeyDown(KeyCode.A))
            {
                if (gameObject.name.Equals("BoLiPianElement"))
                {
                    Debug.LogErrorFormat("Send Event : {0} . ", ActorEvent.MODIFY_OVERRIDE_JOINT_CONSTRIANT);
                    ModifyConstriant modifyConstriant = new ModifyConstriant("BoLiPian", "BoLiGaiAbsorbPoint", 4342, "{\"JointType\":\"Line\", \"JointAxis\":\"X\",\"Min\":-0.2,\"Max\":0.2}");
                    ModifyOverrideJointConstriant(modifyConstriant.selfTag, modifyConstriant.otherTag, modifyConstriant.otherObjType, modifyConstriant.constriant);
                }
            }
            else if (Input.GetKeyDown(KeyCode.B))
            {
                if (gameObject.name.Equals("BoLiPianElement"))
                {
                    Debug.LogErrorFormat("Send Event : {0} . ", ActorEvent.MODIFY_SLIDE_CLAMP_CONSTRIANT);
                    ModifyConstriant modifyConstriant = new ModifyConstriant("BoLiPian", "BoLiGaiAbsorbPoint", 4342, "{\"JointType\":\"Line\", \"JointAxis\":\"X\",\"Min\":-0.5,\"Max\":0.5}");
                    ModifySlideClampConstriant(modifyConstriant.selfTag, modifyConstriant.otherTag, modifyConstriant.otherObjType, modifyConstriant.constriant);
                }
            }
            else if (Input.GetKeyDown(KeyCode.C))
            {
                if (gameObject.name.Equals("BoLiPianElement"))
                {
                    Debug.LogErrorFormat("Send Event : {0} . keycode c. ", ActorEvent.OPEN_SLIDE_CLAMP);
                    OpenSlideClamp openSlideClamp = new OpenSlideClamp("BoLiPian", "BoLiGaiAbsorbPoint", 4342, true);
                    BeJointedPointOpenSlideClamp(openSlideClamp.selfTag, openSlideClamp.otherTag, openSlideClamp.otherObjType, openSlideClamp.enable);
                }
            }
            else if (Input.GetKeyDown(KeyCode.D))
            {
                if (gameObject.name.Equals("BoLiPianElement"))
                {
                    Debug.LogErrorFormat("Send Event : {0} .  keycode d.", ActorEvent.OPEN_SLIDE_CLAMP);
                    OpenSlideClamp openSlideClamp = new OpenSlideClamp("BoLiPian", "BoLiGaiAbsorbPoint", 4342, false);
                    BeJointedPointOpenSlideClamp(openSlideClamp.selfTag, openSlideClamp.otherTag, openSlideClamp.otherObjType, openSlideClamp.enable);
                }
            }
#endif
        }
    }
}
