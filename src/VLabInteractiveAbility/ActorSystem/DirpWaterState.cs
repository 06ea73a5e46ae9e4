/*
 * Attaches a water particle effect to the owning actor and keeps its gravity tied to the height of
 * the surface below it. OnAddLate instantiates the prefab under the child named by the actor's
 * DIRP_WATER_PATH attribute and starts it. It also adds a DirpColliderComponent that is given the
 * owner and the particle system. Each tick, UpdateGravity casts a ray straight down, skips hits
 * inside the owner's own DirpComponent hierarchy, and scales gravityModifier by the nearest
 * remaining hit. OnRemove stops and destroys the instance.
 */
using System.Collections.Generic;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility.ActorSystem
{
	public class DirpWaterState:State
	{
		float _timer = 0;
		private ParticleSystem _dirp;
		private DirpColliderComponent dirpCollider;
       

        public override void OnAddLate(Context context)
		{
			base.OnAddLate(context);
			
			//获取我的资源
			var _prefabParticle = ResourceHelper.Load<GameObject>("Dirp_VR_Water");
			// If the prefab, the path attribute or the child transform is missing, _dirp stays
			// null, and then OnRemove and UpdateGravity do nothing.
			if (_prefabParticle == null)
			{
				Debug.LogWarning("DirpComponent :  resource is no");
				return;
			}

			if (!owner.HasAttr(ActorAttr.DIRP_WATER_PATH))
			{
				Debug.LogWarning("DirpComponent : path is no");
				return;
			}
		
			var _goPath = owner.GetAttr(ActorAttr.DIRP_WATER_PATH).ToString();
			var _parentTran = owner.transform.Find(_goPath);
			if (_parentTran == null)
			{
				Debug.LogWarning("DirpComponent : gameobject  is no");
				return;
			}
			var _particleGo = Object.Instantiate(_prefabParticle,_parentTran);
			_dirp = _particleGo.GetComponent<ParticleSystem>();
			_dirp.Play();
			
            dirpCollider = _dirp.gameObject.AddComponent<DirpColliderComponent>();
            dirpCollider.owner = owner;
			dirpCollider._dirp = _dirp;
		}
		
		public override void OnRemove(Context context)
		{
			base.OnRemove(context);
			if (_dirp == null)
			{
				return;
			}
			_dirp.Stop();
			GameObject.Destroy(_dirp.gameObject);
		}
		
		public override void OnTick()
		{
           UpdateGravity();
        }
       
		private Vector3 oldPos = Vector3.one;
        private float curDistance= 0.0f;
        private Vector3 oldPosition = Vector3.zero;
        
        private List<RaycastHit> list = new List<RaycastHit>();
		
		
		public void UpdateGravity()
		{
			if (_dirp == null)
			{
				return;
			}
			// The raycast is skipped while the particle has not moved. Because oldPosition starts
			// at zero, a particle placed exactly at the world origin is not measured until it
			// moves.
			if (oldPosition == _dirp.transform.position)
			{
			  return;
			}
			oldPosition = _dirp.transform.position;
			list.Clear();
			var hits = Physics.RaycastAll(_dirp.transform.position, Vector3.down);
			list.AddRange(hits);
			// RaycastAll returns hits in no fixed order, so they are sorted nearest-first before
			// the loop takes the first hit that is not the owner's own.
			SortByDistance(list,_dirp.transform);
			for (int i = 0; i < list.Count; i++)
			{
				if (CheckSelfCollider(list[i]))
				{
					continue;
				}

				var distance = Vector3.Distance(list[i].point, _dirp.transform.position);
				if (distance != curDistance)
				{
					curDistance = distance;
					// Gravity is a fifth of the distance: a surface 1.5 units below gives 0.3, so
					// a farther surface gives a larger modifier.
					_dirp.gravityModifier = (curDistance * 2f) / 10;
				}
				break;
			}
		}

        //按照距离排序
        public void SortByDistance(List<RaycastHit> _list, Transform _own)
        {
			_list.Sort(delegate (RaycastHit x, RaycastHit y)
			{
				var xDistance = x.distance;
				var yDistance = y.distance;
				return xDistance.CompareTo(yDistance);
			});
		}

		//检测射线碰撞
        public bool CheckSelfCollider(RaycastHit hit)
        {
			var com = FindDirp(hit.transform);
			// A hit counts as self only when the nearest DirpComponent at or above the hit
			// transform sits on the owner's own GameObject.
			if(com!=null&&com.gameObject==owner.gameObject)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks up the parent chain from item and returns the first DirpComponent found, or null
        /// once it passes the root.
        /// </summary>
        DirpComponent FindDirp(Transform item)
        {
            if (item ==null)
            {
                return null;
            }
            else
            {
                var t = item.GetComponent<DirpComponent>();
                if (t != null)
                {
                    return t;
                }
                else
                {
                    return FindDirp(item.parent);
                }
            }
            
        }
		


    }
}
