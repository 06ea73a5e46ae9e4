/*
 * Two components that work on Dirp particles and tilt. DirpComponent gives its actor
 * DirpWaterState while the actor's up axis is tilted at least DIRP_MIN_ANGLE degrees from world
 * up, but only while DIRP_SWITCH, set by attribute or event, is true. DirpColliderComponent
 * handles collisions from the _dirp particle system on behalf of its owner actor. A hit on
 * anything under a DirpComponent gives that actor DirpHuoState and a DIRP_COLLIDER_JJD event. Any
 * other hit gives the owner DirpHuoState and a DIRP_HUO_POSITION event, but only when
 * DIRP_HUO_BURN is true. Once the owner has DirpHuoState, every later collision is ignored.
 */
using UnityEngine;
namespace VLabInteractiveAbility
{
    /// <summary>
    /// 头顶的Dirp
    /// </summary>
    public class DirpColliderComponent : MonoBehaviour
    {
        /// <summary>
        /// GetMinParticle reads this particle system. owner must be set before any collision
        /// arrives, because OnParticleCollision reads its states without a null check.
        /// </summary>
        public ParticleSystem _dirp = null;
        public ActorSystem.IActor owner = null;
        private bool isUpdate = false;
        private ActorSystem.Context _context = null;
        /// <summary>
        /// Built once on first use, with select set to whatever owner was at that moment. Later
        /// changes to owner do not update it.
        /// </summary>
        public ActorSystem.Context MyContext
        {
            get
            {
                if (_context == null)
                {
                    _context = new ActorSystem.Context();
                    _context.select = owner;
                }
                return _context;
            }
        }

        public void SetUpdate(bool open)
        {
            isUpdate = open;
        }
        private void OnParticleCollision(GameObject other)
        {
            if (owner.HasState("DirpHuoState"))
            {
                return;
            }
            
            // FindDirp checks the hit object and then each of its parents, so a DirpComponent on
            // any ancestor counts.
            DirpComponent dirpComponent = FindDirp(other.transform);
            if (dirpComponent == null)
            {
                // DIRP_HUO_BURN is unboxed as bool. If it is missing or false, the hit is ignored.
                if (!owner.HasAttr(ActorAttr.DIRP_HUO_BURN))
                {
                    return;
                }

                if (!((bool)owner.GetAttr(ActorAttr.DIRP_HUO_BURN)))
                {
                    return;
                }
                owner.EmitEvent(ActorEvent.DIRP_HUO_POSITION, GetMinParticle());
                owner.AddState("DirpHuoState", MyContext);
            }
            else
            {
                // The hit actor is marked only once. While it has DirpHuoState, repeated
                // collisions emit nothing. The event carries the owner's LUA_OBJECT_UUID.
                if (!dirpComponent.GetActor().HasState("DirpHuoState"))
                {
                    dirpComponent.GetActor().EmitEvent(ActorEvent.DIRP_COLLIDER_JJD, owner.GetAttr(ActorAttr.LUA_OBJECT_UUID));
                    dirpComponent.GetActor().AddState("DirpHuoState", MyContext);
                }
            }
        }
        /// <summary>
        /// 查找dirp（所有父对象）
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        DirpComponent FindDirp(Transform item)
        {
            // The recursion stops at the first Transform carrying a DirpComponent, or returns null
            // once it passes the root.
            if (item == null)
            {
                return null;
            }
            DirpComponent com = item.GetComponent<DirpComponent>();
            if (com != null)
                return com;
            return FindDirp(item.parent);
        }
        /// <summary>
        /// Returns the position of the lowest particle, the one with the smallest y, starting from
        /// the emitter's position. If no particle sits below the emitter, the emitter position
        /// comes back. Example: emitter at y 1.0 with particles at 0.7 and 0.4 returns the 0.4
        /// particle's position.
        /// </summary>
        Vector3 GetMinParticle()
        {
            Vector3 min = _dirp.transform.position;
            ParticleSystem.Particle p = new ParticleSystem.Particle();
            p.position = min;
            p.size = 0.001f;
            int length = _dirp.particleCount;
            ParticleSystem.Particle[] ps = new ParticleSystem.Particle[length];
            // GetParticles returns how many particles it copied, and the loop uses that count.
            int count = _dirp.GetParticles(ps);
            for (int i = 0; i < count; i++)
            {
                if (ps[i].position.y < min.y)
                {
                    min = ps[i].position;
                    p = ps[i];
                }
            }
            return p.position;
        }
    }
    /// <summary>
    /// dirp的组件
    /// </summary>
    [ActorComponent]
    public class DirpComponent : MonoBehaviour
    {
        private ActorComponent _actorCom;
        /// <summary>
        /// Caches for the attribute values. null means not read yet or absent, and an absent
        /// attribute is checked again on every frame.
        /// </summary>
        float? angelMin = null;
        bool? execute = null;


