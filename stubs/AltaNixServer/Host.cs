// Stand-in for the AltaNix web services host: the real SecurityMethods, ImportMethods and
// AttendanceMethods services run on AltaNix's servers and can't be had. This small host serves
// the .asmx files in site/ with ASP.NET over an HttpListener bound to 127.0.0.1, so that the
// program's own SOAP proxies talk to Services.cs on this machine.
//
//   mono stubs/AltaNixServer/site/bin/AltaNixServer.exe [port] [data folder]
//
// The port defaults to 8089 and the data folder to stubs/AltaNixServer/data (seeded from seed/).
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;

namespace AltaNixServer
{
    public class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
            string binFolder = AppDomain.CurrentDomain.BaseDirectory;
            string site = Path.GetFullPath(Path.Combine(binFolder, ".."));
            string home = Path.GetFullPath(Path.Combine(site, ".."));
            string data = Path.GetFullPath(args.Length > 1 ? args[1] : Path.Combine(home, "data"));
            Store.Seed(Path.Combine(home, "seed"), data);
            // The ASP.NET application domain reads the data folder from the environment.
            Environment.SetEnvironmentVariable(Store.DataFolderVariable, data);

            ListenerHost host = (ListenerHost)ApplicationHost.CreateApplicationHost(typeof(ListenerHost), "/MISWS", site);
            string prefix = "http://127.0.0.1:" + port + "/MISWS/";
            host.Start(prefix);
            Console.WriteLine("AltaNix stand-in listening on " + prefix + " with data in " + data);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>
    /// Lives in the ASP.NET application domain and hands each request to ASP.NET.
    /// </summary>
    public class ListenerHost : MarshalByRefObject
    {
        private HttpListener listener;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Start(string prefix)
        {
            listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        private void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context = listener.EndGetContext(ar);
            listener.BeginGetContext(OnContext, null);
            try
            {
                HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                context.Response.StatusCode = 500;
                context.Response.Close();
            }
        }
    }

    /// <summary>
    /// Maps one HttpListener request and response onto ASP.NET's worker request.
    /// </summary>
    public class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext context;
        private readonly MemoryStream output = new MemoryStream();
        private byte[] body;

        public ListenerWorkerRequest(HttpListenerContext context)
            : base(PageOf(context), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            this.context = context;
        }

        private static string PageOf(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            int slash = path.IndexOf('/', 1);
            return slash < 0 ? "" : path.Substring(slash + 1);
        }

        public override string GetHttpVerbName() { return context.Request.HttpMethod; }
        /// <summary>
        /// The version is always reported as HTTP/1.1, whatever the client sent, unlike
        /// HttpListenerRequest, which gives the request's own version in ProtocolVersion.
        /// </summary>
        public override string GetHttpVersion() { return "HTTP/1.1"; }
        public override string GetRawUrl() { return context.Request.RawUrl; }
        public override string GetUriPath() { return context.Request.Url.AbsolutePath; }
        public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetRemotePort() { return context.Request.RemoteEndPoint.Port; }
        public override string GetLocalAddress() { return context.Request.LocalEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return context.Request.LocalEndPoint.Port; }
        public override string GetServerName() { return context.Request.Url.Host; }

        public override string GetKnownRequestHeader(int index)
        {
            return context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return context.Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            string[][] headers = new string[context.Request.Headers.Count][];
            for (int i = 0; i < headers.Length; i++)
            {
                headers[i] = new string[] { context.Request.Headers.GetKey(i), context.Request.Headers.Get(i) };
            }
            return headers;
        }

        private byte[] Body()
        {
            if (body == null)
            {
                MemoryStream ms = new MemoryStream();
                context.Request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            return body;
        }

        public override byte[] GetPreloadedEntityBody() { return Body(); }
        public override int GetPreloadedEntityBodyLength() { return Body().Length; }
        public override int GetTotalEntityBodyLength() { return Body().Length; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            context.Response.StatusCode = statusCode;
            context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            string name = GetKnownResponseHeaderName(index);
            // Content-Length, Transfer-Encoding, Connection, Date and Server headers from ASP.NET
            // are not passed to the listener response. The length is set in EndOfRequest from the
            // buffered output instead.
            if (index == HeaderContentType)
                context.Response.ContentType = value;
            else if (index != HeaderContentLength && index != HeaderTransferEncoding && index != HeaderConnection && index != HeaderDate && index != HeaderServer)
                context.Response.AddHeader(name, value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            context.Response.AddHeader(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            output.Write(data, 0, length);
        }

        /// <summary>
        /// The empty body sends nothing on any flush, even the final one. The whole response stays
        /// in the memory buffer until EndOfRequest, so a client gets no bytes before ASP.NET
        /// finishes the request.
        /// </summary>
        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest()
        {
            context.Response.ContentLength64 = output.Length;
            output.WriteTo(context.Response.OutputStream);
            context.Response.Close();
        }
    }
}
