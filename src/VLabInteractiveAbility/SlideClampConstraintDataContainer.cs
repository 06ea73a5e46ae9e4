/*
 * Global registry of clamp constraint records, two levels deep: first by the record's exact type,
 * then by a string id. The clamp states use the clamped object's instance id as that string. The
 * Refresh methods are find-or-create: they reuse a stored record or take one from
 * SimpleObjectPoolManager, overwrite it with Reset, and register a new one through Set. Remove
 * returns the record to the pool before deleting its entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 语言：C#
    /// 描   述： 矩阵限制数据容器
    /// </summary>
    public class SlideClampConstraintDataContainer
    {
        /// <summary>
        /// 存放矩阵限制对象
        /// </summary>
        public readonly static Dictionary<System.Type, Dictionary<string, SlideClampConstraintData>> datas = new Dictionary<System.Type, Dictionary<string, SlideClampConstraintData>>();
        protected SlideClampConstraintDataContainer() { }

        /// <summary>
        /// 查找矩阵夹持数据对象
        /// </summary>
        /// <typeparam name="T">夹持数据对象类型</typeparam>
        /// <param name="id">夹持数据对象唯一标识id</param>
        /// <returns></returns>
        public static T Find<T>(string id) where T : SlideClampConstraintData, new()
        {
            // A null or empty id matches nothing. The as cast yields null if the stored record is
            // not a T.
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            Dictionary<string, SlideClampConstraintData> target = FindSlideClampLimitDictionary<T>();
            if (target != null)
            {
                target.TryGetValue(id, out SlideClampConstraintData res);
                return res as T;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 移除矩阵夹持数据对象
        /// </summary>
        /// <typeparam name="T">夹持数据对象类型</typeparam>
        /// <param name="id">夹持数据对象唯一标识id</param>
        /// <returns></returns>
        public static bool Remove<T>(string id) where T : SlideClampConstraintData, new()
        {
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            Dictionary<string, SlideClampConstraintData> target = FindSlideClampLimitDictionary<T>();
            if (target != null)
            {
                // The record is pooled before its entry is removed, so any state still holding it
                // sees a recycled object with cleared references. Removing an absent id returns
                // false.
                if (target.TryGetValue(id, out SlideClampConstraintData value))
                {
                    SimpleObjectPoolManager.Recycle(value as T);
                }
                return target.Remove(id);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 在容器中寻找对应类型的矩阵限制字典
        /// </summary>
        /// <typeparam name="T">矩阵限制类型</typeparam>
        /// <returns></returns>
        private static Dictionary<string, SlideClampConstraintData> FindSlideClampLimitDictionary<T>() where T : SlideClampConstraintData, new()
        {
            // Lookup uses typeof(T) exactly, so a subclass record lives in its own dictionary,
            // separate from its base type's.
            System.Type type = typeof(T);
            Dictionary<string, SlideClampConstraintData> res = null;
            // A type with no record yet gives null here; Set creates its dictionary on the first
            // record of that type.
            datas.TryGetValue(type, out res);
            return res;
    }
    /// <summary>
    /// 设置一个矩阵数据对象
    /// </summary>
    /// <typeparam name="T">矩阵数字类型</typeparam>
    /// <param name="id">矩阵数据对象唯一标识</param>
    /// <param name="data">矩阵数据对象</param>
    /// <returns></returns>
    public static bool Set<T>(string id, T data) where T : SlideClampConstraintData, new()
        {
            // A null record or an empty id is rejected with false; otherwise the call returns
            // true.
            if (string.IsNullOrEmpty(id) || data == null)
            {
                return false;
            }
            Dictionary<string, SlideClampConstraintData> target = FindSlideClampLimitDictionary<T>();
            if (target == null)
            {
                Dictionary<string, SlideClampConstraintData> dic = new Dictionary<string, SlideClampConstraintData>();
                dic.Add(id, data);
                datas.Add(typeof(T), dic);
                return true;
            }
            else
            {
                // Remove then Add replaces an existing entry without the duplicate-key exception
                // that Add alone would throw. The old record is dropped from the dictionary
                // without being recycled.
                target.Remove(id);
                target.Add(id, data);
                return true;
            }
        }
        /// <summary>
        /// 刷新矩阵约束数据
        /// </summary>
        /// <param name="id">数据的Id</param>
        /// <param name="isRootTransform"> Root节点</param>
        /// <param name="slideClampTransform">矩阵本身transform</param>
        /// <param name="localCenter">本地中心</param>
        /// <param name="jointPlane">作用平面</param>
        /// <param name="edgeBlockedState">边否被拼接</param>
        /// <param name="localMinExtents">矩阵区域的最小值</param>
        /// <param name="localMaxExtents">矩阵区域的最大值</param>
        /// <returns></returns>
        public static RectangleSlideClampConstraintData RefreshRectangleSlideClampLimitData(string id, bool isRootTransform, Transform slideClampTransform, Vector3 localCenter, JointPlane jointPlane, int[] edgeBlockedState, Vector3 localMinExtents, Vector3 localMaxExtents)
        {
                // Reusing the stored record keeps the same instance, so escape listeners added
                // earlier stay attached until AddEscapeListeners clears them.
                RectangleSlideClampConstraintData res= Find<RectangleSlideClampConstraintData>(id);
            if (res==null)
            {
                // New records come from the pool and are registered only after Reset has filled
                // them.
                res = SimpleObjectPoolManager.Get<RectangleSlideClampConstraintData>();
                res.Reset( isRootTransform, slideClampTransform, localCenter, jointPlane, edgeBlockedState,localMinExtents,localMaxExtents);
                Set(id, res);
            }
            else
            {
                res.Reset(isRootTransform, slideClampTransform, localCenter, jointPlane, edgeBlockedState, localMinExtents, localMaxExtents);
            }
            return res;
        }
        /// <summary>
        /// 刷新线约束数据
        /// </summary>
        /// <param name="id">线分配器Id</param>
        /// <param name="isRootTransform">是否根节点</param>
        /// <param name="slideClampTransform">线分配器</param>
        /// <param name="localCenter">线分配器中点</param>
        /// <param name="jointPlane">线分配器所在的平面</param>
        /// <param name="edgeBlockedState">线分配器是否阻塞</param>
        /// <param name="jointAxis">分配器分配轴</param>
        /// <param name="minLocal">线段的最小值</param>
        /// <param name="maxLocal">线段的最大值</param>
        /// <returns></returns>
        public static LineSlideClampConstraintData RefreshLineSlideClampLimitData(string id, bool isRootTransform, Transform slideClampTransform, Vector3 localCenter, JointPlane jointPlane, int[] edgeBlockedState, JointAxis jointAxis, float minLocal, float maxLocal)
        {
            // Same find-or-create flow as the rectangle version, but keyed in the line record
            // dictionary. minLocal and maxLocal are scalar positions along jointAxis.
            LineSlideClampConstraintData res = Find<LineSlideClampConstraintData>(id);
            if (res == null)
            {
                res
                    = SimpleObjectPoolManager.Get<LineSlideClampConstraintData>();
                res.Reset( isRootTransform, slideClampTransform, localCenter, jointPlane, edgeBlockedState, jointAxis, minLocal, maxLocal);
                Set(id, res);
            }
            else
            {
                res.Reset(isRootTransform, slideClampTransform, localCenter, jointPlane, edgeBlockedState, jointAxis, minLocal, maxLocal);
            }
            return res;
        }
    }
}
