/*
 * Draws 1-bit blank card images in memory, uploads them to the server, then opens the template
 * builder form inside the test process and drives TmplBuilderController's singleton as the
 * window's buttons and draw tool would. Ui pumps WinForms messages by hand while a 50 ms timer
 * answers modal forms: message boxes go into Messages and close, other forms go to a one-shot
 * Dialog callback. Tests draw regions in image pixels, save, and check the messages, stored
 * template id and version, and tree, tab and draw-area state. The last tests call
 * CvSubjectiveScoreUtil directly on small drawn images. One login token is cached in a static
 * field for all tests.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using FENVIVIA.Common.Http;
using FENVIVIA.MainApp.TemplateBuilder.UI;
using FENVIVIA.MainApp.UI;
using FENVIVIA.TemplateBuilder.Controller;
using FENVIVIA.TemplateBuilder.CV;
using FENVIVIA.TemplateBuilder.Model;
using FENVIVIA.TemplateBuilder.UI;
using TemplateBuilder.UI;
using Xunit;
using static FENVIVIA.TemplateBuilder.Constent;

namespace Tests
{
    /// <summary>
    /// The template builder window as MainController opens it, on blank cards uploaded to the stand-in
    /// server, driven through TmplBuilderController the way the window's buttons and draw tool call it.
    /// </summary>
    public class TemplateBuilderTests
    {
        /// <summary>
        /// The plan and paper ids match those the uploads and server queries use; examPlanName
        /// becomes the tree's root text.
        /// </summary>
        const string ParamInfo = "{\"examPlanId\":\"3001\",\"examPlanName\":\"Term Exam\",\"subjectName\":\"Math\",\"paperId\":\"4001\",\"subjectMarkMode\":\"offline\"}";
        const string UserInfo = "{\"userId\":\"2001\",\"orgId\":\"1001\"}";
        static string Server => ConfigurationManager.AppSettings["SERVER_DOMAIN"];

        #region generated blank cards (1 bit, 1240 x 1754)
        static void Fill(Graphics g, int x, int y, int w, int h) => g.FillRectangle(Brushes.Black, x, y, w, h);
        /// <summary>
        /// Four 4-pixel bars drawn inside w × h, so Box(200, 300, 40, 20) leaves a 32 × 12 white
        /// interior.
        /// </summary>
        static void Box(Graphics g, int x, int y, int w, int h) { Fill(g, x, y, w, 4); Fill(g, x, y + h - 4, w, 4); Fill(g, x, y, 4, h); Fill(g, x + w - 4, y, 4, h); }

        /// <summary>The front: corner marks, page mark, barcode, subject, objective blocks q1-4 and q5,
        /// elective e1, score boxes of q6, question boxes of q7-q9, absent mark.</summary>
        static void Front(Graphics g)
        {
            // Corner squares at top-left, top-right and bottom-left only.
            Fill(g, 60, 60, 40, 40); Fill(g, 1140, 60, 40, 40); Fill(g, 60, 1654, 40, 40);
            Fill(g, 300, 70, 120, 30);
            Fill(g, 300, 140, 700, 6);
            // Thirty bars 12 px apart from x 600, every third 6 px wide and the rest 3, ending at
            // x 954, inside the Barcode region drawn later.
            for (int k = 0; k < 30; k++) Fill(g, 600 + k * 12, 60, k % 3 == 0 ? 6 : 3, 60);
            Fill(g, 400, 200, 150, 30);
            // Each block starts with a filled mark left of its boxes: here a 25 × 140 mark beside
            // four rows of four 40 × 20 boxes spaced 60 across and 40 down.
            Fill(g, 150, 300, 25, 140);
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) Box(g, 200 + j * 60, 300 + i * 40, 40, 20);
            Fill(g, 150, 500, 25, 20);
            for (int j = 0; j < 5; j++) Box(g, 200 + j * 60, 500, 40, 20);
            // Elective: a 30 × 30 mark and two 55 × 30 boxes side by side.
            Fill(g, 650, 300, 30, 30); Box(g, 700, 300, 55, 30); Box(g, 755, 300, 55, 30);
            Fill(g, 150, 600, 25, 24);
            // Ten 36 × 24 score boxes 46 px apart.
            for (int j = 0; j < 10; j++) Box(g, 200 + j * 46, 600, 36, 24);
            // Three 300 × 120 question boxes 320 px apart, each with a 30 × 30 mark and a 150 × 60
            // inner box.
            for (int k = 0; k < 3; k++) { int x = 200 + k * 320; Box(g, x, 700, 300, 120); Fill(g, x + 20, 745, 30, 30); Box(g, x + 100, 730, 150, 60); }
            Fill(g, 800, 495, 60, 40); Box(g, 900, 500, 60, 30);
        }

        /// <summary>
        /// Draws on a white 24-bit bitmap, then thresholds into 1 bpp; null draw gives a blank
        /// page. The caller owns the returned bitmap.
        /// </summary>
        static Bitmap Card(Action<Graphics> draw, int w = 1240, int h = 1754)
        {
            using (var rgb = new Bitmap(w, h, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(rgb)) { g.Clear(Color.White); draw?.Invoke(g); }
                var bw = new Bitmap(w, h, PixelFormat.Format1bppIndexed);
                var src = rgb.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, rgb.PixelFormat);
                var dst = bw.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, bw.PixelFormat);
                // Buffers use the strides, which include each row's padding.
                var inRow = new byte[src.Stride]; var outRow = new byte[dst.Stride];
                for (int y = 0; y < h; y++)
                {
                    Marshal.Copy(src.Scan0 + y * src.Stride, inRow, 0, inRow.Length);
                    // Bits are only ever set, so each row starts cleared.
                    Array.Clear(outRow, 0, outRow.Length);
                    // A pixel whose first byte (blue) exceeds 128 becomes a set, white bit; eight
                    // pixels per byte, most significant first, so x = 10 sets 0x20 in byte 1.
                    for (int x = 0; x < w; x++) if (inRow[x * 3] > 128) outRow[x >> 3] |= (byte)(0x80 >> (x & 7));
                    Marshal.Copy(outRow, 0, dst.Scan0 + y * dst.Stride, outRow.Length);
                }
                rgb.UnlockBits(src); bw.UnlockBits(dst);
                return bw;
            }
        }
        #endregion

        #region stand-in server
        /// <summary>
        /// Shared by every test and Ui for the whole run.
        /// </summary>
        static string token;
        static string Login()
        {
            if (token != null) return token;
            var req = (HttpWebRequest)WebRequest.Create(Server + "/login?user=teacher");
            // Redirects are off so the Set-Cookie header of the login response itself is read.
            req.AllowAutoRedirect = false;
            using (var resp = (HttpWebResponse)req.GetResponse())
                return token = Regex.Match(resp.Headers["Set-Cookie"], "AUTHTOKEN=([^;]+)").Groups[1].Value;
        }

        static HttpClient Client()
        {
            var c = new HttpClient();
            // The token is sent as a raw Cookie header; each caller disposes the client.
            c.DefaultRequestHeaders.Add("Cookie", "AUTHTOKEN=" + Login());
            return c;
        }

        /// <summary>What the blank card job posts: the pages of the paper (this also drops its template).</summary>
        static void UploadBlankCard(params Bitmap[] pages)
        {
            using (var c = Client())
            using (var content = new MultipartFormDataContent())
            {
                // The same plan and paper ids as ParamInfo, so the opened form finds these pages.
                content.Add(new StringContent("{\"examPlanId\":\"3001\",\"paperId\":\"4001\"}"), "examInfo");
                for (int i = 0; i < pages.Length; i++)
                {
                    var ms = new MemoryStream();
                    pages[i].Save(ms, ImageFormat.Png);
                    // Pages are named page1.png, page2.png… in array order.
                    content.Add(new ByteArrayContent(ms.ToArray()), "fileUpload", "page" + (i + 1) + ".png");
                }
                // Blocks on the post; EnsureSuccessStatusCode throws on any non-2xx status.
                c.PostAsync(Server + "/khd-sb/ws/answersheetcloud/blankcard?userId=2001&orgId=1001", content).Result.EnsureSuccessStatusCode();
            }
        }

        static string Get(string path) { using (var c = Client()) return c.GetStringAsync(Server + path).Result; }
        #endregion

        /// <summary>
        /// The window opened as MainController.ShowTemplateBuilderForm opens it; modal boxes are answered
        /// by a timer on the window's thread (message boxes are noted and closed, others go to Dialog).
        /// </summary>
        sealed class Ui : IDisposable
        {
            public TemplateBuilderForm Form;
            public TmplBuilderController Ctl;
            public List<string> Messages = new List<string>();
            public Func<Form, bool> Dialog;
            /// <summary>
            /// A WinForms timer ticks only while messages are pumped, by Pump, DoEvents or a modal
            /// dialog's own loop, which is what lets it answer dialogs.
            /// </summary>
            readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer() { Interval = 50 };

            public Ui(bool waitForPages = true)
            {
                // Sets the shared authentication state of the program's HTTP proxy and a fresh
                // cookie store before the form makes requests.
                BaseServerProxy.authToken = Login();
                BaseServerProxy.CookiesDic = new Dictionary<string, CookieContainer>();
                // Continuations the controller posts come back to this thread, where Pump runs
                // them.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                timer.Tick += Tick;
                timer.Start();
                Form = new TemplateBuilderForm(ParamInfo, UserInfo, new Dictionary<string, string> { { "AUTHTOKEN", Login() } });
                // The singleton is read after the form is built.
                Ctl = TmplBuilderController.Instance;
                Form.Show();
                // Without an upload the pages never arrive, so that case skips this wait.
                if (waitForPages) Pump(() => Ctl.PageList.Count > 0 && Ctl.DrawAreaView != null && Ctl.CanvasSize.Width > 0);
            }

            void Tick(object sender, EventArgs e)
            {
                // A snapshot, because closing a form changes OpenForms while iterating.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (f == Form || !f.Visible || !f.Modal) continue;
                    // Message boxes are recognized by type name and their text read from the
                    // private msgbox_text field, falling back to the caption if that field is
                    // absent.
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        var field = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        Messages.Add((string)field?.GetValue(f) ?? f.Text);
                        f.Close();
                    }
                    else if (Dialog != null && Dialog(f)) Dialog = null;
                }
            }

            public void Pump(Func<bool> until, int ms = 30000)
            {
                var end = DateTime.Now.AddMilliseconds(ms);
                while (!until())
                {
                    Assert.True(DateTime.Now < end, "timed out; messages: " + string.Join(" | ", Messages));
                    // DoEvents runs the form, the timer and queued continuations between checks.
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }

            /// <summary>As the draw tool does on mouse up: the action's button, the region drawn (given
            /// in image pixels, passed in canvas pixels), back to Select.</summary>
            public void Draw(string action, float x, float y, float w, float h, Func<Form, bool> dialog = null)
            {
                // Set before WantAction so pickers that open modally during the draw get answered.
                Dialog = dialog;
                Ctl.WantAction(action);
                // Canvas-per-image scale: a 620-wide canvas on a 1240-wide image gives 0.5, so x =
                // 280 is passed as 140.
                float fx = (float)Ctl.CanvasSize.Width / Ctl.CurrentPage.ImageSize.Width, fy = (float)Ctl.CanvasSize.Height / Ctl.CurrentPage.ImageSize.Height;
                // If WantAction did not make the action current, no region is drawn.
                if (Ctl.CurrentPage.ActionType == action)
                    Ctl.NewTemplate(new RectangleF(x * fx, y * fy, w * fx, h * fy));
                Ctl.WantAction("Select");
                Dialog = null;
            }

            public string Save(Func<Form, bool> dialog = null)
            {
                // Cleared so the return value reflects only this save.
                Messages.Clear();
                Dialog = dialog;
                var t = Ctl.SaveTmplInfoToDB();
                // SaveTmplInfoToDB returns a Task<bool>; the save may take up to 90 seconds.
                Pump(() => t.IsCompleted, 90000);
                // A save must succeed or show a message; the last message is returned, null
                // meaning none.
                Assert.True(t.Result || Messages.Count > 0);
                return Messages.LastOrDefault();
            }

            public List<TmplType> Types(int page = 0) => Ctl.PageList[page].TmplList.Select(t => t.GetTmplType()).ToList();

            public void Dispose()
            {
                // Closing first and pumping once lets the close run before the timer stops and the
                // form is disposed.
                if (!Form.IsDisposed) Form.Close();
                Application.DoEvents();
                timer.Stop();
                Form.Dispose();
            }
        }

        /// <summary>
        /// Searches nested controls; index 0 throws if none has the name.
        /// </summary>
        static T Find<T>(Control f, string name) where T : Control => (T)f.Controls.Find(name, true)[0];

        /// <summary>Answers a picker: sets its fields, then 确定.</summary>
        static Func<Form, bool> Pick<TForm>(int from, int count = 0, int orientation = 0) => f =>
        {
            // Other forms return false, so the picker stays pending until its own form opens.
            if (!(f is TForm)) return false;
            // Question pickers name their combo cmbFrom, group pickers cmbGroup; from is the index
            // selected.
            var cmb = (ComboBox)(f.Controls.Find("cmbFrom", true).FirstOrDefault() ?? f.Controls.Find("cmbGroup", true)[0]);
            cmb.SelectedIndex = from;
            if (count > 0) Find<NumericUpDown>(f, "numCount").Value = count;
            var o = f.Controls.Find("cmbOrientation", true).FirstOrDefault() as ComboBox;
            if (o != null) o.SelectedIndex = orientation;
            Find<Button>(f, "btnOk").PerformClick();
            return true;
        };

        /// <summary>
        /// Labels of the verify result form that must all read 成功.
        /// </summary>
        static readonly string[] Rows = { "lblPageNo", "lblObjective", "lblElective", "lblAbsent", "lblABPaper", "lblSubjectiveScore" };

        /// <summary>Page mark, page line, barcode and subject of the front.</summary>
        static void DrawSheetMarks(Ui ui)
        {
            // Each region encloses one mark of Front with margin, e.g. the page mark at 300, 70
            // size 120 × 30 inside 280, 50 size 160 × 70.
            ui.Draw("ShiBie", 280, 50, 160, 70);
            ui.Draw("ShiBieLine", 290, 130, 720, 26);
            ui.Draw("Barcode", 590, 50, 390, 80);
            ui.Draw("Subject", 390, 190, 170, 50);
        }

        /// <summary>The rest of a complete template of the seed paper: corner marks and every question.</summary>
        static void DrawAnswers(Ui ui)
        {
            // Each corner square is enclosed with a 20 px margin.
            ui.Draw("FuZhuDingWei", 40, 40, 80, 80);
            ui.Draw("FuZhuDingWei", 1120, 40, 80, 80);
            ui.Draw("FuZhuDingWei", 40, 1634, 80, 80);
            // Questions from index 0, four of them, for the four-row block; the next draw takes
            // index 4, one question.
            ui.Draw("KeGuanTi", 190, 290, 240, 160, Pick<PaperQuizMatcherForm>(0, 4));
            ui.Draw("KeGuanTi", 190, 490, 300, 40, Pick<PaperQuizMatcherForm>(4, 1));
            ui.Draw("XuanKaoTi", 695, 295, 120, 40, Pick<PaperQuizMatcherXuanForm>(0));
            ui.Draw("SubjectiveScore", 190, 590, 470, 44, Pick<PaperSubjectiveScoreMatcherForm>(0, 1));
            // Group index 1, three questions, orientation index 0, for the three question boxes.
            ui.Draw("SubjectiveBorder", 190, 690, 960, 140, Pick<PaperSubjectiveBorderMatcherForm>(1, 3, 0));
        }

        [Fact]
        public void OpensOnTheBlankCardPagesWithTreeAndTabs()
        {
            // Only while no blank card was uploaded in this run (the stand-in's data start empty).
            if (Get("/khd-sb/ws/answersheetcloud/blankcard?userId=2001&orgId=1001&examPlanId=3001&paperId=4001") == "")
            {
                // With no card the window asks through BlankCardCheckMessageBox; pressing OK must
                // leave the form hidden.
                bool asked = false;
                using (var none = new Ui(false))
                {
                    none.Dialog = f => { if (!(f is BlankCardCheckMessageBox)) return false; asked = true; Find<Button>(f, "btnOk").PerformClick(); return true; };
                    none.Pump(() => asked && !none.Form.Visible);
                }
            }
            // A front page and a blank back make one sheet.
            UploadBlankCard(Card(Front), Card(null));
            using (var ui = new Ui())
            {
                Assert.Equal(2, ui.Ctl.PageList.Count);
                Assert.Equal(2, Find<DraggableTabControl>(ui.Form, "tabControlTmpl").TabPages.Count);
                Assert.Equal(new Size(1240, 1754), ui.Ctl.CurrentPage.ImageSize);
                var tree = Find<TreeView>(ui.Form, "TreeView_TmplOverview");
                Assert.Equal("Term Exam", tree.Nodes[0].Text);
                // Choosing the second tab must switch the controller's current page.
                Find<DraggableTabControl>(ui.Form, "tabControlTmpl").SelectedIndex = 1;
                Assert.Same(ui.Ctl.PageList[1], ui.Ctl.CurrentPage);
            }
        }

        [Fact]
        public void MoreThanFiveSheetsGetATabEach()
        {
            UploadBlankCard(Enumerable.Range(0, 12).Select(i => Card(null)).ToArray());
            using (var ui = new Ui())
            {
                var tabs = Find<DraggableTabControl>(ui.Form, "tabControlTmpl").TabPages;
                // Tabs may still be added after the pages load, so their count is awaited.
                ui.Pump(() => tabs.Count == 12, 5000);
                // Twelve pages are six sheets, so the last tab is the back of the sixth.
                Assert.Equal("第6张反面", tabs[11].Text);
            }
        }

        [Fact]
        public void DrawsEveryKindSelectsResizesAndDeletes()
        {
            UploadBlankCard(Card(Front), Card(null));
            using (var ui = new Ui())
            {
                DrawSheetMarks(ui);
                DrawAnswers(ui);
                // Batch objective with four blocks of four questions over the same area as q1-4.
                ui.Draw("KeGuanTiBatch", 190, 290, 240, 160, f =>
                {
                    if (!(f is PaperQuizBatchMatcherForm)) return false;
                    Find<NumericUpDown>(f, "numCount").Value = 4; Find<NumericUpDown>(f, "numQsPerBlock").Value = 4;
                    Find<Button>(f, "btnOk").PerformClick(); return true;
                });
                ui.Draw("Absent", 890, 490, 80, 50);
                ui.Draw("Watermark", 600, 1200, 200, 100);
                Assert.Empty(ui.Messages);
                var types = ui.Types();
                foreach (var t in new[] { TmplType.ShiBie, TmplType.ShiBieLine, TmplType.Barcode, TmplType.Subject, TmplType.FuZhuDingWei, TmplType.KeGuanTi,
                    TmplType.XuanKaoTi, TmplType.SubjectiveScore, TmplType.Absent, TmplType.Watermark })
                    Assert.Contains(t, types);
                // Four SubjectiveScore templates are expected after one score-row draw and one
                // three-box SubjectiveBorder draw.
                Assert.Equal(4, types.Count(t => t == TmplType.SubjectiveScore));
                // The two single objective draws and the batch give at least three.
                Assert.True(types.Count(t => t == TmplType.KeGuanTi) >= 3, string.Join(",", types));
                var tree = Find<TreeView>(ui.Form, "TreeView_TmplOverview");
                // Each template has a tree node keyed by its id.
                Assert.All(ui.Ctl.CurrentPage.TmplList, t => Assert.NotEmpty(tree.Nodes.Find(t.GetId(), true)));
                Assert.True(ui.Ctl.DrawAreaView.GraphicsList.Count > types.Count, "draw objects");

                // select, resize, delete (the Delete key on the draw area and the tree's remove item)
                var watermark = ui.Ctl.CurrentPage.TmplList.First(t => t.GetTmplType() == TmplType.Watermark);
                var obj = watermark.DrawObjects()[0];
                ui.Ctl.SelectTmpl(obj);
                Assert.Equal(watermark.GetId(), tree.SelectedNode.Name);
                // Resizes to a 300-wide region; the saved border must follow.
                ui.Ctl.ResizeTemplate(watermark.GetId(), watermark.GetId(), new RectangleF(610, 1210, 300, 150));
                Assert.Equal(300f, ((FENVIVIA.Common.Model.Tmpl.WatermarkModel)watermark.SaveTmpl()).Border.ToRect().Width);
                // Only the watermark may be selected, so Delete removes nothing else.
                ui.Ctl.DrawAreaView.GraphicsList.UnselectAll();
                obj.Select();
                // Calls the protected OnKeyUp by reflection, as a Delete key release on the draw
                // area.
                typeof(Control).GetMethod("OnKeyUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ui.Ctl.DrawAreaView, new object[] { new KeyEventArgs(Keys.Delete) });
                Assert.DoesNotContain(TmplType.Watermark, ui.Types());
                Assert.Null(tree.Nodes.Find(watermark.GetId(), true).FirstOrDefault());

                var absent = ui.Ctl.CurrentPage.TmplList.First(t => t.GetTmplType() == TmplType.Absent);
                ui.Ctl.DrawAreaView.GraphicsList.UnselectAll();
                // Selects through the same sync path the tree uses, then runs its private remove
                // menu item.
                ui.Ctl.SynSelectStateToDrawArea(absent.GetId());
                var menu = typeof(TmplTreeViewPanel).GetField("ToolStripMenuItem_Remove", BindingFlags.NonPublic | BindingFlags.Instance);
                ((ToolStripMenuItem)menu.GetValue(Find<TmplTreeViewPanel>(ui.Form, "tmplTreeViewPanel"))).PerformClick();
                Assert.DoesNotContain(TmplType.Absent, ui.Types());
            }
        }

        [Fact]
        public void SaveRefusesIncompleteThenStoresVerifiesAndReopens()
        {
            UploadBlankCard(Card(Front), Card(null));
            List<TmplType> saved;
            using (var ui = new Ui())
            {
                // Each save reports the first missing piece; adding it moves the message on, in
                // this order.
                Assert.Equal("第1页试卷缺少页号识别点!", ui.Save());
                ui.Draw("ShiBie", 280, 50, 160, 70);
                Assert.Equal("第1页试卷缺少定位线!", ui.Save());
                ui.Draw("ShiBieLine", 290, 130, 720, 26);
                Assert.Equal("第2页试卷缺少页号识别点!", ui.Save());
                // Choosing QueKao on the back page, with no region drawn, takes the next save past
                // the back page's check; the reopened template shows QueKao on page 2.
                ui.Ctl.SwitchPage(1);
                ui.Ctl.WantAction("QueKao");
                ui.Ctl.SwitchPage(0);
                Assert.Equal("第1张试卷缺少二维码信息!", ui.Save());
                ui.Draw("Barcode", 590, 50, 390, 80);
                Assert.Equal("第1张试卷缺少学科标识!", ui.Save());
                ui.Draw("Subject", 390, 190, 170, 50);
                Assert.Equal("有未选择的客观题,请选择完整!", ui.Save());
                DrawAnswers(ui);

                var results = new Dictionary<string, string>();
                bool absentAsked = false;
                Func<Form, bool> answers = null;
                answers = f =>
                {
                    // Pressing save on the absent prompt returns false so the handler stays set
                    // for the verify form.
                    if (f is AbsentMessageBox) { absentAsked = true; Find<Button>(f, "btnSave").PerformClick(); return false; }
                    // While the objective label still starts with 校验中 the form is left open and
                    // checked again on the next tick.
                    if (!(f is VeryResultForm) || Find<Label>(f, "lblObjective").Text.StartsWith("校验中")) return false;
                    foreach (var r in Rows) results[r] = Find<Label>(f, r).Text;
                    f.Close();
                    return true;
                };
                // Null means no message box appeared.
                Assert.Null(ui.Save(answers));
                Assert.True(absentAsked);
                Assert.All(Rows, r => Assert.Equal("成功", results[r]));
                string templateId = ui.Ctl.HttpModel.TemplateId;
                Assert.False(string.IsNullOrEmpty(templateId));
                // The first store gives version "1"; saving again keeps the id and gives "2".
                Assert.Equal("1", ui.Ctl.HttpModel.Version);

                results.Clear();
                Assert.Null(ui.Save(answers));
                Assert.Equal(templateId, ui.Ctl.HttpModel.TemplateId);
                Assert.Equal("2", ui.Ctl.HttpModel.Version);
                Assert.Equal("成功", results["lblPageNo"]);
                saved = ui.Types();
            }
            using (var again = new Ui())
            {
                // The reopened window must load the id the server stored, the same template types
                // and the back page's QueKao.
                Assert.Equal(StoredTemplateId(), again.Ctl.HttpModel.TemplateId);
                Assert.Equal(saved.OrderBy(t => t), again.Types().OrderBy(t => t));
                Assert.Contains(TmplType.QueKao, again.Types(1));
                Assert.True(again.Ctl.DrawAreaView.GraphicsList.Count >= 12);
            }
        }

        static string StoredTemplateId() => Newtonsoft.Json.Linq.JObject.Parse(
            Get("/khd-sb/ws/answersheetcloud/template/examPlan/3001/paper/4001/?userId=2001&orgId=1001"))["templateId"].ToString();

        [Fact]
        public void RefusesHarmlessMistakes()
        {
            UploadBlankCard(Card(Front), Card(null));
            using (var ui = new Ui())
            {
                // Subject and corner-mark regions over an empty area are refused as having no
                // content.
                ui.Draw("Subject", 500, 1000, 200, 100);
                ui.Draw("FuZhuDingWei", 500, 1000, 100, 100);
                ui.Draw("ShiBie", 280, 50, 160, 70);
                // A second page mark on the same page is refused.
                ui.Draw("ShiBie", 280, 50, 160, 70);
                // ABPaper is refused because the paper is not an AB paper.
                ui.Draw("ABPaper", 890, 490, 80, 50);
                Assert.Equal(new[] { "绘制区域无内容，请重新绘制！", "绘制区域无内容，请重新绘制！", "页号识别点已经标识!", "该试卷类型不是AB卷，不需要标记AB卷标识" }, ui.Messages);
                Assert.Equal("ShiBie", string.Join(",", ui.Types()));
            }
        }

        [Fact]
        public void OddPageCountAndTwoBarcodesOnASheetAreRefused()
        {
            // A single page is refused before any mark is checked.
            UploadBlankCard(Card(Front));
            using (var ui = new Ui())
                Assert.Equal("必须双面数据!", ui.Save());
            // Two fronts form one sheet, so marking both pages puts two barcodes on sheet 1.
            UploadBlankCard(Card(Front), Card(Front));
            using (var ui = new Ui())
            {
                foreach (int page in new[] { 0, 1 })
                {
                    ui.Ctl.SwitchPage(page);
                    ui.Draw("ShiBie", 280, 50, 160, 70);
                    ui.Draw("ShiBieLine", 290, 130, 720, 26);
                    ui.Draw("Barcode", 590, 50, 390, 80);
                }
                Assert.Equal("第1张试卷有两个二维码,请删除一个!", ui.Save());
            }
        }

        /// <summary>
        /// A 700 × 200 image with a 25 × 24 mark at 20, 50, left of whatever boxes are drawn.
        /// </summary>
        static Bitmap ScoreRow(Action<Graphics> boxes) => Card(g => { Fill(g, 20, 50, 25, 24); boxes(g); }, 700, 200);

        [Fact]
        public void SubjectiveScoreFindsOneRowOfBoxesAndItsMark()
        {
            // Six 36 × 24 boxes 50 px apart, at x 80 up to 80 + 5 × 50 = 330.
            var img = ScoreRow(g => { for (int j = 0; j < 6; j++) Box(g, 80 + j * 50, 50, 36, 24); });
            var options = CvSubjectiveScoreUtil.FindSubjectiveScore(img, 6, 0, 60, 40, 330, 44, 0, 1);
            // checkRet is a static field the last call sets.
            Assert.Equal(0, CvSubjectiveScoreUtil.checkRet);
            Assert.Single(options);
            Assert.Equal(6, options[0].Count);
            Assert.Equal(80, options[0][0].X, 0);
            Assert.Equal(330, options[0][5].X, 0);
            var mark = CvSubjectiveScoreUtil.FindSubjectiveScoreFeature(img, 6, 0, 60, 40, 330, 44, 0, 1, options);
            // The mark found must overlap the drawn mark and end left of the first box.
            Assert.True(mark.IntersectsWith(new RectangleF(20, 50, 25, 24)) && mark.Right < 80, mark.ToString());
        }

        [Fact]
        public void SubjectiveScoreRefusesTwoRowsUnequalAndOverlappingBoxes()
        {
            var twoRows = ScoreRow(g => { Box(g, 80, 50, 36, 24); Box(g, 130, 50, 36, 24); Box(g, 80, 110, 36, 24); });
            // Boxes on two rows give null and checkRet -3.
            Assert.Null(CvSubjectiveScoreUtil.FindSubjectiveScore(twoRows, 3, 0, 60, 40, 200, 110, 0, 1));
            Assert.Equal(-3, CvSubjectiveScoreUtil.checkRet);
            var unequal = ScoreRow(g => { Box(g, 80, 50, 36, 24); Box(g, 130, 50, 90, 24); });
            // Boxes of unequal width still return options, but set checkRet to -2.
            Assert.NotNull(CvSubjectiveScoreUtil.FindSubjectiveScore(unequal, 2, 0, 60, 40, 200, 44, 0, 1));
            Assert.Equal(-2, CvSubjectiveScoreUtil.checkRet);
            // Boxes spanning 0–36 and 30–66 overlap and give -1; a 4 px gap with a 2 px vertical
            // offset gives 0.
            Assert.Equal(-1, CvSubjectiveScoreUtil.checkResult(new List<RectangleF> { new RectangleF(0, 0, 36, 24), new RectangleF(30, 0, 36, 24) }));
            Assert.Equal(0, CvSubjectiveScoreUtil.checkResult(new List<RectangleF> { new RectangleF(0, 0, 36, 24), new RectangleF(40, 2, 36, 24) }));
        }

        [Fact]
        public void SubjectiveBorderFindsEachQuestionBoxWithMarkAndScoreArea()
        {
            // Three question boxes at y 20, 160 and 300, each with a mark at x 40 and a 150-wide
            // inner box.
            var img = Card(g => { for (int k = 0; k < 3; k++) { int y = 20 + k * 140; Box(g, 20, y, 300, 120); Fill(g, 40, y + 45, 30, 30); Box(g, 120, y + 30, 150, 60); } }, 400, 460);
            List<OpenCvSharp.Rect> left, right, borders;
            CvSubjectiveScoreUtil.FindSubjectiveBorderY(img, 1, 0, 10, 10, 380, 440, 1, 3, out left, out right, out borders);
            Assert.Equal(new[] { 20, 160, 300 }, borders.Select(b => b.Y));
            Assert.All(left, r => Assert.InRange(r.X, 38, 42));
            Assert.All(right, r => Assert.InRange(r.Width, 148, 152));
            // Assert.Throws matches the exact type, so only a plain Exception passes.
            Assert.Throws<Exception>(() => CvSubjectiveScoreUtil.FindSubjectiveBorderX(img, 1, 0, 10, 10, 380, 440, 0, 4, out left, out right, out borders));
        }
    }
}
