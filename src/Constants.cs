/// <summary>
/// Build-wide flags. The paid "Pro" build defines PRO_VERSION, which switches the promo config and
/// the store link.
/// </summary>
public static class Constants
{
#if PRO_VERSION
    public const bool IsProVersion = true;
#else
    public const bool IsProVersion = false;
#endif
}
