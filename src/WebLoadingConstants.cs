/// <summary>
/// Addresses of files on the web server; the server address ends with a slash.
/// </summary>
public static class WebLoadingConstants
{
    private const string LOAD_FILE_URL_FORMAT = "{0}{1}";

    public static string GetLoadFileURL(string server, string fileName)
    {
        return string.Format(LOAD_FILE_URL_FORMAT, server, fileName);
    }
}
