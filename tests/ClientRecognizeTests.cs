using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using FENVIVIA.CardRecognizer.Controller;
using FENVIVIA.CardRecognizer.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service;
using FENVIVIA.CardRecognizer.Util;
using FENVIVIA.Common.Model.Tmpl;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Client recognition: the processor chain on recognition results made here, with the
    /// seed's exam paper and a two-page template (page 0: objective q1 q2, elective e1 and a positioning
    /// feature; page 1: subjective q6).
    /// </summary>
    public class ClientRecognizeTests : IDisposable
    {
        public void Dispose() => System.Threading.SynchronizationContext.SetSynchronizationContext(null);

        const string Template = @"{paperId:'4001',pages:[
            {pageNo:0,fuZhuDingWei:[{border:{x:10,y:10,width:40,height:40}}],
             keGuanTi:[{no:['q1','q2'],name:['1','2']}],xuanKaoTi:[{groupId:'e1',no:['q8','q9'],title:'8-9'}]},
            {pageNo:1,subjectiveScore:[{no:['q6'],name:['6'],options:[[{score:'5'},{score:'10'}]]}]}]}";

        /// <summary>A result the chain accepts: both pages read, student 20260001 of the exam, nothing
        /// abnormal. Page 0 is a.png, page 1 b.png.</summary>
        const string Good = @"{RecognizeResults:{
            'a.png':{paper_number:{status:'SUCCESS',code:'S_1000',value:0},affine_result:{code:'S_9999',value:[]},
              subject_mark:{code:'S_8001'},exam_number:{status:'SUCCESS',code:'S_2000',value:'20260001',examNumberBorder:{X:100,Y:100,Width:300,Height:100}},
              absent_mark:{code:'S_5000',value:'N'},abpaper_mark:{code:'S_6000',value:['Y','N']},
              objective_question:{code:'S_3000',value:[{q_id:'q1',q_options:{A:'Y',B:'N',C:'N',D:'N'}},{q_id:'q2',q_options:{A:'N',B:'N',C:'Y',D:'N'}}]},
              elective_question:{code:'S_4000',value:[{group_id:'e1',question_list:[{question_id:'q8',judge:'Y'},{question_id:'q9',judge:'N'}]}]},
              subjective_question_score:{code:'S_7001'}},
            'b.png':{paper_number:{status:'SUCCESS',code:'S_1000',value:1},affine_result:{code:'S_9999',value:[]},
              subject_mark:{code:'S_8001'},absent_mark:{code:'S_5001'},abpaper_mark:{code:'S_6001'},
              objective_question:{code:'S_3001'},elective_question:{code:'S_4001'},
              subjective_question_score:{code:'S_7000',value:[{q_id:'q6',q_options:{'5':'line','10':'empty'}}]}}}}";

        /// <summary>Runs the chain from its first processor, as RecognizeStep does, on Good changed at path.</summary>
        static RecognizeRecord Process(bool xphy, string path = null, string value = null)
        {
            GlobalParams.ServerProxy = new ServerProxy(CardUploaderTests.Login(), "2001", "1001", CardUploaderTests.Plan, CardUploaderTests.Paper);
            GlobalParams.examPaper = ExamPaper.FromJson(CardUploaderTests.Get("http://kssj.area1.com/kssj-kw/ws/paper/" + CardUploaderTests.Paper));
            GlobalParams.tmplDto = TmplDto.FromJson(JObject.Parse(Template).ToString());
            GlobalParams.IsXphy = xphy;
            var result = JObject.Parse(Good);
            if (path != null) result.SelectToken("RecognizeResults." + path).Replace(JToken.Parse(value));
            var first = typeof(ClientRecognizeService).Assembly.GetType(typeof(Constant).Namespace + ".ExamPageProcessor");
            var record = ClientRecognizeService.Instance.Process("a.png", "b.png", RecognizeResult.FromJson(result.ToString()), first, false);
            GlobalParams.IsXphy = false;
            return record;
        }

        [Fact]
        public void AGoodSheetPassesEveryProcessor()
        {
            foreach (bool xphy in new[] { false, true })
            {
                var record = Process(xphy);
                Assert.Equal(RecognizeStatus.Recognized, record.recognizeStatus);
                Assert.Equal(AbnormalType.None, record.abnormalType);
            }
        }

        [Theory]
        [InlineData("['a.png'].paper_number.status", "'FAIL'", AbnormalType.PageNoUnrecognized)]
        [InlineData("['a.png'].affine_result.code", "'S_1000'", AbnormalType.AffineUnrecognized)]
        [InlineData("['a.png'].subject_mark.code", "'E_8001'", AbnormalType.ExamSubjectUnrecognized)]
        [InlineData("['a.png'].exam_number.value", "'99999999'", AbnormalType.ExamNoUnrecognized)]
        [InlineData("['a.png'].absent_mark.code", "'E_5001'", AbnormalType.AbsentUnrecognized)]
        [InlineData("['a.png'].abpaper_mark.value", "['Y','Y']", AbnormalType.ABPaperUnrecognized)]
        [InlineData("['a.png'].objective_question.value[0].q_options.B", "'Y'", AbnormalType.ObjectiveQuestionUnrecognized)]
        [InlineData("['a.png'].elective_question.value[0].question_list[1].judge", "'Y'", AbnormalType.ElectiveQuestionUnrecognized)]
        public void EachProcessorStopsTheSheetItCannotSettle(string path, string value, AbnormalType expected)
        {
            var record = Process(false, path, value);
            Assert.Equal(RecognizeStatus.Abnormal, record.recognizeStatus);
            Assert.Equal(expected, record.abnormalType);
        }

        [Fact]
        public void ProcessorsPassWhatTheyAccept()
        {
            // Affine: the recognizer reports the positioning it used.
            Assert.Equal(RecognizeStatus.Recognized, Process(false, "['a.png'].affine_result", "{code:'S_1000',value:['location_point_affine']}").recognizeStatus);
            // Absent marked: recognised at once, though the objective answers are not.
            Assert.Equal(RecognizeStatus.Recognized, Process(false, "['a.png'].absent_mark.value", "'Y'").recognizeStatus);
            // A page with no objective questions read gets them from the template, abnormal.
            var missing = Process(false, "['a.png'].objective_question.value", "[]");
            Assert.Equal(AbnormalType.ObjectiveQuestionUnrecognized, missing.abnormalType);
            Assert.Equal(new[] { "q1", "q2" }, RecognizeResult.FromJson(missing.recognizeResult).FindAllAbnormalObjQs().Select(q => q.q_id).OrderBy(q => q));
            // A light fill on one of the two questions (more than a third) makes that question abnormal alone.
            var light = Process(false, "['a.png'].objective_question.value[0].q_options.A", "'U'");
            Assert.Equal(new[] { "q1" }, RecognizeResult.FromJson(light.recognizeResult).FindAllAbnormalObjQs().Select(q => q.q_id));
        }

        [Fact]
        public void OfflineModeChecksTheSubjectiveScores()
        {
            // 5 and 10 both marked: 15 is more than the question's 10 points.
            var record = Process(true, "['b.png'].subjective_question_score.value[0].q_options", "{'5':'line','10':'line'}");
            Assert.Equal(AbnormalType.SubjectiveScoreUnrecognized, record.abnormalType);
            // Without offline mode the chain has no subjective stage.
            Assert.Equal(RecognizeStatus.Recognized, Process(false, "['b.png'].subjective_question_score.value[0].q_options", "{'5':'line','10':'line'}").recognizeStatus);
        }

        // ---- Through the uploader: sheets drawn here on a two-page card, recognised by the local
        // recognizer stand-in (started if nothing answers on 127.0.0.1:5000).

        const int W = 1240, H = 1754;
        static readonly Rectangle[] Corners = { new Rectangle(60, 60, 40, 40), new Rectangle(1140, 60, 40, 40), new Rectangle(60, 1654, 40, 40), new Rectangle(1140, 1654, 40, 40) };
        static Rectangle Box(int row, int col) => new Rectangle(200 + col * 80, 500 + row * 60, 50, 30);
        static JObject R(Rectangle r) => new JObject { ["x"] = r.X, ["y"] = r.Y, ["width"] = r.Width, ["height"] = r.Height };

        /// <summary>Page 0: barcode, objective q1-q5 (rows 0-4), elective e1 (row 6); page 1: one score box for
        /// q6-q8, and q9 when complete (without it the server does not pass the template and the uploader
        /// opens without its dialogs).</summary>
        public static JObject CardTemplate(bool complete = false)
        {
            Func<int, JObject> page = no => new JObject
            {
                ["pageNo"] = no, ["pageBorder"] = R(new Rectangle(0, 0, W, H)),
                ["dingWei"] = new JArray(Corners.Select(c => new JObject { ["border"] = R(c), ["feature"] = R(c) })),
            };
            var p0 = page(0);
            p0["barcode"] = new JObject { ["border"] = R(new Rectangle(100, 150, 300, 300)) };
            p0["keGuanTi"] = new JArray(new JObject
            {
                ["no"] = new JArray("q1", "q2", "q3", "q4", "q5"), ["name"] = new JArray("1", "2", "3", "4", "5"),
                ["options"] = new JArray(Enumerable.Range(0, 5).Select(q => new JArray(Enumerable.Range(0, q == 4 ? 5 : 4).Select(o => R(Box(q, o)))))),
            });
            p0["xuanKaoTi"] = new JArray(new JObject { ["groupId"] = "e1", ["title"] = "8-9", ["no"] = new JArray("q8", "q9"), ["options"] = new JArray(R(Box(6, 0)), R(Box(6, 1))) });
            var p1 = page(1);
            p1["subjectiveScore"] = new JArray(new JObject
            {
                ["no"] = new JArray(new[] { "q6", "q7", "q8", "q9" }.Take(complete ? 4 : 3)), ["name"] = new JArray(new[] { "6", "7", "8", "9" }.Take(complete ? 4 : 3)),
                ["options"] = new JArray(Enumerable.Range(0, complete ? 4 : 3).Select(q => new JArray(new JObject(R(Box(q, 0))) { ["score"] = "10" }))),
            });
            return new JObject { ["paperId"] = CardUploaderTests.Paper, ["pages"] = new JArray(p0, p1) };
        }

        /// <summary>One page of the card: its positioning marks and empty boxes; on a filled sheet the
        /// student's barcode and the filled boxes (row, column).</summary>
        static Bitmap Sheet(int pageNo, string student, params int[] filled)
        {
            var img = new Bitmap(W, H, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(img))
            {
                g.Clear(Color.White);
                foreach (var c in Corners) g.FillRectangle(Brushes.Black, c);
                for (int row = 0; row < 7; row++)
                    for (int col = 0; col < (pageNo == 0 ? 5 : 1); col++) g.DrawRectangle(Pens.Black, Box(row, col));
                for (int i = 0; i + 1 < filled.Length; i += 2) g.FillRectangle(Brushes.Black, Box(filled[i], filled[i + 1]));
                if (student != null && pageNo == 0)
                {
                    var writer = new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 260, Height = 260, Margin = 1 } };
                    using (var qr = writer.Write("E?" + student + "#" + CardUploaderTests.Plan)) g.DrawImage(qr, 120, 170);
                }
            }
            img.SetResolution(150, 150);
            return img;
        }

        public static void PostBlankCardAndTemplate(bool complete = false)
        {
            var cookies = CardUploaderTests.Login();
            using (var http = new HttpClient())
            {
                http.DefaultRequestHeaders.Add("Cookie", "AUTHTOKEN=" + cookies["AUTHTOKEN"]);
                var form = new MultipartFormDataContent();
                form.Add(new StringContent(new JObject { ["examPlanId"] = CardUploaderTests.Plan, ["paperId"] = CardUploaderTests.Paper }.ToString()), "examInfo");
                for (int p = 0; p < 2; p++)
                {
                    var ms = new MemoryStream();
                    using (var blank = Sheet(p, null)) blank.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    form.Add(new ByteArrayContent(ms.ToArray()), "fileUpload", "p" + p + ".png");
                }
                http.PostAsync("http://khd.area1.com/khd-sb/ws/answersheetcloud/blankcard", form).Result.EnsureSuccessStatusCode();
            }
            CardUploaderTests.PostTemplate(CardTemplate(complete));
        }

        /// <summary>The local database where the app looks for it, beside the program (here the runner):
        /// a new one made from the schema, whatever an earlier run left there.</summary>
        public static void FreshDatabase()
        {
            var dir = System.Windows.Forms.Application.StartupPath;
            File.Delete(Path.Combine(dir, "ClientRecognize.mdb"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientRecognize.sql"), Path.Combine(dir, "ClientRecognize.sql"), true);
        }

        /// <summary>Asked off the window's thread: the blocking request would wait for that thread.</summary>
        static bool RecognizerAnswers() => System.Threading.Tasks.Task.Run(() => new ServerProxy().CheckRecognizeExe()).Result;

        /// <summary>The recognizer stand-in, started beside the tests as Program starts it beside the app.</summary>
        static System.Diagnostics.Process StartRecognizer()
        {
            if (RecognizerAnswers()) return null;
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "AscClientRecognize"))) dir = dir.Parent;
            var exe = Path.Combine(dir.FullName, "stubs", "AscClientRecognize", "bin", "Debug", "AscClientRecognize.exe");
            var p = System.Diagnostics.Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false });
            CardUploaderTests.WaitFor(() => RecognizerAnswers(), 10);
            return p;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UploaderRecognisesSheetsAndKeepsTheAbnormalOne(bool offline)
        {
            PostBlankCardAndTemplate();
            var recognizer = StartRecognizer();
            // The app keeps templateInfo.json in its working folder and the database beside the program (here the runner).
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            FreshDatabase();
            try
            {
                GlobalParams.IsXphy = offline;
                GlobalParams.IsClientRecognize = false;
                // Offline mode turns client recognition on when the window opens; otherwise the user does in the settings.
                var c = CardUploaderTests.OpenUploader(keepTemplate: true);
                if (!offline) Assert.True(c.View.SetConfig_clientRecognizeChanged(true));
                Assert.True(GlobalParams.IsClientRecognize);
                Assert.Equal(2, GlobalParams.localBlankCards.Count);
                Assert.True(File.Exists(Path.Combine(Environment.CurrentDirectory, "templateInfo.json")));
                var saved = new List<ZipInfo>();
                c.UploadFileService.UploadFileStatus.UploadSuccess += (s, zips) => { lock (saved) saved.AddRange(zips); };

                // Sheet 1: student 20260001, answers 1A 2C 3B 4AD 5E, elective q9. Sheet 2: a barcode of no student of the exam.
                c.ScannerEvent_PageDone(null, Sheet(0, "20260001", 0, 0, 1, 2, 2, 1, 3, 0, 3, 3, 4, 4, 6, 1));
                c.ScannerEvent_PageDone(null, Sheet(1, null));
                c.ScannerEvent_PageDone(null, Sheet(0, "99999999", 0, 1, 1, 1, 2, 1, 3, 1, 3, 2, 4, 1, 6, 0));
                c.ScannerEvent_PageDone(null, Sheet(1, null));
                c.Upload();

                Assert.True(CardUploaderTests.WaitFor(() => saved.Count == 1 && c.UploadFileService.UploadFileStatus.AbnormalCount == 1, 120));
                Assert.True(CardUploaderTests.WaitFor(() => c.Model.Status == FENVIVIA.CardRecognizer.Model.UploadStatus.Successed, 30));
                var result = RecognizeResult.FromJson(saved[0].RecognizeRecord.recognizeResult).RecognizeResults.Values.First(r => r.paper_number.value == 0);
                Assert.Equal("20260001", result.exam_number.value);
                Assert.Equal(new[] { "A", "C", "B", "AD", "E" }, result.objective_question.value.OrderBy(q => q.q_id)
                    .Select(q => string.Concat(q.q_options.Where(o => o.Value == Constant.OPTION_SELECTED).Select(o => o.Key))));
                Assert.NotNull(saved[0].OriServerPath);
                var db = typeof(ServerProxy).Assembly.GetType("FENVIVIA.CardRecognizer.Util.AccessDbHelper");
                Func<List<RecognizeRecord>> queryAbnormal = () => (List<RecognizeRecord>)db.GetMethod("QueryAbnormalResult").Invoke(db.GetProperty("Instance").GetValue(null), null);
                var abnormal = queryAbnormal();
                Assert.Single(abnormal);
                Assert.Equal(AbnormalType.ExamNoUnrecognized, abnormal[0].abnormalType);
                Assert.Equal(c.Model.LocalPathList[2], abnormal[0].frontPath);

                // 重置, answered OK: the sheets it clears leave the abnormal list with it.
                var ok = new System.Windows.Forms.Timer { Interval = 100 };
                ok.Tick += (s, e) => System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm")
                    .SelectMany(f => f.Controls.OfType<System.Windows.Forms.Button>()).FirstOrDefault(b => b.Text == "OK")?.PerformClick();
                ok.Start();
                c.View.Controls.Cast<System.Windows.Forms.Control>().SelectMany(p => p.Controls.OfType<System.Windows.Forms.Button>()).First(b => b.Text == "重置").PerformClick();
                ok.Dispose();
                Assert.Empty(c.Model.LocalPathList);
                Assert.Empty(queryAbnormal());
                c.View.Close();
            }
            finally
            {
                GlobalParams.IsXphy = false;
                GlobalParams.IsClientRecognize = false;
                if (recognizer != null && !recognizer.HasExited) { recognizer.Kill(); recognizer.WaitForExit(); }
            }
        }

        [Fact]
        public void ClientRecognitionIsRefusedWhenTheRecognizerDoesNotAnswer()
        {
            GlobalParams.IsClientRecognize = false;
            var c = CardUploaderTests.OpenUploader();
            if (RecognizerAnswers()) return; // another test's recognizer still runs
            string message = null;
            CardUploaderTests.CloseWhenShown<System.Windows.Forms.Form>(f => message = f.Text, f => f != c.View);
            Assert.False(c.View.SetConfig_clientRecognizeChanged(true));
            Assert.Equal("系统提示", message);
            Assert.False(GlobalParams.IsClientRecognize);
            c.View.Close();
        }
    }
}
