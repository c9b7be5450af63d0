/*
 * Chains the asynchronous steps through callbacks. The config load ends in OnConfigLoaded, which
 * starts the image load only when the config lists at least one banner. OnBannersLoaded then
 * reports success and, after LoadAndShow, shows a banner at once. Subscribers get OnLoad(false)
 * for a failed or empty config and OnLoad(true) once the images are in. Each statistics report is
 * sent on a thread-pool task, so the calling thread does not wait on the network, and any send
 * error is only logged.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using GALMEZA.CrossPromo.UI;
using UnityEngine;

namespace GALMEZA.CrossPromo
{
    /// <summary>
    /// Runs the promo: loads the banner config, then the banner images, and shows a banner on the
    /// scene's BannerView. Shows and clicks are reported to the statistics server as
    /// CrossPromoRequestStruct packets over TCP; a click opens the banner's link.
    /// </summary>
    public class PromoDirector
    {
        private const byte SHOW_COMMAND = 1;
        private const byte CLICK_COMMAND = 2;

        private readonly BannerConfigLoader _configLoader;
        private readonly BannerLoader _bannerLoader;
        private readonly BannerDisplay _display;
        private readonly string _statisticsIP;
        private readonly int _statisticsPort;

        private Action<bool> _onLoad;
        private Action _onClose;
        private Action<bool> _onShow;
        /// <summary>
        /// Once set this flag is never cleared, so any later LoadPromo also shows a banner when
        /// loading finishes.
        /// </summary>
        private bool _showWhenLoaded;

        public PromoDirector(bool testMode, string configUrl, string localConfigPath, string statisticsIP, int statisticsPort, string serverUrl)
        {
            _configLoader = new BannerConfigLoader(configUrl, testMode, localConfigPath);
            _bannerLoader = new BannerLoader(_configLoader, serverUrl);
            // The view is looked up only once, here, so a BannerView must already be active in the
            // scene when the director is built.
            _display = new BannerDisplay(UnityEngine.Object.FindObjectOfType<BannerView>(), _configLoader, _bannerLoader);
            _statisticsIP = statisticsIP;
            _statisticsPort = statisticsPort;
        }

        public bool BannersLoaded { get; private set; }

        private BannersConfig Config => _configLoader.Config;

        public void SubscribeOnLoad(Action<bool> callback)
        {
            _onLoad += callback;
        }

        public void SubscribeOnClose(Action callback)
        {
            _onClose += callback;
        }

        public void SubscribeOnShow(Action<bool> callback)
        {
            _onShow += callback;
        }

        public void LoadAndShow()
        {
            _showWhenLoaded = true;
            LoadPromo();
        }

        public void LoadPromo()
        {
            _configLoader.Load(OnConfigLoaded);
        }

        private void OnConfigLoaded(bool isSuccess)
        {
            // A config without banners would leave nothing to show.
            if (!isSuccess || Config?.Banners == null || Config.Banners.Count == 0)
            {
                _onLoad?.Invoke(false);
                return;
            }
            _bannerLoader.Load(OnBannersLoaded);
        }

        private void OnBannersLoaded()
        {
            // BannersLoaded becomes true only after the images have finished loading, so
            // ShowBanner called earlier has no images to pick from.
            _bannerLoader.CleanUnused();
            BannersLoaded = true;
            _onLoad?.Invoke(true);
            if (_showWhenLoaded)
            {
                ShowBanner();
            }
        }

        public void ShowBanner()
        {
            var banner = _display.GetRandomBanner();
            // Only a banner that was actually shown is counted in the statistics, while OnShow
            // subscribers get the result either way.
            var isShown = _display.Show(banner, OnClick, OnClose);
            if (isShown)
            {
                SendStatistics(SHOW_COMMAND, banner);
            }
            _onShow?.Invoke(isShown);
        }

        private void OnClick(BannerInfo banner)
        {
            Application.OpenURL(banner.Banner_Link);
            // The link is opened first, and the click statistic is then sent in the background.
            SendStatistics(CLICK_COMMAND, banner);
        }

        private void OnClose(BannerInfo banner)
        {
            // The closed banner is not passed on, so subscribers only learn that the view closed.
            _onClose?.Invoke();
        }

        private void SendStatistics(byte command, BannerInfo banner)
        {
            // The packet is built on the calling thread, so the background task only uses the
            // finished bytes and the endpoint fields.
            var data = new CrossPromoRequestStruct
            {
                VersionNum = Config.Version,
                CmdType = command,
                ApplicationID = Config.Application_ID,
                BannerID = banner.Banner_ID
            }.CreateData();

            // This is fire-and-forget: each report opens its own connection, writes a single
            // packet and closes the connection when the using block ends.
            Task.Run(() =>
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(_statisticsIP, _statisticsPort);
                        client.GetStream().Write(data, 0, data.Length);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("Promo statistics not sent: " + e.Message);
                }
            });
        }
    }
}
