namespace VLabInteractiveAbility
{
    /// <summary>
    /// Actor所有事件类
    /// </summary>
    public static class ActorEvent
    {
        /// <summary>
        /// 清除所有状态的开关
        /// </summary>
        public readonly static string CLEAR_ALL_STATUS = "CLEAR_ALL_STATUS";
        /// <summary>
        /// 禁止察觉其他交互点交互
        /// </summary>
        public readonly static string FORBID_DETECT_EVENT = "FORBID_DETECT_EVENT";
        /// <summary>
        /// 禁止被察觉交互
        /// </summary>
        public readonly static string FORBID_DETECTED_EVENT = "FORBID_DETECTED_EVENT";
        /// <summary>
        /// 重置倾倒状态
        /// </summary>
        public readonly static string RESET_POUR_STATUS = "RESET_POUR_STATUS";
        /// <summary>
        /// 摇晃成功的指令
        /// </summary>
        public readonly static string SHAKE_SUCCESS_EVENT = "SHAKE_SUCCESS_EVENT";
        /// <summary>
        /// 直接夹取生成
        /// </summary>
        public readonly static string DIRECT_CLAMP_EVENT = "DIRECT_CLAMP_EVENT";
        /// <summary>
        /// 直接放置报实验步骤
        /// </summary>
        public readonly static string DIRECT_CREATEELEMENT_EVENT = "DIRECT_CREATEELEMENT_EVENT";
        /// <summary>
        /// 重置夹取放置
        /// </summary>
        public readonly static string RESET_CLAMP_STATUS = "RESET_CLAMP_STATUS";
        /// <summary>
        /// 滴管状态按下态
        /// </summary>
        public readonly static string DROPPER_STATE_PRESS = "DropperStartPress";
        /// <summary>
        /// 滴管状态更新态
        /// </summary>
        public readonly static string DROPPER_UPDATE_PRESS = "DropperUpdatePress";
        /// <summary>
        /// 滴管状态释放态
        /// </summary>
        public readonly static string DROPPER_END_RELEASE = "DropperEndRelease";
        /// <summary>
        /// 滴管处于态下要执行灌入液体的动作
        /// </summary>
        public readonly static string DROPPER_AUTO_UPDATE = "AutoWaterUpdate";
        /// <summary>
        /// 滴管hand进行加样状态机
        /// </summary>
        public readonly static string DROPPERBY_STATE_ADDSOLUTIONS = "DropperByStartAddSolutions";
        /// <summary>
        /// 滴管hand进行加样过程状态
        /// </summary>
        public readonly static string DROPPERBY_UPDATE_PRESS = "DropperByUpdatePress";
        /// <summary>
        /// 滴管hand进行加样结束——开始流出液体
        /// </summary>
        public readonly static string DROPPERBY_END_PRESS = "DropperByEndPress";
        /// <summary>
        /// 滴管hand吸取动作
        /// </summary>
        public readonly static string DROPPERBY_HAND_ABSORT = "DropperHandAbsorb";
        /// <summary>
        /// 滴管hand挤压释放动作
        /// </summary>
        public readonly static string DROPPERBY_HAND_BREAK = "DropperHandBreak";
        /// <summary>
        /// 酒精灯盖子最小可交互角度改变的消息
        /// </summary>
        public readonly static string DIRP_CHANGE_MIN_ANGLE= "DIRP_CHANGE_MIN_ANGLE";
        /// <summary>
        /// 酒精灯开关改变的消息
        /// </summary>
        public readonly static string DIRP_CHANGE_SWITCH = "DIRP_CHANGE_SWITCH";
        /// <summary>
        /// 酒精灯火苗添加到哪个位置的消息
        /// </summary>
        public readonly static string DIRP_HUO_POSITION = "DIRP_HUO_POSITION";
        /// <summary>
        /// 酒精灯的碰撞盒添加到哪个位置的消息
        /// </summary>
        public readonly static string DIRP_COLLIDER_JJD = "DIRP_COLLIDER_JJD";
        /// <summary>
        /// 镇纸弹进试管后长方体化包装
        /// </summary>
        public readonly static string CONTAINER_PLACEDOWN = "CONTAINERPLACEDOWN";
        /// <summary>
        /// 镇纸弹进试管后长方体归位
        /// </summary>
        public readonly static string CONTAINER_SPOONUP = "CONTAINERSPOONUP";
        /// <summary>
        /// 镇纸弹进试管后长方体化包装DOTween动画完毕
        /// </summary>
        public readonly static string CONTAINER_FINISH_PLACEDOWN = "CONTAINERFINISHPLACEDOWN";
        /// <summary>
        /// 镇纸弹进试管后长方体归位DOTween动画完毕
        /// </summary>
        public readonly static string CONTAINER_FINISH_SPOONUP = "CONTAINERFINISHSPOONUP";
        /// <summary>
        /// 勺子开始向上移动
        /// </summary>
        public readonly static string STARTSCOOPUP = "StartScoopUpAction";
        /// <summary>
        /// 勺子停止向上移动
        /// </summary>
        public readonly static string FINISHSCOOPUP = "FinishScoopUpAction";
        /// <summary>
        /// 勺子开始向下移动
        /// </summary>
        public readonly static string STARTSCOOPDOWN = "StartScoopDownAction";
        /// <summary>
        /// 勺子停止向下移动
        /// </summary>
        public readonly static string FINISHSCOOPDOWN = "FinishScoopDownAction";
        /// <summary>
        /// 勺子到达试管底部
        /// </summary>
        public readonly static string REACHBOTTOM = "ReachBottom";
        /// <summary>
        /// 重置勺子相关状态，清楚记录的位置
        /// </summary>
        public readonly static string RESET_SPOON_STATUS = "RESET_SPOON_STATUS";
        /// <summary>
        /// 重置勺子trail的位置节点
        /// </summary>
        public readonly static string RESET_SPOONUI_STEP = "RESET_SPOONUI_STEP";
        /// <summary>
        /// Reset keys for the spoon UI upper and lower limits. Listeners match on the exact string,
        /// so a key must stay distinct from the other spoon reset keys. Two constants with equal
        /// text would fire each other's handlers.
        /// </summary>
        public readonly static string RESET_SPOONUI_MAX = "RESET_SPOONUI_MAX";
        /// <summary>
        /// Companion to RESET_SPOONUI_MAX. Keep the two names paired, since a listener for one
        /// limit will not react to the other.
        /// </summary>
        public readonly static string RESET_SPOONUI_MIN = "RESET_SPOONUI_MIN";
        /// <summary>
        /// 同三块布摇晃动画开始的AnyState转移事件
        /// </summary>
        public readonly static string START_RUBACTION = "START_RUBACTION";
        /// <summary>
        /// 同三块布摇晃动画结束的AnyState转移事件
        /// </summary>
        public readonly static string FINISH_RUBACTION = "FINISH_RUBACTION";
        /// <summary>
        /// 没有组的三块布摇晃动画开始的AnyState转移事件
        /// </summary>
        public readonly static string OBJ_START_RUBACTION = "OBJ_START_RUBACTION";
        /// <summary>
        /// 没有组的三块布结束动画开始的AnyState转移事件
        /// </summary>
        public readonly static string OBJ_FINISH_RUBACTION = "OBJ_FINISH_RUBACTION";
        /// <summary>
        /// 研杵开始研磨NormalInterpolationMotion动画开始的AnyState转移事件
        /// </summary>
        public readonly static string START_GRIND = "START_GRIND";
        /// <summary>
        /// 研杵结束研磨NormalInterpolationMotion动画开始的AnyState转移事件
        /// </summary>
        public readonly static string FINISH_GRIND = "FINISH_GRIND";
        /// <summary>
        /// 研杵开始研磨PouShake动画开始的AnyState转移事件
        /// </summary>
        public readonly static string OBJ_START_GRIND = "OBJ_START_GRIND";
        /// <summary>
        /// 研杵结束研磨PouShake动画开始的AnyState转移事件
        /// </summary>
        public readonly static string OBJ_FINISH_GRIND = "OBJ_FINISH_GRIND";
        /// <summary>
        /// 研杵研磨一次的事件
        /// </summary>
        public readonly static string GRIND_HIT = "GRIND_HIT";
        /// <summary>
        /// 开光打开，与JointComponent同名，此处无需设置
        /// </summary>
        public readonly static string JOINT = "JOINT";
        /// <summary>
        /// 解除连接所有另一物，与RulesData的连接行为参数同名，此处无需设置
        /// </summary>
        public readonly static string DISJOINT_ALL = "DISJOINT_ALL";
        /// <summary>
        /// 解除连接所有指定类型的另一物，并根据参数type可适应范围连接与被连接，此处无需设置
        /// </summary>
        public readonly static string DISJOINT_ALL_BY_TAG = "DISJOINT_ALL_BY_TAG";
        /// <summary>
        /// 解除连接所有指定类型的指定另一物，并根据参数type可适应范围连接与被连接，此处无需设置
        /// </summary>
        public readonly static string DISJOINT_ALL_BY_ENTITYID_AND_TAG = "DISJOINT_ALL_BY_ENTITYID_AND_TAG";
        /// <summary>
        /// 连接方，解除所有被连接目标
        /// </summary>
        public readonly static string BE_JOINTED_POINT_DISJOINT_ALL = "BE_JOINTED_POINT_DISJOINT_ALL";
        /// <summary>
        /// 连接方，解除所有被连接目标
        /// </summary>
        public readonly static string BE_JOINTED_POINT_DISJOINT_ALL_BY_TAG = "BE_JOINTED_POINT_DISJOINT_ALL_BY_TAG";
        /// <summary>
        /// 连接方，解除所有被连接目标
        /// </summary>
        public readonly static string BE_JOINTED_POINT_DISJOINT_ALL_BY_ENTITYID_AND_TAG = "BE_JOINTED_POINT_DISJOINT_ALL_BY_ENTITYID_AND_TAG";
        /// <summary>
        /// 开光修改连接上限，RulesData中的连接行为参数MaxJointCount等同，此处无需设置
        /// </summary>
        public readonly static string MODIFY_JOINT_POINT_JOINT_MAX_COUNT = "MODIFY_JOINT_POINT_JOINT_MAX_COUNT";
        /// <summary>
        /// 开关修改连接上限
        /// </summary>
        public readonly static string MODIFY_BE_JOINTED_POINT_JOINT_MAX_COUNT = "MODIFY_BE_JOINTED_POINT_JOINT_MAX_COUNT";
        /// <summary>
        /// 开关交互点可被连接
        /// </summary>
        public readonly static string JOINT_POINT_OPEN_DETECT = "JOINT_POINT_OPEN_DETECT";
        /// <summary>
        /// 开光被连接点可连接
        /// </summary>
        public readonly static string BE_JOINTED_POINT_OPEN_DETECT = "BE_JOINTED_POINT_OPEN_DETECT";
        /// <summary>
        /// 开光交互点允许主动绑定被绑定点
        /// </summary>
        public readonly static string JOINT_POINT_EXECUTE_JOINT_DETECT = "JOINT_POINT_EXECUTE_JOINT_DETECT";
        /// <summary>
        /// 开光被绑定点允许主动绑定交互点
        /// </summary>
        public readonly static string BE_JOINTED_POINT_EXECUTE_JOINT_DETECT = "BE_JOINTED_POINT_EXECUTE_JOINT_DETECT";
        /// <summary>
        /// 修改连接偏移参数
        /// </summary>
        public readonly static string MODIFY_OVERRIDE_JOINT_CONSTRIANT = "MODIFY_OVERRIDE_JOINT_CONSTRIANT";
        /// <summary>
        /// 滑动式夹具连接设置
        /// </summary>
        public readonly static string MODIFY_SLIDE_CLAMP_CONSTRIANT = "MODIFY_SLIDE_CLAMP_CONSTRIANT";
        /// <summary>
        /// 开光滑动式夹具
        /// </summary>
        public readonly static string OPEN_SLIDE_CLAMP = "OPEN_SLIDE_CLAMP";
        /// <summary>
        /// 开关直线式约束
        /// </summary>
        public readonly static string LINE_CONSTRAINT_LIMIT = "LINE_CONSTRAINT_LIMIT";
        /// <summary>
        /// 开关面式约束
        /// </summary>
        public readonly static string PLANE_CONSTRAINT_LIMIT = "PLANE_CONSTRAINT_LIMIT";
        /// <summary>
        /// 吹风,嘀嗒门传递进来的表示这是一次成功的吹风事件
        /// </summary>
        public readonly static string BLOW_SUCCESS_EVENT = "BLOW_SUCCESS_EVENT";
        /// <summary>
        /// 捏橡皮组合交互项允许直接交互,捏橡皮(412293)和组合op项(412269)交互事件
        /// </summary>
        public readonly static string UNION_DIRECT_INTERACT = "UNION_DIRECT_INTERACT";
        /// <summary>
        /// 捏橡皮组合_移除所有状态
        /// </summary>
        public readonly static string UNION_REMOVE_ALL_STATE = "UNION_REMOVE_ALL_STATE";
        /// <summary>
        /// 捏橡皮组合_清楚所有状态
        /// </summary>
        public readonly static string UNION_CLEAR_STATE = "UNION_CLEAR_STATE";
        /// <summary>
        /// 捏橡皮组合_开关交互交互规则
        /// </summary>
        public readonly static string UNION_ENABLE_RULE = "UNION_ENABLE_RULE";
        /// <summary>
        /// 捏橡皮组合_开关交互交互点
        /// </summary>
        public readonly static string UNION_ENABLE_POINT = "UNION_ENABLE_POINT";
        /// <summary>
        /// 捏橡皮组合_开关交互交互点行为
        /// </summary>
        public readonly static string UNION_ENABLE_POINT_ACTION_ON_DETECT = "UNION_ENABLE_POINT_ACTION_ON_DETECT";
        /// <summary>
        /// 捏橡皮组合_开关被交互交互点行为
        /// </summary>
        public readonly static string UNION_ENABLE_POINT_ACTION_ON_DETECTED = "UNION_ENABLE_POINT_ACTION_ON_DETECTED";
        /// <summary>
        /// 捏橡皮组合_清除连接状态
        /// </summary>
        public readonly static string UNION_CLEAR_JOINT_STATE = "UNION_CLEAR_JOINT_STATE";
        /// <summary>
        /// 搅拌成功的指令
        /// </summary>
        public readonly static string STIR_SUCCESS_EVENT = "STIR_SUCCESS_EVENT";
    }
}
