/*
 * Makes an object bob up and down and spin about its local up axis every frame.
 */
using UnityEngine;

namespace Tutorial
{
    public class TargetMoverRotator : MonoBehaviour
    {
        [SerializeField] private float _height = 0.2f;
        [SerializeField] private float _speed = 5;
        [SerializeField] private float _heightSpeed = 5;

        private void Update()
        {
            // Vertical speed follows a sine, so the height swings with amplitude
            // _height/_heightSpeed, here 0.2/5 = 0.04 units. The spin is _speed degrees per
            // second.
            var offsetHeight = Mathf.Sin(Time.time * _heightSpeed) * _height;
            transform.position += Vector3.up * offsetHeight * Time.deltaTime;
            transform.rotation *= Quaternion.Euler(Vector3.up * Time.deltaTime * _speed);
        }
    }
}
