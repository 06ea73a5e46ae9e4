/*
 * Times a stirring session and announces success. It takes the container's ActorPoint from
 * context.data and adds up each tick's deltaTime. Once the total reaches the configured duration,
 * it emits STIR_SUCCESS_EVENT on the owner and removes itself.
 */
using System;
using LitJson;
using LiquidVolumeFX;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
	public class StiringState:State
	{
		// Without a config, InitConfig does not run and the 3-second default stands.
		ConfigData _config = new ConfigData { durationTime = 3 };
		private ActorPoint _contactPoint;
		
		struct ConfigData
		{
			public float durationTime;
		}
		
		public override bool InitConfig(JsonData config)
		{
			
			if (config.ContainsKey("durationTime"))
			{
				_config.durationTime =  config["durationTime"].AsFloat;
			}
			else
			{
				_config.durationTime = 3;
			}

			
			// A STIR_TIME attribute on the owner overrides the configured or default duration.
			var raw = owner.GetAttr(ActorAttr.STIR_TIME);
			if (raw != null)
			{
				_config.durationTime = Convert.ToSingle(raw);
			}
			
			return true;
		
		}
		
		public override void OnAdd(Context context)
		{
			base.OnAdd(context);
			_contactPoint = (ActorPoint) context.data;
		}

		void NotifyContainer()
		{
			if(!_contactPoint)
				return;
			
			var liquidVolume= _contactPoint.actor.transform.GetComponentInChildren<LiquidVolume>();
			if (liquidVolume)
			{
			}
		}
		
		float totalTime = 0f;
		public override void OnTick(float deltaTime)
		{
			totalTime += deltaTime;
			// With 0.02 s ticks and the 3 s default, this fires after about 150 ticks.
			if (totalTime >= _config.durationTime)
			{
				NotifyContainer();
				owner.EmitEvent(ActorEvent.STIR_SUCCESS_EVENT, null);
				RemoveSelf();
			}
		}
		
		
	}
}
