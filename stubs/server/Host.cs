// Stand-in for the ZenroLin server: the host. An HttpListener on 127.0.0.1 hands every request to
// ASP.NET (HttpRuntime.ProcessRequest with a SimpleWorkerRequest in an ApplicationHost domain whose
// root is this folder), so the services are plain .asmx/.ashx files; a request path names this folder's
// files without regard to case, as on Windows. It also creates the store from seed.sql and runs the push server.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace ZenroLin.Server
{
    public static class Program
    {
        public const int Port = 8080;
        static Host host;
        static string root;

        public static int Main(string[] args)
        {
            root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            Store.Create(root);
            PushServer.Start();
            host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            listener.Start();
            Console.WriteLine("ZenroLin server stand-in: http://127.0.0.1:{0}/ZenroLinService/Data.asmx, push 127.0.0.1:{1}", Port, PushServer.Port);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            try
            {
                var req = ctx.Request;
                var body = new MemoryStream();
                req.InputStream.CopyTo(body); // HttpListener undoes a chunked request body
                var headers = new List<string>();
                foreach (string name in req.Headers.AllKeys)
                    if (!name.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase) && !name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                    { headers.Add(name); headers.Add(req.Headers[name]); }
                headers.Add("Content-Length"); headers.Add(body.Length.ToString());
                Reply reply;
                string path = LocalPath(req.Url.AbsolutePath);
                try { reply = host.Process(req.HttpMethod, path, req.Url.Query.TrimStart('?'), headers.ToArray(), body.ToArray()); }
                catch (AppDomainUnloadedException)
                {   // ASP.NET unloaded its domain (e.g. a file in bin/ changed): make a new one
                    host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root);
                    reply = host.Process(req.HttpMethod, path, req.Url.Query.TrimStart('?'), headers.ToArray(), body.ToArray());
                }
                var resp = ctx.Response;
                resp.StatusCode = reply.Status;
                if (reply.ContentType != null) resp.ContentType = reply.ContentType;
                byte[] data = reply.Body;
                string accept = req.Headers["Accept-Encoding"] ?? "";
                if (accept.IndexOf("gzip", StringComparison.OrdinalIgnoreCase) >= 0 && data.Length > 0)
                {
                    var zipped = new MemoryStream();
                    using (var gz = new GZipStream(zipped, CompressionMode.Compress, true)) gz.Write(data, 0, data.Length);
                    data = zipped.ToArray();
                    resp.AddHeader("Content-Encoding", "gzip");
                }
                resp.ContentLength64 = data.Length;
                resp.OutputStream.Write(data, 0, data.Length);
                resp.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch { }
            }
        }

        /// <summary>
        /// The request path with each segment spelt as the folder or file of this folder that it
        /// names, compared without case as on the Windows server (the client lowercases some of its
        /// URLs); the rest, e.g. /Login after Data.asmx, is kept as it came.
        /// </summary>
        static string LocalPath(string path)
        {
            string dir = root, result = "";
            string[] parts = path.Split('/');
            for (int i = 1; i < parts.Length; i++)
            {
                string match = dir == null ? null : Directory.EnumerateFileSystemEntries(dir)
                    .FirstOrDefault(e => string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase));
                result += "/" + (match == null ? parts[i] : Path.GetFileName(match));
                dir = match != null && Directory.Exists(match) ? match : null;
            }
            return result;
        }
    }

    [Serializable]
    public class Reply
    {
        public int Status = 200;
        public string ContentType;
        public byte[] Body;
    }

    /// <summary>Lives in the ASP.NET domain; runs one request there.</summary>
    public class Host : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }

        public Reply Process(string verb, string path, string query, string[] headers, byte[] body)
        {
            var wr = new WorkerRequest(verb, path, query, headers, body);
            HttpRuntime.ProcessRequest(wr);
            wr.Done.WaitOne();
            return new Reply { Status = wr.Status, ContentType = wr.ContentType, Body = wr.Output.ToArray() };
        }
    }

    class WorkerRequest : SimpleWorkerRequest
    {
        readonly string verb, path, query;
        readonly byte[] body;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public readonly MemoryStream Output = new MemoryStream();
        public int Status = 200;
        public string ContentType;

        public WorkerRequest(string verb, string path, string query, string[] headerPairs, byte[] body)
            : base(path.TrimStart('/'), query, TextWriter.Null)
        {
            this.verb = verb; this.path = path; this.query = query; this.body = body;
            for (int i = 0; i < headerPairs.Length; i += 2) headers[headerPairs[i]] = headerPairs[i + 1];
        }

        // /ZenroLinService/Data.asmx/Login -> file path /ZenroLinService/Data.asmx, path info /Login
        int FileEnd
        {
            get
            {
                foreach (string ext in new[] { ".asmx", ".ashx" })
                {
                    int i = path.IndexOf(ext, StringComparison.OrdinalIgnoreCase);
                    if (i >= 0) return i + ext.Length;
                }
                return path.Length;
            }
        }

        public override string GetHttpVerbName() { return verb; }
        public override string GetHttpVersion() { return "HTTP/1.1"; }
        public override string GetUriPath() { return path; }
        public override string GetFilePath() { return path.Substring(0, FileEnd); }
        public override string GetPathInfo() { return path.Substring(FileEnd); }
        public override string GetQueryString() { return query; }
        public override string GetRawUrl() { return string.IsNullOrEmpty(query) ? path : path + "?" + query; }
        public override string GetRemoteAddress() { return "127.0.0.1"; }
        public override string GetLocalAddress() { return "127.0.0.1"; }
        public override int GetLocalPort() { return Program.Port; }
        public override string GetServerName() { return "127.0.0.1"; }

        public override string GetKnownRequestHeader(int index)
        {
            string v;
            return headers.TryGetValue(GetKnownRequestHeaderName(index), out v) ? v : null;
        }

        public override string GetUnknownRequestHeader(string name)
        {
            string v;
            return headers.TryGetValue(name, out v) ? v : null;
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            var list = new List<string[]>();
            foreach (var h in headers)
                if (GetKnownRequestHeaderIndex(h.Key) < 0) list.Add(new[] { h.Key, h.Value });
            return list.ToArray();
        }

        public override byte[] GetPreloadedEntityBody() { return body; }
        public override int GetPreloadedEntityBodyLength() { return body.Length; }
        public override int GetTotalEntityBodyLength() { return body.Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        /// <summary>
        /// Only the status code is kept; ASP.NET's status description is dropped, so the reply
        /// carries HttpListener's standard reason phrase for that code.
        /// </summary>
        public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }
        public override void SendKnownResponseHeader(int index, string value)
        {
            // Only Content-Type reaches the client. This method and the empty
            // SendUnknownResponseHeader drop every other response header ASP.NET sends, such as
            // Set-Cookie, Cache-Control or Location, which a normal ASP.NET host would pass on.
            if (index == HeaderContentType) ContentType = value;
        }
        public override void SendUnknownResponseHeader(string name, string value) { }
        public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }
        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var f = File.OpenRead(filename))
            {
                f.Seek(offset, SeekOrigin.Begin);
                var buf = new byte[length < 0 ? f.Length - offset : length];
                int n = f.Read(buf, 0, buf.Length);
                Output.Write(buf, 0, n);
            }
        }
        /// <summary>
        /// Nothing is sent when a page flushes. The whole reply collects in Output, and Handle
        /// writes it only after EndOfRequest sets Done, whereas a normal ASP.NET host can send
        /// flushed output to the client before the request ends.
        /// </summary>
        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest() { Done.Set(); }
    }
}
