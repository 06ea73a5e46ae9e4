/*
 * Supplies this object's world-space bounds and their screen-space rectangle, and lets callers
 * change its tag and layer for a while and then restore them. Bounds uses the collider found in
 * Start, or else passes the cached transform to Util.CaculateBounds. BoundsScreenRect projects
 * those bounds through a camera fetched once from the camera manager. ModifyTagAndLayer saves the
 * old values that RecoverTagAndLayer puts back, so the two calls are meant to come in that order.
 */
using System;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility
{
    public class EasyToFindComponent : EasyFindComponent
    {
        /// <summary>
        /// 获取缓存的变换组件。
        /// </summary>
        public Transform FollowTransform { get { return cachedTrans; } set { cachedTrans = value; } }

        /// <summary>
        /// 获取轴对齐的边界。
        /// </summary>
        public override Bounds Bounds
        {
            get 
            {
                // The collider is only looked up in Start, so before Start runs this always takes
                // the Util path; cachedTrans is set earlier, in Awake.
                if (collider != null)
                {
                    axisAlignedBounds = collider.bounds;
                }
                else
                {
                    axisAlignedBounds = Util.CaculateBounds(cachedTrans);
                }
                return axisAlignedBounds;
            }
        }

        /// <summary>
        /// 获取轴对齐边界在屏幕空间的2D矩形区域。
        /// </summary>
        public virtual Rect BoundsScreenRect 
        { 
            get 
            {
                // The camera lookup runs only while no camera is cached, and it runs again after
                // OnDestroy clears the cache.
                if (cachedMainCamera == null)
                {
                    cachedMainCamera = Singleton<RalvoRo.LabFramework.LabCameraMgr>.Instance.GetCamera(RalvoRo.LabFramework.LabCameraType.Ability).CameraObject;
                    if (cachedMainCamera == null)
                    {
                        throw new NullReferenceException("Main Camera Not Found.");
                    }
                }
                // Both the bounds and the rectangle are recomputed on every read, so the rectangle
                // follows moving objects.
                boundsScreenRect = Util.BoundsToScreenRect(Bounds, cachedMainCamera);
                return boundsScreenRect;
            }
        }

        /// <summary>
        /// 缓存的变换组件。
        /// </summary>
        protected Transform cachedTrans;
        /// <summary>
        /// 该物体的碰撞体。
        /// </summary>
        protected Collider collider;
        /// <summary>
        /// 轴对齐的边界。
        /// </summary>
        protected Bounds axisAlignedBounds;
        /// <summary>
        /// 轴对齐边界在屏幕空间的2D矩形区域。
        /// </summary>
        protected Rect boundsScreenRect;

        /// <summary>
        /// 上次的标签。
        /// </summary>
        protected string lastTag;
        /// <summary>
        /// 上次的层级。
        /// </summary>
        protected int lastLayer;

        protected Camera cachedMainCamera;

        protected virtual void Awake()
        {
            cachedTrans = transform;
        }

        protected virtual void Start()
        {
            collider = GetComponent<Collider>();
        }

        /// <summary>
        /// 修改标签与层级。
        /// </summary>
        /// <param name="tag">标签。</param>
        /// <param name="layer">层级。</param>
        public virtual void ModifyTagAndLayer(string tag, int layer)
        {
            // A second call before recovering overwrites the saved values with the already
            // modified ones, so only one level can be undone.
            lastTag = gameObject.tag;
            lastLayer = gameObject.layer;
            gameObject.tag = tag;
            gameObject.layer = layer;
        }

        /// <summary>
        /// 还原标签与层级。
        /// </summary>
        public virtual void RecoverTagAndLayer()
        {
            // With no saved tag, the current tag is kept; lastLayer starts at 0, so a recover
            // without a prior modify sets layer 0.
            if (!string.IsNullOrEmpty(lastTag))
            {
                gameObject.tag = lastTag;
            }
            // Unity layer indices run from 0 to 31.
            if (lastLayer >= 0 && lastLayer < 32)
            {
                gameObject.layer = lastLayer;
            }
        }

        protected virtual void OnDestroy()
        {
            cachedMainCamera = null;
        }
    }
}
