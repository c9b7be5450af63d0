using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's texts by key, from the Resources table "Localization" (a JSON object of key to
/// text). An unknown key comes back as it is.
/// </summary>
public static class GameLocalization
{
    private static Dictionary<string, string> _texts;

    public static string Localize(string key)
    {
        if (_texts == null)
        {
            var table = Resources.Load<TextAsset>("Localization");
            _texts = table != null
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(table.text)
                : new Dictionary<string, string>();
        }

        string text;
        return key != null && _texts.TryGetValue(key, out text) ? text : key;
    }
}
