/// <summary>
/// The "Versions" part of the server config: the app versions each platform supports.
/// </summary>
public class PlatfromCollection
{
    public AppVersions Android;
}

public class AppVersions
{
}
