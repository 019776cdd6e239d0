using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using FENVIVIA.CardRecognizer.Controller;
using FENVIVIA.CardRecognizer.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.CardRecognizer.Util;
using FENVIVIA.Common.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The card uploader against the stand-in server that test.sh starts: the controller as
    /// MainController makes it, its window and the upload pipeline.
    /// </summary>
    public class CardUploaderTests : IDisposable
    {
        /// <summary>The test thread goes back to no context for the tests that follow.</summary>
        public void Dispose() => SynchronizationContext.SetSynchronizationContext(null);

        public const string Plan = "3001", Paper = "4001";

        /// <summary>Logs the seed's user in once, as the site does before the program's calls.</summary>
        public static Dictionary<string, string> Login()
        {
            if (BaseServerProxy.authToken == "")
            {
                var req = (HttpWebRequest)WebRequest.Create("http://khd.area1.com/login?user=teacher");
                req.CookieContainer = new CookieContainer();
                using (req.GetResponse()) { }
                BaseServerProxy.authToken = req.CookieContainer.GetCookies(new Uri("http://khd.area1.com"))["AUTHTOKEN"].Value;
            }
            return new Dictionary<string, string> { { "AUTHTOKEN", BaseServerProxy.authToken } };
        }

        public static string Get(string url)
        {
            using (var wc = new WebClient())
            {
                wc.Headers.Add(HttpRequestHeader.Cookie, "AUTHTOKEN=" + BaseServerProxy.authToken);
                return wc.DownloadString(url);
            }
        }

        public static int StoredCardCount() =>
            (int)JObject.Parse(Get("http://khd.area1.com/khd-sb/ws/answersheetcloud/stuAsCount?examPlanId=" + Plan + "&paperId=" + Paper))["count"];

        public static string ScannerPage(string name)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "scanner"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs", "scanner", name);
        }

        /// <summary>The window thread's queue for the controller's awaits, run by WaitFor. (Mono posts
        /// WinForms' own context to the first thread that made a control, which may be another test's.)</summary>
        public class UiContext : SynchronizationContext
        {
            static readonly Queue<Action> queue = new Queue<Action>();
            public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue(() => d(state)); }

            /// <summary>Makes it the test thread's context while the controller makes its window.</summary>
            public static CardUploaderController Open(string param, string user)
            {
                WindowsFormsSynchronizationContext.AutoInstall = false;
                SetSynchronizationContext(new UiContext());
                try { return new CardUploaderController(param, user, Login()); }
                finally { WindowsFormsSynchronizationContext.AutoInstall = true; }
            }

            public static void Run()
            {
                while (true)
                {
                    Action a;
                    lock (queue) { if (queue.Count == 0) return; a = queue.Dequeue(); }
                    a();
                }
            }
        }

        /// <summary>Pumps the test thread (the window's thread) until done() or the timeout.</summary>
        public static bool WaitFor(Func<bool> done, int seconds = 60)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end) { UiContext.Run(); Application.DoEvents(); Thread.Sleep(50); }
            return done();
        }

        /// <summary>Stores the paper's template (TmplDto JSON) as the template builder saves it.</summary>
        public static void PostTemplate(JObject tmplContent)
        {
            using (var http = new System.Net.Http.HttpClient())
            {
                http.DefaultRequestHeaders.Add("Cookie", "AUTHTOKEN=" + Login()["AUTHTOKEN"]);
                var tmpl = new JObject { ["examPlanId"] = Plan, ["paperId"] = Paper, ["tmplContent"] = tmplContent.ToString(Newtonsoft.Json.Formatting.None) };
                http.PostAsync("http://khd.area1.com/khd-sb/ws/answersheetcloud/template",
                    new System.Net.Http.StringContent(tmpl.ToString(), System.Text.Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            }
        }

        /// <summary>The controller as MainController.ShowCardUploaderForm makes it, for the seed's paper.
        /// With a template the server does not pass it shows no window; the test opens it non-modally.</summary>
        public static CardUploaderController OpenUploader(bool keepTemplate = false)
        {
            if (!keepTemplate) PostTemplate(new JObject { ["pages"] = new JArray() });
            GlobalParams.StartGoOnZip = false;
            var param = new JObject { ["examPlanId"] = Plan, ["examPlanName"] = "Term Exam", ["subjectName"] = "Math", ["paperId"] = Paper };
            var user = new JObject { ["userId"] = "2001", ["orgId"] = "1001" };
            var c = UiContext.Open(param.ToString(), user.ToString());
            // The template check ends refused (its message) before the test opens the window itself.
            var verified = typeof(CardUploaderController).GetField("tmplVeryResult", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.True(WaitFor(() => (int)verified.GetValue(c) == 2, 20));
            c.View.Show();
            return c;
        }

        public static void Scan(CardUploaderController c, params string[] pages)
        {
            foreach (var p in pages) c.ScannerEvent_PageDone(null, new Bitmap(ScannerPage(p)));
        }

        /// <summary>A scanned page in colour (24 bpp), as a scanner not set to black and white gives it.</summary>
        public static Bitmap Colour(string page)
        {
            using (var src = new Bitmap(ScannerPage(page)))
            {
                var img = new Bitmap(src.Width / 4, src.Height / 4, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                using (var g = Graphics.FromImage(img)) g.DrawImage(src, 0, 0, img.Width, img.Height);
                return img;
            }
        }

        /// <summary>Closes the next dialog of type T that opens (the user's OK), until it is gone.</summary>
        public static void CloseWhenShown<T>(Action<T> seen = null, Func<T, bool> which = null) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            T shown = null;
            timer.Tick += (s, e) =>
            {
                var f = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && (which == null || which(x)));
                if (f == null) { if (shown != null) timer.Dispose(); return; }
                if (shown == null) seen?.Invoke(f);
                shown = f;
                f.Close();
            };
            timer.Start();
        }

        [Fact]
        public void UnverifiedTemplateOpensNoUploader()
        {
            GlobalParams.IsClientRecognize = false;
            GlobalParams.IsXphy = false;
            PostTemplate(new JObject { ["pages"] = new JArray() });
            var param = new JObject { ["examPlanId"] = Plan, ["subjectName"] = "Math", ["paperId"] = Paper };
            var c = UiContext.Open(param.ToString(), new JObject { ["userId"] = "2001", ["orgId"] = "1001" }.ToString());
            var verified = typeof(CardUploaderController).GetField("tmplVeryResult", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.True(WaitFor(() => (int)verified.GetValue(c) == 2, 20));
            WaitFor(() => false, 1);
            Assert.False(c.View.IsHandleCreated);
            c.Destroy();
        }

        [Fact]
        public void VerifiedTemplateShowsTheEnvironmentThenTheUploader()
        {
            GlobalParams.IsClientRecognize = false;
            GlobalParams.IsXphy = false;
            ClientRecognizeTests.PostBlankCardAndTemplate(complete: true);
            bool env = false, uploader = false;
            CloseWhenShown<FENVIVIA.CardRecognizer.UI.CheckEnvResultForm>(f => env = true);
            CloseWhenShown<FENVIVIA.CardRecognizer.UI.CardUploaderForm>(f => uploader = env);
            var param = new JObject { ["examPlanId"] = Plan, ["subjectName"] = "Math", ["paperId"] = Paper };
            var c = UiContext.Open(param.ToString(), new JObject { ["userId"] = "2001", ["orgId"] = "1001" }.ToString());
            Assert.True(WaitFor(() => uploader, 30));
        }

        [Fact]
        public void ColourFirstSheetIsRefusedAndWrongDpiIsCounted()
        {
            GlobalParams.IsClientRecognize = false;
            GlobalParams.IsXphy = false;
            var c = OpenUploader();
            c.ScannerEvent_PageDone(null, Colour("card-1A.png"));
            Assert.Equal(0, c.Model.ScannedCount);
            Assert.Empty(c.Model.LocalPathList);

            // TwainHelper raises PageDPIError for every second page of the wrong resolution.
            bool shown = false;
            CloseWhenShown<FENVIVIA.CardRecognizer.UI.DpiMessageBox>(f => shown = true);
            c.ScannerEvent_PageDPIError(null, null);
            Assert.True(shown);
            Assert.Equal(1, c.Model.DpiScannedCount);
            c.View.Close();
        }

        [Fact]
        public void UploadZipsThePairsAndStoresTheirRecords()
        {
            GlobalParams.IsClientRecognize = false;
            GlobalParams.IsXphy = false;
            var c = OpenUploader();
            var saved = new List<ZipInfo>();
            c.UploadFileService.UploadFileStatus.UploadSuccess += (s, zips) => saved.AddRange(zips);
            int before = StoredCardCount();

            // Three sheets as ScannerEvent_PageDone hands them on (TIFF pages named by sheet and side).
            var enc = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders().First(i => i.MimeType == "image/tiff");
            for (int i = 1; i <= 6; i++)
            {
                string path = Path.Combine(c.TempDir, "7_20260101000000_" + (i + 1) / 2 + (i % 2 == 1 ? "A" : "B") + ".tif");
                using (var img = Colour(i % 2 == 1 ? "card-1A.png" : "card-1B.png")) img.Save(path, enc, null);
                c.Model.LocalPathList.Add(path);
                c.Model.ScannedCount++;
                c.UploadFileService.EnterQueue(path);
            }

            c.Upload();
            // The status turns to Successed before the success step hands the zip on (UploadSuccess).
            Assert.True(WaitFor(() => c.Model.Status == UploadStatus.Successed && saved.Count > 0));
            Assert.Single(saved);
            Assert.Equal(6, saved[0].Count);
            Assert.Equal(3, c.UploadFileService.UploadFileStatus.UploadSuccessHalfTotal);
            // The server keeps the zip with the six pages and the record with three cards.
            Assert.True(WaitFor(() => StoredCardCount() == before + 3, 10));
            c.View.Close();
        }

        /// <summary>The step after the one under test: keeps what it is handed.</summary>
        class Taker : IStep
        {
            public readonly List<UploadTask> Tasks = new List<UploadTask>();
            public void Add(object obj) { lock (Tasks) Tasks.Add((UploadTask)obj); }
            public void ConnectTo(IStep nextStep) { }
            public void Reset() { }
            public void Restart() { }
            public void Destroy() { }
            public void ReduceOne() { }
        }

        [Fact]
        public void ZipStepPairsFrontsWithTheirBacksAndBatchesTwentyPages()
        {
            GlobalParams.IsClientRecognize = false;
            GlobalParams.StartGoOnZip = true;
            var dir = Path.Combine(Path.GetTempPath(), "zipstep-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Func<string, string> page = name => { var f = Path.Combine(dir, "9_1_" + name + ".tif"); File.WriteAllText(f, name); return f; };
            IStep zip = new ZipStep(new UploadFileStatus(), null);
            var next = new Taker();
            zip.ConnectTo(next);

            zip.Add(page("0B"));                       // a back without its front: dropped
            for (int i = 1; i <= 10; i++) { zip.Add(page(i + "A")); zip.Add(page(i + "B")); }
            zip.Add(page("11A")); zip.Add(page("12B")); // front and back of different sheets: dropped
            zip.Add(page("13A")); zip.Add(page("13B"));

            Assert.True(WaitFor(() => next.Tasks.Count == 2, 20));
            GlobalParams.StartGoOnZip = false;
            zip.Destroy();
            var entries = next.Tasks.Select(t => new ICSharpCode.SharpZipLib.Zip.ZipFile(t.ZipFilePath).Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>()
                .Select(e => e.Name.Replace("9_1_", "").Replace(".tif", "")).ToList()).ToList();
            Assert.Equal(Enumerable.Range(1, 10).SelectMany(i => new[] { i + "A", i + "B" }), entries[0]);
            Assert.Equal(new[] { "13A", "13B" }, entries[1]);
            Assert.Equal(new[] { 20, 2 }, next.Tasks.Select(t => t.FileCount));
        }

        /// <summary>The server refusing the first uploads (each refusal an exception, as a failed request gives).</summary>
        class RefusingServer : ServerProxy
        {
            public int Calls, Refuse;
            public override string UploadFile(string taskId, string path, Action<long, long?> processCallBack, CancellationTokenSource cancel)
            {
                if (Interlocked.Increment(ref Calls) <= Refuse) throw new WebException("refused");
                return "/stored/" + Path.GetFileName(path);
            }
        }

        [Fact]
        public void UploadingStepRetriesAFaultedTaskUntilItSucceeds()
        {
            GlobalParams.IsClientRecognize = false;
            // Three tries fail and fault the task; the step starts it again and the fifth try succeeds.
            var server = new RefusingServer { Refuse = 4 };
            IStep uploading = new UploadingStep(new UploadFileStatus(), server);
            var next = new Taker();
            uploading.ConnectTo(next);
            uploading.Add(new UploadTask("/tmp/card.zip", 2));

            Assert.True(WaitFor(() => next.Tasks.Count == 1, 20));
            Assert.Equal(5, server.Calls);
            Assert.Equal(UploadTaskStatus.Success, next.Tasks[0].Status);
            Assert.Equal("/stored/card.zip", next.Tasks[0].ServerZipPath);
            uploading.Destroy();
        }
    }
}
