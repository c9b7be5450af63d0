using Newtonsoft.Json;
using UnityEngine;

public static class ResourcesDataExtensions
{
    /// <summary>
    /// Reads the text asset at this Resources path (backslashes allowed) as JSON; a missing asset
    /// gives null.
    /// </summary>
    public static T GetData<T>(this string path) where T : class
    {
        var asset = Resources.Load<TextAsset>(path.Replace('\\', '/'));
        return asset == null ? null : JsonConvert.DeserializeObject<T>(asset.text);
    }
}
