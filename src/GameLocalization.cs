using System.Collections.Generic;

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
            _texts = "Localization".GetData<Dictionary<string, string>>() ?? new Dictionary<string, string>();
        }

        string text;
        return key != null && _texts.TryGetValue(key, out text) ? text : key;
    }
}
