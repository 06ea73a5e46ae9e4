/*
 * Keeps an actor listed with the BlowCtrl singleton for as long as the main camera stays within a
 * set distance of the actor. Start reads that distance and a minimum volume from actor attributes,
 * then builds one BlowData entry whose callback is Fun. Each Update adds that entry to the
 * BlowCtrl queue or removes it, and OnDisable removes it. When Fun is called back, it logs a
 * message and raises BLOW_SUCCESS_EVENT on the actor.
 */
using LitJson;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// 吹气的组件
    /// </summary>
    [ActorComponent]
    public class BlowComponent : MonoBehaviour
    {
        private ActorComponent _actorCom;

        Transform selftrans;
        Transform cametrans;
        private object actionDis;
        private object actionVolume;
        /// <summary>
        /// Distance from the camera to the actor at or below which the entry is queued. Start
        /// always overwrites the initial 0.
        /// </summary>
        private double _maxDis = 0;
        private double _minVolune = 0.1;
        private int _instanceID;
        BlowData _blowData;
        void Awake()
        {
            _actorCom = gameObject.GetComponent<ActorComponent>();
            selftrans = _actorCom.actor.transform;
            cametrans = Camera.main.transform;
        }

        void Start()
        {

            // Both attributes are unboxed as double, so they must be stored as doubles. A missing
            // attribute falls back to 0.1 for each.
            actionDis = _actorCom.actor.GetAttr(ActorAttr.MAX_BLOW_DIS);
            if (actionDis == null)
            {
                _maxDis = 0.1;
            }
            else
            {
                _maxDis = (double)actionDis;
            }


            actionVolume = _actorCom.actor.GetAttr(ActorAttr.MIN_BLOW_VOLUME);
            if (actionVolume == null)
            {
                _minVolune = 0.1;
            }
            else
            {
                _minVolune = (double)actionVolume;
            }

            _instanceID = gameObject.GetInstanceID();
            // This one entry, holding the GameObject's instance id and Fun, is reused for every
            // add and remove call.
            _blowData = new BlowData
            {
                id = _instanceID,
                cb = Fun
            };
            BlowCtrl.Instance.SetMinVolume(_minVolune);
        }


        void Update()
        {
            Vector3 dest = cametrans.position;
            Vector3 src = selftrans.position;
            var distance = Vector3.Distance(dest, src);
            // Example: with _maxDis 0.1, a camera 0.08 away queues the entry and one 0.12 away
            // removes it. One of the two calls runs every frame.
            if (distance <= _maxDis)
            {
                BlowCtrl.Instance.AddToQueue(_blowData);
            }
            else
            {
                BlowCtrl.Instance.RemoveFromQueue(_blowData);
            }
        }


        void OnDisable()
        {
            // Disabling removes the entry even if the camera is still within range.
            BlowCtrl.Instance.RemoveFromQueue(_blowData);
        }

        public void Fun()
        {
            Debug.LogError("######吹气成功"+gameObject.name);
            _actorCom.actor.EmitEvent(ActorEvent.BLOW_SUCCESS_EVENT, null);
        }
    }
}
