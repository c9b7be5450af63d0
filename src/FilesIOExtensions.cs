/*
 * File helpers for the banner image cache: they list cached file names, write textures as PNG, and
 * read a PNG back into a texture or a centered sprite.
 */
using System;
using System.IO;
using UnityEngine;

public static class FilesIOExtensions
{
    public const string PNG_KEY = ".png";
    public const string RIGHT_SLASH = "/";
    public const char ASTERISK_SYMBOL = '*';

    public static string[] GetCachedFilesNames(string directory, string searchPattern)
    {
        // A missing directory yields an empty array rather than an exception, and names come back
        // without extension, so they match the IDs used to build the paths.
        var files = Directory.Exists(directory) ? Directory.GetFiles(directory, searchPattern) : new string[0];
        var names = new string[files.Length];
        for (var i = 0; i != files.Length; ++i)
        {
            names[i] = Path.GetFileNameWithoutExtension(files[i]);
        }
        return names;
    }
    
    public static void WriteTexture2DToPng(string filename, Texture2D img)
    {
        var contentsTemp = img.EncodeToPNG();
        File.WriteAllBytes(filename, contentsTemp);
    }
    
    public static Texture2D ReadTexture2D(string path, string imageID, int width, int height)
    {
        var imgContentsTemp = File.ReadAllBytes(path);
        // The width and height only size the initial texture; LoadImage replaces them with the
        // image's own size.
        var imgFromFile = new Texture2D(width, height);
        if (!imgFromFile.LoadImage(imgContentsTemp))
        {
            throw new InvalidDataException("Not an image: " + path);
        }
        return imgFromFile;
    }

    public static bool ReadSprite(string path, string imageID, int width, int height, out Sprite sprite)
    {
        // Any failure, such as a missing file or non-image data, is logged and reported as false
        // with a null sprite.
        try
        {
            var imgFromFile = ReadTexture2D(path, imageID, width, height);

            sprite = Sprite.Create(imgFromFile, new Rect(0, 0, imgFromFile.width, imgFromFile.height), new Vector2(0.5f, 0.5f));
            return true;
        }
        catch (Exception e)
        {
            Debug.Log("Failed to load sprite : " + e);
            sprite = null;
            return false;
        }
    }

    public static void CreateDirectoryIfNotExists(string dirPath)
    {
        var dirInfo = new DirectoryInfo(dirPath);
        if (!dirInfo.Exists)
        {
            dirInfo.Create();
        }
    }
}
