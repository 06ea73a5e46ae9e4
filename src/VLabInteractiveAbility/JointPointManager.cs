/*
 * Keeps registries of joint points and be-jointed points keyed by combined tag, lets callers
 * search them, and owns pools for guide-point effects and ghost meshes. A ghost pool is keyed by
 * combined tag and ghost path and carries that pair as user data. When the pool needs a new item,
 * GhostPoolResolver uses the pair to find a registered be-jointed point and build a merged-mesh
 * copy of it. Pools and registries are cleared when the singleton is destroyed.
 */
using System;
using System.Collections.Generic;
using Autofac;
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility
{
	[PrefabAttribute(Path = "ElementResource/GenernalResource/Prefabs/JointPointEffect")]
	public class GuidePointPoolResolver : BaseResourcesPoolResolver { }

	/// <summary>
	/// Pool resolver that builds a ghost: a new GameObject that shares the source's parent and
	/// local pose and renders the source's meshes merged into one.
	/// </summary>
	public class GhostPoolResolver : AbsPoolResolver
	{
		public override T Product<T>()
		{
			var start = Time.realtimeSinceStartup;
			var ghostPoolUserData = userData as GhostPoolUserData;
			// Returns default, meaning no item, when the pool carries no GhostPoolUserData or no
			// be-jointed point is registered for its tag.
			if( ghostPoolUserData == null)
				return default(T);

			var beJointedPointComponent =
				JointPointManager.Instance.FindBeJointedPointComponent(ghostPoolUserData.BeJointedPointCombinedTag);

			if (beJointedPointComponent == null)
				return default(T);

			Transform originTransform;
			// The ghost source is the child at GhostPath under the actor. It falls back to the
			// actor root when the path is empty or not found.
			if (!string.IsNullOrEmpty(ghostPoolUserData.GhostPath))
			{
				originTransform = beJointedPointComponent.ActorComponent.transform.Find(ghostPoolUserData.GhostPath);
				if (originTransform == null)
					originTransform = beJointedPointComponent.ActorComponent.transform;
			}
			else
			{
				originTransform = beJointedPointComponent.ActorComponent.transform;
			}


			// Collects the MeshFilters of the whole subtree, including the source itself; this
			// overload leaves out inactive children.
			var meshFilters = originTransform.GetComponentsInChildren<MeshFilter>();

		    var go = new GameObject(string.Format("{0}-{1}-Ghost", beJointedPointComponent.name,
			    beJointedPointComponent.CombinedTag));
		    var goTrans = go.transform;
		    // Copying the local pose under the same parent puts the ghost exactly on the source,
		    // so meshes expressed in its local space line up with it.
		    goTrans.SetParent(originTransform.parent);
		    goTrans.localPosition = originTransform.localPosition;
		    goTrans.localRotation = originTransform.localRotation;
		    goTrans.localScale = originTransform.localScale;

		    MeshFilter mf = go.transform.gameObject.AddComponent<MeshFilter>();

		    MeshRenderer renderer = go.transform.gameObject.AddComponent<MeshRenderer>();
		    //关闭反射探针
		    renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
		    //关闭光照探针
		    renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            ////关闭投射阴影
		    renderer.receiveShadows = false;
		    renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;


            mf.mesh = CombineMesh(goTrans, meshFilters);

		    go.layer = RalvoRo.LabFramework.LayerUtility.GetLayerMask("LabObject");
		    var component = go.AddComponent(typeof(T)) as T;
		    var cost = Time.realtimeSinceStartup - start;
		    Debug.LogErrorFormat("[JointPointManager CreateGhost Cost Time = {0}s]", cost.ToString());
		    return component;
		}

	    /// <summary>
	    /// Merges every filter's shared mesh into one new mesh in attachTrans's local space. Each
	    /// transform is the child's local-to-world followed by attachTrans's world-to-local. With
	    /// unit scale, a child 1 unit to the right of attachTrans in world space keeps that offset
	    /// in the ghost.
	    /// </summary>
	    private Mesh CombineMesh(Transform attachTrans, MeshFilter[] mfs)
	    {
		    CombineInstance[] combine = new CombineInstance[mfs.Length];
		    for (var i = 0; i < mfs.Length; i++)
		    {
			    combine[i].mesh = mfs[i].sharedMesh;
			    combine[i].transform = attachTrans.worldToLocalMatrix * mfs[i].transform.localToWorldMatrix;
		    }
		    var mesh = new Mesh();
		    mesh.CombineMeshes(combine);
		    return mesh;
	    }
	}

	/// <summary>
	/// Identifies a ghost source: the be-jointed point's combined tag plus an optional child path
	/// under its actor.
	/// </summary>
	public class GhostPoolUserData
	{
		public string BeJointedPointCombinedTag { get; set; }
		public string GhostPath { get; set; }

		public GhostPoolUserData()
		{
		}
        
		public GhostPoolUserData(string beJointedPointCombinedTag, string ghostPath)
		{
			BeJointedPointCombinedTag = beJointedPointCombinedTag;
			GhostPath = ghostPath;
		}
	}
	public class JointPointManager : MonoSingleton<JointPointManager>, IJointPointManager
	{
		private SimplePool<GameObject> guidePointPool;
		
		/// <summary>
		/// One registry per combined tag. The sets drop duplicate registrations, and removals leave
		/// an empty set behind instead of removing the key.
		/// </summary>
		private readonly Dictionary<string, HashSet<JointPointComponent>> jointPoints =
			new Dictionary<string, HashSet<JointPointComponent>>();

		private readonly Dictionary<string, HashSet<BeJointedPointComponent>> beJointedPoints =
			new Dictionary<string, HashSet<BeJointedPointComponent>>();

		/// <summary>
		/// Maps a combined tag, then the ghost path (or the tag again when the path is empty), to
		/// the pool of ghosts for that pair.
		/// </summary>
		private readonly Dictionary<string, Dictionary<string, SimplePool<GhostComponent>>> ghostPoolDict =
			new Dictionary<string, Dictionary<string, SimplePool<GhostComponent>>>();
        #region 可被连接点

		/// <summary>
		/// Null or empty tags and null components are ignored; the set for a tag is created on the
		/// first add.
		/// </summary>
		public void AddJointPointComponent(string combinedTag, JointPointComponent jpc)
		{
			if (string.IsNullOrEmpty(combinedTag) || jpc == null)
				return;
			HashSet<JointPointComponent> hashSet = null;
			jointPoints.TryGetValue(combinedTag, out hashSet);

			if (hashSet != null)
			{
				hashSet.Add(jpc);
			}
			else
			{
				hashSet = new HashSet<JointPointComponent>();
				hashSet.Add(jpc);
				jointPoints.Add(combinedTag, hashSet);
			}
		} 

		public void RemoveJointPointComponent(string combinedTag, JointPointComponent jpc)
		{
			if (string.IsNullOrEmpty(combinedTag) || jpc == null)
				return;
			HashSet<JointPointComponent> hashSet = null;
			jointPoints.TryGetValue(combinedTag, out hashSet);
			if (hashSet != null)
			{
				hashSet.Remove(jpc);
			}
		}

		/// <summary>
		/// Refills jpcs with the union, over every CanJointThisPoint with a non-empty tag, of the
		/// registered joint points with that tag that pass filter(point, cjp); a null filter
		/// accepts all. A point matched by two entries appears once. The set is cleared first, so
		/// with null or empty cjps it ends up empty.
		/// </summary>
		public void FindUsefulJointPoints(ref HashSet<JointPointComponent> jpcs, Func<JointPointComponent, CanJointThisPoint, bool> filter, CanJointThisPoint[] cjps)
		{
			jpcs.Clear();

			if (cjps == null || cjps.Length < 1)
				return;
            
			foreach (var cjp in cjps)
			{
				if (cjp == null || string.IsNullOrEmpty(cjp.CombinedTag))
					continue;


				HashSet<JointPointComponent> hashSet = null;

				jointPoints.TryGetValue(cjp.CombinedTag, out hashSet);

				if (hashSet == null || hashSet.Count < 1)
					continue;


				if (filter == null)
				{
					foreach (var jpc in hashSet)
					{
						jpcs.Add(jpc);
					}
				}
				else
				{
					foreach (var jpc in hashSet)
					{
						if (filter(jpc, cjp))
						{
							jpcs.Add(jpc);
						}
					}
				}
			}
		} 

#endregion

        #region 被连接点

		/// <summary>
		/// Like the joint-point search, but it runs over every tag and filters on the point alone.
		/// </summary>
		public void FindUsefulBeJointedPoints(ref HashSet<BeJointedPointComponent> bjpcs, Func<BeJointedPointComponent, bool> filter)
		{
			bjpcs.Clear();

			foreach (var keyValue in beJointedPoints)
			{
				if (keyValue.Value == null)
					continue;

				foreach (var bjp in keyValue.Value)
				{
					if (filter == null)
					{
						bjpcs.Add(bjp);
					}
					else
					{
						if (filter(bjp))
						{
							bjpcs.Add(bjp);
						}
					}
				}
			}
		}

		public void AddBeJointedPointComponent(string combinedTag, BeJointedPointComponent bjpc)
		{
			if (string.IsNullOrEmpty(combinedTag) || bjpc == null)
				return;

			HashSet<BeJointedPointComponent> hashSet = null;
			beJointedPoints.TryGetValue(combinedTag, out hashSet);
			if (hashSet != null)
			{
				hashSet.Add(bjpc);
			}
			else
			{
				hashSet = new HashSet<BeJointedPointComponent>();
				hashSet.Add(bjpc);
				beJointedPoints.Add(combinedTag, hashSet);
			}
		}

		public void RemoveBeJointedPointComponent(string combinedTag, BeJointedPointComponent bjpc)
		{
			if (string.IsNullOrEmpty(combinedTag) || bjpc == null)
				return;

			HashSet<BeJointedPointComponent> hashSet = null;
			beJointedPoints.TryGetValue(combinedTag, out hashSet);

			if (hashSet != null)
			{
				hashSet.Remove(bjpc);
			}
		}

		/// <summary>
		/// Returns the first point in the tag's set in enumeration order, which is unspecified when
		/// a tag has several points. Returns null if there are none.
		/// </summary>
		public BeJointedPointComponent FindBeJointedPointComponent(string combinedTag)
		{
			HashSet<BeJointedPointComponent> hashSet = null;
			beJointedPoints.TryGetValue(combinedTag, out hashSet);

			if (hashSet != null && hashSet.Count > 0)
			{
				var e = hashSet.GetEnumerator();
				if (e.MoveNext())
				{
					return e.Current;
				}
			}

			return null;
		}
		#endregion


		/// <summary>
		/// Creates the guide-point pool lazily, with the get and recycle callbacks below.
		/// </summary>
		public SimplePool<GameObject> GuidePointPool
		{
			get
			{
				if (guidePointPool == null)
				{
					guidePointPool = SimplePoolManager.Instance.CreatePool<GameObject, GuidePointPoolResolver>("GuidePoint",
						8, OnGetAction, OnRecycleAction, null, null);
				}
				return guidePointPool;
			}
		}
		private void OnGetAction(GameObject go)
		{
			// Each fetched effect is scaled to 0.08 and has its particle emission switched back
			// on; recycling switches emission off instead of destroying the object.
			go.transform.localScale = Vector3.one * 0.08f;
			var particleSystems = go.GetComponentsInChildren<ParticleSystem>();
			if (particleSystems != null)
			{
				foreach (var particleSystem in particleSystems)
				{
					var emission = particleSystem.emission;
					emission.enabled = true;
				}
			}
		}

		private void OnRecycleAction(GameObject go)
		{
			var particleSystems = go.GetComponentsInChildren<ParticleSystem>();
			if( particleSystems != null)
			{
				foreach (var particleSystem in particleSystems)
				{
					var emission = particleSystem.emission;
					emission.enabled = false;
				}
			}
		}


		/// <summary>
		/// Returns the ghost pool for a tag and path, creating it on first request. For example,
		/// GetGhostPool("A", "") stores the pool under A then A and names it "A-", while
		/// GetGhostPool("A", "lid") stores it under A then lid and names it "A-lid".
		/// </summary>
		public SimplePool<GhostComponent> GetGhostPool(string combinedTag, string ghostPath)
		{
			SimplePool<GhostComponent> pool = null;
			Dictionary<string, SimplePool<GhostComponent>> poolDict = null;
			ghostPoolDict.TryGetValue(combinedTag, out poolDict);

			if (poolDict == null)
			{
				poolDict = new Dictionary<string, SimplePool<GhostComponent>>();
				ghostPoolDict.Add(combinedTag, poolDict);

				var userData = new GhostPoolUserData();
				userData.BeJointedPointCombinedTag = combinedTag;
				userData.GhostPath = ghostPath;
				pool = SimplePoolManager.Instance.CreatePool<GhostComponent, GhostPoolResolver>(
					string.Format("{0}-{1}", combinedTag, ghostPath),
					4, null, null, null, userData);

				if (string.IsNullOrEmpty(ghostPath))
				{
					poolDict.Add(combinedTag, pool);
				}
				else
				{
					poolDict.Add(ghostPath, pool);
				}
				
				return pool;
			}
			else
			{
				if (string.IsNullOrEmpty(ghostPath))
				{
					poolDict.TryGetValue(combinedTag, out pool);
				}
				else
				{
					poolDict.TryGetValue(ghostPath, out pool);
				}

				// The tag is known but this path is not yet: create and store a pool the same way
				// as above.
				if (pool == null)
				{
					var userData = new GhostPoolUserData();
					userData.BeJointedPointCombinedTag = combinedTag;
					userData.GhostPath = ghostPath;
					pool = SimplePoolManager.Instance.CreatePool<GhostComponent, GhostPoolResolver>(
						string.Format("{0}-{1}", combinedTag, ghostPath),
						4, null, null, null, userData);

					if (string.IsNullOrEmpty(ghostPath))
					{
						poolDict.Add(combinedTag, pool);
					}
					else
					{
						poolDict.Add(ghostPath, pool);
					}
				}

				return pool;
			}
		}

		/// <summary>
		/// Clears the guide-point pool, every registry set and every ghost pool before emptying the
		/// dictionaries.
		/// </summary>
		protected override void OnWillDestroy()
		{
			if (guidePointPool != null)
			{
				guidePointPool.Clear();
			}
			if (jointPoints != null)
			{
				foreach (var keyValue in jointPoints)
				{
					if (keyValue.Value != null)
					{
						keyValue.Value.Clear();
					}
				}
				jointPoints.Clear();
			}

			if (beJointedPoints != null)
			{
				foreach (var keyValue in beJointedPoints)
				{
					if (keyValue.Value != null)
					{
						keyValue.Value.Clear();
					}
				}
				beJointedPoints.Clear();
			}

			if (ghostPoolDict != null)
			{
				foreach (var pair in ghostPoolDict)
				{
					foreach (var p in pair.Value)
					{
						p.Value.Clear();
					}
					pair.Value.Clear();
					
				}
				ghostPoolDict.Clear();
			}
		}
	}
}
