/*
 * Pouring display, shown for a source and a receiving object and hidden afterwards, with a
 * progress value and a float change event.
 */
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility
{
    public interface IPourView
    {
        void HideView();
        bool ContainObject(GameObject go);
        void ShowView(GameObject pourObj, GameObject acceptPourObj);

        float pourProcess { get; set; }
        CommonEvent<float> onChange { get; set; }
    }
}
