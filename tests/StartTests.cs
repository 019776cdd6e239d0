/*
 * Starts the program as its own process from a fresh temporary copy of its build folder, drives it
 * on the X display with xdotool and a raw WM_DELETE_WINDOW client message, and judges its effects
 * from the port 80 server's request log, the copied config file, printed PDF files and the process
 * table. xUnit makes a new instance per test, so the constructor builds one folder per test, and
 * Dispose kills what was started there, plus recognizer and updater processes, before deleting the
 * folder. A class fixture shares one extra server on port 8091 across the class. Nearly every
 * check is a polling wait through Until, so failures show up as timeouts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program's start and the jobs of its main window. The app runs as its own process in a
    /// copy of its folder (its working folder) under the test's display, as start.sh starts it; the site's
    /// buttons are clicked with xdotool; effects are read from the stand-in server's log, files, processes.
    /// </summary>
    public class StartTests : IDisposable, IClassFixture<StartTests.NewerServer>
    {
        /// <summary>
        /// BaseDirectory ends in a separator, so from e.g. ".../tests/bin/Debug/" the three ".."
        /// steps climb to the folder that holds tests, FENVIVIA and stubs.
        /// </summary>
        static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
        static readonly string AppDir = Path.Combine(Root, "FENVIVIA", "bin", "Debug");
        const string Title = "答题卡智能云识别客户端";
        /// <summary>
        /// A new GUID per test instance, "N" format without hyphens; Dispose also matches processes
        /// by this path in their command lines.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
        readonly List<Process> apps = new List<Process>();
        /// <summary>
        /// Log() and the printed-PDF filter only count lines and files from this moment on, so
        /// output from earlier tests is ignored.
        /// </summary>
        readonly DateTime since = DateTime.Now;

        /// <summary>A second stand-in server on port 8091 offering a newer program and a newer recognizer.</summary>
        public class NewerServer : IDisposable
        {
            /// <summary>
            /// The second quoted argument is the server's data folder; Log() takes its request log
            /// from that argument position but skips any server started with --port, so this
            /// server's log is never read.
            /// </summary>
            readonly Process server = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" --port 8091 --version 9.9.9 --recognizer-version 9.9.9.9",
                Path.Combine(Root, "stubs", "server", "bin", "Debug", "StubServer.exe"), Path.Combine(Path.GetTempPath(), "newer-" + Guid.NewGuid().ToString("N")))) { UseShellExecute = false });
            /// <summary>
            /// Fixture construction blocks until the version file answers 200, failing after
            /// Until's default 30 seconds.
            /// </summary>
            public NewerServer() { Until(() => Get("http://update.area1.com:8091/update/version.xml") == 200); }
            public void Dispose() { server.Kill(); }
        }

        /// <summary>
        /// Only the top-level files of the build folder are copied; subfolders are not.
        /// </summary>
        public StartTests()
        {
            Directory.CreateDirectory(dir);
            foreach (var f in Directory.GetFiles(AppDir)) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            // As in start.sh: a copy of the runtime named after the program, so that its process name is the program's.
            File.Copy(Process.GetCurrentProcess().MainModule.FileName, Path.Combine(dir, "FENVIVIA.MainApp"));
        }

        /// <summary>
        /// Processes are killed before the folder is deleted, so the delete runs only after
        /// everything started from the copy has been stopped.
        /// </summary>
        public void Dispose()
        {
            // Kill throws when the process has already exited; such failures are ignored.
            foreach (var p in apps) try { p.Kill(); } catch (Exception) { }
            // Name and Cmdline return "" when a process vanishes mid-scan, so those processes
            // simply fail every match.
            foreach (var p in Process.GetProcesses())
                try { if (Name(p) == "AscClientRecognize" || Cmdline(p.Id).Contains(dir) || Cmdline(p.Id).Contains("/MelleRiaAutoUpdater.exe")) p.Kill(); } catch (Exception) { }
            Directory.Delete(dir, true);
        }

        Process StartApp()
        {
            // The renamed runtime copy runs the program's exe as its argument, with the working
            // copy as current folder so relative paths resolve inside it.
            var psi = new ProcessStartInfo(Path.Combine(dir, "FENVIVIA.MainApp"), "FENVIVIA.MainApp.exe") { WorkingDirectory = dir, UseShellExecute = false };
            // MONO_IOMAP=all makes Mono map paths ignoring case and backslashes.
            psi.EnvironmentVariables["DESKTOP_SESSION"] = "kde";
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            var p = Process.Start(psi);
            // Recorded so Dispose kills it even when a test fails early.
            apps.Add(p);
            // Program's scan for a running copy fails on a process that ends under it (a short xdotool run).
            Thread.Sleep(4000);
            return p;
        }

        /// <summary>Starts the app and waits for the site's page in its main window.</summary>
        Process StartOnPage()
        {
            var p = StartApp();
            // Waits up to 30 seconds for a visible window with exactly this name, which the tests
            // treat as the sign that the site's page is loaded.
            Window(n => n == "_startSessionTimer()");
            return p;
        }

        /// <summary>
        /// Rewrites one appSettings value in the copy's config; First throws if the key is absent.
        /// Tests call it before starting the app.
        /// </summary>
        void Setting(string key, string value)
        {
            var file = Path.Combine(dir, "FENVIVIA.MainApp.exe.config");
            var doc = XDocument.Load(file);
            doc.Descendants("add").First(e => (string)e.Attribute("key") == key).SetAttributeValue("value", value);
            doc.Save(file);
        }

        /// <summary>
        /// Explicit string conversion of a missing value attribute gives null.
        /// </summary>
        string Setting(string key) => (string)XDocument.Load(Path.Combine(dir, "FENVIVIA.MainApp.exe.config"))
            .Descendants("add").First(e => (string)e.Attribute("key") == key).Attribute("value");

        [Fact]
        public void SameVersionOpensTheSiteWithTheRecognizerUntilTheWindowCloses()
        {
            var app = StartOnPage();
            // The recognizer answers on port 5000 while the app runs.
            Assert.Equal(200, Get("http://127.0.0.1:5000/"));
            // Log lines read "METHOD host path AUTHTOKEN=yes -> status".
            Assert.Contains(Log(), l => l.Contains("GET www.area1.com /srs/index AUTHTOKEN=yes -> 200"));

            CloseWindow(Window(n => n == Title));

            // Closing the main window must end the process within 20 seconds.
            Assert.True(app.WaitForExit(20000));
            Until(() => !Process.GetProcesses().Any(p => Name(p) == "AscClientRecognize"));
            // Get returns 0 when nothing listens, which also satisfies this check.
            Assert.NotEqual(200, Get("http://127.0.0.1:5000/"));
        }

        [Fact]
        public void NewerVersionStartsTheUpdaterInstead()
        {
            // The 8091 server reports version 9.9.9, newer than the 1.0.0 the app passes on.
            Setting("UPDATE_VERSION_FILE_URL", "http://update.area1.com:8091/update/version.xml");
            var app = StartApp();

            Assert.True(app.WaitForExit(30000));
            Window(n => n == "程序更新");
            // /proc cmdline separates arguments with NUL, so this matches the updater path
            // followed directly by the old and new versions.
            Assert.Contains(Process.GetProcesses(), p => Cmdline(p.Id).Contains("/MelleRiaAutoUpdater.exe\0" + "1.0.0\0" + "9.9.9\0"));
            Assert.False(Windows().Any(w => w.Value == Title));
        }

        [Fact]
        public void NewerRecognizerIsFetchedIntoTheWorkingFolderBeforeItStarts()
        {
            var exe = Path.Combine(dir, "AscClientRecognize.exe");
            // The updater's bytes are put under the recognizer's name, so only a download can make
            // the file equal the recognizer build checked below.
            File.Copy(Path.Combine(dir, "MelleRiaAutoUpdater.exe"), exe, true);
            Setting("RECOGNIZE_EXE_OFFER_URL", "http://update.area1.com:8091/recognizer/offer.json");

            StartOnPage();

            Assert.Equal(File.ReadAllBytes(Path.Combine(Root, "stubs", "AscClientRecognize", "bin", "Debug", "AscClientRecognize.exe")), File.ReadAllBytes(exe));
            Assert.Equal(200, Get("http://127.0.0.1:5000/"));
        }

        [Fact]
        public void SecondStartShowsTheAnotherInstanceMessage()
        {
            StartOnPage();
            var second = StartApp();

            // The second start must show a window named "确认" while staying alive and not opening a
            // second main window.
            Window(n => n == "确认");
            Assert.False(second.HasExited);
            Assert.Single(Windows().Where(w => w.Value == Title));
        }

        [Fact]
        public void SessionTimerKeepsTheSessionEveryMinute()
        {
            StartOnPage();
            Click(Window(n => n == "_startSessionTimer()"));

            // Allows up to 90 seconds for two successful keepSession requests.
            Until(() => Log().Count(l => l.Contains("/keepSession?timestep=") && l.Contains("AUTHTOKEN=yes -> 200")) >= 2, 90000);
            // The first 23 characters of each log line hold a timestamp DateTime.Parse reads.
            var keep = Log().Where(l => l.Contains("/keepSession?timestep=")).Select(l => DateTime.Parse(l.Substring(0, 23))).ToList();
            // The first two keeps must be 55 to 65 seconds apart, a minute within five seconds
            // either way.
            Assert.InRange((keep[1] - keep[0]).TotalSeconds, 55, 65);
            Until(() => Log().Count(l => l.Contains("GET pc.area1.com /ws/orguser/") && l.Contains("/adminlist AUTHTOKEN=yes -> 200")) >= 2);
        }

        [Fact]
        public void SwitchAreaRewritesTheFiveKeysAndTheNextStartUsesArea2()
        {
            var app = StartOnPage();
            Click(Window(n => n == "_switchArea(\".area2.com\")"));

            var keys = new[] { "COOKIE_DOMAIN", "SERVER_DOMAIN_SRS", "SERVER_DOMAIN", "SERVER_DOMAIN_PC", "UPDATE_VERSION_FILE_URL" };
            Until(() => keys.All(k => Setting(k).Contains("area2.com")));
            // SERVER_DOMAIN_SERVERTMPL must stay on area1 while the five keys move.
            Assert.Contains("area1.com", Setting("SERVER_DOMAIN_SERVERTMPL"));
            // Killed and waited on so the next start does not meet a running copy and show the
            // another-instance message instead.
            app.Kill();
            app.WaitForExit();

            // Later log reads start here, so only requests made after the restart count.
            var restart = DateTime.Now;
            StartOnPage();
            Assert.Contains(Log(restart), l => l.Contains("GET update.area2.com /update/version.xml"));
            Assert.Contains(Log(restart), l => l.Contains("GET www.area2.com /srs/index AUTHTOKEN=yes -> 200"));
        }

        [Theory]
        [InlineData("_printBarCode(", "/blankcardFileByte?userId=&orgId=&imgServerPath=barcode/exam/", 1)]
        [InlineData("_printRclBarCode(", "/blankcardFileByte?userId=&orgId=&imgServerPath=barcode/rcl/", 2)]
        [InlineData("_printZyBarCode(", "/examineebarcodefile/file?fileName=barcode/zy/", 1)]
        public void BarCodeIsDownloadedAndEachFramePrintedToThePdfPrinter(string call, string request, int copies)
        {
            // Runs ensure_printer from the repository's env.sh before the app starts.
            Sh("source \"" + Root + "/env.sh\" && ensure_printer");
            var pdfDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            Directory.CreateDirectory(pdfDir);
            // Counts PDF files in ~/PDF written since the test began.
            Func<string[]> printed = () => Directory.GetFiles(pdfDir, "*.pdf").Where(f => File.GetLastWriteTime(f) >= since).ToArray();
            var ids = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Root, "stubs", "server", "seed.json")))["students"].Select(t => (string)t["studentId"]).ToArray();
            int students = ids.Length;
            StartOnPage();

            Click(Window(n => n.StartsWith(call)));
            Window(n => n == "Print");
            Sh("xdotool key Return");

            // One job a frame (a label a student) for each of the copies the site asks.
            Until(() => printed().Length >= students * copies, 60000);
            // The extra two seconds let any surplus job arrive, so the exact count below also
            // catches too many pages.
            Thread.Sleep(2000);
            Assert.Equal(students * copies, printed().Length);
            Assert.Contains(Log(), l => l.Contains(request) && l.EndsWith("-> 200"));
            // "/Count 1" in a PDF's page tree means the file holds a single page.
            Assert.All(printed(), f => Assert.Contains("/Count 1", File.ReadAllText(f)));
            // The whole label on its page: each student's barcode reads from the printed pages, once a copy.
            var read = printed().Select(f =>
            {
                // Ghostscript renders each PDF to a 300 dpi grayscale PNG beside it; this Select
                // is lazy, so rendering happens during the comparison below.
                Sh("gs -q -sDEVICE=pnggray -r300 -o '" + f + ".png' '" + f + "'");
                // Decode yields null when no barcode is found, which makes the comparison fail.
                using (var page = new System.Drawing.Bitmap(f + ".png")) return new ZXing.BarcodeReader().Decode(page)?.Text;
            });
            // Both sides are sorted, so print order does not matter; with ids a and b and two
            // copies the expected list is a, a, b, b.
            Assert.Equal(ids.SelectMany(id => Enumerable.Repeat(id, copies)).OrderBy(t => t), read.OrderBy(t => t));
        }

        [Fact]
        public void PrintProgressWindowShowsThePagesPrintedSoFar()
        {
            var helper = new FENVIVIA.Common.printer.PrintHelper();
            // The progress window is the helper's private "form" field, read by reflection.
            var form = (System.Windows.Forms.Form)typeof(FENVIVIA.Common.printer.PrintHelper)
                .GetField("form", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(helper);
            form.Show();
            helper.PageCount = 8;
            helper.CurrentPage = 3;
            var shown = form.Controls.Cast<System.Windows.Forms.Control>().ToList();
            Assert.Equal(3, shown.OfType<System.Windows.Forms.ProgressBar>().Single().Value);
            // Texts of the non-progress-bar controls in Controls order: current page, page count,
            // cancel button.
            Assert.Equal(new[] { "3", "8", "取消打印" }, shown.Where(c => !(c is System.Windows.Forms.ProgressBar)).Select(c => c.Text));
            form.Close();
        }

        [Theory]
        [InlineData("_printRclPaper(", "GET rclsj.area1.com /papers/", "试卷.pdf")]
        [InlineData("_printRclCard(", "GET rcldtk.area1.com /answercards/file?dlyptId=", "答题卡.pdf")]
        public void RclFileIsDownloadedAndSavedAsPdfUnderTheOfferedName(string call, string request, string offered)
        {
            // The user presses Save: the dialog opens in the working folder and offers the downloaded file's name.
            var target = Path.Combine(dir, offered);
            StartOnPage();

            Click(Window(n => n.StartsWith(call)));
            Window(n => n == "Save As");
            Sh("sleep 1 && xdotool key Return");

            // Waits until the saved file exists and is non-empty, then checks the PDF header.
            Until(() => File.Exists(target) && new FileInfo(target).Length > 0);
            Assert.StartsWith("%PDF-", File.ReadAllText(target));
            Assert.Contains(Log(), l => l.Contains(request) && l.EndsWith("-> 200"));
        }

        [Fact]
        public void RightClickOpensTheRefreshWindowWhoseButtonReloadsThePage()
        {
            StartOnPage();
            // Button 3 is the right mouse button.
            Click(Window(n => n == "_startSessionTimer()"), 3);
            var loads = Log().Count(l => l.Contains("GET www.area1.com /srs/index AUTHTOKEN=yes -> 200"));

            Click(Window(n => n == "刷   新"));

            // Exactly one more index load must follow the refresh click.
            Until(() => Log().Count(l => l.Contains("GET www.area1.com /srs/index AUTHTOKEN=yes -> 200")) == loads + 1);
            Until(() => !Windows().Any(w => w.Value == "刷   新"));
        }

        [Theory]
        [InlineData("_showBlankCardForm(", "NativeCallBack.returnSubjectPageFromBlank()")]
        [InlineData("_showTemplateBuilderForm(", "NativeCallBack.returnSubjectPageFromTemplate()")]
        [InlineData("_showTestletForm(", "NativeCallBack.setGroupsToTestlet()")]
        public void FeatureCallOpensItsWindowAndQueuesItsCallBackWhenItCloses(string call, string callBack)
        {
            StartOnPage();
            // Top-level windows already present, so only windows the call opens are closed below.
            var before = TopLevels();

            Click(Window(n => n.StartsWith(call)));

            Until(() => TopLevels().Except(before).Any());
            // Closing repeats each second until a visible window named "script: " followed by the
            // callback appears, which is how the queued callback is seen.
            Until(() =>
            {
                foreach (var w in TopLevels().Except(before)) CloseWindow(w);
                Thread.Sleep(1000);
                return Windows().ContainsValue("script: " + callBack);
            });
        }

        // ---- helpers: the display, the server log, processes ----

        static string Sh(string script)
        {
            // Backslashes and double quotes are escaped so the whole script reaches bash -c as one
            // argument, e.g. say "hi" becomes -c "say \"hi\"". Only stdout is captured and the
            // exit code is ignored.
            var p = Process.Start(new ProcessStartInfo("bash", "-c \"" + script.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")
                { UseShellExecute = false, RedirectStandardOutput = true });
            // Output is read before waiting so a full pipe cannot stall the child.
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        /// <summary>
        /// Polls every 300 ms; once the deadline passes the assertion fails, adding shown()'s text
        /// when given.
        /// </summary>
        static void Until(Func<bool> done, int timeoutMs = 30000, Func<string> shown = null)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out" + (shown == null ? "" : "; windows: " + shown()));
                Thread.Sleep(300);
            }
        }

        /// <summary>Visible X windows (every control is one) by id and name.</summary>
        static Dictionary<string, string> Windows() =>
            Sh("for i in $(xdotool search --onlyvisible --name .); do echo \"$i $(xdotool getwindowname $i)\"; done")
                .Split('\n').Where(l => l.Contains(' ')).GroupBy(l => l.Substring(0, l.IndexOf(' ')))
                .ToDictionary(g => g.Key, g => g.First().Substring(g.Key.Length + 1));

        /// <summary>
        /// --maxdepth 1 limits the search to direct children of the root window.
        /// </summary>
        static string[] TopLevels() => Sh("xdotool search --onlyvisible --maxdepth 1 --name .").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        static string Window(Func<string, bool> name)
        {
            string id = null;
            // With no match FirstOrDefault yields a pair whose Key is null, so polling continues;
            // which match wins among several is not defined.
            Until(() => (id = Windows().FirstOrDefault(w => name(w.Value)).Key) != null, 30000, () => string.Join(" | ", Windows().Values.Distinct()));
            return id;
        }

        /// <summary>
        /// Moves the pointer 5 pixels inside the window's corner and clicks; button 1 is left, 3
        /// right.
        /// </summary>
        static void Click(string window, int button = 1) => Sh("xdotool mousemove --window " + window + " 5 5 click " + button);

        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, ref ClientMessage e);
        [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);

        /// <summary>
        /// 192 bytes is the size of X11's XEvent union on 64-bit; sequential layout gives the same
        /// padding after type as the C struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 192)]
        struct ClientMessage { public int type; public IntPtr serial; public int sendEvent; public IntPtr display, window, messageType; public int format; public IntPtr l0, l1; }

        /// <summary>What a window manager's close button sends: WM_DELETE_WINDOW.</summary>
        static void CloseWindow(string window)
        {
            // A null name opens the display named by DISPLAY.
            var d = XOpenDisplay(IntPtr.Zero);
            // 33 is X11's ClientMessage event type; the window id is xdotool's decimal id.
            var e = new ClientMessage { type = 33, window = (IntPtr)long.Parse(window), messageType = XInternAtom(d, "WM_PROTOCOLS", false), format = 32, l0 = XInternAtom(d, "WM_DELETE_WINDOW", false) };
            // With an event mask of zero the event goes to the client that created the window.
            XSendEvent(d, e.window, false, IntPtr.Zero, ref e);
            // Closing the display flushes the pending send.
            XCloseDisplay(d);
        }

        static string Name(Process p)
        {
            // ProcessName throws for processes that have exited.
            try { return p.ProcessName; } catch (Exception) { return ""; }
        }

        static string Cmdline(int pid)
        {
            // Arguments are NUL-separated; "" when the process is gone or unreadable.
            try { return File.ReadAllText("/proc/" + pid + "/cmdline"); } catch (Exception) { return ""; }
        }

        /// <summary>The lines since the test began of the log of the stand-in server on port 80 (test.sh's).</summary>
        List<string> Log(DateTime? from = null)
        {
            // Non-numeric /proc entries become pid -1, which reads as "". The first StubServer.exe
            // without --port is the port 80 server, and its first argument is its data folder;
            // First throws if none runs.
            var args = Directory.GetDirectories("/proc").Select(d => Cmdline(Path.GetFileName(d).All(char.IsDigit) ? int.Parse(Path.GetFileName(d)) : -1).Split('\0'))
                .First(a => a.Length > 2 && a[1].EndsWith("StubServer.exe") && !a.Contains("--port"));
            // Lines shorter than 24 characters or without a parsable timestamp are dropped.
            return File.ReadAllLines(Path.Combine(args[2], "requests.log"))
                .Where(l => l.Length > 23 && DateTime.TryParse(l.Substring(0, 23), out var t) && t >= (from ?? since)).ToList();
        }

        /// <summary>
        /// Error statuses come from the WebException's response; 0 means no HTTP response at all.
        /// </summary>
        static int Get(string url)
        {
            try
            {
                using (var r = (HttpWebResponse)WebRequest.Create(url).GetResponse()) return (int)r.StatusCode;
            }
            catch (WebException e) { return e.Response is HttpWebResponse r ? (int)r.StatusCode : 0; }
        }
    }
}
