using UnityEngine;

namespace Managers
{
    /// <summary>
    /// The player's token from the game server, kept in PlayerPrefs across launches. Empty on a
    /// fresh install and after Reset.
    /// </summary>
    public static class TokenManager
    {
        private const string TokenKey = "Token";

        public static string Token
        {
            get { return PlayerPrefs.GetString(TokenKey, string.Empty); }
            set
            {
                PlayerPrefs.SetString(TokenKey, value);
                PlayerPrefs.Save();
            }
        }

        public static void Reset()
        {
            PlayerPrefs.DeleteKey(TokenKey);
            PlayerPrefs.Save();
        }
    }
}