        public float? AngelMin
        {
            get
            {
                if (!angelMin.HasValue)
                {
                    if(_actorCom.actor.HasAttr(ActorAttr.DIRP_MIN_ANGLE))
                    {
                        // Parsed from the attribute's string form and then clamped, e.g. 45 stays
                        // 45, 400 becomes 360, and -10 becomes 0.
                        angelMin = float.Parse(_actorCom.actor.GetAttr(ActorAttr.DIRP_MIN_ANGLE).ToString());
                        angelMin = Mathf.Clamp(angelMin.Value, 0, 360);
                    }
                }
                return angelMin;
            }
        }

        public bool? Execute
        {
            get
            {
                if (!execute.HasValue)
                {
                    if (_actorCom.actor.HasAttr(ActorAttr.DIRP_SWITCH))
                    {
                        execute = (bool)_actorCom.actor.GetAttr(ActorAttr.DIRP_SWITCH);
                    }
                }
                return execute;
            }
        }

        void Awake()
        {
            _actorCom = gameObject.GetComponent<ActorComponent>();

            // The event value replaces the cache directly, without the 0–360 clamp, and is unboxed
            // as float.
            _actorCom.actor.RegisterEvent(ActorEvent.DIRP_CHANGE_MIN_ANGLE,  (msg) =>
            {
                angelMin = (float)msg;
            }
            );

            _actorCom.actor.RegisterEvent(ActorEvent.DIRP_CHANGE_SWITCH, (msg) =>
            {
                executeDirpSwitch((bool)msg);
            }
            );
        }
        void Update()
        {
            executeUpdate();
        }

        private void executeUpdate()
        {
            // No tilt check runs until the switch is true and a minimum angle exists.
            if (!Execute.HasValue || !Execute.Value || !AngelMin.HasValue)
                return;
            // Vector3.Angle yields 0–180, so upright is 0 and lying on its side is 90. A minimum
            // of 90 adds DirpWaterState from sideways on, and a minimum above 180 is never
            // reached.
            float angle = Vector3.Angle(Vector3.up, transform.up);
            if (angle >= AngelMin)
            {
                AddDirp();
            }
            else
            {
                RemoveDirp();
            }
        }

        private void RemoveDirp()
        {
            // Both helpers check the state first, so calling them every frame does not repeat the
            // add or remove.
            if(_actorCom.actor.HasState("DirpWaterState"))
            {
                _actorCom.actor.RemoveState("DirpWaterState");
            }
        }

        public ActorSystem.IActor GetActor()
        {
            return _actorCom.actor;
        }

        private void AddDirp()
        {
            if(!_actorCom.actor.HasState("DirpWaterState"))
            {
                _actorCom.actor.AddState("DirpWaterState");
            }
        }

        /// <summary>
        /// Switching off clears DirpWaterState at once, because executeUpdate stops checking tilt
        /// while the switch is off.
        /// </summary>
        private void executeDirpSwitch(bool open)
        {
            if(open)
            {
                execute = true;
            }
            else
            {
                execute = false;
                RemoveDirp();
            }
        }
    }
}
