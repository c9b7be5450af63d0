// Stand-in for the DevToDev SDK's editor enum DTDEditor.DTDPlatform: the platform a set of
// DTDCredentials belongs to. Member names are the values written to the credentials XML.
namespace DTDEditor
{
    public enum DTDPlatform
    {
        Android,
        IOS,
        MacOS,
        Windows
    }
}
