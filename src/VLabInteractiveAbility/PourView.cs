/*
 * Keeps the pour slider's state. ShowView records the pourer and its target and resets the
 * progress to 0 without raising onChange. HideView forgets both objects.
 */
using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// The pour slider: shown for a pourer and its target; each new value is raised on onChange.
    /// </summary>
    public class PourView : IPourView
    {
        private GameObject _pourObj;
        private GameObject _acceptPourObj;
        private float _pourProcess;

        public float pourProcess
        {
            get { return _pourProcess; }
            set
            {
                // The value is clamped before the event, so 1.4 is stored and sent as 1.
                _pourProcess = Mathf.Clamp01(value);
                onChange.Invoke(_pourProcess);
            }
        }

        public CommonEvent<float> onChange { get; set; } = new CommonEvent<float>();

        public void ShowView(GameObject pourObj, GameObject acceptPourObj)
        {
            _pourObj = pourObj;
            _acceptPourObj = acceptPourObj;
            _pourProcess = 0f;
        }

        public void HideView()
        {
            _pourObj = null;
            _acceptPourObj = null;
        }

        public bool ContainObject(GameObject go)
        {
            // The null guard keeps a null object from matching the cleared fields after HideView.
            return go != null && (go == _pourObj || go == _acceptPourObj);
        }
    }
}
