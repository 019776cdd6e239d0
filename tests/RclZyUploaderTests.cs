/*
 * Drives the daily practice and homework uploader windows end to end from xUnit. A class fixture
 * starts one STA thread with a message loop, and every window is created, read and clicked only
 * through Invoke or BeginInvoke on that thread's control, held in the static ui field. Each test
 * deletes the saved upload config, logs in to refresh the shared static token, runs the controller
 * constructor on that thread and waits for the new visible form. Pages come from PNGs copied into
 * a temporary folder named by FENVIVIA_SCAN_DIR and read by picking the folder source in the TWAIN
 * dialog. Finished uploads are collected through UploadSuccess events.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using FENVIVIA.CardRecognizer.Controller;
using FENVIVIA.CardRecognizer.UI;
using FENVIVIA.CardRecognizer.Util;
using FENVIVIA.Common.Http;
using FENVIVIA.Common.Twain;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The daily practice (Rcl) and homework (Zy) uploaders: each window opened as MainController
    /// opens it (the controller's constructor, modal, on the program's window thread), pages scanned with the
    /// folder scanner, uploads to the stand-in server that test.sh starts.
    /// </summary>
    public class RclZyUploaderTests : IClassFixture<RclZyUploaderTests.UiThread>
    {
        /// <summary>
        /// rclId 5001 reappears as the "rcl/5001/" prefix that the Rcl tests expect on every server
        /// path.
        /// </summary>
        const string RclParam = "{\"rclId\":\"5001\",\"rclName\":\"Daily Practice 1\",\"courseId\":\"11\",\"courseName\":\"Math\",\"userId\":\"2001\",\"userName\":\"Teacher Wang\"}";
        /// <summary>
        /// homeworkId comes before zyId in the expected server path, "zy/6101/6001/".
        /// </summary>
        const string ZyParam = "{\"zyId\":\"6001\",\"homeworkId\":\"6101\",\"zyName\":\"Homework 1\",\"courseId\":\"11\",\"courseName\":\"Math\",\"userId\":\"2001\",\"userName\":\"Teacher Wang\"}";

        /// <summary>The program's window thread (MainForm's in the program): the site's calls run on it.</summary>
        public class UiThread : IDisposable
        {
            public readonly Control Ui;

            public UiThread()
            {
                var ready = new ManualResetEvent(false);
                Control c = null;
                // The control and its handle are made before ready is set, so no Invoke on Ui can
                // come before a handle exists. Application.Run keeps the loop alive until
                // ExitThread, and IsBackground lets the process end even if Dispose never runs.
                var t = new Thread(() => { c = new Control(); c.CreateControl(); ready.Set(); Application.Run(); }) { IsBackground = true };
                // WinForms windows and their modal dialogs need a single-threaded apartment.
                t.SetApartmentState(ApartmentState.STA);
                t.Start();
                ready.WaitOne();
                Ui = c;
            }

            /// <summary>
            /// ExitThread must run on the loop thread itself to end its Application.Run.
            /// </summary>
            public void Dispose() => Ui.Invoke(new Action(Application.ExitThread));
        }

        /// <summary>
        /// Static, so the static helpers and UiContext can reach it. Each test constructor stores
        /// the control of the class's one shared fixture.
        /// </summary>
        static Control ui;

        public RclZyUploaderTests(UiThread t) { ui = t.Ui; }

        /// <summary>Posts to the window thread: what the scanner session takes as its context when the scan starts
        /// (Mono's WindowsFormsSynchronizationContext posts to the thread that made the process's first control).</summary>
        class UiContext : SynchronizationContext
        {
            /// <summary>
            /// Post queues the callback without waiting, while Send blocks the caller until the
            /// loop thread has run it.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => ui.BeginInvoke(d, state);
            public override void Send(SendOrPostCallback d, object state) => ui.Invoke(d, state);
        }

        /// <summary>Logs the seed's user in, as the site does before its calls; cookie containers made for an
        /// earlier token are dropped.</summary>
        static Dictionary<string, string> Login()
        {
            var req = (HttpWebRequest)WebRequest.Create("http://khd.area1.com/login?user=teacher");
            req.CookieContainer = new CookieContainer();
            // Only the cookies matter, so the response is disposed at once. GetResponse throws on
            // an error status, which fails the test here.
            using (req.GetResponse()) { }
            BaseServerProxy.authToken = req.CookieContainer.GetCookies(new Uri("http://khd.area1.com"))["AUTHTOKEN"].Value;
            // Containers cached per domain still hold the old token. Clearing them makes later
            // requests build new ones from authToken.
            BaseServerProxy.CookiesDic.Clear();
            return new Dictionary<string, string> { { "AUTHTOKEN", BaseServerProxy.authToken } };
        }

        static bool WaitFor(Func<bool> done, int seconds = 60)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done() && DateTime.Now < end) Thread.Sleep(100);
            // Done is checked once more after the loop, so a condition that turns true right at
            // the deadline still counts. With the default of 60 seconds the loop polls about 600
            // times.
            return done();
        }

        /// <summary>
        /// Invoke blocks until f has run on the loop thread and returns its result as object, hence
        /// the cast.
        /// </summary>
        static T On<T>(Func<T> f) => (T)ui.Invoke(f);
        static void On(Action a) => ui.Invoke(a);
        /// <summary>
        /// Searches all nested children. Indexing [0] throws when no control has that name.
        /// </summary>
        static T Find<T>(Form f, string name) where T : Control => (T)f.Controls.Find(name, true)[0];
        static F Shown<F>(Func<F, bool> which = null) where F : Form
        {
            F f = null;
            // Gives null when no matching visible form appears within 30 seconds.
            WaitFor(() => (f = Application.OpenForms.OfType<F>().FirstOrDefault(x => x.Visible && (which == null || which(x)))) != null, 30);
            return f;
        }

        /// <summary>Opens the window as MainController does: the constructor shows it and returns when it closes.</summary>
        static F Open<F>(Func<Dictionary<string, string>, object> newController, out ManualResetEvent closed) where F : Form
        {
            // Windows that failed tests left open (on this window thread or their own) are closed first.
            foreach (var x in Application.OpenForms.Cast<Form>().Where(x => x.Visible).ToList()) x.BeginInvoke(new Action(x.Close));
            var cookies = Login();
            // An out parameter cannot be captured by a lambda, so the local done carries the same
            // event.
            var done = closed = new ManualResetEvent(false);
            // Forms already open are recorded so that Shown returns only the form this call
            // creates.
            var before = Application.OpenForms.OfType<F>().ToList();
            // BeginInvoke, because the constructor shows the form modally and returns only when it
            // closes, so Invoke would block here. done is therefore set once the window has
            // closed.
            ui.BeginInvoke(new Action(() => { newController(cookies); done.Set(); }));
            return Shown<F>(x => !before.Contains(x));
        }

        static void Close(Form f, ManualResetEvent closed)
        {
            On(() => f.Close());
            // Waits up to 30 seconds for the modal constructor to return.
            Assert.True(closed.WaitOne(30000));
        }

        /// <summary>The scan button, the user's pick of "Folder scanner", and the pages of the folder.</summary>
        static void Scan(Form f, params string[] pages)
        {
            // A random folder name keeps the pages of one scan apart from those of any other.
            var dir = Path.Combine(Path.GetTempPath(), "rclzy-scan-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "stubs", "scanner"))) root = root.Parent;
            for (int i = 0; i < pages.Length; i++)
                File.Copy(Path.Combine(root.FullName, "stubs", "scanner", "card-1" + pages[i] + ".png"), Path.Combine(dir, "p" + i.ToString("00") + ".png"));
            Environment.SetEnvironmentVariable("FENVIVIA_SCAN_DIR", dir);
            var btnScan = Find<Button>(f, "btnScan");
            // A click before the window can take one is lost.
            Assert.True(WaitFor(() => On(() => btnScan.CanSelect)));
            // The context is set on the loop thread in the same callback as the click, so the scan
            // session takes UiContext as its context when it starts.
            ui.BeginInvoke(new Action(() => { SynchronizationContext.SetSynchronizationContext(new UiContext()); btnScan.PerformClick(); }));
            var dialog = Shown<TwainSourceSelectionForm>();
            Answer(dialog, d =>
            {
                var list = d.Controls.OfType<ListBox>().First();
                // IndexOf gives -1 when the name is absent, which leaves nothing selected.
                list.SelectedIndex = list.Items.IndexOf("Folder scanner");
                return (Button)d.AcceptButton;
            });
            // A re-enabled scan button marks the end of the scan. Only then is the folder deleted,
            // since its pages are read until that point.
            Assert.True(WaitFor(() => On(() => btnScan.Enabled)));
            Directory.Delete(dir, true);
        }

        /// <summary>Clicks a dialog's button until the dialog has gone (a click while it is still being shown is lost).</summary>
        static void Answer(Form dialog, Func<Form, Button> button) =>
            Assert.True(WaitFor(() => On(() => { if (dialog.Visible) button(dialog).PerformClick(); return !dialog.Visible; })));

        static void Click(Form f, string button) => On(() => Find<Button>(f, button).PerformClick());

        /// <summary>
        /// Nodes are counted from the bottom: with three sheets, sheetNo 1 selects Nodes[2] and
        /// sheetNo 3 selects Nodes[0], the top node.
        /// </summary>
        static void SelectSheet(Form f, TreeView tree, int sheetNo) => On(() => tree.SelectedNode = tree.Nodes[tree.Nodes.Count - sheetNo]);

        /// <summary>No unfinished upload of an earlier test is offered.</summary>
        static void ForgetLastUpload() => File.Delete(Path.Combine(Path.GetTempPath(), "stuCardUploadConfig.json"));

        static List<ZipInfo> Uploaded(UploadFileStatus status)
        {
            var zips = new List<ZipInfo>();
            // The lock is there because UploadSuccess may be raised off the test thread. Subscribe
            // before the upload starts, or early zips are missed.
            status.UploadSuccess += (s, z) => { lock (zips) zips.AddRange(z); };
            return zips;
        }

        [Fact]
        public void RclFourPagesGoUpAsTwoZipsOfTwo()
        {
            ForgetLastUpload();
            var f = Open<RclCardUploaderForm>(ck => new RclCardUploaderController(RclParam, ck), out var closed);
            var c = f.Controller;
            var zips = Uploaded(c.UploadFileService.UploadFileStatus);

            Scan(f, "A", "B", "A", "B");
            // Four pages, A and B alternating, make two sheets.
            Assert.Equal(2, On(() => f.treeView.Nodes.Count));
            SelectSheet(f, f.treeView, 1);
            Assert.EndsWith("_1A.png", c.Model.FrontImagePath);
            Assert.EndsWith("_1B.png", c.Model.BackImagePath);
            Assert.True(On(() => f.picBoxLeft.Image != null && f.picBoxRight.Image != null));
            Assert.Equal("已扫描张数: 2", On(() => Find<Label>(f, "lblScannedCount").Text));

            Click(f, "btnUpload");
            Assert.True(WaitFor(() => zips.Count == 2));
            Assert.All(zips, z => { Assert.StartsWith("rcl/5001/", z.ServerPath); Assert.Equal(2, z.Count); });
            // The last seven characters, such as "_1A.zip", name the sheet. They are sorted
            // because the zips may finish in either order.
            Assert.Equal(new[] { "_1A.zip", "_2A.zip" }, zips.Select(z => z.ServerPath.Substring(z.ServerPath.Length - 7)).OrderBy(s => s));
            Assert.True(WaitFor(() => On(() => Find<Label>(f, "lblUploadSuccess").Text) == "已上传: 2张", 10));
            Close(f, closed);
        }

        [Fact]
        public void ZyTwelvePagesGoUpAsZipsOfTenAndTwo()
        {
            ForgetLastUpload();
            var f = Open<ZyCardUploaderForm>(ck => new ZyCardUploaderController(ZyParam, ck), out var closed);
            var zips = Uploaded(f.Controller.UploadFileService.UploadFileStatus);

            // Twelve pages make six sheets. With zips of at most ten pages, the pages split into
            // 10 and 2.
            Scan(f, Enumerable.Range(0, 12).Select(i => i % 2 == 0 ? "A" : "B").ToArray());
            Assert.Equal(6, On(() => f.treeView.Nodes.Count));
            Click(f, "btnUpload");
            Assert.True(WaitFor(() => zips.Count == 2));
            Assert.All(zips, z => Assert.StartsWith("zy/6101/6001/", z.ServerPath));
            Assert.Equal(new[] { 2, 10 }, zips.Select(z => z.Count).OrderBy(n => n));
            Close(f, closed);
        }

        [Fact]
        public void DeletedSheetIsNotUploaded()
        {
            ForgetLastUpload();
            var f = Open<RclCardUploaderForm>(ck => new RclCardUploaderController(RclParam, ck), out var closed);
            var c = f.Controller;
            var zips = Uploaded(c.UploadFileService.UploadFileStatus);

            Scan(f, "A", "B", "A", "B");
            SelectSheet(f, f.treeView, 1);
            Click(f, "btnDelete");
            Assert.Equal(1, On(() => f.treeView.Nodes.Count));
            Assert.True(On(() => f.picBoxLeft.Image == null));

            Click(f, "btnUpload");
            Assert.True(WaitFor(() => zips.Count == 1));
            // The kept sheet goes up under its own number, 2.
            Assert.EndsWith("_2A.zip", zips[0].ServerPath);
            // Only the kept sheet's two pages were handed to the upload.
            Assert.Equal(2, c.UploadFileService.UploadFileStatus.BeforeZipTotal);
            Close(f, closed);
        }

        [Fact]
        public void UnfinishedUploadIsOfferedAndFinishedOnReopen()
        {
            ForgetLastUpload();
            var f = Open<RclCardUploaderForm>(ck => new RclCardUploaderController(RclParam, ck), out var closed);
            var c = f.Controller;
            Scan(f, "A", "B", "A", "B");
            // The session runs out in the middle of the upload: the server refuses the zips, and the user closes.
            var domain = ConfigurationManager.AppSettings["COOKIE_DOMAIN_RCL_DTKSC"];
            // An empty container for the Rcl cookie domain takes the place of the logged-in
            // cookies, so the upload requests go without the token.
            BaseServerProxy.CookiesDic[domain] = new CookieContainer();
            Click(f, "btnUpload");
            Assert.True(WaitFor(() => c.UploadFileService.UploadFileStatus.Error));
            string zipDir = c.TempDir + "_zip";
            // The two refused zips stay in TempDir plus "_zip", which is where the reopened window
            // finds them.
            Assert.Equal(2, Directory.GetFiles(zipDir, "*.zip").Length);
            Close(f, closed);

            var reopened = new ManualResetEvent(false);
            // reopened stands in the place of closed for the second window. The constructor offers
            // the unfinished upload in a message box before its form appears.
            ui.BeginInvoke(new Action(() => { new RclCardUploaderController(RclParam, new Dictionary<string, string> { { "AUTHTOKEN", BaseServerProxy.authToken } }); reopened.Set(); }));
            var offer = Shown<Form>(x => x.GetType().Name.Contains("MessageBox"));
            Assert.NotNull(offer);
            // Removing the empty container lets requests carry the token again before Yes is
            // clicked.
            BaseServerProxy.CookiesDic.Remove(domain);
            // The Yes button may carry an ampersand mnemonic, so it is removed before comparing.
            Answer(offer, d => d.Controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Yes"));
            var f2 = Shown<RclCardUploaderForm>(x => x != f);
            // Four means all pages of both zips were uploaded.
            Assert.True(WaitFor(() => f2.Controller.UploadFileService.UploadFileStatus.UploadSuccessTotal == 4));
            // The zips may be deleted shortly after the success count is reached, so this waits up
            // to 10 seconds before asserting.
            WaitFor(() => Directory.GetFiles(zipDir, "*.zip").Length == 0, 10);
            Assert.Empty(Directory.GetFiles(zipDir, "*.zip"));
            Close(f2, reopened);
        }

        [Fact]
        public void ResetWithTheTopSheetSelectedEmptiesTheWindowAndScanningGoesOn()
        {
            ForgetLastUpload();
            var f = Open<ZyCardUploaderForm>(ck => new ZyCardUploaderController(ZyParam, ck), out var closed);
            Scan(f, "A", "B", "A", "B", "A", "B");
            // Three sheets, and sheetNo 3 selects the top node.
            SelectSheet(f, f.treeView, 3);

            Click(f, "btnReset");
            Assert.Equal(0, On(() => f.treeView.Nodes.Count));
            Assert.True(On(() => f.picBoxLeft.Image == null && f.picBoxRight.Image == null));
            Scan(f, "A", "B");
            Assert.Equal(1, On(() => f.treeView.Nodes.Count));
            // Two paths, only those of the new sheet, show that the reset also dropped the earlier
            // pages from the model.
            Assert.Equal(2, f.Controller.Model.LocalPathList.Count);
            Close(f, closed);
        }
    }
}
