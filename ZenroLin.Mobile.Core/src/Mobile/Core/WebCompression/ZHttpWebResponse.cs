/*
 * Wraps an HttpWebResponse so that gzip or deflate bodies are unpacked transparently when read.
 * The internal constructor configures the request and sends it at once, keeping the HTTP response.
 * When the server answers with an HTTP error, that error response is wrapped the same way and
 * rethrown, so callers reading the fault body also get it decompressed. The overridden members
 * forward to the inner response while it is held; Close releases it, after which they fall back to
 * the base class or null.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.Core.WebCompression
{
    public class ZHttpWebResponse : WebResponse
    {
        /// <summary>
        /// Null when no request was given or after Close. Every member checks it before forwarding.
        /// </summary>
        HttpWebResponse response;
        Uri uri;

        public override long ContentLength 
        {
            get { return response != null ? response.ContentLength : base.ContentLength; } 
            set
            {
                if (response != null)
                {
                    response.ContentLength = value;
                }
                else
                {
                    base.ContentLength = value;
                }
            }
        }

        public override string ContentType
        {
            // Unlike ContentLength, this returns null rather than the base value when there is no
            // inner response.
            get { return response != null ? response.ContentType : null; }
            set 
            {
                if (response != null)
                {
                    response.ContentType = value;
                }
                else
                {
                    base.ContentType = value;
                }
            }
        }

        /// <remarks>Headers CAN'T be set for the wrapper class, ONLY for the internal HTTP response object.</remarks>
        public override WebHeaderCollection Headers
        {
            get { return response != null ? response.Headers : null; }
        }

        /// <summary>
        /// Sends the request during construction, so any exception from GetResponse, other than an
        /// HTTP error, leaves the constructor. With a null request nothing is sent, which the error
        /// path below relies on.
        /// </summary>
        internal ZHttpWebResponse(WebRequest request, Uri uri)
        {
            this.uri = uri;
            if (request != null)
            {
                // The timeout and HTTP options must be set here, before GetResponse sends the
                // request.
                request.Timeout = AppConfig.WebRequestTimeout;
                if (request is HttpWebRequest)
                {
                    var web = (request as HttpWebRequest);
                    web.KeepAlive = false;
                    web.ProtocolVersion = HttpVersion.Version11;
                    web.SendChunked = false;
                    web.Proxy = null;
                }

                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e) when (e.Response is HttpWebResponse)
                {
                    // An error's body (a SOAP fault) comes compressed too.
                    throw new WebException(e.Message, e, e.Status, new ZHttpWebResponse(null, uri) { response = (HttpWebResponse)e.Response });
                }
            }
        }

        public override Stream GetResponseStream()
        {
            if (response == null)
            {
                return base.GetResponseStream();
            }
            else if (response.ContentEncoding == "gzip")            
            {
                // The comparison is exact and case-sensitive; disposing the decompressor closes the
                // inner stream too, which releases the connection.
                return new GZipStream(response.GetResponseStream(), CompressionMode.Decompress, false);
            }
            else if (response.ContentEncoding == "deflate")
            {
                return new DeflateStream(response.GetResponseStream(), CompressionMode.Decompress, false);
            }
            else
            {
                return response.GetResponseStream();
            }
        }

        /// <summary>
        /// Returns the Uri given to the constructor, not one reported by the server's response.
        /// </summary>
        public override Uri ResponseUri
        {
            get { return uri; }
        }

        /// <summary>
        /// Clearing the field makes the wrapper fall back to its base members, and makes a second
        /// Close do nothing.
        /// </summary>
        public override void Close()
        {
            if (response != null)
            {
                response.Close();
                response = null;
            }
        }
    }
}
