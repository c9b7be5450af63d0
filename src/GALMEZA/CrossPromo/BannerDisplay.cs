/*
 * Chooses and shows a cross-promo banner. From the loaded config it keeps banners that are active,
 * have a positive Percent, were downloaded this session and exist in the disk cache. It picks one
 * through the weight-pair helpers, using Percent as the weight. It then hands the cached sprite to
 * the view along with the click and close callbacks.
 */
using System.Collections.Generic;
using GALMEZA.CrossPromo.UI;
using UnityEngine;

namespace GALMEZA.CrossPromo
{
    public class BannerDisplay
    {
        private readonly BannerConfigLoader _configLoader;
        private readonly BannerLoader _bannerLoader;     
        private readonly BannerView _view;
        
        public BannerDisplay(BannerView view, BannerConfigLoader configLoader, BannerLoader bannerLoader)
        {
            _view = view;
            _configLoader = configLoader;
            _bannerLoader = bannerLoader;
        }

        /// <summary>
        /// Reads through the config loader, so calling this before the config has loaded throws on
        /// the null Config.
        /// </summary>
        private List<BannerInfo> Banners => _configLoader.Config.Banners;

        public BannerInfo GetRandomBanner()
        {
            var weightPair = new List<WeightPair<BannerInfo>>();
            foreach (var banner in Banners)
            {
                if (CanShowBanner(banner))
                    weightPair.Add(banner, banner.Percent);
            }
            
            weightPair.SortByWeights();

            return weightPair.PeekRandomKey();
        }
        
        private bool CanShowBanner(BannerInfo bannerData)
        {
            // All three checks must pass, so a banner marked loaded whose ID failed cache
            // validation is still excluded here.
            return IsBannerActive(bannerData) && IsBannerLoaded(bannerData) && IsBannerCached(bannerData);
        }
        
        private bool IsBannerActive(BannerInfo bannerData)
        {
            return bannerData.Active && bannerData.Percent > 0;
        }
        
        private bool IsBannerLoaded(BannerInfo bannerData)
        {
            return _bannerLoader.IsBannerLoaded(bannerData.Banner_ID);
        }
        
        private bool IsBannerCached(BannerInfo bannerData)
        {
            return BannersCache.IsImageCached(bannerData.Banner_ID);
        }

        public bool IsBannerInfoInvalid(BannerInfo banner)
        {
            return banner == null || string.IsNullOrEmpty(banner.Banner_ID);
        }

        public bool Show(BannerInfo banner, System.Action<BannerInfo> clickCallback, System.Action<BannerInfo> closeCallback)
        {
            if (IsBannerInfoInvalid(banner))
            {
                return false;
            }

            // Reads the PNG from disk with the dimensions recorded when it was cached, falling
            // back to 1280x720.
            var isLoadImage = BannersCache.GetSprite(banner.Banner_ID, out var sprite);
            if (isLoadImage)
            {
                Show(sprite, banner, clickCallback, closeCallback);
            }

            // False covers both an invalid banner and a cached file that could not be read; the
            // view is shown only on true.
            return isLoadImage;
        }

        public void Show(Sprite sprite, BannerInfo banner, System.Action<BannerInfo> clickCallback, System.Action<BannerInfo> closeCallback)
        {
            _view.Show(sprite, banner).OnClick(clickCallback).OnClose(closeCallback);
        }
    }
}
