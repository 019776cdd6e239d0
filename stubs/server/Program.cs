// Stand-in for the exam cloud servers (HOSTS.md item 1): every SERVER_DOMAIN* host and the
// UPDATE_VERSION_FILE_URL host of the client's App.config, served by one HttpListener on port 80 for
// all host names (routing is by path only; the hosts differ only in their path prefixes).
//
//   mono StubServer.exe <dataDir> [--version X] [--refuse-uploads N] [--seed seed.json]
//                       [--installer Installer.exe] [--recognizer AscClientRecognize.exe]
//                       [--recognizer-version X] [--port 80]
//
// The data folder holds db.json (seeded from seed.json on first run), the posted blobs under blobs/
// and requests.log (one line per request: method, host, path, AUTHTOKEN cookie present, status).
// Paths that answer without a login: the start page, /login and /rz-pt/login, the version file
// (.../version.xml), the installer (.../FENVIVIA-Setup-<version>.exe, the stubs/installer build
// output), and the local recognizer offer:
//   GET /recognizer/offer.json            -> {"version": "<file version or --recognizer-version>",
//                                             "file": "AscClientRecognize.exe"}
//   GET /recognizer/AscClientRecognize.exe -> the stubs/AscClientRecognize build output
// Every other path answers 401 without a valid AUTHTOKEN cookie. Login: the start page without a
// valid cookie redirects to <host>/rz-pt/login?user=<seed login>&back=<page>, which sets AUTHTOKEN for
// the whole area (Domain=.area1.com) and goes back through http://<seed apiHost>.<area>/khd-sb/ws/
// answersheetcloud/session, so that the browser makes one SERVER_DOMAIN request with the cookie (the
// request on which MainForm takes the token); the seed's apiHost names SERVER_DOMAIN's host.
// Routes live in Routes.*.cs, each file a part of Server with Map* methods called by reflection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 1 || args[0].StartsWith("--"))
            {
                Console.Error.WriteLine("usage: StubServer.exe <dataDir> [--version X] [--refuse-uploads N] [--seed F] [--installer F] [--recognizer F] [--recognizer-version X] [--port N]");
                return 2;
            }
            string exeDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string stubs = Path.GetFullPath(Path.Combine(exeDir, "..", "..", ".."));
            var opt = new Dictionary<string, string>();
            for (int i = 1; i + 1 < args.Length; i += 2) opt[args[i].TrimStart('-')] = args[i + 1];
            string Opt(string k, string d) => opt.TryGetValue(k, out var v) ? v : d;

            var server = new Server(new Store(args[0], Opt("seed", Path.Combine(exeDir, "seed.json"))))
            {
                VersionOverride = Opt("version", null),
                RefuseUploads = int.Parse(Opt("refuse-uploads", "0")),
                InstallerPath = Opt("installer", Path.Combine(stubs, "installer", "bin", "Debug", "Installer.exe")),
                RecognizerPath = Opt("recognizer", Path.Combine(stubs, "AscClientRecognize", "bin", "Debug", "AscClientRecognize.exe")),
                RecognizerVersion = Opt("recognizer-version", null),
            };
            server.Run("http://+:" + Opt("port", "80") + "/");
            return 0;
        }
    }

    /// <summary>One request: parsed path and query, body, and the answer being built.</summary>
    internal class Ctx
    {
        public HttpListenerRequest Req;
        public string Path;
        public Dictionary<string, string> Query = new Dictionary<string, string>();
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8";
        public byte[] Out = new byte[0];
        public string Location;
        public List<string> SetCookies = new List<string>();
        private byte[] body;

        public Ctx(HttpListenerRequest req)
        {
            Req = req;
            string raw = req.RawUrl;
            if (raw.StartsWith("http://") || raw.StartsWith("https://")) raw = new Uri(raw).PathAndQuery;
            if (raw.Any(ch => ch > 127 && ch < 256)) raw = Encoding.UTF8.GetString(Encoding.GetEncoding(28591).GetBytes(raw));
            int q = raw.IndexOf('?');
            Path = Regex.Replace(Uri.UnescapeDataString(q < 0 ? raw : raw.Substring(0, q)), "/{2,}", "/");
            if (q >= 0)
                foreach (var pair in raw.Substring(q + 1).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    string k = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                    if (k.Length > 0) Query[k] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
        }

        public string Host => (Req.Headers["Host"] ?? "").Split(':')[0];
        public string Q(string key) => Query.TryGetValue(key, out var v) ? v : null;
        public string Cookie(string name) => Req.Cookies[name]?.Value;
        public byte[] Body
        {
            get
            {
                if (body == null)
                    using (var ms = new MemoryStream()) { Req.InputStream.CopyTo(ms); body = ms.ToArray(); }
                return body;
            }
        }
        public string BodyText => Encoding.UTF8.GetString(Body);
        public JToken BodyJson => JToken.Parse(BodyText);

        public void Text(string s, string type = "text/plain; charset=utf-8") { Out = Encoding.UTF8.GetBytes(s ?? ""); ContentType = type; }
        public void Json(JToken t) => Text(t == null ? "" : t.ToString(Formatting.None), "application/json; charset=utf-8");
        public void Bytes(byte[] b, string type) { Out = b; ContentType = type; }
        public void Fail(int status, string message) { Status = status; Text(message); }
        public void Redirect(string url) { Status = 302; Location = url; Text(""); }
    }

    internal partial class Server
    {
        private class Route { public string Method; public Regex Re; public Action<Ctx, Match> Handler; public bool Public; }

        private readonly List<Route> routes = new List<Route>();
        private readonly Store S;
        private readonly object logGate = new object();
        public string VersionOverride, InstallerPath, RecognizerPath, RecognizerVersion;
        public int RefuseUploads;

        public Server(Store store)
        {
            S = store;
            foreach (var m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                         .Where(m => m.Name.StartsWith("Map") && m.GetParameters().Length == 0).OrderBy(m => m.Name))
                m.Invoke(this, null);
        }

        /// <summary>Registers a route. The pattern matches the end of the path after any prefix
        /// (the configured hosts may carry a path of their own); a trailing slash is optional.</summary>
        private void Map(string method, string pattern, Action<Ctx, Match> handler, bool isPublic = false)
        {
            routes.Add(new Route { Method = method, Re = new Regex("(?:^|/)" + pattern + "/?$"), Handler = handler, Public = isPublic });
        }

        public void Run(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Log("listening on " + prefix + ", data in " + S.Dir);
            while (true)
            {
                var context = listener.GetContext();
                Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var c = new Ctx(context.Request);
            string token = c.Cookie("AUTHTOKEN");
            try
            {
                var route = routes.Select(r => new { r, m = r.Re.Match(c.Path) })
                    .FirstOrDefault(x => x.m.Success && x.r.Method == c.Req.HttpMethod);
                if (route == null)
                    c.Fail(404, "no such path: " + c.Path);
                else if (!route.r.Public && !ValidToken(token))
                    c.Fail(401, "unauthorized");
                else
                    route.r.Handler(c, route.m);
            }
            catch (Exception e)
            {
                c.Fail(500, e.ToString());
            }
            Log(string.Format("{0} {1} {2} AUTHTOKEN={3} -> {4}", c.Req.HttpMethod, c.Host, c.Req.RawUrl,
                string.IsNullOrEmpty(token) ? "no" : "yes", c.Status));
            try
            {
                var res = context.Response;
                res.StatusCode = c.Status;
                res.ContentType = c.ContentType;
                if (c.Location != null) res.RedirectLocation = c.Location;
                foreach (var sc in c.SetCookies) res.Headers.Add("Set-Cookie", sc);
                res.ContentLength64 = c.Out.Length;
                res.OutputStream.Write(c.Out, 0, c.Out.Length);
                res.Close();
            }
            catch (Exception e)
            {
                Log("answer failed: " + e.Message);
            }
        }

        private bool ValidToken(string token) =>
            !string.IsNullOrEmpty(token) && S.Read(db => db["tokens"]?[token] != null);

        private void Log(string line)
        {
            line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + line;
            lock (logGate)
            {
                Console.WriteLine(line);
                File.AppendAllText(System.IO.Path.Combine(S.Dir, "requests.log"), line + Environment.NewLine);
            }
        }

        /// <summary>The seed's user as the site's userInfo argument (UserInfoModel).</summary>
        private JObject UserInfo() => S.Read(db => new JObject { ["userId"] = S.Seed["user"]["userId"], ["orgId"] = S.Seed["org"]["orgId"] });
    }
}
