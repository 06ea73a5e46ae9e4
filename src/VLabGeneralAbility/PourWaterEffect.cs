using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LiquidVolumeFX;
using DG.Tweening;
using HighlightingSystem;

namespace VLabGeneralAbility
{
    /// <summary>
    /// Drives pouring visuals on a LiquidVolume: a drip particle stream while the vessel spills,
    /// optional level drop, and pooled spill droplets that expire by real time.
    /// </summary>
    public class PourWaterEffect : MonoBehaviour {
        public CommonEvent onStartPour = new CommonEvent();
        public CommonEvent onEndPour = new CommonEvent();
        public CommonEvent<Vector3, float, float, float> onPouring = new CommonEvent<Vector3, float, float, float>();
        private LiquidVolume lq;
        //实时侧倒情况下有个偏移量
        public float offsetIntensity = 0.3f;
        public float forceIntensity = 100f;
        //抛射体的起始和终止位置
        public Vector3 bottomPos = Vector3.zero;
        public Vector3 topPos = Vector3.zero;
        //有抛射体情况下需要加载预制体
        public GameObject spill;
        private Vector3 originSpillScale;
        public enum PouringType
        {
            NONE,
            AUTO_POURING,
            AUTO_POURING_AND_CHANGE_LEVEL,
            MAX = AUTO_POURING_AND_CHANGE_LEVEL,
        }
        //侧倒出水类型
        public PouringType pouringType;
        private bool pouring;
        private float lastTime;
        private Queue<WaterParticle> particlePool = new Queue<WaterParticle>();
        private Queue<WaterParticle> activeParticlePool = new Queue<WaterParticle>();

        /// <summary>
        /// Fall distance used when the downward ray hits nothing.
        /// </summary>
        private const float FIXEDDIATNCE = -2;

        // Use this for initialization
        void Awake()
        {
            lq = GetComponent<LiquidVolume>();
            // Without a LiquidVolume no drip system is created, so FixedUpdate and AddLevel return
            // early to avoid touching a null dirp.
            if (!lq) return;
            GameObject dirpGo = ResourceHelper.Load<GameObject>("Dirp_VR_Water");
            dirp = Instantiate(dirpGo, transform).GetComponent<ParticleSystem>();
            dirp.gameObject.SetActive(false);
            spill = Resources.Load<GameObject>("Prefabs/WaterSpill");
            if (spill)
            {
                // lossyScale of the prefab asset is taken once as the base size for every spawned
                // droplet.
                originSpillScale = spill.transform.lossyScale;
            }
        }
        // Update is called once per frame
        void Update()
        {
#if UNITY_EDITOR
            // Editor test key: holding P spawns a burst of droplets every frame, at the object's
            // own position; a built lab has none.
            if (Input.GetKey(KeyCode.P))
            {
                CreatePourEffect(10.0f, transform.position);
            }
#endif
        }
        void FixedUpdate()
        {
            if (!lq) return;
            //侧倒出水
            if (PouringType.AUTO_POURING == pouringType || PouringType.AUTO_POURING_AND_CHANGE_LEVEL == pouringType)
            {
                Vector3 pos;
                float force;
                //应由python判断是否侧倒
                if (lq.GetSpillPoint(out pos, out force))
                {
                    //未进入侧倒
                    if (!pouring)
                    {
                        // DripStart and onStartPour fire only on the transition into spilling;
                        // pouring tracks that edge.
                        DripStart(pos);
                        pouring = true;
                        //触发事件
                        onStartPour.Invoke();
                    }
                    float heightChange = 0;
                    //可实时改变液位
                    if( PouringType.AUTO_POURING_AND_CHANGE_LEVEL == pouringType)
                    {
                        // Level drops by force/10 plus a floor of 0.001 each physics step; e.g.
                        // force 0.2 lowers level by 0.021 per step, and nothing here clamps it at
                        // zero.
                        heightChange = -( force / 10 + 0.001f );
                        lq.level += heightChange;
                    }
                    DripUpdate(pos);
                    onPouring.Invoke(pos, force, lq.level, heightChange);
                }
                else
                {
                    if (pouring)
                    {
                        DripEnd();
                        pouring = false;
                        onEndPour.Invoke();
                    }
                }
            }
            //浓度扩散粒子生命判断
            float realTime = Time.realtimeSinceStartup;
            // Particles are enqueued in spawn order with equal duration, so the front always
            // expires first and the loop can stop at the first live one.
            while (activeParticlePool.Count > 0)
            {
                WaterParticle particle = activeParticlePool.Peek();
                if (realTime <= particle.ExpiredTime)
                {
                    break;
                }
                activeParticlePool.Dequeue();
                particle.gameObject.SetActive(false);
                // Sleeping the rigidbody stops residual velocity before the droplet is reused from
                // the pool.
                particle.GetComponent<Rigidbody>().Sleep();
                particlePool.Enqueue(particle);
            }
        }

