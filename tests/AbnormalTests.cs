using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FENVIVIA.CardRecognizer.Controller;
using FENVIVIA.CardRecognizer.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service;
using FENVIVIA.CardRecognizer.UI;
using FENVIVIA.CardRecognizer.Util;
using FENVIVIA.Common.Model.Tmpl;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The abnormal card window (issue 8), opened from the card uploader with client recognition on an
    /// abnormal sheet that the processor chain made from a recognition result; each job through the
    /// window's own handlers. Template: page 0 holds barcode, AB and absent marks, objective q1 q2,
    /// elective e1; page 1 the subjective q6.
    /// </summary>
    public class AbnormalTests
    {
        const string Template = @"{paperId:'4001',pages:[
            {pageNo:0,barcode:{border:{x:230,y:320,width:600,height:160}},abpaper:{border:{x:1300,y:320,width:300,height:100}},
             absent:{border:{x:1700,y:320,width:300,height:100}},
             fuZhuDingWei:[{border:{x:118,y:118,width:70,height:70},feature:{x:118,y:118,width:70,height:70}}],
             keGuanTi:[{border:{x:230,y:640,width:700,height:120},no:['q1','q2'],name:['1','2']}],
             xuanKaoTi:[{border:{x:230,y:1830,width:2000,height:400},groupId:'e1',no:['q8','q9'],title:'8-9'}]},
            {pageNo:1,subjectiveScore:[{border:{x:230,y:1830,width:2000,height:400},no:['q6'],name:['6'],options:[[{score:'5'},{score:'10'}]]}]}]}";

        /// <summary>A result the chain accepts (student 20260001); page 0 is {A}, page 1 {B}.</summary>
        const string Good = @"{RecognizeResults:{
            '{A}':{paper_number:{status:'SUCCESS',code:'S_1000',value:0},affine_result:{code:'S_9999',value:[]},
              subject_mark:{code:'S_8001'},exam_number:{status:'SUCCESS',code:'S_2000',value:'20260001'},
              absent_mark:{code:'S_5000',value:'N'},abpaper_mark:{code:'S_6000',value:['Y','N']},
              objective_question:{code:'S_3000',value:[{q_id:'q1',q_options:{A:'Y',B:'N',C:'N',D:'N'}},{q_id:'q2',q_options:{A:'N',B:'N',C:'Y',D:'N'}}]},
              elective_question:{code:'S_4000',value:[{group_id:'e1',question_list:[{question_id:'q8',judge:'Y'},{question_id:'q9',judge:'N'}]}]},
              subjective_question_score:{code:'S_7001'}},
            '{B}':{paper_number:{status:'SUCCESS',code:'S_1000',value:1},affine_result:{code:'S_9999',value:[]},
              subject_mark:{code:'S_8001'},absent_mark:{code:'S_5001'},abpaper_mark:{code:'S_6001'},
              objective_question:{code:'S_3001'},elective_question:{code:'S_4001'},
              subjective_question_score:{code:'S_7000',value:[{q_id:'q6',q_options:{'5':'line','10':'empty'}}]}}}}";

        CardUploaderController c;
        AbnormalProcessForm form;
        string front, back;

        /// <summary>Opens the uploader, stores one sheet made abnormal by changing Good at path, and
        /// opens the abnormal window on it as the uploader's button does (here not modal).</summary>
        void Open(string path, string value, AbnormalType expected, bool xphy = false)
        {
            c = CardUploaderTests.OpenUploader();
            GlobalParams.IsClientRecognize = true;
            GlobalParams.IsXphy = xphy;
            GlobalParams.tmplDto = TmplDto.FromJson(JObject.Parse(Template).ToString());
            GlobalParams.examPaper = ExamPaper.FromJson(CardUploaderTests.Get("http://kssj.area1.com/kssj-kw/ws/paper/" + CardUploaderTests.Paper));
            front = Path.Combine(c.TempDir, "1_1A.png");
            back = Path.Combine(c.TempDir, "1_1B.png");
            File.Copy(CardUploaderTests.ScannerPage("card-1A.png"), front, true);
            File.Copy(CardUploaderTests.ScannerPage("card-1B.png"), back, true);
            GlobalParams.localBlankCards = new[] { CardUploaderTests.ScannerPage("card-1A.png"), CardUploaderTests.ScannerPage("card-1B.png") }.ToList();
            c.Model.LocalPathList.AddRange(new[] { front, back });
            c.Model.ScannedCount = 2;

            var result = JObject.Parse(Good.Replace("{A}", "1_1A.png").Replace("{B}", "1_1B.png"));
            if (path != null) result.SelectToken("RecognizeResults." + path).Replace(JToken.Parse(value));
            var first = typeof(ClientRecognizeService).Assembly.GetType(typeof(Constant).Namespace + ".ExamPageProcessor");
            // Off the window thread, as RecognizeStep runs it (the chain waits on server calls).
            var record = System.Threading.Tasks.Task.Run(() => ClientRecognizeService.Instance.Process(front, back, RecognizeResult.FromJson(result.ToString()), first, false)).Result;
            Assert.Equal(expected, record.abnormalType);
            Db("DeleteRecognizeResult");
            Db("InsertRecord", record);
            c.UploadFileService.UploadFileStatus.AbnormalCount = 1;

            form = new AbnormalProcessForm(c.View);
            form.Show();
        }

        T Ctl<T>(string name) => (T)typeof(AbnormalProcessForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>Runs a handler of the window as its control's event would.</summary>
        void Click(string handler)
        {
            GlobalParams.LastClickTime = 0;
            typeof(AbnormalProcessForm).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>The local database (AccessDbHelper is internal to the app).</summary>
        static object Db(string method, params object[] args)
        {
            var type = typeof(ServerProxy).Assembly.GetType("FENVIVIA.CardRecognizer.Util.AccessDbHelper");
            var db = type.GetProperty("Instance").GetValue(null);
            return type.GetMethod(method).Invoke(db, args);
        }

        RecognizeRecord Stored() => (RecognizeRecord)Db("GetRecognizeRecord", front);

        JToken StoredResult(string path) => JObject.Parse(Stored().recognizeResult).SelectToken("RecognizeResults." + path);

        /// <summary>Settled: handed on to zipping, nothing left for the window, which closed.</summary>
        void AssertSettled()
        {
            Assert.True(CardUploaderTests.WaitFor(() => form.IsDisposed, 20));
            Assert.Equal(RecognizeStatus.RecognizedAfterHandle, Stored().recognizeStatus);
            Assert.Equal(0, c.UploadFileService.UploadFileStatus.AbnormalCount);
            c.View.Close();
        }

        [Fact]
        public void AbsentIsMarkedOnItsTab()
        {
            Open("['1_1A.png'].absent_mark.code", "'E_5001'", AbnormalType.AbsentUnrecognized);
            Assert.Contains(Ctl<TabPage>("tpAbsent"), Ctl<TabControl>("tcAbnormal").TabPages.Cast<TabPage>());
            Ctl<RadioButton>("rbtAbsent").Checked = true;
            Click("btnSubmitAbsent_Click");
            Assert.Equal("Y", (string)StoredResult("['1_1A.png'].absent_mark.value"));
            AssertSettled();
        }
    }
}
