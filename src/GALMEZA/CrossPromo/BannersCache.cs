/*
 * Stores banner images as PNG files named after their banner ID under the app's persistent data
 * folder. It reads them back as sprites sized by the dimensions CachedTexturesData recorded at
 * caching time. Each public method except the two path getters and the file listing validates the
 * ID first, so an invalid ID is never written, found, deleted or read.
 */
using System.IO;
using UnityEngine;

namespace GALMEZA.CrossPromo
{
    /// <summary>
    /// These defaults are used when no dimensions were recorded for an image.
    /// </summary>
    public class TextureData
    {
        public int Width = 1280;
        public int Height = 720;
    }

    public static class BannersCache
    {
        public const string BANNERS_CACHE_DATA_SAVE_KEY = "BannersCacheData";
        public const string BANNERS_FALDER = "/Promo/banners";

        private const string CACHING_FILE_FORMAT = ".png";

        public static string GetDirectory()
        {
            return Application.persistentDataPath + BANNERS_FALDER;
        }

        public static string GetFullPath(string imageID, string formatKey)
        {
            // Builds the path without checking the ID; every caller in this class validates it
            // first.
            return Application.persistentDataPath + BANNERS_FALDER + "/" + imageID + formatKey;
        }

        private static bool IsValidImageID(string imageID)
        {
            // Rejects anything that is not a plain file name inside the banners folder: empty IDs,
            // invalid file-name characters, either slash, "." and "..". For example, "../x" fails
            // on the slash.
            return !string.IsNullOrEmpty(imageID)
                   && imageID.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                   && imageID.IndexOf('/') < 0
                   && imageID.IndexOf('\\') < 0
                   && imageID != "."
                   && imageID != "..";
        }

        public static void CacheImage(string imageID, Texture2D img)
        {
            if (!IsValidImageID(imageID))
            {
                Debug.Log($"Banner {imageID} not cached: invalid banner id");
                return;
            }

            FilesIOExtensions.CreateDirectoryIfNotExists(GetDirectory());
            FilesIOExtensions.WriteTexture2DToPng(GetFullPath(imageID, CACHING_FILE_FORMAT), img);

            // Dimensions are stored only after the file is written, and only for valid IDs.
            CachedTexturesData.UpdateTextureData(imageID, img);
        }

        public static bool IsImageCached(string imageID)
        {
            return IsValidImageID(imageID) && File.Exists(GetFullPath(imageID, CACHING_FILE_FORMAT));
        }

        public static void RemoveImageFromCache(string imageID)
        {
            if (!IsValidImageID(imageID))
            {
                return;
            }

            File.Delete(GetFullPath(imageID, CACHING_FILE_FORMAT));
            CachedTexturesData.RemoveTextureData(imageID);
        }

        public static string[] GetCachedFilesNames()
        {
            // Matches files ending in .png; the returned names lack the extension, so they are
            // banner IDs.
            return FilesIOExtensions.GetCachedFilesNames(GetDirectory(), $"{FilesIOExtensions.ASTERISK_SYMBOL}{CACHING_FILE_FORMAT}");
        }

        public static bool GetSprite(string imageID, out Sprite sprite)
        {
            // Falls back to 1280x720 when no dimensions were recorded for this ID.
            return GetSprite(imageID, CachedTexturesData.GetTextureData(imageID), out sprite);
        }

        public static bool GetSprite(string imageID, TextureData textureData, out Sprite sprite)
        {
            return GetSprite(imageID, textureData.Width, textureData.Height, out sprite);
        }

        public static bool GetSprite(string imageID, int width, int height, out Sprite sprite)
        {
            if (!IsValidImageID(imageID))
            {
                sprite = null;
                return false;
            }

            return FilesIOExtensions.ReadSprite(GetFullPath(imageID, CACHING_FILE_FORMAT), imageID, width, height, out sprite);
        }
    }
}
