// Stand-in for the ZenroLin licence server (Services/Lic.asmx). It always refuses: Val returns 0,
// which the client (DataAccess.GetClientID, PushListener) takes as "no client id, not licensed".
using System;
using System.Web.Services;

namespace ZenroLin.Server
{
    [WebService(Namespace = "http://tempuri.org/")]
    public class Lic : WebService
    {
        [WebMethod]
        public int Val(string deviceId, string userName, string serviceUrl, string data, DateTime deviceUtcNow, string clientVersion,
            string deviceString, string appVersion, string tapiSerialNumber, string tapiSubscriberId)
        {
            return 0;
        }
    }
}