        void DripStart(Vector3 pos)
        {
            float dis = Vector3.Distance(topPos, bottomPos);
            ParticleSystem.MainModule main = dirp.main;
            if (dis > 0)
            {
                // Gravity scales with fall height: 0.5 m between topPos and bottomPos gives
                // 0.5*2/10 = 0.1.
                main.gravityModifier = dis * 2 / 10;
            }
            else
                main.gravityModifier = 0.025f;

            //偏移量
            Vector3 offsetPos = pos - transform.position;
            offsetPos.y = 0;
            // The emitter is nudged 5 mm horizontally outward from the vessel center so drips
            // start outside the rim.
            dirp.transform.position = pos + offsetPos.normalized * 0.005f;
            dirp.gameObject.SetActive(true);
            dirp.Play();

        }
        void DripUpdate(Vector3 pos)
        {
            //偏移量
            Vector3 offsetPos = pos - transform.position;
            offsetPos.y = 0;
            dirp.transform.position = pos + offsetPos.normalized * 0.005f;

            if (PlatformUtl.IsPSVR())
            {
                CheckVRPosition();
            }
        }

        void DripEnd()
        {
            dirp.gameObject.SetActive(false);
            dirp.Stop();
        }



        void OnDestroy()
        {
            foreach (WaterParticle wp in activeParticlePool)
            {
                Destroy(wp.gameObject);
            }
            activeParticlePool.Clear();
            foreach (WaterParticle wp in particlePool)
            {
                Destroy(wp.gameObject);
            }
            particlePool.Clear();
        }
        void OnDisable()
        {
            // Stops the drip when disabled (there is none without a LiquidVolume); the next spill
            // point starts it again.
            if (dirp) DripEnd();
            pouring = false;
        }
        void OnDrawGizmos()
        {
        }

        //手动增加液位高度
        public void AddLevel(float value)
        {
            if (!lq) return;
            lq.level += value;
        }
        //作倒出水操作，另一个提供给python使用
        public void CreatePourEffect(float amout, Vector3 pos)
        {
            GenerateSpill(pos, 8);
        }
        public void CreatePourEffect(float amout)
        {
            Vector3 pos = Vector3.zero;
            // Uses the spill point regardless of current liquid level; the amount argument is not
            // used.
            if (lq.GetSpillPointIgnoreLevel(out pos))
            {
                GenerateSpill(pos, 8);
            }
            else Debug.LogWarning("CreatePourEffect fail, no found pos");
        }

