using System;
using System.Net;
using System.Web.Services.Protocols;

namespace ZenroLin.Exceptions
{
    /// <summary>
    /// The detail that some exception types carry beyond their message. Internal, so the
    /// unqualified ExceptionHelper of the higher parts stays ZenroLin.Shared.Exceptions'.
    /// </summary>
    internal static class ExceptionHelper
    {
        /// <summary>
        /// The message with the SOAP fault code and detail, or with the web status and HTTP status
        /// code; null for any other exception, which is then shown by its message alone.
        /// </summary>
        public static string VersionSpecificFormatException(Exception ex)
        {
            SoapException soapException = ex as SoapException;
            if (soapException != null)
            {
                return String.Format("{0} [Code : {1}] [Detail : {2}]", soapException.Message,
                    soapException.Code != null ? soapException.Code.Name : null,
                    soapException.Detail != null ? soapException.Detail.InnerText : null);
            }

            WebException webException = ex as WebException;
            if (webException != null)
            {
                HttpWebResponse response = webException.Response as HttpWebResponse;
                return String.Format("{0} [Status : {1}]{2}", webException.Message, webException.Status,
                    response != null ? String.Format(" [HTTP : {0} {1}]", (int)response.StatusCode, response.StatusDescription) : String.Empty);
            }

            return null;
        }
    }
}
