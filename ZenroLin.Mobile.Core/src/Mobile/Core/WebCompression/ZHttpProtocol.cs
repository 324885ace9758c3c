using System.Net;

namespace ZenroLin.Mobile.Core.WebCompression
{
    /// <summary>
    /// The zhttp: scheme: HTTP whose responses may come compressed. Once registered, every
    /// request for a zhttp:// URL (web service proxies, downloads) is built as a ZHttpWebRequest.
    /// </summary>
    public static class ZHttpProtocol
    {
        public const string Prefix = "zhttp:";

        public static void Register()
        {
            WebRequest.RegisterPrefix(Prefix, new ZHttpWebRequestCreate());
        }
    }
}