        private void GenerateSpill(Vector3 pos, int drops)
        {
            if (!spill) return;
            lastTime = Time.realtimeSinceStartup;
            Vector3 offsetPos = pos - transform.position;
            offsetPos.y = 0;
            for (int i = 0; i < drops; i++)
            {
                WaterParticle wp = null;
                if (particlePool.Count > 0)
                {
                    wp = particlePool.Dequeue();
                }
                else
                {
                    GameObject go = Instantiate(spill);
                    go.layer = LayerMask.NameToLayer("LabObject");
                    wp = go.AddComponent<WaterParticle>();
                }
                wp.gameObject.SetActive(true);
                // Droplets are 9% to 13% of the prefab scale (0.45..0.65 times 0.2).
                wp.transform.localScale = originSpillScale * UnityEngine.Random.Range(0.45f, 0.65f) * 0.2f;
                wp.transform.position = pos + UnityEngine.Random.insideUnitSphere * 0.001f + offsetPos * offsetIntensity;
                wp.GetComponent<Renderer>().material.color = Color.Lerp(lq.liquidColor1, lq.liquidColor2, UnityEngine.Random.value);
                Vector3 force = new Vector3(UnityEngine.Random.value - 0.5f, UnityEngine.Random.value * 0.1f - 0.2f, UnityEngine.Random.value - 0.5f) * 0.2f;
                // Horizontal offset from the center, scaled by forceIntensity, throws droplets
                // outward in the tilt direction.
                force += offsetPos * forceIntensity;
                wp.GetComponent<Rigidbody>().AddForce(force);
                wp.startTime = Time.realtimeSinceStartup;
                // Droplets live 0.2 s of real time, measured against ExpiredTime in FixedUpdate.
                wp.duration = 0.2f;
                activeParticlePool.Enqueue(wp);

            }

        }
        #region dirpEffect
        private ParticleSystem dirp = null;
        //rayList元素是越来越靠近起始点的
        private List<RaycastHit> rayList = new List<RaycastHit>();
        void CheckVRPosition()
        {
            //判断射线碰撞前面的物体， 如射线没碰到， 设置三个点为射线起始点向下移动-2m的位置
            rayList.Clear();
            // RaycastAll returns hits in no guaranteed order, so they are sorted before the
            // container check, which walks them from the nearest.
            RaycastHit[] rayHitList = Physics.RaycastAll(dirp.transform.position, -Vector3.up);
            rayList.AddRange(rayHitList);
            Vector3 point = Vector3.zero;
            if (rayHitList.Length == 0)
            {
                point = FixedPosition();
            }
            else
            {
                SortDistance(rayList, dirp.transform.position);
                CheckContainer(rayList);
                point = SortDistance(rayList, dirp.transform.position);
            }
            float distance = Vector3.Distance(point, dirp.transform.position);
            // Same height-to-gravity rule as DripStart, using the actual landing point below the
            // emitter.
            dirp.gravityModifier = distance * 2 / 10;
        }

        /// <summary>
        /// Walks hits from the end; once a container hit is seen, later-visited non-container hits
        /// are dropped, then everything after the last container-index kept is trimmed.
        /// </summary>
        void CheckContainer(List<RaycastHit> data)
        {
            bool isFindContainer = false;
            int index = data.Count - 1;
            for (int i = data.Count - 1; i >= 0; i--)
            {
                Container container = FindContainer(data[i].transform);
                if (container != null)
                {
                    isFindContainer = true;
                    index = i;
                }

                if (isFindContainer && container == null)
                {
                    data.RemoveAt(i);
                    index--;
                }
            }
            if (isFindContainer)
            {
                //只留起始点到容器最高点的所有射线检测结果
                for (int i = data.Count - 1; i > index; i--)
                {
                    data.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Bubble sort in descending distance, so the last element is the nearest hit to target; it
        /// stops early when a pass makes no swap. Requires a non-empty list.
        /// </summary>
        Vector3 SortDistance(List<RaycastHit> data, Vector3 target)
        {

            RaycastHit temp;
            int swapped = 0;
            int n = data.Count - 1, lastSwap = 0;
            //冒泡排序
            for (int i = 0; i < data.Count - 1; i++)
            {
                lastSwap = 0;
                swapped = 0;
                for (int j = 0; j < n; j++)
                {
                    float currentPointDis = Vector3.Distance(data[j].point, target);
                    float nextPointDis = Vector3.Distance(data[j + 1].point, target);
                    if (currentPointDis < nextPointDis)
                    {
                        temp = data[j];
                        data[j] = data[j + 1];
                        data[j + 1] = temp;
                        swapped = 1;
                        lastSwap = j;
                    }
                }
                if (swapped == 0)
                {
                    return data[data.Count - 1].point;
                }
                n = lastSwap;
            }
            return data[data.Count - 1].point;
        }

        /// <summary>
        /// Searches the transform and its ancestors for a Container, returning null at the root.
        /// </summary>
        Container FindContainer(Transform item)
        {
            if (item == null)
            {
                return null;
            }
            Container result = item.GetComponent<Container>();
            if (result != null)
                return result;
            else
                return FindContainer(item.parent);
        }

        Vector3 FixedPosition()
        {
            return (dirp.transform.position + Vector3.up * FIXEDDIATNCE);
        }
        #endregion
    }
}
