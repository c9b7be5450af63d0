// Stand-in for the Google Play Games plugin's types that CommonTypesUtil names: the
// ResponseStatus enum (only the sign matters: positive is success) and the OurUtils namespace.
namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus
    {
        Succeeded = 1,
        Failed = -1
    }
}

namespace GooglePlayGames.OurUtils
{
    /// <summary>Holds the namespace that CommonTypesUtil imports; nothing in it is called.</summary>
    public static class PluginUtils
    {
    }
}
