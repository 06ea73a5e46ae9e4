/*
 * Singleton that maps drug ids to solid-particle prefab names read from a JSON config, loads those
 * prefabs, and creates SolidParticle components. InitConfig must run before LoadPrefab, because
 * the static map is only filled there. LoadPrefab reads from a local Resources folder or through
 * an asset loader, depending on a flag resolved from the dependency container. The CreateSolid
 * overloads either create a new chemistry artifact or look up an existing one, then attach and
 * initialise a new SolidParticle on the given object.
 */
using System;
using RalvoRo.ChemistryEngine.Data;
using RalvoRo.ChemistryEngine.Interface;
using LitJson;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using RalvoRo;
using Autofac;
namespace VLabGeneralAbility
{
    public class SolidParticleManager : Singleton<SolidParticleManager>
    { 
        private const string LOCAL_RESOURCE_PATH = "ElementResource/ChemicalSolidParticle/Prefabs";
        
        /// <summary>
        /// Static, so every caller shares one map, which is filled at most once.
        /// </summary>
        private static readonly Dictionary<int, string> drugPrefabPathMap = new Dictionary<int, string>();
        
        private static bool initFlag = false;
        public static bool InitConfig()
        {
            if (initFlag)
            {
                return true;
            }
            
            // The flag is set before reading, so a failed read is not retried. Later calls return
            // true even if the map is empty or partial.
            initFlag = true;
            try
            {
                string strPath = Application.streamingAssetsPath + "/Config/SolidParticle.json";
                string strConfig = File.ReadAllText(strPath);
                JsonData jsonArray = JsonMapper.ToObject(strConfig);
            
                // Row 0 is skipped, so a config with fewer than two rows is treated as an error.
                if (jsonArray.Count <= 1)
                {
                    throw  new Exception("jsonArray.Count is err");
                }
            
                for (int i = 1; i < jsonArray.Count; ++i) {
            
                    // In each row, column 0 is the drug id and column 1 is the prefab path.
                    JsonData jsonRow = jsonArray[i];
            
                    int drugId = jsonRow[0].AsInt; // 药品Id
                    string path = jsonRow[1].AsString;
                    
                    // The first entry for an id wins. Later duplicates are logged and skipped.
                    if (drugPrefabPathMap.ContainsKey(drugId))
                    {
                        Debug.LogWarning($"SolidParticleManager, InitConfig fail, drugId {drugId} repeated");
                        continue;
                    }

                    drugPrefabPathMap[drugId] = path;
                }
            }
            catch (System.Exception ex)
            {
                // An exception partway through keeps the rows already added.
                Debug.LogWarning($"SolidParticleManager, InitConfig fail, err = {ex.Message}");
                return false;
            }
            
            return true;
        }
  
        public static GameObject LoadPrefab(int drugId)
        {
            string prefabName = null;
            try
            {
                // An unknown id leaves prefabName null. The throw below is then caught, and null
                // is returned.
                drugPrefabPathMap.TryGetValue(drugId, out prefabName);

                if (string.IsNullOrEmpty(prefabName))
                {
                    throw new System.Exception($"no found the drugId prefab name, drugId = {drugId}");
                }

                GameObject prefab = null;
                // Both branches use only the file name without its extension, so any directory
                // part of the configured path is dropped as well.
                if (Autofac.DependencyInjection.Container.Resolve<RalvoRo.LabFramework.IVLabCommon>().UseLocalResource)
                {
                    // Resources paths take no extension, so it is dropped here as for the bundle
                    // below.
                    string fullResourceDir =  LOCAL_RESOURCE_PATH + "/" + Path.GetFileNameWithoutExtension(prefabName); 
                    return Resources.Load(fullResourceDir) as GameObject;
                }

                prefab = null;
                // The using block disposes the loader once the single asset has been loaded.
                using (var loader = new RalvoRo.ElementAssetLoader("SolidParticle"))
                {
                    prefab = loader.LoadAsset<GameObject>(Path.GetFileNameWithoutExtension(prefabName));
                }
                return prefab;
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"LoadPrefabInRes fail, err = {ex.Message}, prefabName = {prefabName}, bUseLocal = {Autofac.DependencyInjection.Container.Resolve<RalvoRo.LabFramework.IVLabCommon>().UseLocalResource}");
            }

            return null;
        }

        public SolidParticle CreateSolid(GameObject root, int drugId, float amount)
        {
            // The artifact is created with a mass unit. If Init refuses, for example because the
            // amount is at or below zero, the component is still added and returned but has no
            // artifact bound.
            ArtifactComponent component = ChemistryEngineMgr.Instance.CreateArtifactComponent(drugId, amount, ArtifactUnitType.Mass);
            
            SolidParticle solid = root.AddComponent<SolidParticle>();

            solid.Init(component, drugId, amount);

            return solid;
        }

        public SolidParticle CreateSolid(GameObject root, int drugId, float amount, string artComponentID)
        {
            // Reuses an engine component that already exists. A missing id, or a component that is
            // not an ArtifactComponent, gives null and adds nothing.
            ChemistryComponentBase componentBase = ChemistryEngineMgr.Instance.GetComponentById(artComponentID);
            if (null == componentBase)
            {
                Debug.LogError($"CreateSolid fail, can not Get Component By Id, artComponentID = {artComponentID}");
                return null;
            }

            if (componentBase is ArtifactComponent)
            {
                SolidParticle solid = root.AddComponent<SolidParticle>();

                solid.Init(componentBase as ArtifactComponent, drugId, amount);

                return solid;
            }

            return null;
        }
    }
}
