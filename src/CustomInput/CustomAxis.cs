using System.Collections.Generic;
using UnityEngine;

namespace CustomInput
{
    /// <summary>
    /// A named input axis in [-1, 1], set by the on-screen joystick.
    /// </summary>
    public class CustomAxis
    {
        public static readonly Dictionary<string, CustomAxis> AllAxis = new Dictionary<string, CustomAxis>();

        private float _value;

        public CustomAxis(string name)
        {
            AllAxis[name] = this;
        }

        public float GetAxisValue()
        {
            return _value;
        }

        public void SetAxisValue(float value)
        {
            _value = Mathf.Clamp(value, -1f, 1f);
        }
    }
}
