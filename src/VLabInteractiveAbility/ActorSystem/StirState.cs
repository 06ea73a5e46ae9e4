/*
 * Detects stirring: while the owner moves fast enough near a container that can be stirred, it
 * keeps STIRING_STATE on the owner, and removes it otherwise. Each tick records the distance moved
 * and averages speed over the last half second of real time. Contact is checked with a box built
 * around the owner's bounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using VLabGeneralAbility;
using Util = VLabGeneralAbility.Util;

namespace VLabInteractiveAbility.ActorSystem
{
	public class StirState:State
	{
		Vector3 _lastPos = Vector3.zero;
		Context _context = new Context();
		ConfigData _config;
		private ActorPoint _contactPoint;
		private Queue<TimeDistace> _queue = new Queue<TimeDistace>();

		struct ConfigData
		{
			public float speed;
			public Vector3 boundExtent;
		}
		
		public override bool InitConfig(JsonData config)
		{
			if (config.ContainsKey("speed"))
			{
				_config.speed =  config["speed"].AsFloat;
			}
			else
			{
				_config.speed = 0.05f;
			}

			if (config.ContainsKey("boundExtent"))
			{
				var extent = config["boundExtent"];
				_config.boundExtent.x = extent["x"].AsFloat;
				_config.boundExtent.y = extent["y"].AsFloat;
				_config.boundExtent.z = extent["z"].AsFloat;
			}else
			{
				_config.boundExtent = new Vector3(0.02f,0.02f,0.02f);
			}
			
			
			// A STIR_SPEED attribute on the owner overrides both the config value and the 0.05
			// default.
			var raw = owner.GetAttr(ActorAttr.STIR_SPEED);
			if (raw != null)
			{
				_config.speed = Convert.ToSingle(raw);
			}
			
			_context =new Context();
			
			return true;
		
		}
		
		public override void OnAdd(Context context)
		{
			base.OnAdd(context);
			_lastPos = owner.transform.position;
		}
		
		public override void OnTick(float deltaTime)
		{
			var moved = owner.transform.position -_lastPos ;
			_lastPos = owner.transform.position;
			_queue.Enqueue(new TimeDistace()
			{
				startTime = Time.realtimeSinceStartup,
				time = deltaTime,
				distance = moved.magnitude
			});
			
			// Samples older than 0.5 s of real time are dropped. The sample just added is never
			// that old, so the queue is never empty afterwards.
			while (_queue.Count > 0)
			{
				var t = _queue.Peek();
				var deta =Time.realtimeSinceStartup -t.startTime;
				if (deta <= 0.5f)
				{
					break;
				}
				else
				{
					_queue.Dequeue();
				}
			}
			
			
			var totalDistance = 0f;
			var totalTime = 0f;
			foreach (var item in _queue)
			{
				totalDistance += item.distance;
				totalTime += item.time;
			}
			// Average speed is total distance over summed deltaTime: 0.04 m over 0.5 s gives 0.08,
			// which is above the 0.05 default.
			var totalSpeed = totalDistance / totalTime;

			// Contact is tested only once the speed threshold is met, and the contact point found
			// there is what the stiring state receives.
			if (totalSpeed >= _config.speed  && HasContainerContact())
			{
				if (_contactPoint!=null)
				{
					_context.data = _contactPoint;
					owner.AddStateIfNo(StateId.STIRING_STATE, _context);
				}
			}
			else
			{
				_contactPoint =null;
				owner.RemoveState(StateId.STIRING_STATE);
			}
			
		}

		public bool HasContainerContact()
		{
			var hasContact = false;
			var bound = Util.CaculateBounds(owner.transform);
			// Extents are half-sizes, so each face moves out by boundExtent; these half-sizes are
			// also what BoxCastAll takes.
			bound.extents += _config.boundExtent;
			
			// A zero-length cast only reports colliders at the box's starting place, so the
			// direction does not matter.
			var raycastHits = Physics.BoxCastAll(bound.center, bound.extents, Vector3.right, default(Quaternion), 0f);
			
			
			var points = ActorMap.FindPoints(raycastHits);
			foreach (var item in points)
			{
				var containerbound = Util.CaculateBounds(item.transform);
				if (!bound.Intersects(containerbound))
				{
					Debug.LogWarning("StirState Container dont contact !");
					continue;
				}

				// The first point whose bounds touch the box and whose actor the StirManager marks
				// as stirrable becomes the contact point.
				var stirrable = InteractAbilitySystem.Manager<StirManager>().GetStirValue(item.actor.GetLuaId());
				if (stirrable )
				{
					hasContact = true;
					_contactPoint = item;
					break;
				}
			}
			return hasContact;
		}
		
		public override void OnRemove(Context context)
		{
			base.OnRemove(context);
			owner.RemoveState(StateId.STIRING_STATE);
		}

		struct TimeDistace
		{
			public float startTime;
			public float time;
			public float distance;
		}
	}
}
