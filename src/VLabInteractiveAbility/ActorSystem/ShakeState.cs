/*
 * Measures the owner's average speed over about the last half second and keeps SHAKING_STATE on
 * the owner while that speed is at or above the configured one. Each tick stores the distance
 * moved since the previous tick along with that tick's delta time. It then drops samples older
 * than 0.5 seconds and divides the summed distance by the summed time. Removing this state also
 * removes SHAKING_STATE.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VLabInteractiveAbility.ActorSystem
{
    /// <summary>
    /// 摇晃状态
    /// </summary>
    public class ShakeState : State
    {
        private struct ConfigData {
            public int checkType;
            public float speed;
        }

        struct TimeDistace
        {
           public float startTime;
           public float time;
           public float distance;
        }


        private ConfigData _config;
        private Vector3 _lastPos = Vector3.zero;

        private Queue<TimeDistace> _queue = new Queue<TimeDistace>();

        public override bool InitConfig(JsonData config)
        {
            _config.checkType = config["checkType"].AsInt;
            _config.speed = config["speed"].AsFloat;
            // An owner SHAKE_SPEED attribute, when present, overrides the configured speed.
            object val = owner.GetAttr(ActorAttr.SHAKE_SPEED);
            if (val!=null)
            {
                _config.speed = Convert.ToSingle(val);
            }
            return true;
        }

        public override void OnAdd(Context context)
        {
            base.OnAdd(context);
            // Seeding the last position keeps the first tick from measuring distance from the
            // origin.
            _lastPos = owner.transform.position;
        }

        public override void OnTick(float deltaTime)
        {
            Vector3 newD = owner.transform.position - _lastPos;
            _lastPos = owner.transform.position;

            _queue.Enqueue(new TimeDistace()
            {
                startTime = Time.realtimeSinceStartup,
                time = deltaTime,
                distance = newD.magnitude
            });
            while (_queue.Count > 0)
            {
                TimeDistace peek = _queue.Peek();
                float curT = Time.realtimeSinceStartup - peek.startTime;
                // Sample age uses realtimeSinceStartup, so the window ignores time scale, while
                // the summed time uses each tick's deltaTime.
                if (curT <= 0.5f)
                {
                    break;
                }

                _queue.Dequeue();
            }

            //移动的距离以及时间
            float totalD = 0;
            float roleTotalT = 0;

            foreach(TimeDistace td in _queue)
            {
                totalD += td.distance;
                roleTotalT += td.time;
            }

            //速度判断
            float curS = totalD / roleTotalT;

            if (curS >=  _config.speed)
            {
                owner.AddStateIfNo(StateId.SHAKING_STATE);
            }
            else
            {
                owner.RemoveState(StateId.SHAKING_STATE);
            }
        }

        public override void OnRemove(Context context)
        {
            base.OnRemove(context);
            owner.RemoveState(StateId.SHAKING_STATE);
        }
    }

}
