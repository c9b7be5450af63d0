using System.Collections;
using Core.Interactions;
using Core.Interactions.Concrete;
using CustomInput;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Character.InputSpace
{
    /// <summary>
    /// The player's hands: picks things up and swings the held tool while the use input or the
    /// Attack button is held. A swing lands after _useTime seconds, on the selected tree and on
    /// the tutorial's pirate within _hitDistance.
    /// </summary>
    public class FPCharacterAttacker : MonoBehaviour
    {
        /// <summary>
        /// Raised at the moment the hand grabs the object being picked up.
        /// </summary>
        public UnityEvent OnPickUp = new UnityEvent();

        [SerializeField] private float _pickUpTime = 0.5f;
        [SerializeField] private float _useTime = 0.8f;
        [SerializeField] private float _hitDistance = 3f;
        [SerializeField] private float _damage = 25f;

        private bool _useInputs;
        private float _useTimer;

        public void PickUpInteraction()
        {
            StartCoroutine(PickingUp());
        }

        private IEnumerator PickingUp()
        {
            yield return new WaitForSeconds(_pickUpTime);
            OnPickUp.Invoke();
        }

        public void SetUseInputs(bool isUse)
        {
            _useInputs = isUse;
        }

        private void Update()
        {
            if (_useTimer > 0f)
            {
                _useTimer -= Time.deltaTime;
                if (_useTimer <= 0f) Hit();
                return;
            }

            CustomButton attack;
            if (_useInputs || CustomButton.AllButtons.TryGetValue("Attack", out attack) && attack.GetButton())
            {
                _useTimer = _useTime;
            }
        }

        private void Hit()
        {
            ChopInteraction chop = AbstractInteraction.CurrentSelected as ChopInteraction;
            if (chop != null) chop.OnFinish();
            foreach (TutorIslandMob mob in FindObjectsOfType<TutorIslandMob>())
                if (Vector3.Distance(transform.position, mob.transform.position) < _hitDistance) mob.Health -= _damage;
        }
    }
}
