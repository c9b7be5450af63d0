using System;
using UnityEngine;
using UnityEngine.UI;

namespace Core.PrivacyPolicy
{
    /// <summary>
    /// The privacy policy dialog: hidden once the player has accepted, which is kept across runs.
    /// Each answer raises OnAgreement; only acceptance is remembered.
    /// </summary>
    public class PrivacyPolicyController : MonoBehaviour
    {
        private const string AGREEMENT_KEY = "PrivacyPolicyAgreement";

        public Button AcceptButton;
        public Button DeclineButton;

        public event Action<bool> OnAgreement;

        public bool IsAgreementConfirmed => PlayerPrefs.GetInt(AGREEMENT_KEY) == 1;

        private void Start()
        {
            AcceptButton.onClick.AddListener(() => Answer(true));
            DeclineButton.onClick.AddListener(() => Answer(false));
            gameObject.SetActive(!IsAgreementConfirmed);
        }

        private void Answer(bool isAccepted)
        {
            if (isAccepted)
            {
                PlayerPrefs.SetInt(AGREEMENT_KEY, 1);
            }
            gameObject.SetActive(false);
            OnAgreement?.Invoke(isAccepted);
        }
    }
}
