/*
 * Tests a set of file helpers, an XML round trip of a credentials type and a response status
 * check, each one on its own. Tests that touch the disk write under a temporary folder that
 * belongs to the test instance, and Dispose removes it with everything inside. xUnit builds a new
 * instance for each test, so every test gets a folder with a new name. The Engine collection keeps
 * these tests from running in parallel with the other classes in that collection.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using DTDEditor;
using GooglePlayGames.BasicApi;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FilesIOTests : IDisposable
{
    // A real 3x2 RGB PNG.
    const string Png3x2 = "iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg==";

    /// <summary>
    /// The "N" format gives the Guid as 32 hex digits with no hyphens, so runs that overlap never
    /// share a folder.
    /// </summary>
    readonly string _dir = Path.Combine(Path.GetTempPath(), "filesio-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // Tests that never create the folder leave nothing to delete, so the existence check comes
        // first; the recursive delete also removes nested folders such as Promo/banners.
        if (Directory.Exists(_dir))
        {
            Directory.Delete(_dir, true);
        }
    }

    [Fact]
    public void CachedNamesComeWithoutExtension()
    {
        var folder = Path.Combine(_dir, "Promo", "banners");
        // A folder that does not exist yet must give an empty result rather than throw.
        Assert.Empty(FilesIOExtensions.GetCachedFilesNames(folder, "*.png"));

        FilesIOExtensions.CreateDirectoryIfNotExists(folder);
        File.WriteAllText(Path.Combine(folder, "12.png"), "");
        File.WriteAllText(Path.Combine(folder, "7.png"), "");
        File.WriteAllText(Path.Combine(folder, "notes.txt"), "");

        // The pattern is built from the helper class's own constants, so notes.txt must be
        // filtered out and ".png" is dropped from the names.
        var names = FilesIOExtensions.GetCachedFilesNames(folder, FilesIOExtensions.ASTERISK_SYMBOL + FilesIOExtensions.PNG_KEY);
        // Sorted because a directory listing has no fixed order; the sort compares strings, so
        // "12" comes before "7".
        Array.Sort(names);
        Assert.Equal(new[] { "12", "7" }, names);
    }

    [Fact]
    public void PngWrittenAndReadBackAsSpriteOfItsSize()
    {
        Directory.CreateDirectory(_dir);
        var path = Path.Combine(_dir, "banner.png");
        // A 1x1 texture is enough to start with, because LoadImage resizes the texture to the
        // decoded image.
        var texture = new Texture2D(1, 1);
        texture.LoadImage(Convert.FromBase64String(Png3x2));
        FilesIOExtensions.WriteTexture2DToPng(path, texture);

        Sprite sprite;
        // The sprite rect must match the file's 3 by 2 pixels, even though 100 and 100 are passed.
        Assert.True(FilesIOExtensions.ReadSprite(path, "banner", 100, 100, out sprite));
        Assert.Equal(3, sprite.texture.width);
        Assert.Equal(2, sprite.texture.height);
        Assert.Equal(new Rect(0, 0, 3, 2), sprite.rect);

        // A missing file and a file whose bytes are not an image both return false and leave the
        // out sprite null.
        Assert.False(FilesIOExtensions.ReadSprite(Path.Combine(_dir, "missing.png"), "missing", 1, 1, out sprite));
        Assert.Null(sprite);

        File.WriteAllText(path, "not an image");
        Assert.False(FilesIOExtensions.ReadSprite(path, "banner", 1, 1, out sprite));
        Assert.Null(sprite);
    }

    [Fact]
    public void DtdCredentialsGoThroughXml()
    {
        var serializer = new XmlSerializer(typeof(DTDCredentials));
        var text = new StringWriter();
        // The platform is written as an attribute named platform that holds the enum member's
        // name.
        serializer.Serialize(text, new DTDCredentials(DTDPlatform.IOS, "app-key", "app-secret"));
        Assert.Contains("platform=\"IOS\"", text.ToString());

        var back = (DTDCredentials)serializer.Deserialize(new StringReader(text.ToString()));
        Assert.Equal(DTDPlatform.IOS, back.Platform);
        Assert.Equal("app-key", back.Key);
        Assert.Equal("app-secret", back.Secret);

        // When an element carries only key, the platform falls back to Android and the secret to
        // an empty string, not null.
        var defaults = (DTDCredentials)serializer.Deserialize(new StringReader("<DTDCredentials key=\"k\" />"));
        Assert.Equal(DTDPlatform.Android, defaults.Platform);
        Assert.Equal("k", defaults.Key);
        Assert.Equal(string.Empty, defaults.Secret);
    }

    [Fact]
    public void OnlyPositiveStatusIsSuccess()
    {
        Assert.True(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Succeeded));
        Assert.False(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Failed));
        // Zero is cast in because the enum may not name it; like Failed, it must not count as
        // success.
        Assert.False(CommonTypesUtil.StatusIsSuccess((ResponseStatus)0));
    }
}
