/*
 * Fetches the cross-promo banner configuration and reports success through a callback. Load either
 * reads a local config synchronously or starts a coroutine that downloads the JSON, deserializes
 * it into BannersConfig with Newtonsoft.Json and then calls back. Config is null before the first
 * load.
 */
using System;
 using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace GALMEZA.CrossPromo
{
    /// <summary>
    /// Property names mirror the JSON keys; Percent is used as the banner's selection weight, and
    /// Active gates whether the banner may be shown.
    /// </summary>
    public sealed class BannerInfo
    {
        public BannerInfo(){}
        
        public bool Active { get; set; }
        public string Banner_ID { get; set; }
        public string Banner_File { get; set; }
        public string Banner_Link { get; set; }
        public int Percent { get; set; }
    }
    
    public sealed class BannersConfig
    {
        public BannersConfig() { }
        
        public int Version { get; set; }
        public int Application_ID { get; set; }
        public System.Collections.Generic.List<BannerInfo> Banners { get; set; }
    }
    
    public class BannerConfigLoader
    {
        private readonly string _serverConfigUrl;
        private readonly string _localConfigPath;
        
        private BannersConfig _config;
        private Action<bool> _loadCallback;

        private bool _useLocalConfig;

        public BannerConfigLoader(string configUrl, bool useLocalConfig, string localConfig)
        {
            _useLocalConfig = useLocalConfig;
            _serverConfigUrl = configUrl;
            _localConfigPath = localConfig;
        }

        public BannersConfig Config => _config;

        public void Load(Action<bool> loadCallback)
        {
            // Each call replaces the stored callback, so an earlier download that is still running
            // will report to the newest callback.
            _loadCallback = loadCallback;
            if (_useLocalConfig)
            {
                _config = _localConfigPath.GetData<BannersConfig>(); 
                // In local mode the callback runs before Load returns.
                SendCallback(true);
            }
            else
            {
                StartLoading(_serverConfigUrl);
            }
        }

        public void StartLoading(string downloadURL)
        {
            StaticCoroutine.DoCoroutine(Load(downloadURL));
        }

        private IEnumerator Load(string downloadURL)
        {
            UnityWebRequest www = UnityWebRequest.Get(downloadURL);
            www.SendWebRequest();
            // Polls once per frame until the request finishes.
            while(!www.isDone)
            {
                yield return null;
            }

            var isSuccess = true;
            
            if (www.isNetworkError || www.isHttpError) 
            {
                isSuccess = false;
                Debug.Log("Banners config not loaded" + www.isNetworkError + " " + www.isHttpError);
            }
            else
            {
                Debug.Log("Banners config loaded!");
                try
                {
                    _config = JsonConvert.DeserializeObject<BannersConfig>(www.downloadHandler.text);
                }
                catch (Exception e)
                {
                    // Malformed JSON is logged and reported as a failure, and Config keeps its
                    // previous value.
                    Debug.Log("Can't get banners config: " + e.Message);
                    isSuccess = false;
                }
            }
            // The request is disposed only after the response text has been read.
            www.Dispose();
            
            SendCallback(isSuccess);
        }
        
        private void SendCallback(bool value)
        {
            _loadCallback.Invoke(value);
        }
    }
}
