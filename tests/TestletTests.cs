/*
 * Drives the testlet window through the TestletController singleton. Each window test first makes
 * sure a blank card exists on the server and starts a timer that answers message boxes and records
 * their text. It then opens TestletMainForm with question groups read from the page at
 * SERVER_DOMAIN_SRS. One test draws areas, saves, reopens and checks that the rectangles return;
 * another checks TestletModel's validation messages directly; the third checks the prompt on
 * leaving and the reported CloseSender.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FENVIVIA.BlankCardUploader.Model;
using FENVIVIA.MainApp.Testlet;
using FENVIVIA.MainApp.Testlet.Controller;
using FENVIVIA.MainApp.Testlet.Model;
using FENVIVIA.MainApp.Testlet.UI;
using Newtonsoft.Json.Linq;
using Xunit;
using static FENVIVIA.MainApp.Testlet.Constent;

namespace Tests
{
    /// <summary>
    /// The testlet window as MainController.ShowTestletForm opens it, on blank cards stored on the
    /// stand-in server, with the question groups the site's page hands over.
    /// </summary>
    public class TestletTests
    {
        /// <summary>
        /// The plan and paper ids come from CardUploaderTests, so the window asks for the same
        /// blank card that EnsureBlankCard stores.
        /// </summary>
        static readonly string ExamInfo = new JObject { ["examPlanId"] = CardUploaderTests.Plan, ["examPlanName"] = "Term Exam", ["subjectName"] = "Math", ["paperId"] = CardUploaderTests.Paper }.ToString();
        static readonly string UserInfo = new JObject { ["userId"] = "2001", ["orgId"] = "1001" }.ToString();

        /// <summary>The question groups of the site's _showTestletForm line, as the page passes them.</summary>
        static string SiteGroups()
        {
            var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(System.Configuration.ConfigurationManager.AppSettings["SERVER_DOMAIN_SRS"]);
            request.CookieContainer = new System.Net.CookieContainer();
            string page;
            using (var response = request.GetResponse())
            using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
                page = reader.ReadToEnd();
            // First throws, and so fails the test, if no line of the page starts with the call.
            var line = page.Split('\n').First(l => l.Trim().StartsWith("_showTestletForm("));
            // The call prefix and the trailing ')' and ';' are cut off and the rest is wrapped in
            // brackets, so the argument list parses as one JSON array; for _showTestletForm(1,
            // "a", {}, [..]); the array is [1, "a", {}, [..]], and index 3 is the fourth argument.
            var args = JArray.Parse("[" + line.Trim().Substring("_showTestletForm(".Length).TrimEnd(')', ';') + "]");
            return args[3].ToString();
        }

        static void EnsureBlankCard()
        {
            var proxy = new FENVIVIA.BlankCardUploader.Util.ServerProxy(CardUploaderTests.Login(), CardUploaderTests.Plan, CardUploaderTests.Paper, "2001", "1001");
            // A card is uploaded only when the server returns null or empty data, so repeated runs
            // reuse the stored card; Result and Wait block the test thread.
            if (!string.IsNullOrEmpty(proxy.GetBlankCardData().Result)) return;
            var model = new BlankCardModel { ExamPlanId = CardUploaderTests.Plan, PaperId = CardUploaderTests.Paper };
            model.LocalImgPaths.Add(CardUploaderTests.ScannerPage("card-1A.png"));
            model.LocalImgPaths.Add(CardUploaderTests.ScannerPage("card-1B.png"));
            proxy.UploadFile(model).Wait();
        }

        /// <summary>Answers every message box with the given button and keeps its text.</summary>
        static System.Windows.Forms.Timer AnswerMessageBoxes(DialogResult answer, List<string> seen)
        {
            // A WinForms timer ticks on the UI thread, and only while that thread pumps messages,
            // as it does inside a modal message box's loop.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // ToList takes a snapshot before any form is closed, so OpenForms is not
                // enumerated while it changes.
                foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible).ToList())
                {
                    // The text is read from the private field msgbox_text by reflection; GetField
                    // returns null and the call throws if the field is absent.
                    seen.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                    // Setting DialogResult on a form shown modally closes it with that result.
                    f.DialogResult = answer;
                }
            };
            timer.Start();
            // The caller disposes the timer; until then it keeps answering boxes, including those
            // raised by later tests.
            return timer;
        }

        static TestletMainForm Open(string groups)
        {
            // A window left by another test must not hear this window's controller.
            TestletController.Instance.Destroy();
            var form = new TestletMainForm(ExamInfo, UserInfo, CardUploaderTests.Login(), groups);
            form.Show();
            // The test touches the controller only after it has both a model and the local picture
            // paths.
            Assert.True(CardUploaderTests.WaitFor(() => TestletController.Instance.Model != null && TestletController.Instance.LocalPicturesPaths != null));
            return form;
        }

        /// <summary>
        /// Searches all child controls; indexing throws if no control has the name, and the cast
        /// throws if it is not a Button.
        /// </summary>
        static void Click(Form form, string name) => ((Button)form.Controls.Find(name, true)[0]).PerformClick();

        /// <summary>Draws, as the draw tools do, an area for every group and a mark area for each question inside it.</summary>
        static void DrawAll(TestletController c, int top)
        {
            foreach (var g in c.Model.GroupList)
            {
                // The current group, and below the current question, is set before each New call,
                // in the order the draw tools use.
                c.ChangeCurrentGroupID(g.QuestionGroupId);
                c.NewCoordObject(c.ImageSize, new RectangleF(100, top, 1200, 400));
                int x = 120;
                foreach (var q in g.MarkPapersQuestionList)
                {
                    c.ChangeCurrentQsID(q);
                    c.NewMarkObject(c.ImageSize, new RectangleF(x, top + 20, 200, 100));
                    x += 250;
                }
                // With top 200, group 0's area is (100,200,1200,400) with marks at (120,220),
                // (370,220) and so on; group 1's area starts at y 700.
                top += 500;
            }
        }

        [Fact]
        public void SavedAreasComeBackWhereTheyWereDrawn()
        {
            EnsureBlankCard();
            var seen = new List<string>();
            var timer = AnswerMessageBoxes(DialogResult.OK, seen);
            var form = Open(SiteGroups());
            var c = TestletController.Instance;
            // ToList copies each group's areas, so removing them does not alter the list being
            // looped over.
            foreach (var g in c.Model.GroupList) foreach (var a in g.AnswerCardInfos.ToList()) c.RemoveCoordAreaById(a.Id);
            // The mark areas live in a static model shared by all windows, so they are cleared
            // separately.
            TestletController.QsMarkAreasModel.QsMarkAreas.Clear();
            DrawAll(c, 200);
            Click(form, "btnSave");
            // Saving with the success box answered OK closes the window and reports the close
            // button as its sender.
            Assert.True(CardUploaderTests.WaitFor(() => form.IsDisposed));
            Assert.Equal(CloseSender.CloseBtn, form.CloseSender);
            Assert.Contains(SUCCESS_MESSAGE_1, seen);

            form = Open(SiteGroups());
            c = TestletController.Instance;
            for (int i = 0; i < c.Model.GroupList.Count; i++)
                Assert.Equal(new RectangleF(100, 200 + 500 * i, 1200, 400), c.Model.GroupList[i].AnswerCardInfos.Single().Rectangle);
            var mark = TestletController.QsMarkAreasModel.GetQsMarkAreaByQsId(c.Model.GroupList[0].MarkPapersQuestionList[0].testQuestionId);
            // The first question's mark was drawn at x 120.
            Assert.Equal(120, mark.MarkArea.X);
            // A freshly loaded window reports no changes.
            Assert.False(c.HasModified());
            form.Close();
            timer.Dispose();
        }

        [Fact]
        public void ModelRefusesGroupsWithoutAreaAndMarksOutsideIt()
        {
            var q = new QuestionInfo { testQuestionId = "q6", questionName = "6" };
            var group = new QuestionGroup { QuestionGroupId = 1, AnswerCardInfos = new List<CoordObject>(), MarkPapersQuestionList = new List<QuestionInfo> { q } };
            var model = new TestletModel { GroupList = new List<QuestionGroup> { group } };
            // A group without an area gives ERROR_MESSAGE_1 with the group id.
            Assert.Equal(string.Format(ERROR_MESSAGE_1, 1), model.IsValidated());

            group.AnswerCardInfos.Add(new CoordObject { GroupId = 1, AnswerSheetPageOrder = 1, Rectangle = new RectangleF(100, 100, 500, 300) });
            // The static mark model is replaced, so this check starts without marks left by other
            // tests.
            TestletController.QsMarkAreasModel = new QsMarkAreasModel { QsMarkAreas = new List<QsMarkArea>() };
            Assert.Equal(string.Format(ERROR_MESSAGE_7, 1, "6"), model.IsMarkAreaValidated());
            TestletController.QsMarkAreasModel.QsMarkAreas.Add(new QsMarkArea { QuestionId = "q6", QuestionGroupId = 1, MarkArea = new CoordObjectDto(550, 120, 100, 50, 1) });
            // The mark spans x 550 to 650, past the area's right edge at 600, which gives
            // ERROR_MESSAGE_8.
            Assert.Equal(string.Format(ERROR_MESSAGE_8, 1, "6"), model.IsMarkAreaValidated());
            TestletController.QsMarkAreasModel.QsMarkAreas[0].MarkArea.X = 150;
            // At x 150 the mark spans 150–250 and y 120–170, inside the area's 100–600 by 100–400,
            // so no message is returned.
            Assert.Equal(string.Empty, model.IsMarkAreaValidated());
        }

        [Fact]
        public void LeavingWithChangesAsksAndTellsHowTheWindowWasLeft()
        {
            EnsureBlankCard();
            var seen = new List<string>();
            var timer = AnswerMessageBoxes(DialogResult.Yes, seen);
            var form = Open(SiteGroups());
            var c = TestletController.Instance;
            c.ChangeCurrentGroupID(c.Model.GroupList[0].QuestionGroupId);
            // One new area makes the window modified, so closing it raises ERROR_MESSAGE_6, which
            // the timer answers Yes.
            c.NewCoordObject(c.ImageSize, new RectangleF(100, 2000, 1200, 300));
            form.Close();
            // The timer answers the box inside Close, so the form is already disposed when Close
            // returns.
            Assert.True(form.IsDisposed);
            Assert.Equal(CloseSender.NOWOLRD, form.CloseSender);
            Assert.Contains(ERROR_MESSAGE_6, seen);

            form = Open(SiteGroups());
            Click(form, "btnPre");
            Assert.True(form.IsDisposed);
            Assert.Equal(CloseSender.PreBtn, form.CloseSender);
            timer.Dispose();
        }
    }
}
