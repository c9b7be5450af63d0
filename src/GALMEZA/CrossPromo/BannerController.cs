/*
 * Drives the startup cross-promo banner and then moves to the SceneLoader scene. It builds a
 * PromoDirector from environment-configurable server and statistics settings and subscribes to its
 * load, show and close results. The banner is shown once the privacy agreement is confirmed. Any
 * load or show failure, a close, or a declined agreement loads SceneLoader.
 */
using System;
using System.Collections;
using Core.PrivacyPolicy;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GALMEZA.CrossPromo
{
    public class BannerController : MonoBehaviour
    {
        public const bool TEST_MODE = false;

        private const string LOCAL_CONFIG_PATH = "Configs\\CrossPromo\\TestBannerConfig";

        private PromoDirector _promoDirector;
        private PrivacyPolicyController _privacyPolicyController;

        /// <summary>
        /// Environment variables override the built-in server and statistics settings.
        /// </summary>
        private string _serverURL = Environment.GetEnvironmentVariable("PROMO_SERVER_URL") ?? "http://promo.example";
        private string _configURL
        {
            get
            {
                // Pro builds fetch a separate config file from the same server.
                if (Constants.IsProVersion)
                {
                    return string.Format("{0}/CrossPromo/RaftProBannerConfig.txt", _serverURL);
                }
                return string.Format("{0}/CrossPromo/RaftBannerConfig.txt", _serverURL);
            }
        }

        private void Awake()
        {
            // Awake runs before Start, so the privacy controller must already be in the scene; if
            // none exists, LoadAndShowBanner throws on null.
            _privacyPolicyController = FindObjectOfType<PrivacyPolicyController>();
        }

        private void Init()
        {
            // A non-numeric PROMO_STATISTICS_PORT makes int.Parse throw, and the server URL is
            // passed with a trailing slash.
            _promoDirector = new PromoDirector(TEST_MODE, _configURL, LOCAL_CONFIG_PATH, Environment.GetEnvironmentVariable("PROMO_STATISTICS_IP") ?? "203.0.113.10", int.Parse(Environment.GetEnvironmentVariable("PROMO_STATISTICS_PORT") ?? "8091"), $"{_serverURL}/");
        }

        private void Start()
        {
            LoadAndShowBanner();
        }

        private void LoadAndShowBanner()
        {
            Init();
            
            _promoDirector.SubscribeOnLoad(OnLoadHandler);
            _promoDirector.SubscribeOnClose(OnCloseHandler);
            _promoDirector.SubscribeOnShow(OnShowHandler);
            
            if (_privacyPolicyController.IsAgreementConfirmed)
                _promoDirector.LoadAndShow();
            else
            { 
                // Without the agreement, banners still load, but showing waits for the OnAgreement
                // event.
                _promoDirector.LoadPromo();
                _privacyPolicyController.OnAgreement += PrivacyPolicyAgreementHandler;
            }
        }

        private void PrivacyPolicyAgreementHandler(bool isSuccess)
        {
            // Unsubscribing first means a repeated agreement event cannot start a second show.
            _privacyPolicyController.OnAgreement -= PrivacyPolicyAgreementHandler;
            if (isSuccess)
                StartCoroutine(WaitForShow());
            else
                SceneManager.LoadScene("SceneLoader");
        }

        private IEnumerator WaitForShow()
        {
            // Polls each frame, since the agreement can arrive before the banners finish loading.
            while (!_promoDirector.BannersLoaded) 
                yield return null;
            
            _promoDirector.ShowBanner();
        }

        private void OnShowHandler(bool isSuccess)
        {
            // Listeners are notified before SceneLoader is requested.
            OnBannerShow?.Invoke(isSuccess);

            if (!isSuccess)
            {
                SceneManager.LoadScene("SceneLoader");
            }
        }

        private void OnLoadHandler(bool isSuccess)
        {
            OnBannerLoad?.Invoke(isSuccess);

            if (!isSuccess)
            {
                SceneManager.LoadScene("SceneLoader");
            }
        }

        private void OnCloseHandler()
        {
            OnBannerClosed?.Invoke(); 
            SceneManager.LoadScene("SceneLoader");
        }

        public static event Action<bool> OnBannerShow;
        
        public static event Action<bool> OnBannerLoad;
        
        public static event Action OnBannerClosed; 
    }
}
