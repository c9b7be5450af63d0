/*
 * Downloads the banner images listed in the config into the disk cache and records, per banner ID,
 * whether each is available. UpdateBanners compares the config version with the one saved for the
 * application ID. On a match only banners missing from the cache are fetched; otherwise every
 * banner is downloaded again and the new version saved. Downloads run one after another inside a
 * single coroutine, and the completion callback fires once all have finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace GALMEZA.CrossPromo
{
    public class BannerLoader
    {
        private readonly BannerConfigLoader _configLoader;
        /// <summary>
        /// Maps each banner ID to its load outcome. Add throws on a repeated key, so banner IDs
        /// must be unique in the config and Load must run only once per instance.
        /// </summary>
        private readonly Dictionary<string, bool> _loadResults = new Dictionary<string, bool>();
        private Action _completeUpdateCallback;
        private readonly string _serverUrl;

        public BannerLoader(BannerConfigLoader configLoader, string serverUrl)
        {
            _configLoader = configLoader;
            _serverUrl = serverUrl;
        }

        public bool IsLoadComplete { get; private set; }
        
        private BannersConfig Config => _configLoader.Config;
        
        public bool IsBannerLoaded(string ID)
        {
            return _loadResults.ContainsKey(ID) && _loadResults[ID];
        }
        
        public void Load(Action completeUpdateCallback)
        {
            _completeUpdateCallback = completeUpdateCallback;
            
            StaticCoroutine.DoCoroutine(UpdateBanners());
        }

        public void CleanUnused()
        {
            // Does nothing until loading completes; after that, it deletes cached PNGs whose file
            // name matches no Banner_ID in the config.
            if (IsLoadComplete)
            {
                foreach (var file in BannersCache.GetCachedFilesNames())
                {
                    if (IsBannerUnused(file))
                    {
                        BannersCache.RemoveImageFromCache(file);
                    }
                }
            }
        }

        private bool IsBannerUnused(string bannerID)
        {
            return !Config.Banners.Exists(x => x.Banner_ID == bannerID);
        }

        private IEnumerator UpdateBanners()
        {
            if (ConfigurationVerify.CompareVersion(Config.Version, Config.Application_ID))
            {
                yield return LoadUncachedBanners();
            }
            else
            {
                yield return LoadBanners();
                // The version is saved even when some downloads failed; failed banners are not
                // cached, so the next run's uncached pass retries them.
                ConfigurationVerify.SaveConfiguration(Config.Version, Config.Application_ID);
            }

            IsLoadComplete = true;
            _completeUpdateCallback();
        }

        private IEnumerator LoadUncachedBanners()
        {
            foreach (var bannerData in Config.Banners)
            {
                if (BannersCache.IsImageCached(bannerData.Banner_ID))
                {
                    AddToResultStorage(bannerData, true);
                    continue;                  
                }
                // Yielding the nested routine waits for this download before the next banner
                // starts.
                yield return Load(bannerData);
            }
        }
        
        private IEnumerator LoadBanners()
        {
            foreach (var bannerData in Config.Banners)
            {
                yield return Load(bannerData);
            }    
        }

        private IEnumerator Load(BannerInfo bannerData)
        {
            yield return Load(WebLoadingConstants.GetLoadFileURL(_serverUrl, bannerData.Banner_File), bannerData.Banner_ID,
                (isLoaded) =>
                {
                    AddToResultStorage(bannerData, isLoaded);
                });
        }
        
        private IEnumerator Load(string downloadURL, string bannerID, Action<bool> loadResult)
        {
            Debug.Log("Start load banner :"+bannerID);
            
            // False requests a readable texture, which EncodeToPNG needs when the texture is
            // cached.
            UnityWebRequest www = UnityWebRequestTexture.GetTexture(downloadURL, false);
            www.SendWebRequest();
            
            while (!www.isDone)
            {
                yield return null;
            }
            
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log($"Banner {bannerID} download failed: {www.error}");
                www.Dispose();
                loadResult(false);
                yield break;
            }
            
            Texture2D texture = DownloadHandlerTexture.GetContent(www);
            www.Dispose();
            // Unity's implicit bool check rejects a null texture.
            if (texture)
            {
                // CacheImage skips invalid IDs without reporting it, so the banner can still be
                // recorded as loaded with no file on disk.
                BannersCache.CacheImage(bannerID, texture);
                loadResult(true);
            }
            else
            {
                Debug.Log($"Banner {bannerID} download failed: no banner texture");
                loadResult(false);
            }
        }
        
        private void AddToResultStorage(BannerInfo bannerData, bool isLoaded)
        {
            _loadResults.Add(bannerData.Banner_ID, isLoaded);
        }
    }
}
