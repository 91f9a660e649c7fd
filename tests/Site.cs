/*
 * Hosts a copy of the example site in its own ASP.NET application domain and drives it in process.
 * The first call to Get, Post or Run makes Site build the copy and its SQLite database and create
 * a SiteHost in the new domain; each later request is a Request worker handed to HttpRuntime,
 * which fills a Reply that travels back by value. Form turns a page got earlier into a multipart
 * postback carrying its hidden fields, and Run executes a delegate in the site's domain under a
 * fake current request.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace CyriRo.Tests
{
    /// <summary>
    /// What the hosted site answered to one request.
    /// </summary>
    [Serializable]
    public class Reply
    {
        /// <summary>
        /// Stays 200 unless the site sends another status.
        /// </summary>
        public int Status = 200;
        public string ContentType;
        public string Cookie;
        public byte[] Body;
        /// <summary>
        /// Always decoded as UTF-8, whatever the content type says.
        /// </summary>
        public string Text { get { return Encoding.UTF8.GetString(Body); } }
    }

    /// <summary>
    /// Lives in the example site's application domain: serves requests and runs library calls there.
    /// </summary>
    public class SiteHost : MarshalByRefObject
    {
        /// <summary>
        /// A null lease keeps the host alive for the whole run; with the default lease an idle
        /// proxy would expire and later calls from the test domain would fail.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public Reply Send(string method, string page, string query, string contentType, byte[] body, string cookie)
        {
            Request request = new Request(method, page, query, contentType, body, cookie);
            HttpRuntime.ProcessRequest(request);
            // ProcessRequest can return before the response ends, so the reply is read only after
            // EndOfRequest sets Done, waiting at most 30 seconds.
            request.Done.WaitOne(30000);
            return request.Reply;
        }

        public object Run(string query, Func<object> call)
        {
            // Library code that reads HttpContext.Current sees a request for Default.aspx with the
            // given query; its output goes to a StringWriter nobody reads.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("Default.aspx", query, new StringWriter()));
            try
            {
                return call();
            }
            finally
            {
                // Cleared afterwards so the context does not leak into the next call on this
                // thread.
                HttpContext.Current = null;
            }
        }
    }

    class Request : SimpleWorkerRequest
    {
        readonly string method, contentType, cookie;
        readonly byte[] body;
        readonly MemoryStream output = new MemoryStream();
        public readonly Reply Reply = new Reply();
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public Request(string method, string page, string query, string contentType, byte[] body, string cookie)
            : base(page, query, TextWriter.Null)
        {
            this.method = method;
            this.contentType = contentType;
            this.body = body;
            this.cookie = cookie;
        }

        public override string GetHttpVerbName() { return method; }
        /// <summary>
        /// The whole body is handed over preloaded, so ReadEntityBody has nothing more to give and
        /// returns 0.
        /// </summary>
        public override byte[] GetPreloadedEntityBody() { return body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override string GetKnownRequestHeader(int index)
        {
            switch (index)
            {
                case HeaderContentType: return contentType;
                // No Content-Length is sent for a GET, whose body is null.
                case HeaderContentLength: return body == null ? null : body.Length.ToString();
                case HeaderCookie: return cookie;
            }
            return base.GetKnownRequestHeader(index);
        }

        public override void SendStatus(int statusCode, string statusDescription) { Reply.Status = statusCode; }

        /// <summary>
        /// Only the content type and Set-Cookie are kept; every other response header is dropped.
        /// </summary>
        public override void SendKnownResponseHeader(int index, string value)
        {
            if (index == HeaderContentType)
                Reply.ContentType = value;
            else if (index == HeaderSetCookie)
                SendUnknownResponseHeader("Set-Cookie", value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            // Keeps name=value before the first semicolon, so "s=abc; path=/" becomes "s=abc"; a
            // later Set-Cookie replaces an earlier one.
            if (string.Equals(name, "Set-Cookie", StringComparison.OrdinalIgnoreCase))
                Reply.Cookie = value.Split(';')[0];
        }

        public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }

        public override void SendResponseFromMemory(IntPtr data, int length)
        {
            byte[] bytes = new byte[length];
            Marshal.Copy(data, bytes, 0, length);
            output.Write(bytes, 0, length);
        }

        /// <summary>
        /// Called once the site has written everything; the collected bytes become the body before
        /// the waiting Send is released.
        /// </summary>
        public override void EndOfRequest()
        {
            Reply.Body = output.ToArray();
            Done.Set();
        }
    }

    /// <summary>
    /// A copy of example/ with the built assemblies in its bin/, hosted in process.
    /// </summary>
    static class Site
    {
        /// <summary>
        /// Lazy runs Start only once across all tests; if Start throws, the same exception is
        /// rethrown for every later request.
        /// </summary>
        static readonly Lazy<SiteHost> host = new Lazy<SiteHost>(Start);
        /// <summary>
        /// Null until the first request has built the site.
        /// </summary>
        public static string Root;

        static SiteHost Start()
        {
            string example = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until a parent holds example/web.config.
            while (!File.Exists(Path.Combine(example, "example", "web.config")))
                example = Path.GetDirectoryName(example.TrimEnd('/', '\\'));
            example = Path.Combine(example, "example");
            Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site");
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
            Copy(example, Root);
            // The tests' own site folder is copied over the example, replacing files with the same
            // names.
            Copy(Path.Combine(example, "..", "tests", "site"), Root);
            Directory.CreateDirectory(Path.Combine(Root, "upload"));
            Directory.CreateDirectory(Path.Combine(Root, "bin"));
            // The test assembly must be in bin too, because CreateApplicationHost loads SiteHost
            // in the new domain from there.
            foreach (string dll in new[] { "CyriRo.dll", "SqlServerStandIn.dll", "CyriRo.Tests.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll), Path.Combine(Root, "bin", dll), true);
            // The database is rebuilt from site.sql for every run, so each run starts from the
            // seeded rows; sqlite3 must be found on the path.
            File.Delete(Path.Combine(Root, "App_Data", "site.db"));
            Process sqlite = Process.Start(new ProcessStartInfo("sqlite3", "-init App_Data/site.sql App_Data/site.db .quit") { WorkingDirectory = Root, UseShellExecute = false });
            sqlite.WaitForExit();
            return (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", Root);
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            // bin, obj, tmp and upload folders are skipped, so old builds and uploads never reach
            // the copy.
            foreach (string dir in Directory.GetDirectories(from))
                if (!Regex.IsMatch(Path.GetFileName(dir), "^(bin|obj|tmp|upload)$"))
                    Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public static Reply Get(string page, string query = "", string cookie = null)
        {
            return host.Value.Send("GET", page, query, null, null, cookie);
        }

        /// <summary>
        /// A text/plain body without query or cookie, as the .ashx handlers take it.
        /// </summary>
        public static Reply Post(string page, string body)
        {
            return host.Value.Send("POST", page, "", "text/plain", Encoding.UTF8.GetBytes(body), null);
        }

        public static Reply Post(string page, string query, string contentType, byte[] body, string cookie)
        {
            return host.Value.Send("POST", page, query, contentType, body, cookie);
        }

        /// <summary>Runs a library call in the site's domain, inside a request for Default.aspx?query.</summary>
        public static object Run(Func<object> call, string query = "")
        {
            return host.Value.Run(query, call);
        }
    }

    /// <summary>
    /// A postback of a page that was got before: its hidden state, the given fields and files, as multipart.
    /// </summary>
    class Form
    {
        const string boundary = "----CyriRoTestBoundary";
        readonly MemoryStream body = new MemoryStream();

        public Form(Reply page)
        {
            // Picks up hidden inputs whose names start with two underscores, written with type,
            // name, id and value in that order, and decodes their HTML-encoded values.
            foreach (Match m in Regex.Matches(page.Text, "<input type=\"hidden\" name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
                Field(m.Groups[1].Value, HttpUtility.HtmlDecode(m.Groups[2].Value));
        }

        public Form Field(string name, string value)
        {
            // The value is written as it is, with no escaping.
            Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"\r\n\r\n" + value + "\r\n");
            return this;
        }

        public Form File(string name, string fileName, byte[] data)
        {
            Write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            body.Write(data, 0, data.Length);
            Write("\r\n");
            return this;
        }

        public Reply Post(string page, string cookie = null)
        {
            // The closing boundary ends the body, so all fields and files must be added before
            // Post.
            Write("--" + boundary + "--\r\n");
            return Site.Post(page, "", "multipart/form-data; boundary=" + boundary, body.ToArray(), cookie);
        }

        void Write(string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            body.Write(b, 0, b.Length);
        }
    }
}
