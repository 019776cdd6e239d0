// Stand-in for the local recognizer service AscClientRecognize.exe (a packed service that the app's
// Program starts from the working folder and kills by process name). HTTP on 127.0.0.1:5000:
//   GET  /             200 (ServerProxy.CheckRecognizeExe)
//   POST /template     keeps the posted template (RecognizeTemplatePostBody, or a bare TmplDto)
//   POST /recognition?cardpath=&cardpapers=a,b&type=[&indexs=i,j]   (body: optional CustomAffineModel)
//        answers {file name: SingleRecognizeResult} worked out from the images and the kept template
//        by counting dark pixels in the template's boxes. No real recognition engine: the exam
//        number is always left to the client (E_2001), which reads the barcode itself.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AscClientRecognize
{
    static class Program
    {
        static volatile Tmpl template;
        static readonly Dictionary<string, Gray> blanks = new Dictionary<string, Gray>();

        static int Main()
        {
            if (RunUnderOwnName()) return 0;
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:5000/");
            try
            {
                listener.Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("AscClientRecognize: cannot listen on 127.0.0.1:5000: " + e.Message);
                return 1;
            }
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        [DllImport("libc", SetLastError = true)] static extern int chmod(string path, int mode);

        /// <summary>
        /// Under Mono other processes name this one after the runtime's file (mono-sgen; the app
        /// that started it even sees the runtime's full path), so the app's KillRecognizeExe, which
        /// looks for the name "ascclientrecognize", would never find it. Like the real packed exe,
        /// the service must carry its own name and not be the app's own child: this process starts
        /// the service under a copy of the runtime named AscClientRecognize and ends. Nothing is
        /// done on Windows or when already so named. True when the service was handed on.
        /// </summary>
        static bool RunUnderOwnName()
        {
            if (Type.GetType("Mono.Runtime") == null || Environment.OSVersion.Platform != PlatformID.Unix) return false;
            try
            {
                string runtime = Process.GetCurrentProcess().MainModule.FileName;
                if (Path.GetFileName(runtime) == "AscClientRecognize") return false;
                string dir = Path.Combine(Path.GetTempPath(), "AscClientRecognize-runtime");
                string named = Path.Combine(dir, "AscClientRecognize");
                if (!File.Exists(named) || new FileInfo(named).Length != new FileInfo(runtime).Length)
                {
                    Directory.CreateDirectory(dir);
                    string tmp = named + "." + Process.GetCurrentProcess().Id;
                    File.Copy(runtime, tmp, true);
                    chmod(tmp, Convert.ToInt32("755", 8));
                    if (File.Exists(named)) File.Delete(named);
                    File.Move(tmp, named);
                }
                // The app names this exe with a Windows separator; the folder must be plain for
                // Newtonsoft.Json to be found beside it.
                string exe = Assembly.GetEntryAssembly().Location.Replace('\\', '/');
                Process.Start(new ProcessStartInfo(named, "\"" + exe + "\"") { UseShellExecute = false });
                return true;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("AscClientRecognize: could not take its own name: " + e.Message);
                return false;
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            string answer;
            try
            {
                string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                if (ctx.Request.HttpMethod == "GET" && path == "")
                    answer = "AscClientRecognize";
                else if (ctx.Request.HttpMethod == "POST" && path == "/template")
                    answer = KeepTemplate(body);
                else if (ctx.Request.HttpMethod == "POST" && path == "/recognition")
                    answer = Recognition(Query(ctx.Request.RawUrl), body);
                else
                {
                    status = 404;
                    answer = "not found";
                }
            }
            catch (Exception e)
            {
                status = e is ArgumentException || e is JsonException ? 400 : 500;
                answer = e.Message;
            }
            Console.Error.WriteLine("AscClientRecognize: " + ctx.Request.HttpMethod + " " + ctx.Request.RawUrl + " -> " + status);
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = status == 200 ? "application/json; charset=utf-8" : "text/plain; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Query values taken from the raw URL: the client sends paths unescaped, so '+' stays '+'.</summary>
        static Dictionary<string, string> Query(string rawUrl)
        {
            var q = new Dictionary<string, string>();
            int i = rawUrl.IndexOf('?');
            if (i < 0) return q;
            foreach (string part in rawUrl.Substring(i + 1).Split('&'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0) q[part.Substring(0, eq)] = Uri.UnescapeDataString(part.Substring(eq + 1));
            }
            return q;
        }

        static string KeepTemplate(string body)
        {
            JObject o = JObject.Parse(body);
            JToken infos = o["template_infos"];
            Tmpl t = (infos ?? o).ToObject<Tmpl>() ?? new Tmpl();
            if (t.Pages == null) t.Pages = new List<Page>();
            t.Pages.RemoveAll(pg => pg == null);
            t.Papers = o["template_papers"]?.ToObject<List<string>>() ?? new List<string>();
            template = t;
            return JsonConvert.SerializeObject(new { status = "SUCCESS", pages = t.Pages.Count, papers = t.Papers.Count });
        }

        static string Recognition(Dictionary<string, string> q, string body)
        {
            string dir, papers;
            if (!q.TryGetValue("cardpath", out dir) || !q.TryGetValue("cardpapers", out papers))
                throw new ArgumentException("cardpath and cardpapers are required");
            string[] names = papers.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var images = names.Select(n => Gray.Load(Locate(dir, n))).ToArray();
            Tmpl t = template ?? new Tmpl();
            List<Page> pages = t.Pages.OrderBy(pg => pg.PageNo).ToList();

            int[] pageNos = new int[names.Length];
            string indexs;
            bool given = q.TryGetValue("indexs", out indexs) && !string.IsNullOrEmpty(indexs);
            if (given)
            {
                string[] ix = indexs.Split(',');
                if (ix.Length != names.Length) throw new ArgumentException("indexs must name one page per card");
                for (int i = 0; i < names.Length; i++) pageNos[i] = int.Parse(ix[i].Trim());
            }
            else
            {
                // The files are consecutive pages in their order; the run of template pages whose
                // positioning marks are found best on them is taken (the first on a tie).
                int bestStart = 0, bestScore = -1;
                for (int s = 0; s == 0 || s + names.Length <= pages.Count; s += names.Length)
                {
                    int score = 0;
                    for (int i = 0; i < names.Length && s + i < pages.Count; i++)
                        score += Recognizer.Locate(images[i], pages[s + i], null).Found;
                    if (score > bestScore) { bestScore = score; bestStart = s; }
                }
                for (int i = 0; i < names.Length; i++)
                    pageNos[i] = bestStart + i < pages.Count ? pages[bestStart + i].PageNo : bestStart + i;
            }

            CustomAffine custom = string.IsNullOrWhiteSpace(body) ? null : JsonConvert.DeserializeObject<CustomAffine>(body);
            var result = new Dictionary<string, object>();
            for (int i = 0; i < names.Length; i++)
            {
                int pi = pages.FindIndex(pg => pg.PageNo == pageNos[i]);
                Page page = pi < 0 ? null : pages[pi];
                Gray blank = pi < 0 ? null : Blank(t, t.Pages.IndexOf(page));
                CustomPage manual = custom?.CustomAffineItem?.Find(c => c != null && c.PageNo == pageNos[i]);
                result[names[i]] = Recognizer.Page(images[i], blank, page, pageNos[i], given, manual);
            }
            return JsonConvert.SerializeObject(result);
        }

        /// <summary>cardpath + name; the client's folder may carry Windows separators.</summary>
        static string Locate(string dir, string name)
        {
            string path = Path.Combine(dir, name);
            if (!File.Exists(path)) path = Path.Combine(dir.Replace('\\', '/'), name);
            if (!File.Exists(path)) throw new FileNotFoundException("card image not found: " + path);
            return path;
        }

        /// <summary>The blank card of a template page (same index in template_papers), read once; null when none.</summary>
        static Gray Blank(Tmpl t, int index)
        {
            if (index < 0 || index >= t.Papers.Count || string.IsNullOrEmpty(t.Papers[index])) return null;
            string path = t.Papers[index].Replace('\\', '/');
            lock (blanks)
            {
                Gray g;
                if (!blanks.TryGetValue(path, out g))
                {
                    try { g = File.Exists(path) ? Gray.Load(path) : null; } catch (Exception) { g = null; }
                    blanks[path] = g;
                }
                return g;
            }
        }
    }
}
