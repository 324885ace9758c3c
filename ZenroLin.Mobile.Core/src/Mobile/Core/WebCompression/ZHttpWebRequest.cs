using System;
using System.IO;
using System.Net;

namespace ZenroLin.Mobile.Core.WebCompression
{
    /// <summary>
    /// A request for a zhttp:// URL: sent as http:// with "Accept-Encoding: gzip, deflate", and
    /// answered by a ZHttpWebResponse, which decompresses the body. The request body is kept until
    /// the response is asked for; the transport settings (no keep-alive, HTTP/1.1, no proxy, a
    /// chunked body) are applied first and the body is written after them, since an HTTP request
    /// takes no settings once its body is written.
    /// </summary>
    public class ZHttpWebRequest : WebRequest
    {
        private readonly Uri uri;
        private readonly HttpWebRequest request;
        private MemoryStream body;

        public ZHttpWebRequest(Uri uri)
        {
            this.uri = uri;
            // zhttp://host/path becomes http://host/path.
            this.request = (HttpWebRequest)WebRequest.Create(uri.AbsoluteUri.Substring(1));
            this.request.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
        }

        public override Uri RequestUri
        {
            get { return uri; }
        }

        public override string Method
        {
            get { return request.Method; }
            set { request.Method = value; }
        }

        public override string ContentType
        {
            get { return request.ContentType; }
            set { request.ContentType = value; }
        }

        public override long ContentLength
        {
            get { return request.ContentLength; }
            set { request.ContentLength = value; }
        }

        public override WebHeaderCollection Headers
        {
            get { return request.Headers; }
            set { request.Headers = value; }
        }

        public override int Timeout
        {
            get { return request.Timeout; }
            set { request.Timeout = value; }
        }

        public override ICredentials Credentials
        {
            get { return request.Credentials; }
            set { request.Credentials = value; }
        }

        public override bool UseDefaultCredentials
        {
            get { return request.UseDefaultCredentials; }
            set { request.UseDefaultCredentials = value; }
        }

        public override bool PreAuthenticate
        {
            get { return request.PreAuthenticate; }
            set { request.PreAuthenticate = value; }
        }

        public override string ConnectionGroupName
        {
            get { return request.ConnectionGroupName; }
            set { request.ConnectionGroupName = value; }
        }

        public override IWebProxy Proxy
        {
            get { return request.Proxy; }
            set { request.Proxy = value; }
        }

        public override Stream GetRequestStream()
        {
            if (body == null)
                body = new BodyStream();
            return body;
        }

        public override IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state)
        {
            Func<Stream> getRequestStream = GetRequestStream;
            return getRequestStream.BeginInvoke(callback, state);
        }

        public override Stream EndGetRequestStream(IAsyncResult asyncResult)
        {
            return ((Func<Stream>)((System.Runtime.Remoting.Messaging.AsyncResult)asyncResult).AsyncDelegate).EndInvoke(asyncResult);
        }

        public override WebResponse GetResponse()
        {
            return new ZHttpWebResponse(new SendingRequest(request, body == null ? null : body.ToArray()), uri);
        }

        public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
        {
            Func<WebResponse> getResponse = GetResponse;
            return getResponse.BeginInvoke(callback, state);
        }

        public override WebResponse EndGetResponse(IAsyncResult asyncResult)
        {
            return ((Func<WebResponse>)((System.Runtime.Remoting.Messaging.AsyncResult)asyncResult).AsyncDelegate).EndInvoke(asyncResult);
        }

        public override void Abort()
        {
            request.Abort();
        }

        /// <summary>
        /// Keeps the written body when the writer closes the stream.
        /// </summary>
        private class BodyStream : MemoryStream
        {
            public override void Close()
            {
            }
        }

        /// <summary>
        /// The HTTP request with its body, if any: it applies the transport settings, sends the
        /// body (chunked) and gives the HTTP response.
        /// </summary>
        private class SendingRequest : WebRequest
        {
            private readonly HttpWebRequest request;
            private readonly byte[] body;

            public SendingRequest(HttpWebRequest request, byte[] body)
            {
                this.request = request;
                this.body = body;
            }

            public override int Timeout
            {
                get { return request.Timeout; }
                set { request.Timeout = value; }
            }

            public override WebResponse GetResponse()
            {
                request.KeepAlive = false;
                request.ProtocolVersion = HttpVersion.Version11;
                request.Proxy = null;
                if (body != null)
                {
                    request.SendChunked = true;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                return request.GetResponse();
            }
        }
    }
}
