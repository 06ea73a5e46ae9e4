/*
 * Spatial and rule-based lookups that turn physics hits or registered points into actors, actor
 * points and detector/target pairs. The box-based methods run a zero-distance Physics.BoxCastAll
 * over the given Bounds and resolve each hit collider through InteractAbilitySystem. They drop
 * colliders that resolve to nothing and anything the optional filter rejects. Pairs come from
 * asking RuleManager for a rule between a detector point and a target point, and only combinations
 * with a rule become an ActorPoint.Pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VLabInteractiveAbility.ActorSystem;

namespace VLabInteractiveAbility
{
    public class ActorMap{
        /// <summary>
        /// 空间范围找Actor
        /// </summary>
        public static IActor[] FindActor(Bounds bounds, Func<IActor, bool> filter = null)
        {
            var actors = new List<IActor>();

            // A zero-distance box cast in the X direction with no rotation, so it acts as
            // an overlap test of the axis-aligned box. The direction has no effect at distance 0.
            // Colliders already inside the box may not be reported, since that is how BoxCastAll
            // behaves at the start of a cast.
            var hits = Physics.BoxCastAll(bounds.center, bounds.extents, new Vector3(1, 0, 0), Quaternion.identity, 0f);
            // No de-duplication is done, so if several hit colliders resolve to the same actor,
            // that actor is added once per collider.
            foreach (var hit in hits)
            {
                var actor = InteractAbilitySystem.GetActorByCollider(hit.collider);
                if (actor == null)
                {
                    continue;
                }
                if (filter != null && !filter(actor))
                {
                    continue;
                }
                actors.Add(actor);
            }
            return actors.ToArray();
        }

        /// <summary>
        /// 空间范围找ActorPoint
        /// </summary>
        public static ActorPoint[] FindActorPoint(Bounds bounds, Func<ActorPoint, bool> filter = null)
        {
            var actorPoints = new List<ActorPoint>();

            // Same zero-distance box test as FindActor; the resolved points are not de-duplicated
            // here, unlike in FindPoints.
            var hits = Physics.BoxCastAll(bounds.center, bounds.extents, new Vector3(1, 0, 0), Quaternion.identity, 0f);
            foreach (var hit in hits)
            {
                var actorPoint = InteractAbilitySystem.GetActorChildByCollider(hit.collider);
                if (null == actorPoint)
                {
                    continue;
                }
                if (filter != null && !filter(actorPoint))
                {
                    continue;
                }
                actorPoints.Add(actorPoint);
            }
            return actorPoints.ToArray();
        }

        /// <summary>
        /// 获取相关规则
        /// </summary>
        /// <returns></returns>
        /// <param name="detectorPoint">Detector point.</param>
        /// <param name="targetPoint">Target point.</param>
        public static ActorPoint.Pair? CreatePair(ActorPoint detectorPoint, ActorPoint targetPoint)
        {
            // GetRule receives the points in detector, target order, and when it has no rule the
            // method returns null.
            var maybeRule = InteractAbilitySystem.Manager<RuleManager>().GetRule(detectorPoint, targetPoint);
            if (!maybeRule.HasValue)
            {
                return null;
            }
            var pair = new ActorPoint.Pair()
            {
                detector = detectorPoint,
                detected = targetPoint,
                rule = maybeRule.Value
            };
            return pair;
        }

        /// <summary>
        /// 指定范围必须穿过检测范围盒找
        /// </summary>
        /// <returns>The actor point pair.</returns>
        /// <param name="bounds">Bounds.</param>
        /// <param name="filter">Filter.</param>
        public static ActorPoint.Pair[] FindActorPointPair(ActorPoint[] detectors, Bounds bounds, Func<ActorPoint.Pair, bool> filter = null)
        {
            var pairs = new List<ActorPoint.Pair>();
            var hits = Physics.BoxCastAll(
                bounds.center, bounds.extents, new Vector3(1, 0, 0), Quaternion.identity, 0f
            );
            // Targets are de-duplicated by point id first, so a point with several colliders in
            // the box is paired at most once per detector.
            var targetPoints = FindPoints(hits);
            foreach (var targetPoint in targetPoints)
            {
                // Every detector is tried against every target, so 3 targets and 2 detectors give
                // 6 GetRule calls and at most 6 pairs.
                foreach (var detectorPoint in detectors)
                {
                    var result = CreatePair(detectorPoint, targetPoint);
                    if (!result.HasValue)
                    {
                        continue;
                    }
                    if (filter != null && !filter(result.Value))
                    {
                        continue;
                    }
                    pairs.Add(result.Value);
                }
            }
            return pairs.ToArray();
        }
        /// 无需指定范围遍历整个范围找
		public static ActorPoint.Pair[] FindActorPointPair(ActorPoint[] detectors, Func<ActorPoint.Pair, bool> filter = null)
		{
			var res = new List<ActorPoint.Pair>();
            // Scans every point known to PointManager instead of a box, so pairs are found
            // regardless of distance; the loop body repeats CreatePair inline and applies the
            // filter the same way.
            InteractAbilitySystem.Manager<PointManager>().ForEach(targetPoint =>{
                //检测对方的点
                foreach (var detectorPoint in detectors)
                {
                    var maybeRule = InteractAbilitySystem.Manager<RuleManager>().GetRule(detectorPoint, targetPoint);
                    if (!maybeRule.HasValue)
                    {
                        continue;
                    }

                    var pair = new ActorPoint.Pair()
                    {
                        detector = detectorPoint,
                        detected = targetPoint,
                        rule = maybeRule.Value
                    };

                    if (filter != null && !filter(pair))
                    {
                        continue;
                    }

                    res.Add(pair);
                }
            });
			return res.ToArray();
		}

        /// <summary>
        /// 解析RaycastHit数组中来的InteractPoint数组并根据ID去重
        /// 用于BoxCastAll或SphereCenterTest检测的结果
        /// </summary>
        /// <param name="hits"></param>
        /// <returns></returns>
        public static ActorPoint[] FindPoints(RaycastHit[] hits)
        {
            // The dictionary tracks ids already seen while the list keeps first-seen order, so
            // hits that resolve to ids 5, 7, 5 give the points for 5 and 7.
            var idToPoint = new Dictionary<int, ActorPoint>();
            var arr = new List<ActorPoint>();
            foreach (var hit in hits)
            {
                var point = InteractAbilitySystem.GetActorChildByCollider(hit.collider);
                if (null == point)
                {
                    continue;
                }
                if (!idToPoint.ContainsKey(point.GetId()))
                {
                    idToPoint[point.GetId()] = point;
                    arr.Add(point);
                }
            }
            return arr.ToArray();
        }
    }
}
