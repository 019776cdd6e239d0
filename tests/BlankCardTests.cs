/*
 * Drives the blank card window end to end. Each test opens it through Open on one shared
 * message-pumping thread and runs an async script against the form and its controller, and some
 * tests then open it again to see what came back from the server. Pages writes numbered PNG pages
 * at a given dpi, Scan points the folder scanner at them, and Page reads a page's number back from
 * its black bars, so Numbers and Showing turn image paths into numbers. A form timer answers
 * scanner and message box dialogs and records their text in Shown. Shown, answer and answered are
 * static and shared by every window.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using BlankCardUploder.UI;
using FENVIVIA.BlankCardUploader.Controller;
using FENVIVIA.Common.Http;
using FENVIVIA.Common.Twain;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The blank card window as MainController opens it, against the stand-in server that
    /// test.sh starts and the folder scanner. Dialogs (scanner choice, message boxes) are answered by a
    /// timer inside the window's modal loop; the messages they showed are kept in Shown.
    /// </summary>
    public class BlankCardTests
    {
        /// <summary>
        /// Param and User become the controller's first two arguments in Open; their ids match the
        /// query strings in Loaded and the template path used below.
        /// </summary>
        const string Param = "{\"examPlanId\":\"3001\",\"examPlanName\":\"Term Exam\",\"subjectName\":\"Math\",\"paperId\":\"4001\",\"paperUpdateDate\":\"2026-12-01 08:00:00\"}";
        const string User = "{\"userId\":\"2001\",\"orgId\":\"1001\"}";
        /// <summary>
        /// Filled by AnswerDialogs and cleared at the start of each Open.
        /// </summary>
        static readonly List<string> Shown = new List<string>();
        /// <summary>
        /// The result given to every message box; Open sets it back to OK for each window.
        /// </summary>
        static DialogResult answer = DialogResult.OK;
        /// <summary>
        /// Message boxes already recorded, so one still open at the next 100 ms tick is not added
        /// to Shown twice; it is never cleared.
        /// </summary>
        static readonly HashSet<Form> answered = new HashSet<Form>();

        [Fact]
        public void ScannedPairsBecomeTabsAndComeBackFromTheServer()
        {
            // Carries the first window's page numbers into the second window, which reloads them
            // from the server.
            int[] saved = null;
            Open(async (f, c) =>
            {
                // Earlier tests may already have saved pages, so before is the number of pairs the
                // server held when the window opened.
                int before = await Loaded(f, c);
                await Scan(f, Pages(300, 1, 2, 3, 4));
                // Four pages make two new tabs, one per front and back pair.
                Assert.Equal(before + 2, f.TabControlTmpl.TabCount);
                f.TabControlTmpl.SelectedIndex = before + 1;
                Assert.Equal(new[] { 3, 4 }, Showing(f));
                saved = Numbers(c);
                // Each tab holds two paths, so the earlier pages are skipped with before * 2.
                Assert.Equal(new[] { 1, 2, 3, 4 }, saved.Skip(before * 2));
                Assert.True(await c.SaveModel());
            });
            Open(async (f, c) =>
            {
                await Loaded(f, c);
                Assert.Equal(saved, Numbers(c));
                // On reopening, the first tab is selected and shows the first saved pair.
                Assert.Equal(saved.Take(2), Showing(f));
            });
        }

        [Fact]
        public void RotationAndSwapAreKept()
        {
            int[] saved = null;
            Open(async (f, c) =>
            {
                await Loaded(f, c);
                await Scan(f, Pages(300, 1, 2));
                // The front image must be loaded before it can be rotated.
                await Until(() => Box(f, "picBoxFront").Image != null);
                Button(f, "btnRotateLeftFront").PerformClick();
                Button(f, "btnExchangeForAndBack").PerformClick();
                saved = Numbers(c);
                // After the swap the pair's order is reversed; in the reopened window the last
                // path is page 1, turned, so its 600x900 image comes back wider than tall.
                Assert.Equal(new[] { 2, 1 }, saved.Skip(saved.Length - 2));
                Assert.True(await c.SaveModel());
            });
            Open(async (f, c) =>
            {
                await Loaded(f, c);
                Assert.Equal(saved, Numbers(c));
                using (var img = Image.FromFile(c.Model.LocalImgPaths.Last()))
                    Assert.True(img.Width > img.Height);
            });
        }

        [Fact]
        public void DraggedTabOrderIsTheSavedOrder()
        {
            int[] saved = null;
            Open(async (f, c) =>
            {
                int before = await Loaded(f, c);
                await Scan(f, Pages(300, 1, 2, 3, 4, 5, 6));
                // Dropping the first new tab onto the third gives the order 3,4,5,6,1,2 that is
                // asserted below.
                Drag(f.TabControlTmpl, before, before + 2);
                f.TabControlTmpl.SelectedIndex = before;
                Assert.Equal(new[] { 3, 4 }, Showing(f));
                saved = Numbers(c);
                Assert.Equal(new[] { 3, 4, 5, 6, 1, 2 }, saved.Skip(before * 2));
                Assert.True(await c.SaveModel());
            });
            Open(async (f, c) =>
            {
                await Loaded(f, c);
                Assert.Equal(saved, Numbers(c));
            });
        }

        [Fact]
        public void DeletingATabDropsItsPair()
        {
            Open(async (f, c) =>
            {
                int before = await Loaded(f, c);
                await Scan(f, Pages(300, 1, 2, 3, 4));
                var tabs = f.TabControlTmpl;
                var close = tabs.GetTabRect(before + 1);
                // A left press 10 px in from the tab's right edge and 8 px below its top, sent
                // straight to the protected handler; the confirmation is answered OK, so the tab
                // goes.
                Invoke(tabs, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, close.Right - 10, close.Top + 8, 0));
                Assert.Equal("确定删除此张?", Shown.Single());
                Assert.Equal(before + 1, tabs.TabCount);
                Assert.Equal(new[] { 1, 2 }, Numbers(c).Skip(before * 2));
                // Once the tab is gone, the first pair is the one on show.
                Assert.Equal(Numbers(c).Take(2), Showing(f));
            });
        }

        [Fact]
        public void ClickedTabShowsItsPair()
        {
            Open(async (f, c) =>
            {
                int before = await Loaded(f, c);
                await Scan(f, Pages(300, 1, 2, 3, 4, 5, 6));
                var tabs = f.TabControlTmpl;
                var tab = tabs.GetTabRect(before + 1);
                // A real click (press and release): a press on a tab also starts a drag, which the release ends.
                var at = tabs.PointToScreen(new Point(tab.X + 5, tab.Y + tab.Height / 2));
                // xdotool moves the real pointer and clicks; it runs off the UI thread so the
                // window keeps pumping while the click happens.
                var click = Task.Run(() => System.Diagnostics.Process.Start("xdotool", "mousemove " + at.X + " " + at.Y + " click 1").WaitForExit());
                await Until(() => click.IsCompleted && tabs.SelectedIndex == before + 1);
                Assert.Equal(new[] { 3, 4 }, Showing(f));
            });
        }

        [Fact]
        public void OddPageCountIsNotSaved()
        {
            Open(async (f, c) =>
            {
                await Loaded(f, c);
                string id = c.Model.BlankCardId;
                await Scan(f, Pages(300, 1, 2, 3));
                Button(f, "btnSave").PerformClick();
                await Until(() => Shown.Count > 0);
                Assert.Equal(new[] { "扫描的空白卡页数应该为双数, 请确认扫描时选择了双面扫描!" }, Shown);
                // An unchanged BlankCardId shows nothing was saved.
                Assert.Equal(id, c.Model.BlankCardId);
            });
        }

        [Fact]
        public void SavingOverATemplateAsksFirst()
        {
            const string tmpl = "/khd-sb/ws/answersheetcloud/template/examPlan/3001/paper/4001/?userId=2001&orgId=1001";
            Open(async (f, c) =>
            {
                await Loaded(f, c);
                string id = c.Model.BlankCardId;
                await Scan(f, Pages(300, 1, 2));
                // Stores a template first, so the save finds one and asks before replacing it.
                Api("POST", "/khd-sb/ws/answersheetcloud/template", "{\"examPlanId\":\"3001\",\"paperId\":\"4001\",\"tmplContent\":\"{}\"}");
                answer = DialogResult.Cancel;
                Button(f, "btnSave").PerformClick();
                await Until(() => Shown.Count > 0);
                // Leaves time for any further message before Shown is checked to hold only the
                // question.
                await Task.Delay(500);
                Assert.Equal(new[] { "重新保存空白页会删除已有的模板,是否确定保存?" }, Shown);
                Assert.Equal(id, c.Model.BlankCardId);
                Assert.NotEqual("", Api("GET", tmpl));

                answer = DialogResult.OK;
                Button(f, "btnSave").PerformClick();
                // The second question is at index 1 and the success message at index 2.
                await Until(() => Shown.Count > 2);
                Assert.Equal("数据保存成功.", Shown[2]);
                Assert.NotEqual(id, c.Model.BlankCardId);
                // An empty response means the save removed the template.
                Assert.Equal("", Api("GET", tmpl));
            });
        }

        [Fact]
        public void PagesNotAt300DpiAreRefused()
        {
            Open(async (f, c) =>
            {
                int before = await Loaded(f, c);
                await Scan(f, Pages(200, 1, 2));
                Assert.Equal(new[] { "DPI不是300，请确认扫描参数重新扫描!" }, Shown);
                // The refused 200 dpi pages add no paths and no tab.
                Assert.Equal(before * 2, c.Model.LocalImgPaths.Count);
                Assert.Equal(before, f.TabControlTmpl.TabCount);
            });
        }

        // ---- driving the window -------------------------------------------------------------

        /// <summary>Opens the window as MainController does (the constructor returns when it closes),
        /// runs the script inside it once it is shown, then closes it. Every window runs on one thread
        /// whose async continuations come back to it (Mono posts those of WindowsFormsSynchronizationContext
        /// to the thread that first made a control, which may be another test's, so it is left out here).</summary>
        static void Open(Func<BlankCardUploadForm, BlankCardController, Task> script)
        {
            // Each window starts with a fresh login and cookie.
            Login();
            Shown.Clear();
            answer = DialogResult.OK;
            Exception error = null;
            var closed = new ManualResetEventSlim();
            // Everything below runs on the shared UI thread; this thread only waits for closed.
            UiThread.BeginInvoke(new Action(() =>
            {
                // With this off, making the window does not install WinForms' context, so awaits
                // resume through the UiContext set when the thread started.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                // A form timer ticks inside any modal loop on this thread, so it keeps answering
                // dialogs while the window or a message box is open.
                var dialogs = new System.Windows.Forms.Timer { Interval = 100 };
                dialogs.Tick += (s, e) => AnswerDialogs();
                dialogs.Start();
                EventHandler idle = null;
                // Runs once the window is visible; it unsubscribes before awaiting so the script
                // starts only once.
                idle = async (s, e) =>
                {
                    var form = Application.OpenForms.OfType<BlankCardUploadForm>().FirstOrDefault();
                    if (form == null || !form.Visible) return;
                    Application.Idle -= idle;
                    try { await script(form, form.Controllor); }
                    catch (Exception x) { error = x; }
                    // Closing the form ends the constructor's modal run, and the lines after it
                    // then proceed.
                    form.Close();
                };
                Application.Idle += idle;
                try { new BlankCardController(Param, User, new Dictionary<string, string>()); }
                catch (Exception x) { error = error ?? x; }
                dialogs.Stop();
                WindowsFormsSynchronizationContext.AutoInstall = true;
                closed.Set();
            }));
            // If the window never closes, the test fails after one minute instead of hanging.
            Assert.True(closed.Wait(TimeSpan.FromMinutes(1)), "the window did not close");
            if (error != null) throw new Exception("in the window: " + error.Message, error);
        }

        /// <summary>A thread that pumps messages for the whole run; work reaches it through its control.</summary>
        static readonly Control UiThread = StartUiThread();

        static Control StartUiThread()
        {
            Control pump = null;
            var ready = new ManualResetEventSlim();
            var t = new Thread(() =>
            {
                // The control is made without WinForms' context; its handle ties BeginInvoke to
                // this thread.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                pump = new Control();
                pump.CreateControl();
                WindowsFormsSynchronizationContext.AutoInstall = true;
                SynchronizationContext.SetSynchronizationContext(new UiContext(pump));
                // Work posted before Application.Run starts waits in the queue until the loop
                // begins.
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            // The apartment must be set before Start; WinForms dialogs need STA.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            ready.Wait();
            return pump;
        }

        class UiContext : SynchronizationContext
        {
            readonly Control pump;
            public UiContext(Control pump) { this.pump = pump; }
            /// <summary>
            /// Post queues the callback and returns at once; Send blocks until the UI thread has
            /// run it.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => pump.BeginInvoke(d, state);
            public override void Send(SendOrPostCallback d, object state) => pump.Invoke(d, state);
        }

        static void AnswerDialogs()
        {
            // Copied with ToList, since setting DialogResult can close a form while the loop runs.
            foreach (var f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (f is TwainSourceSelectionForm sel && sel.Visible)
                {
                    // Scan sets FENVIVIA_SCAN_DIR before its button opens this choice.
                    sel.SelectedScanner = "Folder scanner";
                    sel.DialogResult = DialogResult.OK;
                }
                else if (f.GetType().Name == "MessageBoxForm" && answered.Add(f))
                {
                    // The message box type and its text field are private, so they are matched by
                    // name and reflection; answered.Add is false for a box already recorded.
                    Shown.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                    f.DialogResult = answer;
                }
            }
        }

        /// <summary>The site's login, then the cookie the program keeps from the browser's requests.</summary>
        static void Login()
        {
            // The cookie container is needed for the response to carry the AUTHTOKEN cookie; if
            // the cookie is missing, the indexer below gives null.
            var req = (HttpWebRequest)WebRequest.Create(ConfigurationManager.AppSettings["SERVER_DOMAIN"] + "/login?user=teacher");
            req.CookieContainer = new CookieContainer();
            using (var res = (HttpWebResponse)req.GetResponse())
            {
                // The proxy's static token and cookies are reset before the new login's token is
                // given to them.
                BaseServerProxy.authToken = "";
                BaseServerProxy.CookiesDic = new Dictionary<string, CookieContainer>();
                BaseServerProxy.InitCookiesMultiDomain(ConfigurationManager.AppSettings["COOKIE_DOMAIN"],
                    new Dictionary<string, string> { { "AUTHTOKEN", res.Cookies["AUTHTOKEN"].Value } });
            }
        }

        static string Api(string method, string path, string json = null)
        {
            using (var wc = new WebClient())
            {
                // Sends whatever token BaseServerProxy.authToken holds after Login.
                wc.Headers[HttpRequestHeader.Cookie] = "AUTHTOKEN=" + BaseServerProxy.authToken;
                wc.Headers[HttpRequestHeader.ContentType] = "application/json";
                string url = ConfigurationManager.AppSettings["SERVER_DOMAIN"] + path;
                // GET reads the body; any other method uploads json with that method.
                return method == "GET" ? wc.DownloadString(url) : wc.UploadString(url, method, json);
            }
        }

        /// <summary>Scans the folder with the scan button and waits for the scanner to finish.</summary>
        static async Task Scan(BlankCardUploadForm f, string dir)
        {
            // A process-wide variable, set again for every scan.
            Environment.SetEnvironmentVariable("FENVIVIA_SCAN_DIR", dir);
            Button(f, "btnScanMulti").PerformClick();
            // Until checks at once, so this returns without waiting if the form is enabled right
            // after the click.
            await Until(() => f.Enabled);
        }

        /// <summary>Waits until the window shows the pages the server holds; answers their pairs.</summary>
        static async Task<int> Loaded(BlankCardUploadForm f, BlankCardController c)
        {
            string json = Api("GET", "/khd-sb/ws/answersheetcloud/blankcard?userId=2001&orgId=1001&examPlanId=3001&paperId=4001");
            // An empty response means there is no blank card. Otherwise, 4 server paths make the
            // wait below expect 4 local paths and 2 tabs, and 2 is returned.
            int pages = json == "" ? 0 : Newtonsoft.Json.Linq.JObject.Parse(json)["serverPathList"].Count();
            await Until(() => c.Model.LocalImgPaths.Count == pages && f.TabControlTmpl.TabCount == pages / 2);
            return pages / 2;
        }

        static int[] Numbers(BlankCardController c) => c.Model.LocalImgPaths.Select(Page).ToArray();

        static async Task Until(Func<bool> done)
        {
            // Up to 300 waits of 100 ms, about 30 s; awaiting lets the window go on working
            // between checks.
            for (int i = 0; i < 300 && !done(); i++) await Task.Delay(100);
            Assert.True(done(), "timed out; shown: " + string.Join(" | ", Shown));
        }

        /// <summary>
        /// Finds a non-public instance method by name; if there is no such method, the call fails
        /// with a NullReferenceException.
        /// </summary>
        static object Invoke(object o, string name, params object[] args) =>
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        static T Field<T>(Form f, string name) => (T)f.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
        static Button Button(Form f, string name) => Field<Button>(f, name);
        static PictureBox Box(Form f, string name) => Field<PictureBox>(f, name);
        /// <summary>
        /// Front and back are read from the paths the picture boxes load, not from their images.
        /// </summary>
        static int[] Showing(Form f) => new[] { Page(Box(f, "picBoxFront").ImageLocation), Page(Box(f, "picBoxBack").ImageLocation) };

        /// <summary>A tab dragged onto another, as the drag-and-drop messages reach the tab control.</summary>
        static void Drag(DraggableTabControl tabs, int from, int to)
        {
            // The drop point is the centre of the target tab in screen coordinates; the same
            // arguments go to DragOver and then DragDrop.
            var r = tabs.GetTabRect(to);
            var at = tabs.PointToScreen(new Point(r.X + r.Width / 2, r.Y + r.Height / 2));
            var e = new DragEventArgs(new DataObject(tabs.TabPages[from]), 1, at.X, at.Y, DragDropEffects.All, DragDropEffects.None);
            Invoke(tabs, "OnDragOver", e);
            Invoke(tabs, "OnDragDrop", e);
        }

        /// <summary>Writes pages numbered 1..n (the number is the count of black bars) at the given dpi.</summary>
        static string Pages(int dpi, params int[] numbers)
        {
            // A new folder for each call, so scans never see another test's pages.
            string dir = Path.Combine(Path.GetTempPath(), "blankcard-scan-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (int n in numbers)
                using (var bmp = new Bitmap(dpi * 2, dpi * 3))
                {
                    bmp.SetResolution(dpi, dpi);
                    using (var g = Graphics.FromImage(bmp))
                    {
                        g.Clear(Color.White);
                        // Bars 20 px wide every 40 px in rows 20 to 79; n = 3 puts them at x = 20,
                        // 60 and 100.
                        for (int i = 0; i < n; i++) g.FillRectangle(Brushes.Black, 20 + i * 40, 20, 20, 60);
                    }
                    var png = new MemoryStream();
                    bmp.Save(png, ImageFormat.Png);
                    // Two-digit names keep name order the same as number order up to 99.
                    File.WriteAllBytes(Path.Combine(dir, "page" + n.ToString("00") + ".png"), WithDpi(png.ToArray(), dpi));
                }
            return dir;
        }

        /// <summary>The PNG with a pHYs chunk after its header (libgdiplus writes none).</summary>
        static byte[] WithDpi(byte[] png, int dpi)
        {
            // Pixels per metre: 300 / 0.0254 = 11811.02, rounded to 11811.
            uint ppm = (uint)Math.Round(dpi / 0.0254);
            // The data length is 9: two 4-byte densities and a unit byte.
            var chunk = new List<byte> { 0, 0, 0, 9 };
            var body = new List<byte>(System.Text.Encoding.ASCII.GetBytes("pHYs"));
            body.AddRange(BigEndian(ppm).Concat(BigEndian(ppm)));
            // Unit 1 means the densities are per metre.
            body.Add(1);
            // A bitwise CRC-32 with the reflected polynomial over the chunk type and data, as PNG
            // requires; the final inversion is the ~ below.
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            chunk.AddRange(body);
            chunk.AddRange(BigEndian(~crc));
            // 33 bytes are the 8-byte signature plus the 25-byte IHDR chunk, so pHYs lands right
            // after IHDR and before the image data.
            return png.Take(33).Concat(chunk).Concat(png.Skip(33)).ToArray();
        }

        static byte[] BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        /// <summary>The number of a page written by Pages: its black bars along the top (or, turned a
        /// quarter to the left, along the left side).</summary>
        static int Page(string path)
        {
            using (var img = new Bitmap(path))
            {
                // A page turned a quarter is wider than tall, since Pages writes them taller than
                // wide.
                bool turned = img.Width > img.Height;
                int bars = 0;
                bool inBar = false;
                // Reads along row 50, which crosses the bars; once turned left, the top edge is
                // the left side with the bars in reverse order, so column 50 is read from the
                // bottom up.
                for (int i = 0; i < Math.Min(img.Width, img.Height); i++)
                {
                    var px = turned ? img.GetPixel(50, img.Height - 1 - i) : img.GetPixel(i, 50);
                    bool black = px.GetBrightness() < 0.5;
                    // Counts white-to-black edges; three bars give 3, and a page with no bars
                    // gives 0.
                    if (black && !inBar) bars++;
                    inBar = black;
                }
                return bars;
            }
        }
    }
}
