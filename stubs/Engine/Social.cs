// Stands in for the Unity engine's Social API as the sign-in service: the local user is not signed in and
// Authenticate answers false, unless a test's own call (EngineHost.SignInSocial) signed it in.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}

namespace UnityEngine
{
    public static partial class Social
    {
        internal static readonly StandInUser s_user = new StandInUser();

        public static ISocialPlatform Active { get; set; } = new StandInPlatform();
        public static ILocalUser localUser => Active.localUser;

        internal sealed class StandInPlatform : ISocialPlatform
        {
            public ILocalUser localUser => s_user;
        }

        internal sealed class StandInUser : ILocalUser
        {
            internal string _id;

            public bool authenticated => _id != null;
            public string id => _id ?? "0";

            public void Authenticate(Action<bool> callback)
            {
                callback?.Invoke(authenticated);
            }
        }
    }
}
