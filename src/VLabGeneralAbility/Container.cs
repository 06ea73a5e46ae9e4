/*
 * Drives a lab vessel: it resolves the chemistry container component on the same GameObject,
 * through a combined container's named child when one exists, and caches both that component and
 * its id. Liquid adds and transfers are refused while the mouth is closed, and the accepted ones
 * are forwarded to that component. Start must run before the rest, since it creates the phenomenon
 * agent and adapter, caches the child LiquidVolume and adds a PourWaterEffect whose pouring
 * callbacks are rescaled into onPouring. Each Update recomputes the liquid surface height and
 * raises onWaterLevelChange when it changes, and destroys queued liquid artifacts once they report
 * being updated.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using LiquidVolumeFX;
using UnityEngine.Events;
using ASEVLabChemistryContainer;
using Nd.Vlab.ChemistryContainer.Interface;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 容器通用
    /// </summary>
    public class Container : MonoBehaviour
    {
        /// <summary>
        /// 容器内对应的化学容器ID
        /// </summary>
        private string childName = "empty";
        //水滴
        private PourWaterEffect pourWater;
        /// <summary>
        /// Cached after the first successful lookup in GetMouth; while the path property is missing
        /// or not found it stays null, and the lookup is repeated on every call.
        /// </summary>
        private GameObject _mouth;
        private GameObject _bottom;
        public string containerGuid;
        /// <summary>
        /// Cached by GetChemistryContainerId once a non-empty id has been found.
        /// </summary>
        private string chemistryContainerId;
        /// <summary>
        /// Cached by GetChemistryContainer once resolved; it is not looked up again after that.
        /// </summary>
        private ASEVLabChemistryContainer.IVLabChemistryContainerComponent _chemistryContainer;
        private ASEVLabChemistryContainer.DataEventsFilter _LiquidFilter = null;
        private ASEVLabChemistryContainer.DataEventsFilter _SolutionFilter = null;
        
        private ChemicalPhenomenonAgent _phenomenonAgent;
        private ContainerPhenomenonAdapter _phenomenonAdapter;

        public CommonEvent<bool> onMouthOpen = new CommonEvent<bool>();
        public CommonEvent<float> onWaterLevelChange = new CommonEvent<float>();
        public CommonEvent onStartPour = new CommonEvent();
        public CommonEvent onEndPour = new CommonEvent();
        public CommonEvent<Vector3, float> onPouring = new CommonEvent<Vector3, float>();

        private Dictionary<string, SolidParticle> _solidParticleMap = new Dictionary<string, SolidParticle>();

        /// <summary>
        /// World-space positions of the liquid mesh vertices that lie highest and lowest along
        /// world up, set by CalculateTopAndBottom.
        /// </summary>
        Vector3 _topPos;
        Vector3 _bottomPos;
        private EventEmitter _event = new EventEmitter();

        /// <summary>
        /// Pose of the liquid transform when the extremes were last computed; Update compares
        /// against it to decide whether to recompute.
        /// </summary>
        Vector3 LiquidPosition;
        Quaternion LiquidRotation;
        public int ScoopType { get { return _scoopType; } set { _scoopType = value; } }
        /// <summary>
        /// True only when Start found a LiquidVolume; otherwise Update skips all liquid-level
        /// tracking.
        /// </summary>
        private bool _initLiquidFlag = false;
        /// <summary>
        /// Rotation and level at the last onWaterLevelChange, kept so that repeated events are
        /// suppressed.
        /// </summary>
        Quaternion lastRotate;
        Transform LiquidTransform;
        LiquidVolume _liquid;
        private float lastLevel = 0f;
        /// <summary>
        /// Artifacts returned by TakeLiquidDrug that wait here until they report IsUpdate, then are
        /// destroyed through ContainerMgr.
        /// </summary>
        private Queue<IArtFutureData> _waitArtDestroyQueue = new Queue<IArtFutureData>();
        /// <summary>
        /// Starts closed, so adds and liquid transfers are refused until SetOpenStatus(true) is
        /// called.
        /// </summary>
        private bool _openStatus = false;
        private int _scoopType = 0;
        public Vector3 _selfRotate = Vector3.zero;
        private PhysicsSystem bps;
        void Start()
        {
            _phenomenonAgent = ChemicalPhenomenonAgent.GetAgent(gameObject);
            _phenomenonAdapter = new ContainerPhenomenonAdapter(_phenomenonAgent);

            // Passing true includes inactive children in the search.
            LiquidVolume comp = transform.GetComponentInChildren<LiquidVolume>(true);
            if (comp != null)
            {
                LiquidTransform = comp.transform;
                LiquidPosition = LiquidTransform.position;
                LiquidRotation = LiquidTransform.rotation;
                _liquid = comp;
                _initLiquidFlag = true;
                CalculateTopAndBottom();
            }

            // Performs the same child search as above, so the pouring effect is attached to the
            // object of that same liquid.
            LiquidVolume liquidVolume = GetLiquidComponent();
            if (null != liquidVolume)
            {
                pourWater = liquidVolume.gameObject.AddComponent<PourWaterEffect>();
                pourWater.pouringType = PourWaterEffect.PouringType.AUTO_POURING;
                // Doubles the reported amount and raises it to at least 0.2. For example, 0.05
                // becomes 0.1 and is then raised to 0.2, while 0.3 becomes 0.6. The level
                // arguments are ignored.
                pourWater.onPouring.AddListener(((pos, amount, curLev, deltaLev) =>
                {
                    amount *= 2f;
                    if (amount < 0.2f)
                    {
                        amount = 0.2f;
                    }
                    onPouring.Invoke(pos, amount);
                }));
                // The effect runs only while the mouth is open; SetOpenStatus keeps this in step.
                pourWater.enabled = _openStatus;

                // On PSVR the offset and force intensities of the effect are set to zero.
                if (PlatformUtl.IsPSVR())
                {
                    pourWater.offsetIntensity = 0f;
                    pourWater.forceIntensity = 0f;
                }
            }
        }

        void Update()
        {
            if (_initLiquidFlag)
            {
                // Mesh extremes are cached in world space, so they are recalculated only when the
                // liquid object has moved or turned.
                if (LiquidPosition != LiquidTransform.position || LiquidRotation != LiquidTransform.rotation)
                {
                    CalculateTopAndBottom();
                    LiquidPosition = LiquidTransform.position;
                    LiquidRotation = LiquidTransform.rotation;
                }
                UpdateWaterLevel();
            }

            //定时清理液体试剂
            int count = _waitArtDestroyQueue.Count;
            // Taking the count first limits the loop to the items present at entry. Items that are
            // put back wait for the next frame instead of being dequeued again in this loop.
            while (count > 0)
            {
                count--;
                var artFutureData = _waitArtDestroyQueue.Dequeue();
                // Items that are not yet updated go back to the end of the queue, so their order
                // is kept.
                if (artFutureData.IsUpdate)
                {
                    ContainerMgr.Instance.DestroyArt(artFutureData.ArtID);
                }
                else
                {
                    _waitArtDestroyQueue.Enqueue(artFutureData);
                }
            }
        }

        void OnDestroy()
        {
            _phenomenonAdapter.Dispose();
            //销毁水滴特效
            if (null != pourWater)
            {
                Destroy(pourWater);
            }
        }

        /// <summary>
        /// Raises the event only when the fill level or this object's rotation has changed since
        /// the last event; the value passed is the world y of the liquid surface.
        /// </summary>
        void UpdateWaterLevel()
        {
            if (lastLevel == _liquid.level && lastRotate == transform.rotation)
            {
                return;
            }

            lastLevel = _liquid.level;
            lastRotate = transform.rotation;
            var point = GetMeshLevelPoint();
            onWaterLevelChange.Invoke(point.y);
        }

        /// <summary>
        /// 求液面的几何坐标
        /// </summary>
        /// <returns></returns>
        Vector3 GetMeshLevelPoint()
        {
            // Interpolates between the two extremes by fill level: 0 gives the bottom, 1 the top,
            // and 0.25 a point a quarter of the way up. Vector3.Lerp clamps the level to the range
            // 0 to 1.
            return Vector3.Lerp(_bottomPos, _topPos, _liquid.level);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        void CalculateTopAndBottom()
        {
            Vector3 topVert = Vector3.zero;
            Vector3 bottomVert = Vector3.zero;
            // The mesh vertices are in local space, so world up is converted into local space
            // before they are compared, and the chosen vertices are turned back into world points.
            Mesh mesh = LiquidTransform.GetComponent<MeshFilter>().sharedMesh;

            Vector3 up = LiquidTransform.InverseTransformDirection(Vector3.up);
            GetMeshTopBottomVertexs(mesh, up, out topVert, out bottomVert);
            _topPos = LiquidTransform.TransformPoint(topVert);
            _bottomPos = LiquidTransform.TransformPoint(bottomVert);
        }

        //计算mesh分界的点
        void GetMeshTopBottomVertexs(Mesh mesh, Vector3 up, out Vector3 topVert, out Vector3 bottomVert)
        {
            // The plane passes through the local origin with normal up, so the signed distance of
            // each vertex is its height along up. The top vertex keeps the largest distance and
            // the bottom vertex the smallest; on a tie the first vertex wins, and an empty mesh
            // leaves both at zero.
            Plane plane = new Plane(up, Vector3.zero);
            var vertices = mesh.vertices;
            float maxDist = float.NegativeInfinity;
            float minDist = float.PositiveInfinity;
            topVert = Vector3.zero;
            bottomVert = Vector3.zero;
            for (int i = 0; i < vertices.Length; ++i)
            {
                var distance = plane.GetDistanceToPoint(vertices[i]);
                if (distance > maxDist)
                {
                    maxDist = distance;
                    topVert = vertices[i];
                }

                if (distance < minDist)
                {
                    minDist = distance;
                    bottomVert = vertices[i];
                }
            }
        }

        public bool AddPourWater(string path, PourWaterEffect.PouringType type = PourWaterEffect.PouringType.AUTO_POURING)
        {
            return true;
        }

        public void PourWater()
        {
            // Does nothing when no pour effect was created or no mouth object is found.
            if(pourWater)
            {
                var pos = GetMouthPos();
                if (pos != null)
                {
                    pourWater.CreatePourEffect(4, pos.Value);
                }
            }
        }

        void OnLiquidChange(object sender, DataEventArgs e)
        {
        }
        
        #region /* 容器相关*/
        /// <summary>
        /// 转移液体，amount为1时为1倍容器容量，两个容器的容量必须一致
        /// </summary>
        /// <param name="target"></param>
        /// <param name="amount"></param>
        public void TryTransLiquid(Container target, float amount)
        {
            // Both this container and the target must be open.
            if (!GetOpenStatus() || !target.GetOpenStatus())
            {
                Debug.LogWarning("TryTransWater, open status is false");
                return;
            }

            var container = GetChemistryContainer();
            if (container == null)
            {
                return;
            }

            // Zero or negative amounts are ignored; this check runs only after the container
            // lookup.
            if (amount <= 0)
            {
                return;
            }

            string sourceId = GetChemistryContainerId();
            string targetId = target.GetChemistryContainerId();
            if (string.IsNullOrEmpty(sourceId) || string.IsNullOrEmpty(targetId))
            {
                return;
            }
            
            // Moves drug from this container's mouth to the target's mouth, with the target given
            // by its id; the call is made on this object's own chemistry component.
            container.TransDrugByType("Mouth",targetId, "Mouth", amount,2);
        }

        public void TryTransLiquid(float amount)
        {
            if (!GetOpenStatus())
            {
                Debug.LogWarning("TryTransWater, open status is false");
                return;
            }
            var container = GetChemistryContainer();
            if (container == null)
            {
                return;
            }
            // The returned artifact is queued and destroyed in a later Update, once it reports
            // IsUpdate.
            var artFutureData = container.TakeLiquidDrug(amount);
            _waitArtDestroyQueue.Enqueue(artFutureData);
        }

        public void AddLiquid(int drugId, float amount)
        {
            if (!GetOpenStatus())
            {
                Debug.LogWarning("AddLiquid, open status is false");
                return;
            }
            GetChemistryContainer().AddDrug("Mouth", drugId, amount,2);
        }

        /// <summary>
        /// The type chooses which part of the target receives the drug, its mouth or its bottom,
        /// and any other value does nothing. This method does not check the open status.
        /// </summary>
        public void TryTransSolid(Container target, double amount = 10, int type = (int)SolidTransType.Mouth)
        {
            string sourceId = GetChemistryContainerId();
            string targetId = target.GetChemistryContainerId();
            if (string.IsNullOrEmpty(sourceId) || string.IsNullOrEmpty(targetId))
            {
                return;
            }

            if (type == (int)SolidTransType.Mouth)
            {
                GetChemistryContainer()?.TransDrugByType("Mouth",targetId, "Mouth", amount, 1);
            }
            else if (type == (int)SolidTransType.Bottom)
            {
                GetChemistryContainer()?.TransDrugByType("Mouth",targetId, "Bottom", amount, 1);
            }
        }

        public void TryTransSolid(Container target, double amount, Util.CurveType type)
        {
            // Casts the curve type to int, so a transfer happens only when its numeric value
            // equals the Mouth or Bottom value of SolidTransType.
            TryTransSolid(target, amount, (int)type);
        }

        /// <summary>
        /// 获取固体容量
        /// </summary>
        /// <returns></returns>
        public double TryGetDrugAmount()
        {
            var container = GetChemistryContainer();
            if (container == null)
            {
                return 0f;
            }
            // Returns 0 when there is no container; otherwise the mass of the drug artifacts.
            return container.GetArtifactMass((Int32)ArtifactType.Drug);
        }
        
        /// <summary>
        /// 获取液体容量
        /// </summary>
        /// <returns></returns>
        public double TryGetLiquidAmount()
        {
            var container = GetChemistryContainer();
            if (container == null)
            {
                return 0f;
            }
            return container.GetArtifactMass((Int32)ArtifactType.Liquid);
        }

        /// <summary>
        /// 设置铲取种类
        /// </summary>
        public void TrySetScoopMotionType(int value)
        {
            ScoopType = value;
            
        }
        /// <summary>
        /// 获取铲取种类
        /// </summary>
        /// <returns></returns>
        public int TryGetScoopMotionType()
        {
            return ScoopType;
        }

        /// <summary>
        /// 设置容器旋转
        /// </summary>
        public void TrySetContainerRotation(Vector3 value)
        {
            _selfRotate=value;
            
        }
        /// <summary>
        /// 获取容器旋转
        /// </summary>
        /// <returns></returns>
        public Vector3 TryGetContainerRotation()
        {
            return _selfRotate;
        }
        
        /// <summary>
        /// 添加化学ABility
        /// </summary>
        public bool TryDropWater(Container form, Container to, float value)
        {
            // Transfers from form's mouth to to's mouth. This instance is not used; the method
            // returns false when either id is empty or form has no container.
            string targetId = to.GetChemistryContainerId();
            string sourceId = form.GetChemistryContainerId();
            if (string.IsNullOrEmpty(targetId) || string.IsNullOrEmpty(sourceId))
            {
                return false;
            }

            var r =form.GetChemistryContainer()?.TransDrugByType("Mouth",targetId, "Mouth", value, 2);
            return r??false;
        }
        #endregion

        /// <summary>
        /// 获取管理的化学
        /// </summary>
        /// <returns></returns>
        public string GetChemistryContainerId()
        {
            // A combined container takes precedence over a plain one. An empty result is not
            // cached, so the lookup is repeated on the next call.
            if (string.IsNullOrEmpty(chemistryContainerId))
            {
                var combineContainer = gameObject.GetComponent<ICombineContainerComponent>();
                if (combineContainer != null)
                {
                    chemistryContainerId = combineContainer.GetContainerID();
                }
                else
                {
                    var container = gameObject.GetComponent<IVLabChemistryContainerComponent>();
                    if (container != null)
                    {
                        chemistryContainerId = container.GetContainerID();
                    }
                }
                
            }
            return chemistryContainerId;
        }

        /// <summary>
        /// 获取管理的化学
        /// </summary>
        /// <returns></returns>
        public IVLabChemistryContainerComponent GetChemistryContainer()
        {
            if (_chemistryContainer == null)
            {
                var combineContainer = gameObject.GetComponent<ICombineContainerComponent>();
                if (combineContainer != null)
                {
                    // For a combined container, the child named by childName is used, and the
                    // object's own component is the fallback when that child is missing.
                    _chemistryContainer = combineContainer.GetChildContainer(childName);
                    if (_chemistryContainer == null)
                    {
                        Debug.LogErrorFormat("CombineContainer GetChildContainer Failed, childName = {0}", childName);
                    }
                }

                if (_chemistryContainer == null)
                {
                    _chemistryContainer = gameObject.GetComponent<IVLabChemistryContainerComponent>();
                }
            }
            
            // Logs an error on every call for as long as no container can be found.
            if (_chemistryContainer == null)
            {
                Debug.LogError("Chemistry Container is Null");
            }
            return _chemistryContainer;
        }

        public void SetChildChemistryContainer(string childName)
        {
            // Has an effect only before the first successful GetChemistryContainer, because the
            // resolved component is cached.
            this.childName = childName;
        }
        
        public void AddLevel(float value)
        {
            if (null != pourWater)
            {
                pourWater.AddLevel(value);
            }
        }

        public bool SetMouth(string path)
        {
            return true;
        }

        /// <summary>
        /// 获取画点
        /// </summary>
        /// <returns></returns>
        public GameObject GetMouth()
        {
            if (null == _mouth)
            {
                // The path comes from the container's MouthPath property and is resolved relative
                // to this transform.
                var path = GetChemistryContainer()?.GetContainerProperty("MouthPath");
                if (!string.IsNullOrEmpty(path))
                {
                    _mouth = transform.Find(path)?.gameObject;
                }
            }
            return _mouth;
        }

        /// <summary>
        /// 获取口部位置
        /// </summary>
        /// <returns></returns>
        public Vector3? GetMouthPos()
        {
            var go = GetMouth();
            if (null == go)
            {
                return null;
            }

            return go.transform.position;
        }

        /// <summary>
        /// 获取倒算点
        /// </summary>
        /// <returns></returns>
        public Transform GetPouredTransform()
        {
            // Unlike GetMouth, this result is not cached; it is looked up on every call.
            var path = GetChemistryContainer()?.GetContainerProperty("PouredPath");
            if (!string.IsNullOrEmpty(path))
            {
                return transform.Find(path);
            }
            return null;
        }

        /// <summary>
        /// 获取倾倒点
        /// </summary>
        /// <returns></returns>
        public Transform GetPourTransform()
        {
            var path = GetChemistryContainer()?.GetContainerProperty("PourPath");
            if (!string.IsNullOrEmpty(path))
            {
                return transform.Find(path);
            }
            return null;
        }
        
        public bool SetBottom(string path)
        {
            return true;
        }

        /// <summary>
        /// 获取底部对应的渲染面
        /// </summary>
        /// <returns></returns>
        public GameObject GetBottom()
        {
            if (null == _bottom)
            {
                var path = GetChemistryContainer()?.GetContainerProperty("BottomPath");
                if (!string.IsNullOrEmpty(path))
                {
                    _bottom = transform.Find(path)?.gameObject;
                }
            }
            return _bottom;
        }

        /// <summary>
        /// 得到bottom的坐标点
        /// </summary>
        /// <returns></returns>
        public Vector3? GetBottomPos()
        {
            var go = GetBottom();
            if (null == go)
            {
                return null;
            }

            return go.transform.position;
        }

        /// <summary>
        /// 设置状态
        /// </summary>
        /// <param name="flag"></param>
        public void SetOpenStatus(bool flag)
        {
            // Listeners are notified on every call, even when the value does not change.
            _openStatus = flag;

            if (null != pourWater)
            {
                pourWater.enabled = flag;
            }

            onMouthOpen.Invoke(flag);
        }

        /// <summary>
        /// 获取状态
        /// </summary>
        /// <returns></returns>
        public bool GetOpenStatus()
        {
            return _openStatus;
        }

        /// <summary>
        /// 获取液体组件
        /// </summary>
        /// <returns></returns>
        public LiquidVolume GetLiquidComponent()
        {
            // Includes inactive children, the same search that Start uses.
            return transform.GetComponentInChildren<LiquidVolume>(true);
        }

        /// <summary>
        /// 设置目标位置
        /// </summary>
        /// <param name="top"></param>
        /// <param name="bottom"></param>
        public void SetDirpTargetPos(Vector3 top, Vector3 bottom)
        {
            // Needs the pour effect created in Start.
            var comp = pourWater;
            comp.topPos = top;
            comp.bottomPos = bottom;
        }

        public bool InitBulletPhysicsSystem(string path, int type, float Friction,string _guid)
        {
            containerGuid = _guid;
            // Each call adds another PhysicsSystem component and stores the given guid.
            bps = gameObject.AddComponent<PhysicsSystem>();
            if (null == bps)
            {
                return false;
            }
            else
            {
                bps.InitPhysicsSystem(path, type, Friction);
                return true;
            }
        }
        
        public bool SetBulletSystemStatus(bool input)
        {
            // Returns false until InitBulletPhysicsSystem has set the physics system.
            if (bps)
            {
                bps.SetSystemStatus(input);
                return true;
            }
            else
            {
                return false;
            }
        }

        public void RegisterEvent(string eventName, Action<object> fn)
        {
            // A second registration under the same name is ignored, so the first handler stays.
            if (!_event.HasEvent(eventName)) _event.RegisterEvent(eventName, fn);
        }

        public void RemoveEvent(string eventName)
        {
            // Unknown names are ignored.
            if (_event.HasEvent(eventName)) _event.RemoveEvent(eventName);
        }

        public void EmitEvent(string eventName, object param)
        {
            // Uses this container's own emitter, which is separate from the phenomenon agent's
            // EmitEvent.
            _event.EmitEvent(eventName, param);
        }
    }
}
