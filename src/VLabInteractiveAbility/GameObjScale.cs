using Autofac;
using RalvoRo.LabFramework;
using UnityEngine;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// Scales its object by the global scale ratio "SuoFangBiLi" and follows its changes.
    /// </summary>
    public class GameObjScale : MonoBehaviour
    {
        void Awake()
        {
            var globalSetting = DependencyInjection.Container.Resolve<IGlobalSetting>();
            globalSetting.AddListener("SuoFangBiLi", OnRatioChange);
            OnRatioChange(globalSetting.GetValue("SuoFangBiLi"));
        }

        void OnRatioChange(object ratio)
        {
            // The listener outlives a destroyed object.
            if (this)
            {
                transform.localScale = Vector3.one * (float)ratio;
            }
        }
    }
}
