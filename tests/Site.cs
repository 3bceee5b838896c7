/*
 * Builds a throwaway copy of the CMS site for tests, with its own database server process and
 * ASP.NET hosted in a separate application domain. Site's constructor does this in order: copy the
 * site files, pick a free port and write it into the site config, start the database process, and
 * only then create the Host. Host is the only object reached across the domain boundary, and every
 * Reply comes back by value. Host.Request drives a full pipeline request. Host.Call runs test code
 * inside a request context, and Site's helpers build on Call to read the database and run admin
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.UI.WebControls;
using FredCK.FCKeditorV2;
using Xunit;

namespace renveNia.CMS.Tests
{
    // Each test class gets its own: the SQL Server stand-in on a fresh database made from db/renveNia.sql, a fresh copy of web/
    // as the site root, and ASP.NET hosted in-process over it.
    public class Site : IDisposable
    {
        /// <summary>
        /// Temporary folder holding this fixture's copy of web/; its name carries a new GUID, so
        /// each fixture gets a fresh folder.
        /// </summary>
        public readonly string Root;
        public readonly Host Host;
        /// <summary>
        /// The database server process; Dispose kills it.
        /// </summary>
        private readonly Process _db;

        public Site()
        {
            // Walks up from the test output folder until a parent holds db/renveNia.sql; if no
            // parent does, repo eventually becomes null and Path.Combine throws.
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "db", "renveNia.sql"))) repo = Path.GetDirectoryName(repo);
            Root = Path.Combine(Path.GetTempPath(), "renveNia-test-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(repo, "web"), Root);
            // The test assembly and its dependencies go into the site's bin so the hosted domain
            // can load the Host type and the page classes the tests name; this needs web/ to
            // already contain a bin folder.
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(dll, Path.Combine(Root, "bin", Path.GetFileName(dll)), true);
            // Handlers write uploads and backups under these folders, so they must exist before
            // any request.
            foreach (string dir in new[] { "InfoFile", "AnnexFile", "ColumnFile", "SpecialFile", "AdvFile", "DataBase" })
                Directory.CreateDirectory(Path.Combine(Root, "UploadFile", dir));

            // Binding to port 0 lets the OS pick a free port; the listener is stopped at once so
            // the database process can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string config = Path.Combine(Root, "renveNia.config");
            // Points the site's connection at the chosen port by rewriting the address and port
            // written in the copied config.
            File.WriteAllText(config, File.ReadAllText(config).Replace("127.0.0.1,14330", "127.0.0.1," + port));

            // Arguments are the server assembly, the database file inside Root, the schema script
            // and the port, each path quoted for spaces.
            _db = Process.Start(new ProcessStartInfo("dotnet",
                "\"" + Path.Combine(repo, "stubs", "SqlServer", "bin", "SqlServer.dll") + "\" \"" + Path.Combine(Root, "test.db") + "\" \"" +
                Path.Combine(repo, "db", "renveNia.sql") + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the server's first output line, so no request reaches the site before
            // the database listens; if the process exits silently, ReadLine returns null and the
            // assertion fails.
            string line = _db.StandardOutput.ReadLine();
            Assert.Contains("listening", line);

            // Created last, so the site's first request sees the rewritten config and a running
            // database.
            Host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", Root);
        }

        /// <summary>
        /// Recursive copy, empty folders included; File.Copy does not overwrite, which is fine
        /// because the target is always new.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from)) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        /// <summary>
        /// The leading slash is trimmed because Path.Combine would otherwise return
        /// "/xml/Config.xml" alone and ignore Root.
        /// </summary>
        public string Read(string path) { return File.ReadAllText(Path.Combine(Root, path.TrimStart('/'))); }

        public bool Exists(string path) { return File.Exists(Path.Combine(Root, path.TrimStart('/'))); }

        /// <summary>
        /// Cookie header value: a cookie named Admin whose value holds the subkey loginEmail.
        /// </summary>
        public const string Admin = "Admin=loginEmail=admin@renvenia.local";

        // A form (fields as in a query string) posted as multipart/form-data with one file under the control's name.
        public const string Boundary = "renveNiaUpload";
        public static string Upload(string form, string control, string fileName, string content)
        {
            var body = new StringBuilder();
            // Each name is cut at the first '=' and written raw, while the value is URL-decoded;
            // for "a=1&b=x%2Fy" the parts are a = "1" and b = "x/y". A pair without '=' makes
            // Substring throw.
            foreach (string pair in form.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                body.Append("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + pair.Substring(0, pair.IndexOf('=')) + "\"\r\n\r\n" + HttpUtility.UrlDecode(pair.Substring(pair.IndexOf('=') + 1)) + "\r\n");
            // The file content goes in as text, followed by the closing boundary. Worker sees the
            // leading "--" + Boundary and reports a multipart content type.
            return body + "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + control + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n" + content + "\r\n--" + Boundary + "--\r\n";
        }

        // One value from the database.
        public string Scalar(string sql)
        {
            // Runs as a GET on the root page and takes the body from the action's string.
            // Convert.ToString turns a missing row (null) or a NULL value into "", so callers that
            // parse the result throw FormatException when nothing matched.
            return Host.Call("/", "", null, null, a => Convert.ToString(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text, a[0])), sql).Body;
        }

        // A column added through ColumnAdd's handler (an article list unless another ColumnType is given).
        public int AddColumn(string name, string dir, string type = "2", int parent = 0,
            string columnTemplate = "/Template/column.html", string infoTemplate = "/Template/info.html")
        {
            // The form supplies ParentID and the template paths, and the page's controls are
            // filled from the args. The type is the dropdown's only item, so it is the one picked.
            // Values travel through args rather than captured variables because the delegate is
            // passed into the other application domain.
            Host.Call("/admin/Info/ColumnAdd.aspx", "", "ParentID=" + parent + "&ColumnTemplate=" + columnTemplate + "&InfoTemplate=" + infoTemplate, Admin, a => Pages.Click(Pages.Open<admin_Info_ColumnAdd>(
                "ColumnType", new DropDownList { Items = { a[2] } }, "ColumnName", new TextBox { Text = a[0] }, "ColumnDir", new TextBox { Text = a[1] },
                "Label1", new Label(), "Label2", new Label(), "FileUpload1", new FileUpload(), "Readme", new FCKeditor(),
                "Keywords", new TextBox(), "Description", new TextBox(), "ExtLink", new TextBox())), name, dir, type);
            // Looks the column up by its directory; if several share it, the first row returned
            // wins.
            return int.Parse(Scalar("select [ColumnID] from [renveNia_Column] where [ColumnDir]='" + dir + "'"));
        }

        // Where an article is published.
        public string Url(int info) { return Scalar("select [VisitURL] from [renveNia_Info] where [InfoID]=" + info); }

        // An article added through InfoAdd's handler, which publishes it.
        public int AddArticle(int column, string title, string content = "Body text")
        {
            // Passing "" as the form makes this a POST with an empty body; the column comes from
            // the query string, while the title and body become control values.
            Host.Call("/admin/Info/InfoAdd.aspx", "ColumnID=" + column, "", Admin, a => Pages.Click(Pages.Open<admin_Info_InfoAdd>(
                "TitleColor", new DropDownList { Items = { "" } }, "Title", new TextBox { Text = a[0] }, "IsAudit2", new RadioButton(),
                "SubTitle", new TextBox(), "Intro", new TextBox { Text = "Intro of " + a[0] }, "Content", new FCKeditor { Value = a[1] },
                "Author", new TextBox(), "CopyFrom", new TextBox(), "IsComment2", new RadioButton(), "PubTime", new TextBox(),
                "Keywords", new TextBox(), "Description", new TextBox(), "ExtLink", new TextBox(), "FileUpload1", new FileUpload(), "FileUpload2", new FileUpload())), title, content);
            // Takes the highest InfoID as the new article, which holds only while nothing else
            // inserts articles in between.
            return int.Parse(Scalar("select max([InfoID]) from [renveNia_Info]"));
        }

        /// <summary>
        /// Each step swallows its own failure so the folder is still removed when the process has
        /// already exited.
        /// </summary>
        public void Dispose()
        {
            try { _db.Kill(); } catch { }
            try { Directory.Delete(Root, true); } catch { }
        }
    }

    /// <summary>
    /// Serializable because Host returns it by value across the application domain boundary.
    /// </summary>
    [Serializable]
    public class Reply
    {
        public int Status;
        public string Body = "";
        public string Location;
        public Dictionary<string, string> Cookies = new Dictionary<string, string>();
        public byte[] Bytes;
        public NameValueCollection Headers = new NameValueCollection();
    }

    // Runs inside the site's application domain.
    public class Host : MarshalByRefObject
    {
        /// <summary>
        /// A null lease keeps the proxy alive for the whole test run instead of expiring after the
        /// default lease time.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        // A request through the ASP.NET pipeline: the .aspx page, its code-behind, the database.
        public Reply Request(string verb, string page, string query, string form, string cookies = null, string range = null)
        {
            var wr = new Worker(page, query, verb, form, cookies, range);
            HttpRuntime.ProcessRequest(wr);
            // Waits up to 30 seconds for EndOfRequest; after a timeout it still returns whatever
            // output has been collected.
            wr.Done.WaitOne(30000);
            return wr.Reply();
        }

        // Code called directly inside a hosted context for a request to that page.
        public Reply Call(string page, string query, string form, string cookies, Func<string> action)
        {
            // Adapts a parameterless action to the args form; the wrapping lambda runs inside the
            // host domain, so capturing action there is fine.
            return Call(page, query, form, cookies, a => action());
        }

        public Reply Call(string page, string query, string form, string cookies, Func<string[], string> action, params string[] args)
        {
            // A null form means GET; any other form, even "", means POST.
            var wr = new Worker(page, query, form == null ? "GET" : "POST", form, cookies, null);
            // Gives page and helper code a current request context, with query, form and cookies
            // coming from the Worker.
            HttpContext.Current = new HttpContext(wr);
            string result = "";
            // Response.End and Redirect abort the thread; resetting the abort lets the reply still
            // be built. The second catch handles the same abort when it arrives wrapped by a
            // reflective call.
            try { result = action(args); }
            catch (ThreadAbortException) { Thread.ResetAbort(); }
            catch (TargetInvocationException e) when (e.InnerException is ThreadAbortException) { Thread.ResetAbort(); }
            // Flushing pushes buffered response output into the Worker before the reply is read.
            try { HttpContext.Current.Response.Flush(); } catch { }
            Reply reply = wr.Reply();
            // The action's own result comes before whatever the response wrote.
            reply.Body = result + reply.Body;
            HttpContext.Current = null;
            return reply;
        }
    }

    /// <summary>
    /// Request and response adapter between the hosted runtime and the tests: it serves the request
    /// fields it was given and records status, headers and body bytes in memory.
    /// </summary>
    internal class Worker : SimpleWorkerRequest
    {
        private readonly string _page, _verb, _cookies, _range;
        private readonly byte[] _body;
        private readonly MemoryStream _out = new MemoryStream();
        private int _status = 200;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public Worker(string page, string query, string verb, string form, string cookies, string range)
            : base(page, query ?? "", new StringWriter())
        {
            // Normalises the page to a single leading slash, so "admin/x.aspx" and "/admin/x.aspx"
            // both give "/admin/x.aspx".
            _page = "/" + page.TrimStart('/');
            _verb = verb;
            _body = Encoding.UTF8.GetBytes(form ?? "");
            _cookies = cookies;
            _range = range;
        }

        public override string GetHttpVerbName() { return _verb; }
        public override string GetUriPath() { return _page; }
        public override string GetFilePath() { return _page; }
        public override string GetPathInfo() { return ""; }
        /// <summary>
        /// Maps the page under the site root; Substring(1) drops the leading slash so Path.Combine
        /// does not treat it as rooted.
        /// </summary>
        public override string GetFilePathTranslated() { return Path.Combine(GetAppPathTranslated(), _page.Substring(1)); }
        public override string GetRemoteAddress() { return "127.0.0.1"; }
        public override string GetKnownRequestHeader(int index)
        {
            // The content type is picked from the body itself: a body starting with the upload
            // boundary is multipart, and any other POST body is URL-encoded.
            if (index == HeaderContentType && _verb == "POST")
                return Encoding.UTF8.GetString(_body).StartsWith("--" + Site.Boundary) ? "multipart/form-data; boundary=" + Site.Boundary : "application/x-www-form-urlencoded";
            if (index == HeaderContentLength && _verb == "POST") return _body.Length.ToString();
            if (index == HeaderCookie) return _cookies;
            if (index == HeaderRange) return _range;
            return base.GetKnownRequestHeader(index);
        }
        public override byte[] GetPreloadedEntityBody() { return _verb == "POST" ? _body : null; }
        /// <summary>
        /// The whole body is handed over up front, so ReadEntityBody never has to supply more.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
        public override void SendStatus(int statusCode, string statusDescription) { _status = statusCode; }
        public override void SendKnownResponseHeader(int index, string value) { _headers.Add(new KeyValuePair<string, string>(GetKnownResponseHeaderName(index), value)); }
        public override void SendUnknownResponseHeader(string name, string value) { _headers.Add(new KeyValuePair<string, string>(name, value)); }
        public override void SendResponseFromMemory(byte[] data, int length) { _out.Write(data, 0, length); }
        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var f = System.IO.File.OpenRead(filename))
            {
                f.Seek(offset, SeekOrigin.Begin);
                // A negative length means "to the end of the file"; for a 100-byte file at offset
                // 10, that is 90 bytes.
                byte[] buf = new byte[length < 0 ? f.Length - offset : length];
                int n = f.Read(buf, 0, buf.Length);
                _out.Write(buf, 0, n);
            }
        }
        /// <summary>
        /// Releases the wait in Host.Request.
        /// </summary>
        public override void EndOfRequest() { Done.Set(); }

        /// <summary>
        /// Built from whatever has been recorded so far, so it can be called without EndOfRequest.
        /// </summary>
        public Reply Reply()
        {
            var reply = new Reply { Status = _status, Bytes = _out.ToArray() };
            reply.Body = Encoding.UTF8.GetString(reply.Bytes);
            foreach (var h in _headers)
            {
                reply.Headers.Add(h.Key, h.Value);
                if (h.Key == "Location") reply.Location = h.Value;
                if (h.Key == "Set-Cookie")
                {
                    // Keeps only the name=value part before attributes and splits at the first
                    // '=': "Admin=loginEmail=x; path=/" gives name Admin and value "loginEmail=x".
                    // A later cookie with the same name overwrites an earlier one.
                    string pair = h.Value.Split(';')[0];
                    int eq = pair.IndexOf('=');
                    reply.Cookies[pair.Substring(0, eq)] = pair.Substring(eq + 1);
                }
            }
            return reply;
        }
    }
}
