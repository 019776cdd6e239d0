/*
 * Tests drive the card uploader's abnormal-card window from start to finish. Open builds an
 * uploader and copies two scanner pages into its temp folder. It sets up the template, runs a
 * changed copy of Good through the client recognition processor chain, checks the abnormal type,
 * stores the record and shows the window. Each test then sets the window's private controls and
 * calls its private handlers by reflection (Ctl, Click), and reads the outcome back from the local
 * database (Stored, StoredResult). Modal dialogs are answered by timers that WhenShown starts
 * before the click. GlobalParams is static state shared by all tests: Open sets it and Dispose
 * resets the recognition flags.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using FENVIVIA.CardRecognizer.Controller;
using FENVIVIA.CardRecognizer.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service;
using FENVIVIA.CardRecognizer.UI;
using FENVIVIA.CardRecognizer.UI.CardShowControl;
using FENVIVIA.CardRecognizer.Util;
using FENVIVIA.Common.Model.Tmpl;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The abnormal card window, opened from the card uploader with client recognition on an
    /// abnormal sheet that the processor chain made from a recognition result; each job through the
    /// window's own handlers. Template: page 0 holds barcode, AB and absent marks, objective q1 q2,
    /// elective e1; page 1 the subjective q6; both the corner marks of the
    /// scanner's cards (stubs/scanner), the bottom right one for the page, the others for correction.
    /// </summary>
    public class AbnormalTests : IDisposable
    {
        /// <summary>
        /// Written with single quotes and unquoted names, which JObject.Parse accepts; Open turns
        /// it into standard JSON before TmplDto.FromJson reads it. Pages are 2480 by 3508 px. The
        /// dingWei mark at the bottom right sits at 2291,3319. The three fuZhuDingWei marks are the
        /// ones the affine test moves. The elective group's title '8-9' is the text the
        /// refused-elective message contains.
        /// </summary>
        const string Template = @"{paperId:'4001',pages:[
            {pageNo:0,pageBorder:{x:0,y:0,width:2480,height:3508},dingWei:[{feature:{x:2291,y:3319,width:71,height:71}}],
             fuZhuDingWei:[{feature:{x:118,y:118,width:71,height:71}},{feature:{x:2291,y:118,width:71,height:71}},{feature:{x:118,y:3319,width:71,height:71}}],
             barcode:{border:{x:230,y:320,width:600,height:160}},abpaper:{border:{x:1300,y:320,width:300,height:100}},
             absent:{border:{x:1700,y:320,width:300,height:100}},subject:{border:{x:1300,y:450,width:700,height:100}},
             keGuanTi:[{border:{x:230,y:640,width:700,height:120},no:['q1','q2'],name:['1','2']}],
             xuanKaoTi:[{border:{x:230,y:1830,width:2000,height:400},groupId:'e1',no:['q8','q9'],title:'8-9'}]},
            {pageNo:1,pageBorder:{x:0,y:0,width:2480,height:3508},dingWei:[{feature:{x:2291,y:3319,width:71,height:71}}],
             fuZhuDingWei:[{feature:{x:118,y:118,width:71,height:71}},{feature:{x:2291,y:118,width:71,height:71}},{feature:{x:118,y:3319,width:71,height:71}}],
             subjectiveScore:[{border:{x:230,y:1830,width:2000,height:400},no:['q6'],name:['6'],options:[[{score:'5'},{score:'10'}]]}]}]}";

        /// <summary>A result the chain accepts (student 20260001); page 0 is {A}, page 1 {B}.</summary>
        const string Good = @"{RecognizeResults:{
            '{A}':{paper_number:{status:'SUCCESS',code:'S_1000',value:0},affine_result:{code:'S_9999',value:[]},
              subject_mark:{code:'S_8001'},exam_number:{status:'SUCCESS',code:'S_2000',value:'20260001'},
              absent_mark:{code:'S_5000',value:'N'},abpaper_mark:{code:'S_6000',value:['Y','N']},
              objective_question:{code:'S_3000',value:[{q_id:'q1',q_options:{A:'Y',B:'N',C:'N',D:'N'}},{q_id:'q2',q_options:{A:'N',B:'N',C:'Y',D:'N'}}]},
              elective_question:{code:'S_4000',value:[{group_id:'e1',question_list:[{question_id:'q8',judge:'Y'},{question_id:'q9',judge:'N'}]}]},
              subjective_question_score:{code:'S_7001'}},
            '{B}':{paper_number:{status:'SUCCESS',code:'S_1000',value:1},affine_result:{code:'S_9999',value:[],points:[
              {X:118,Y:118,Width:71,Height:71},{X:2291,Y:118,Width:71,Height:71},{X:118,Y:3319,Width:71,Height:71}]},
              subject_mark:{code:'S_8001'},exam_number:{status:'SUCCESS',code:'S_2001'},absent_mark:{code:'S_5001'},abpaper_mark:{code:'S_6001'},
              objective_question:{code:'S_3001'},elective_question:{code:'S_4001'},
              subjective_question_score:{code:'S_7000',value:[{q_id:'q6',q_options:{'5':'line','10':'empty'}}]}}}}";

        /// <summary>
        /// Static because WhenShown is static; Dispose disposes every timer, including ones whose
        /// dialog never opened, so none answers a dialog of a later test.
        /// </summary>
        static readonly System.Collections.Generic.List<Timer> timers = new System.Collections.Generic.List<Timer>();
        CardUploaderController c;
        AbnormalProcessForm form;
        /// <summary>
        /// Page paths in the uploader's temp folder named 1_1A.png and 1_1B.png, the same names
        /// Open puts into Good's result keys.
        /// </summary>
        string front, back;

        /// <summary>Opens the uploader, stores one sheet made abnormal by changing Good at path, and
        /// opens the abnormal window on it as the uploader's button does (here not modal).</summary>
        void Open(string path, string value, AbnormalType expected, bool xphy = false)
        {
            // The window's awaits come back on this thread, whatever context an earlier test left on it.
            System.Threading.SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            ClientRecognizeTests.FreshDatabase();
            c = Uploader();
            GlobalParams.IsClientRecognize = true;
            GlobalParams.IsXphy = xphy;
            // Re-serialized so the template reaches TmplDto as standard JSON.
            GlobalParams.tmplDto = TmplDto.FromJson(JObject.Parse(Template).ToString());
            GlobalParams.examPaper = ExamPaper.FromJson(CardUploaderTests.Get("http://kssj.area1.com/kssj-kw/ws/paper/" + CardUploaderTests.Paper));
            front = Path.Combine(c.TempDir, "1_1A.png");
            back = Path.Combine(c.TempDir, "1_1B.png");
            File.Copy(CardUploaderTests.ScannerPage("card-1A.png"), front, true);
            File.Copy(CardUploaderTests.ScannerPage("card-1B.png"), back, true);
            // The offline scan also keeps each page as "_ori.png" for the barcode reader.
            File.Copy(front, front.Replace(".png", "_ori.png"), true);
            File.Copy(back, back.Replace(".png", "_ori.png"), true);
            // These file names are what the export test finds back among its exported template
            // pages.
            GlobalParams.localBlankCards = new[] { CardUploaderTests.ScannerPage("card-1A.png"), CardUploaderTests.ScannerPage("card-1B.png") }.ToList();
            // What turning client recognition on leaves: templateInfo.json, and the template with the recognizer.
            string body = new JObject { ["template_papers"] = JArray.FromObject(GlobalParams.localBlankCards), ["template_infos"] = JObject.Parse(GlobalParams.tmplDto.ToJson()) }.ToString();
            File.WriteAllText(Path.Combine(Environment.CurrentDirectory, "templateInfo.json"), body);
            // The template is uploaded only when the recognizer runs or starts within the wait.
            // Running the call on a pool thread keeps it off the WinForms context of this thread,
            // which Wait blocks meanwhile.
            if (StartRecognizer()) System.Threading.Tasks.Task.Run(() => c.ServerProxy.UploadTemplate(body)).Wait();
            AddSheet(front, back);

            // The placeholders become the page file names, so the keys of the result match front
            // and back.
            var result = JObject.Parse(Good.Replace("{A}", "1_1A.png").Replace("{B}", "1_1B.png"));
            // The path is relative to RecognizeResults and needs bracket notation because the keys
            // contain a dot. The value is parsed as JSON, so a string needs its own quotes, as in
            // "'E_5001'". A null path leaves Good unchanged.
            if (path != null) result.SelectToken("RecognizeResults." + path).Replace(JToken.Parse(value));
            // The first processor of the chain, found by name through reflection in the namespace
            // of Constant.
            var first = typeof(ClientRecognizeService).Assembly.GetType(typeof(Constant).Namespace + ".ExamPageProcessor");
            // Off the window thread, as RecognizeStep runs it (the chain waits on server calls).
            var record = System.Threading.Tasks.Task.Run(() => ClientRecognizeService.Instance.Process(front, back, RecognizeResult.FromJson(result.ToString()), first, false)).Result;
            // Guards the setup: the one changed token must cause exactly the abnormal type the
            // test is about before the window is opened.
            Assert.Equal(expected, record.abnormalType);
            // The stored results are cleared before this record goes in, so the window starts from
            // this one sheet.
            Db("DeleteRecognizeResult");
            Db("InsertRecord", record);
            // Set as the uploader would count it; AssertSettled expects it to drop to 0, and the
            // refused-elective test expects it to stay 1.
            c.UploadFileService.UploadFileStatus.AbnormalCount = 1;

            form = new AbnormalProcessForm(c.View);
            // Show, not ShowDialog, so this thread stays free to set controls and call the
            // handlers directly.
            form.Show();
        }

        /// <summary>The uploader as its controller's constructor makes it, without the template check
        /// before the window (its outcome depends on what other tests saved on the server); shown non-modally.</summary>
        static CardUploaderController Uploader()
        {
            var c = new CardUploaderController();
            c.Model = CardUploaderModel.FromJson(new JObject { ["examPlanId"] = CardUploaderTests.Plan, ["subjectName"] = "Math", ["paperId"] = CardUploaderTests.Paper }.ToString());
            // Empty lists because AddSheet and the window's handlers add to and remove from them.
            c.Model.LocalPathList = new System.Collections.Generic.List<string>();
            c.Model.PreDelLocalPaths = new System.Collections.Generic.List<string>();
            c.Model.CurrentPathList = new System.Collections.Generic.List<string>();
            c.View = new CardUploaderForm(c);
            c.Model.Invoker = c.View;
            // The same proxy goes to the controller and to GlobalParams, so code that reads the
            // global talks to the same server session.
            c.ServerProxy = GlobalParams.ServerProxy = new ServerProxy(CardUploaderTests.Login(), "2001", "1001", CardUploaderTests.Plan, CardUploaderTests.Paper);
            c.UploadFileService = new UploadFileService(c.ServerProxy, c.View);
            c.UploadFileService.UploadFileStatus.Invoker = c.View;
            c.View.Show();
            return c;
        }

        /// <summary>The local recognizer (stubs/AscClientRecognize, built beside the app), started as Program does when it is not running.</summary>
        static bool StartRecognizer()
        {
            // Asks on a pool thread and blocks for the answer, the same way Open blocks on the
            // template upload.
            Func<bool> running = () => System.Threading.Tasks.Task.Run(() => new ServerProxy().CheckRecognizeExe()).Result;
            if (running()) return true;
            // Three folders up from a scanner page, then into the app's Debug build output.
            var exe = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(CardUploaderTests.ScannerPage("card-1A.png")))), "FENVIVIA", "bin", "Debug", "AscClientRecognize.exe");
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(exe) { UseShellExecute = false });
            // Returns false when the recognizer never answers within the limit; Open then skips
            // uploading the template.
            return CardUploaderTests.WaitFor(running, 30);
        }

        /// <summary>A scanned sheet in the uploader's list and tree, as ScannerEvent_PageDone adds it.</summary>
        void AddSheet(string a, string b)
        {
            c.Model.LocalPathList.AddRange(new[] { a, b });
            // Counts pages, so the node label uses ScannedCount / 2 as the sheet number. After the
            // first sheet it is 2, giving 1; after a second, 4, giving 2.
            c.Model.ScannedCount += 2;
            // Inserted at 0 so the newest sheet is first in the tree.
            c.View.treeView.Nodes.Insert(0, new TreeNode("第" + c.Model.ScannedCount / 2 + "张"));
        }

        /// <summary>Closes what a failed test left open; the next tests start without client recognition.</summary>
        public void Dispose()
        {
            // A settled test's window has already closed itself, which is why IsDisposed is
            // checked before closing.
            if (form != null && !form.IsDisposed) form.Close();
            if (c != null && !c.View.IsDisposed) c.View.Close();
            timers.ForEach(t => t.Dispose());
            timers.Clear();
            // Open turns these on; they are reset here so other test classes start with client
            // recognition and offline mode off.
            GlobalParams.IsClientRecognize = false;
            GlobalParams.IsXphy = false;
        }

        /// <summary>
        /// Reads a private field of the window by name and casts it. A wrong name makes GetField
        /// return null, and the test fails on GetValue.
        /// </summary>
        T Ctl<T>(string name) => (T)typeof(AbnormalProcessForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>Runs a handler of the window as its control's event would.</summary>
        void Click(string handler)
        {
            // Cleared before every call, so a handler that checks the time of the last click
            // treats each call as a fresh click.
            GlobalParams.LastClickTime = 0;
            // The sender is null. Handlers that need their control as sender are invoked
            // separately with it, as the redraw and key-down calls below do. An exception in the
            // handler reaches the test wrapped in TargetInvocationException.
            typeof(AbnormalProcessForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>The local database (AccessDbHelper is internal to the app).</summary>
        static object Db(string method, params object[] args)
        {
            // Looked up by name in the app's assembly, then its static Instance, then the method
            // by name; the return value is whatever that method returns.
            var type = typeof(ServerProxy).Assembly.GetType("FENVIVIA.CardRecognizer.Util.AccessDbHelper");
            var db = type.GetProperty("Instance").GetValue(null);
            return type.GetMethod(method).Invoke(db, args);
        }

        /// <summary>
        /// Records are looked up by front page path, which is also the record's recognizeId, as the
        /// drop test sets both.
        /// </summary>
        RecognizeRecord Stored() => (RecognizeRecord)Db("GetRecognizeRecord", front);

        /// <summary>
        /// Reads the stored result that the window's handlers wrote back, so the tests check what
        /// was saved rather than what the controls show.
        /// </summary>
        JToken StoredResult(string path) => JObject.Parse(Stored().recognizeResult).SelectToken("RecognizeResults." + path);

        /// <summary>Settled: handed on to zipping, nothing left for the window, which closed.</summary>
        void AssertSettled()
        {
            // The window closes itself once nothing is left to handle; WaitFor polls for that.
            Assert.True(CardUploaderTests.WaitFor(() => form.IsDisposed));
            Assert.Equal(RecognizeStatus.RecognizedAfterHandle, Stored().recognizeStatus);
            // Open set the count to 1, so the handled sheet has to bring it to 0.
            Assert.Equal(0, c.UploadFileService.UploadFileStatus.AbnormalCount);
        }

        /// <summary>Answers the next modal dialog the window opens (act returns true when it was the one).</summary>
        static void WhenShown(Func<Form, bool> act)
        {
            // A WinForms timer ticks on the UI thread even while a modal dialog's message loop
            // runs inside the clicked handler. That is why the answer must be registered before
            // Click.
            var timer = new Timer { Interval = 100 };
            timers.Add(timer);
            timer.Tick += (s, e) =>
            {
                // A copy of OpenForms, since act may close a form while the loop runs; hidden
                // forms are skipped.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (f.Visible && act(f)) { timer.Dispose(); return; }
            };
            timer.Start();
        }

        /// <summary>Closes the next message box, keeping its text.</summary>
        static void OkMessage(System.Collections.Generic.List<string> seen)
        {
            WhenShown(f =>
            {
                // A message box is recognised by its private msgbox_text field; any other form is
                // left alone by returning false.
                var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as string;
                if (text == null) return false;
                seen.Add(text);
                f.Close();
                return true;
            });
        }

        [Fact]
        public void AbsentIsMarkedOnItsTab()
        {
            // An error code on the front's absent mark makes the chain report the absent mark as
            // unrecognised.
            Open("['1_1A.png'].absent_mark.code", "'E_5001'", AbnormalType.AbsentUnrecognized);
            // Only the absent tab is offered for this kind of fault.
            Assert.Equal(new[] { Ctl<TabPage>("tpAbsent") }, Ctl<TabControl>("tcAbnormal").TabPages.Cast<TabPage>());
            Ctl<RadioButton>("rbtAbsent").Checked = true;
            Click("btnSubmitAbsent_Click");
            Assert.Equal("Y", (string)StoredResult("['1_1A.png'].absent_mark.value"));
            AssertSettled();
        }

        [Fact]
        public void AbPaperIsChosenOnItsTab()
        {
            // Both A and B read as marked on the front.
            Open("['1_1A.png'].abpaper_mark.value", "['Y','Y']", AbnormalType.ABPaperUnrecognized);
            Ctl<RadioButton>("rbtnB").Checked = true;
            Click("btnSubmitAb_Click");
            // Index 0 holds A and index 1 holds B, so choosing B gives ["N","Y"].
            Assert.Equal(new[] { "N", "Y" }, StoredResult("['1_1A.png'].abpaper_mark.value").Values<string>());
            AssertSettled();
        }

        [Fact]
        public void AbPaperIsChosenOnTheBackPage()
        {
            // The back page gets a readable code with both marks set, while the front keeps its
            // valid ["Y","N"], so only the back is at fault.
            Open("['1_1B.png'].abpaper_mark", "{code:'S_6000',value:['Y','Y']}", AbnormalType.ABPaperUnrecognized);
            // Index 1 selects the back page, so the choice is written under 1_1B.png.
            Ctl<ComboBox>("cbbAbSelectPage").SelectedIndex = 1;
            Ctl<RadioButton>("rbtnA").Checked = true;
            Click("btnSubmitAb_Click");
            Assert.Equal(new[] { "Y", "N" }, StoredResult("['1_1B.png'].abpaper_mark.value").Values<string>());
            AssertSettled();
        }

        [Fact]
        public void ObjectiveAnswerIsCorrectedOnItsTab()
        {
            // Question 1 takes one answer; A and B are both read as marked. Offline mode, whose chain ends
            // on the subjective stage and returns Corrected.
            Open("['1_1A.png'].objective_question.value[0].q_options.B", "'Y'", AbnormalType.ObjectiveQuestionUnrecognized, true);
            // One check box per option, A to D, in the objective question control.
            var options = Ctl<ObjectiveQs>("objectiveQs").Controls.OfType<CheckBox>().ToList();
            Assert.Equal(4, options.Count);
            options.Single(o => o.Text == "B").Checked = false;
            Click("btnSubmitObjective_Click");
            // A JSONPath filter picks q1 by its q_id, not by its position.
            Assert.Equal("N", (string)StoredResult("['1_1A.png'].objective_question.value[?(@.q_id=='q1')].q_options.B"));
            AssertSettled();
        }

        [Fact]
        public void ElectiveChoiceIsCorrectedOnItsTab()
        {
            // Group e1 asks for one of q8 and q9; both are read as chosen.
            Open("['1_1A.png'].elective_question.value[0].question_list[1].judge", "'Y'", AbnormalType.ElectiveQuestionUnrecognized);
            // The tab holds one group control for e1; each box's Tag carries the question number
            // it stands for.
            var group = Ctl<TabPage>("tpElective").Controls.OfType<QsGroup>().Single();
            group.Controls.OfType<CheckBox>().Single(b => b.Checked && ((FENVIVIA.Common.Model.DataModel.QsGroupItemModel)b.Tag).QsNo == "q9").Checked = false;
            Click("btnSubmitEle_Click");
            // Only q9 is cleared; q8 stays chosen, which satisfies the group's one-of-two rule.
            Assert.Equal("N", (string)StoredResult("['1_1A.png'].elective_question.value[0].question_list[?(@.question_id=='q9')].judge"));
            AssertSettled();
        }

        [Fact]
        public void ElectiveWithTooFewChosenIsRefused()
        {
            Open("['1_1A.png'].elective_question.value[0].question_list[1].judge", "'Y'", AbnormalType.ElectiveQuestionUnrecognized);
            // With no box checked the group has too few choices.
            foreach (var b in Ctl<TabPage>("tpElective").Controls.OfType<QsGroup>().Single().Controls.OfType<CheckBox>()) b.Checked = false;
            var seen = new System.Collections.Generic.List<string>();
            // Registered before the click, because the handler shows the message box modally and
            // returns only after it is closed.
            OkMessage(seen);
            Click("btnSubmitEle_Click");
            // The message carries the group title '8-9' from Template.
            Assert.Equal(new[] { "8-9选择不正确或未选择完成！" }, seen);
            Assert.False(form.IsDisposed);
            // A refused submit changes nothing: the window stays open, the record stays abnormal
            // and the count stays 1.
            Assert.Equal(RecognizeStatus.Abnormal, Stored().recognizeStatus);
            Assert.Equal(1, c.UploadFileService.UploadFileStatus.AbnormalCount);
        }

        [Fact]
        public void SubjectiveScoreIsChosenOnItsTab()
        {
            // Offline mode: 5 and 10 both marked for a question of 10 points.
            Open("['1_1B.png'].subjective_question_score.value[0].q_options", "{'5':'line','10':'line'}", AbnormalType.SubjectiveScoreUnrecognized, true);
            // Clicking the score button chooses 10 of the two marked scores.
            Ctl<SubjectiveQs>("subjectiveQs").Controls.OfType<Button>().Single(b => b.Text == "10").PerformClick();
            Click("btnSubmitSubjective_Click");
            // The handler writes Y and N in place of the recognizer's line and empty values: 10
            // becomes Y and 5 becomes N.
            Assert.Equal("Y", (string)StoredResult("['1_1B.png'].subjective_question_score.value[0].q_options['10']"));
            Assert.Equal("N", (string)StoredResult("['1_1B.png'].subjective_question_score.value[0].q_options['5']"));
            AssertSettled();
        }

        [Fact]
        public void SubjectIsConfirmedOnItsTab()
        {
            Open("['1_1A.png'].subject_mark.code", "'E_8001'", AbnormalType.ExamSubjectUnrecognized);
            // The name comes from the subjectName given to the model in Uploader.
            Assert.Equal("Math", Ctl<Label>("lblSubjectName").Text);
            Click("btnSubmitSubject_Click");
            AssertSettled();
            // Confirming sets the subject mark to a success code; it is read after AssertSettled,
            // once the window has finished.
            Assert.Equal("S_8000", (string)StoredResult("['1_1A.png'].subject_mark.code"));
        }

        [Fact]
        public void ExamNumberIsFoundByNameAndNumber()
        {
            // An exam number that belongs to no seeded student.
            Open("['1_1A.png'].exam_number.value", "'99999999'", AbnormalType.ExamNoUnrecognized);
            // Set while the window handles an exam number, and cleared again once the sheet is
            // settled, as the end of the test checks.
            Assert.True(GlobalParams.isProcessExamNo);
            // Two students are called Zhang: the chooser opens and the second is taken.
            WhenShown(f =>
            {
                if (!(f is ExamNoSelectForm)) return false;
                // The chooser's first control is its list of matching students; the second entry
                // is taken.
                var list = (ListView)f.Controls[0];
                list.Items[1].Selected = true;
                f.GetType().GetMethod("btnOk_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { null, EventArgs.Empty });
                return true;
            });
            Ctl<TextBox>("txtSearchName").Text = "Zhang";
            Click("btnSearchStuSure_Click");
            // The search answers asynchronously, so this waits for the field to fill and the next
            // line asserts it.
            CardUploaderTests.WaitFor(() => Ctl<TextBox>("tbExamNo").Text == "20260004");
            Assert.Equal("20260004", Ctl<TextBox>("tbExamNo").Text);
            Assert.Equal("Zhang Wei", Ctl<Label>("lblSearchStuName").Text);
            // A student number typed and Enter: one student.
            var search = Ctl<TextBox>("txtSearchName");
            search.Text = "2024030102";
            // The text box is passed as sender, and Enter starts the search the same way the
            // button does.
            typeof(AbnormalProcessForm).GetMethod("txtSearchName_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { search, new KeyEventArgs(Keys.Enter) });
            Assert.True(CardUploaderTests.WaitFor(() => Ctl<TextBox>("tbExamNo").Text == "20260002"));
            Click("btnSubmitExamNo_Click");
            Assert.Equal("20260002", (string)StoredResult("['1_1A.png'].exam_number.value"));
            AssertSettled();
            Assert.False(GlobalParams.isProcessExamNo);
        }

        [Fact]
        public void ExamNumberIsWrittenToTheChosenBackPage()
        {
            Open("['1_1A.png'].exam_number.value", "'99999999'", AbnormalType.ExamNoUnrecognized);
            // Index 1 writes the number into the back page's result, although the fault was found
            // on the front.
            Ctl<ComboBox>("cbbExamNoPageNo").SelectedIndex = 1;
            Ctl<TextBox>("tbExamNo").Text = "20260002";
            Click("btnSubmitExamNo_Click");
            Assert.Equal("20260002", (string)StoredResult("['1_1B.png'].exam_number.value"));
            AssertSettled();
        }

        [Fact]
        public void DropNextAndExport()
        {
            Open("['1_1A.png'].absent_mark.code", "'E_5001'", AbnormalType.AbsentUnrecognized);
            // A second abnormal sheet of the same kind.
            var record2 = Stored();
            string front2 = front.Replace("1_1A", "2_2A"), back2 = back.Replace("1_1B", "2_2B");
            File.Copy(front, front2); File.Copy(back, back2);
            // The database key and the front path must both point at the new page for Stored and
            // the window to find it.
            record2.recognizeId = record2.frontPath = front2;
            record2.backPath = back2;
            // The page names inside the result JSON are renamed as well, so its keys match the new
            // files.
            record2.recognizeResult = record2.recognizeResult.Replace("1_1A", "2_2A").Replace("1_1B", "2_2B");
            Db("InsertRecord", record2);
            AddSheet(front2, back2);
            c.UploadFileService.UploadFileStatus.AbnormalCount = 2;
            // Makes the window reload the abnormal records of this type, now two.
            form.RefreshAbnormalCount(AbnormalType.AbsentUnrecognized, false);
            var chain = Ctl<AbnormalChain>("abnormalChain");
            string first = chain.GetCurrentRecord().frontPath;

            // Moving on has to change the current sheet to the other record.
            Click("btnProcessNext_Click");
            Assert.NotEqual(first, chain.GetCurrentRecord().frontPath);

            // Export: the sheet, its template pages and templateInfo.json into a new folder there.
            string dir = Path.Combine(Path.GetTempPath(), "abnormal-export-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            WhenShown(f =>
            {
                // The folder dialog's form is recognised by a private owner field holding the
                // FolderBrowserDialog. Setting its DialogResult closes it as if OK were pressed.
                var chooser = f.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as FolderBrowserDialog;
                if (chooser == null) return false;
                chooser.SelectedPath = dir;
                f.DialogResult = DialogResult.OK;
                return true;
            });
            var seen = new System.Collections.Generic.List<string>();
            // Two answers are pending at once; each acts only on its own kind of form.
            OkMessage(seen);
            Click("btnDownload_Click");
            Assert.Equal(new[] { "下载完成！" }, seen);
            // The export makes one subfolder inside the chosen folder and puts the files there.
            var files = Directory.GetFiles(Directory.GetDirectories(dir).Single()).Select(Path.GetFileName).OrderBy(n => n);
            Assert.Equal(new[] { "templateInfo.json", "异常卡1.png", "异常卡2.png", "模板card-1A.png", "模板card-1B.png" }, files);

            // Drop the current sheet: gone from the database and the uploader, one left.
            string dropped = chain.GetCurrentRecord().frontPath;
            Click("btnKillCard_Click");
            // For a deleted key the lookup still returns a record, but with a null frontPath.
            Assert.Null(((RecognizeRecord)Db("GetRecognizeRecord", dropped)).frontPath);
            Assert.DoesNotContain(dropped, c.Model.LocalPathList);
            // The count drops from 2 to 1.
            Assert.Equal(1, c.UploadFileService.UploadFileStatus.AbnormalCount);
            // Whichever sheet was current when dropped, the other one must become current: front2
            // if the first was dropped, otherwise front.
            Assert.Equal(first == dropped ? front2 : front, chain.GetCurrentRecord().frontPath);
        }
        [Fact]
        public void PageNumbersChosenOnTheirTabAreRecognisedAgain()
        {
            // A failed page number on the front, in offline mode.
            Open("['1_1A.png'].paper_number.status", "'FAIL'", AbnormalType.PageNoUnrecognized, true);
            var first = Ctl<ComboBox>("cbbPageNoFirst");
            // The choices are shown as 1 and 2, for pages 0 and 1.
            Assert.Equal(new object[] { 1, 2 }, first.Items.Cast<object>());
            first.SelectedIndex = 1;
            // Choosing page 2 for the first sheet moves the second combo to page 1, so the two
            // never hold the same page.
            Assert.Equal(0, Ctl<ComboBox>("cbbPageNoSecond").SelectedIndex);
            first.SelectedIndex = 0;
            Click("btnSubmitPageNo_Click");
            // The recognizer reads the pages given (0 and 1) and the chain goes on past the page number.
            Assert.True(CardUploaderTests.WaitFor(() => Stored().abnormalType != AbnormalType.PageNoUnrecognized, 60));
            // The recognizer's new output is kept in oriRecognizeResult; page 0 must now read as a
            // success and page 1 as page number 1.
            var ori = JObject.Parse(Stored().oriRecognizeResult);
            Assert.Equal("S_1000", (string)ori["1_1A.png"]["paper_number"]["code"]);
            Assert.Equal(1, (int)ori["1_1B.png"]["paper_number"]["value"]);
        }

        [Fact]
        public void AffineMarksRedrawnOnTheirTabAreRecognisedAgain()
        {
            // An error code with no points leaves the front unpositioned.
            Open("['1_1A.png'].affine_result", "{code:'E_1010',value:[],points:[]}", AbnormalType.AffineUnrecognized, true);
            // On the sheet the three correction marks of the front are printed 300 px off their place.
            var marks = new[] { new System.Drawing.Rectangle(118, 118, 71, 71), new System.Drawing.Rectangle(2291, 118, 71, 71), new System.Drawing.Rectangle(118, 3319, 71, 71) };
            // Horizontal shifts: 118 becomes 418, 2291 becomes 1991, and the bottom-left 118
            // becomes 418.
            var moved = new[] { 300, -300, 300 };
            // Drawn into a new bitmap because a Bitmap opened from a file keeps that file locked.
            // src is disposed before Save overwrites front.
            using (var src = new System.Drawing.Bitmap(front))
            using (var img = new System.Drawing.Bitmap(src.Width, src.Height))
            {
                using (var g = System.Drawing.Graphics.FromImage(img))
                {
                    g.DrawImage(src, new System.Drawing.Rectangle(0, 0, src.Width, src.Height));
                    for (int i = 0; i < 3; i++)
                    {
                        // Each mark is whited out where the template expects it and printed black
                        // at its shifted place.
                        g.FillRectangle(System.Drawing.Brushes.White, marks[i]);
                        marks[i].Offset(moved[i], 0);
                        g.FillRectangle(System.Drawing.Brushes.Black, marks[i]);
                    }
                }
                src.Dispose();
                img.Save(front, System.Drawing.Imaging.ImageFormat.Png);
            }
            // Makes the window reload so it shows the altered front image.
            form.RefreshAbnormalCount(AbnormalType.AffineUnrecognized, false);

            // Redraw each: the button, then a rectangle dragged around the mark where it is printed.
            var area = ((CardShow)typeof(AbnormalProcessForm).GetField("frontCardShow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).cardShowImageArea.DrawArea;
            // Image pixels to control pixels. For example, with a client width of 620 over an
            // image width of 2480, sx is 0.25, and the first mark's press at 418 - 25 = 393 lands
            // at x 98.
            float sx = (float)area.ClientSize.Width / area.ImageSize.Width, sy = (float)area.ClientSize.Height / area.ImageSize.Height;
            Action<string, int, int> mouse = (handler, x, y) => typeof(ImageAreaDrawArea).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(area, new object[] { area, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
            for (int i = 0; i < 3; i++)
            {
                var redraw = Ctl<Button>("btnRedrawAffine" + (i + 1));
                // The button is passed as sender so the handler knows which of the three marks is
                // being redrawn.
                typeof(AbnormalProcessForm).GetMethod("btnRedrawAffine_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { redraw, EventArgs.Empty });
                // The drag runs from 25 image px above and left of the shifted mark to 25 px below
                // and right of it, so the rectangle encloses the mark.
                mouse("DrawArea_MouseDown", (int)((marks[i].X - 25) * sx), (int)((marks[i].Y - 25) * sy));
                mouse("DrawArea_MouseMove", (int)((marks[i].Right + 25) * sx), (int)((marks[i].Bottom + 25) * sy));
                mouse("DrawArea_MouseUp", (int)((marks[i].Right + 25) * sx), (int)((marks[i].Bottom + 25) * sy));
                // The button turns green once its mark has been redrawn.
                Assert.Equal(System.Drawing.Color.MediumSeaGreen, redraw.BackColor);
            }
            var seen = new System.Collections.Generic.List<string>();
            // Any message box during the re-recognition would signal a failure, so its text is
            // captured.
            OkMessage(seen);
            Click("btnSubmitAffine_Click");
            // Recognised again with the marks as drawn: positioned, the chain goes on.
            Assert.True(CardUploaderTests.WaitFor(() => Stored().abnormalType != AbnormalType.AffineUnrecognized || seen.Count > 0, 60));
            Assert.Empty(seen);
            var ori = JObject.Parse(Stored().oriRecognizeResult);
            // The new output marks the front as positioned by the redrawn points.
            Assert.Contains("location_point_affine", ori["1_1A.png"]["affine_result"]["value"].Values<string>());
        }
    }
}
