using System;
using UnityEngine;

namespace SocialManager
{
    /// <summary>
    /// The game's social (Google Play) sign-in, over the platform's local user.
    /// </summary>
    public static class ISocial
    {
        public static bool IsAuthenticated()
        {
            return Social.localUser.authenticated;
        }

        public static void Authenticate(Action<bool> onResult)
        {
            Social.localUser.Authenticate(onResult);
        }

        public static string GetId()
        {
            return Social.localUser.id;
        }
    }
}
