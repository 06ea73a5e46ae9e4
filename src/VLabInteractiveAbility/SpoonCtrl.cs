using UnityEngine;
using VLabGeneralAbility;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// The spoon's amount dialog: a dial with the weight to move, and an event raised with the
    /// dial value when the dialog closes.
    /// </summary>
    public class SpoonCtrl : MonoBehaviour
    {
        public SpinValue _spinF = new SpinValue();

        public CommonEvent<float> OnUIClose = new CommonEvent<float>();

        /// <summary>
        /// True while the spoon holds powder.
        /// </summary>
        public bool PickUp { get; set; }

        public float GetPowderValue()
        {
            return _spinF.Value;
        }

        /// <summary>
        /// The user closes the dialog after setting the dial to value.
        /// </summary>
        public void CloseUI(float value)
        {
            _spinF.Value = value;
            OnUIClose.Invoke(_spinF.Value);
        }

        /// <summary>
        /// A number dial; Value stays within Min and Max.
        /// </summary>
        public class SpinValue
        {
            private float _min;
            private float _max = 10f;
            private float _value = 5f;

            public float Step { get; set; } = 0.1f;

            public float Min
            {
                get { return _min; }
                set { _min = value; Value = _value; }
            }

            public float Max
            {
                get { return _max; }
                set { _max = value; Value = _value; }
            }

            public float Value
            {
                get { return _value; }
                set { _value = Mathf.Clamp(value, _min, _max); }
            }
        }
    }
}
