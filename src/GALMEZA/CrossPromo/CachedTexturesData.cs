/*
 * Remembers each cached banner's width and height in PlayerPrefs as JSON, keyed by a fixed prefix
 * joined to the image ID. BannersCache passes these values back when reading the PNG.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace GALMEZA.CrossPromo
{
    public static class CachedTexturesData
    {
        public const string BANNERS_CACHE_DATA_SAVE_KEY = "BannersCacheData";

        private static string GetDataKey(string imageID)
        {
            return BANNERS_CACHE_DATA_SAVE_KEY + imageID;
        }
        
        private static void RemovePlayerPrefsKey(string key)
        {
            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }
        }

        public static void UpdateTextureData(string imageID, Texture2D img)
        {
            // Overwrites any earlier entry for the same ID.
            var textureData = new TextureData { Width = img.width, Height = img.height };
            PlayerPrefs.SetString(GetDataKey(imageID), TextureDataToJson(textureData));
        }

        public static TextureData GetTextureData(string imageID)
        {
            var key = GetDataKey(imageID);
            // A missing key yields the 1280x720 defaults instead of null.
            return PlayerPrefs.HasKey(key) ? TextureDataFromJson(PlayerPrefs.GetString(key)) : new TextureData();
        }

        public static void RemoveTextureData(string imageID)
        {
            RemovePlayerPrefsKey(GetDataKey(imageID));
        }

        private static string TextureDataToJson(TextureData data)
        {
            return JsonConvert.SerializeObject(data);
        }

        private static TextureData TextureDataFromJson(string data)
        {
            // A stored string that is not valid JSON makes this throw.
            return JsonConvert.DeserializeObject<TextureData>(data);
        }
    }
}
