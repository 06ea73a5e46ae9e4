/*
 * Base component for objects that attach to one another. It holds the object's identity (entity
 * id, path and name), a per-object map from adsorb mode to strategy, and eight event delegates.
 * Create must run before anything that reads adsorbTypes or factory, because both are only
 * allocated there. IsAdsorbRelation decides whether a parent/child pair is currently attached. It
 * asks each of the parent's strategies about the child and checks the child's parent reference.
 * The static sort helpers reorder candidate lists in place, either by distance or by name priority
 * and then distance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VLabGeneralAbility.Adsorb
{
    public class AdsorbObj : MonoBehaviour
    {
        public enum AdsorbType
        {
            VIEW,
            DISTANCE,
            SURFACE,
            /// <summary>
            /// The factory has no strategy for NONE, so passing it to either create method yields
            /// null.
            /// </summary>
            NONE,
        }

        public enum DetectMode
        {
            MOUSE_DETECT,
            BOX_COLLIDER_DETECT,
            SPHERE_COLLIDER_DETECT,
        }

        internal string adsorbName;
        private ulong entityId;
        private string path;
        
        private VLabInteractiveAbility.ActorSystem.IActor actor;
        
        /// <summary>
        /// Keyed by mode, so an object holds at most one strategy per mode. It stays null until
        /// Create runs.
        /// </summary>
        protected Dictionary<AdsorbType,IAdsorbType> adsorbTypes;
        protected AdsorTypeFactory factory;

        protected float detectFrequency = 0.5f;

        public string AdsorbName { get { return adsorbName; } }

        public ulong EntityID { get { return entityId; } }

        /// <summary>
        /// Write-only setters let subclasses change identity fields that outside code can only
        /// read.
        /// </summary>
        protected ulong SetEntityID { set { entityId = value; } }

        public string Path { get { return path; } }

        protected string SetPath { set { path = value; } }

        public VLabInteractiveAbility.ActorSystem.IActor MyActor
        {
            get
            {
                // The resolved actor is cached. If the lookup returns null, it is tried again on
                // every access until one is found.
                if (actor == null)
                {
                    actor = VLabInteractiveAbility.ActorSystem.InteractAbilitySystem.GetActorRecursion(gameObject);
                }
                return actor;
            }
        }

        /// <summary>
        /// These eight delegates match indexes 0 to 7 of AddActionListener, in the order they are
        /// declared here.
        /// </summary>
        public System.Action<List<object>> PreadsorbAction = null;

        public System.Action<List<object>> PreadsorbCallback = null;

        public System.Action<List<object>> DispreadsorbAction = null;

        public System.Action<List<object>> DispreadsorbCallback = null;

        public System.Action<List<object>> AdsorbAction = null;

        public System.Action<List<object>> AdsorbCallback = null;

        public System.Action<List<object>> DisadsorbAction = null;

        public System.Action<List<object>> DisadsorbCallback = null;


        public virtual void Create(ulong _entityId,string _path,string _typeName)
        {
            this.entityId = _entityId;
            this.adsorbName = _typeName;
            this.path = _path;
            this.adsorbTypes = new Dictionary<AdsorbType, IAdsorbType>();
            // Create resets the frequency to 0.5, so a value set through SetDetectFrequency before
            // Create is lost.
            this.detectFrequency = 0.5f;
            factory = new AdsorTypeFactory();
        }


        public virtual void SetDetectFrequency(float _df)
        {
            detectFrequency = _df;
        }

        public void SetAbsorbEffect(AdsorbEffectManager.AdsorbEffectType type)
        {
            // Reads adsorbTypes, so calling this before Create throws a NullReferenceException.
            foreach (KeyValuePair<AdsorbType, IAdsorbType> item in adsorbTypes)
            {
                item.Value.SetEffectType(type);
            }
        }

        public static bool IsAdsorbRelation(AdsorbObj _obj1,AdsorbObj _obj2)
        {
            // Only a parent/child pair in either argument order gets past this check. Two parents,
            // two children or a null argument all return false.
            if (!((_obj1 is ParentAdsorb) && (_obj2 is ChildAdsorb)) && !((_obj1 is ChildAdsorb) && (_obj2 is ParentAdsorb)))
                return false;

            // Whichever argument is the parent subtype is cast to ParentAdsorb, and the other
            // argument is cast to ChildAdsorb.
            ParentAdsorb _pa = (_obj1 is ParentAdsorb) && (_obj2 is ChildAdsorb) ? (ParentAdsorb)_obj1 : (ParentAdsorb)_obj2;
            ChildAdsorb _ca = (_obj1 is ParentAdsorb) && (_obj2 is ChildAdsorb) ? (ChildAdsorb)_obj2 : (ChildAdsorb)_obj1;

            bool _isAdsorb = false;
            // Stops at the first parent strategy that reports this child as already attached.
            foreach (KeyValuePair<AdsorbType, IAdsorbType> item in _pa.adsorbTypes)
            {
                _isAdsorb = item.Value.CheckAdsorbed(_ca);
                if (_isAdsorb)
                {
                    break;
                }
            }
            // Both conditions must hold: a strategy lists the child, and the child's parent field
            // points back at this parent.
            return _ca.parent == _pa && _isAdsorb;
        }

        protected virtual void MoveBegin()
        {

        }

        protected virtual void Moving()
        {

        }

        public virtual void WillDestroy()
        {

        }

        protected virtual void MoveEnd()
        {

        }

        public static List<AdsorbObj> SortByDistance(List<AdsorbObj> _list,Transform _own)
        {
            // Sorts the caller's list in place and returns that same list, nearest first. For
            // example, objects at distances 3 and 1 end up as 1, 3.
            _list.Sort(delegate (AdsorbObj x,AdsorbObj y)
            {
                float _d1 = Vector3.Distance(x.transform.position, _own.position);
                float _d2 = Vector3.Distance(y.transform.position, _own.position);
                return _d1.CompareTo(_d2);
            });
            return _list;
        }

        public static List<AdsorbObj> SortByPriority(List<AdsorbObj> _list,Dictionary<string,int> priorities,Transform _own)
        {
            // A null priority table leaves the list in its current order.
            if (priorities == null)
                return _list;

            _list.Sort(delegate (AdsorbObj x,AdsorbObj y)
            {
                // Unlisted names rank as priority -256.
                int _p1;
                int _p2;
                if (!priorities.TryGetValue(x.AdsorbName, out _p1)) _p1 = -256;
                if (!priorities.TryGetValue(y.AdsorbName, out _p2)) _p2 = -256;
                // Higher priority comes first. With priorities 5 and 2, _p2.CompareTo(_p1) gives
                // -1, so the priority-5 object sorts ahead. When priorities tie, the nearer object
                // sorts ahead.
                if (_p1 != _p2)
                {
                    return _p2.CompareTo(_p1);
                }
                else
                {
                    float _d1 = Vector3.Distance(x.transform.position, _own.position);
                    float _d2 = Vector3.Distance(y.transform.position, _own.position);
                    return _d1.CompareTo(_d2);
                }

            });
            return _list;
        }

        /// <summary>
        /// Listeners read this payload by position: 0 is the own object, 1 is the other object, 2
        /// is the type string, 3 is the load flag and 4 is the effect object path.
        /// </summary>
        protected List<System.Object> NewActionList(AdsorbObj _own,AdsorbObj _other,string _type,bool _isLoad = false,string _effectObjPath = "")
        {
            List<System.Object> _actionInput = new List<System.Object>();
            _actionInput.Add(_own);
            _actionInput.Add(_other);
            _actionInput.Add(_type);
            _actionInput.Add(_isLoad);
            _actionInput.Add(_effectObjPath);

            return _actionInput;
        }

        public virtual void AddActionListener(int _type,System.Action<List<System.Object>> _action)
        {
            // Any value outside 0 to 7 matches no case, and the listener is not added.
            switch (_type)
            {
                case 0:
                    this.PreadsorbAction += _action;
                    break;
                case 1:
                    this.PreadsorbCallback += _action;
                    break;
                case 2:
                    this.DispreadsorbAction += _action;
                    break;
                case 3:
                    this.DispreadsorbCallback += _action;
                    break;
                case 4:
                    this.AdsorbAction += _action;
                    break;
                case 5:
                    this.AdsorbCallback += _action;
                    break;
                case 6:
                    this.DisadsorbAction += _action;
                    break;
                case 7:
                    this.DisadsorbCallback += _action;
                    break;
            }
        }
    }
}
