using CustomInput;
using UnityEngine;

namespace Core.Character.FirstPersonHands
{
    /// <summary>
    /// Moves the player by the joystick axes and turns the body and the camera toward the look
    /// target while one is set, else by the touchpad's drag.
    /// </summary>
    public class FirstPersonControl : MonoBehaviour
    {
        public enum ControlType
        {
            Manual,
            AutoHarvester
        }

        /// <summary>
        /// While true the joystick does not move the player; looking still works.
        /// </summary>
        public static bool IsLockMove { get; set; }

        [SerializeField] private float _runSpeed = 3f;
        [SerializeField] private float _sneakSpeed = 1.5f;
        [SerializeField] private bool _isRunning = true;

        private Transform _lookAtTarget;
        private Transform _cameraTrans;

        public ControlType CurrentControlType { get; private set; }

        public void SetLookAtTarget(Transform target)
        {
            _lookAtTarget = target;
        }

        public void SetMoveStyleRun()
        {
            _isRunning = true;
        }

        private void Start()
        {
            _cameraTrans = GetComponentInChildren<Camera>().transform;
        }

        private void Update()
        {
            Vector2 turn = CustomTouchpad.TakeTurn();
            if (_lookAtTarget != null)
            {
                Vector3 direction = _lookAtTarget.position - transform.position;
                direction.y = 0f;
                if (direction != Vector3.zero) transform.rotation = Quaternion.LookRotation(direction);
                _cameraTrans.rotation = Quaternion.LookRotation(_lookAtTarget.position - _cameraTrans.position);
            }
            else
            {
                transform.Rotate(0f, turn.x, 0f);
                _cameraTrans.Rotate(-turn.y, 0f, 0f);
            }

            CustomAxis vertical, horizontal;
            if (IsLockMove || !CustomAxis.AllAxis.TryGetValue("Vertical", out vertical) || !CustomAxis.AllAxis.TryGetValue("Horizontal", out horizontal)) return;
            Vector3 move = transform.forward * vertical.GetAxisValue() + transform.right * horizontal.GetAxisValue();
            transform.position += move * (_isRunning ? _runSpeed : _sneakSpeed) * Time.deltaTime;
        }
    }
}
