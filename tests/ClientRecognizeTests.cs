using System;
using System.Linq;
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
    /// Client recognition (issue 7): the processor chain on recognition results made here, with the
    /// seed's exam paper and a two-page template (page 0: objective q1 q2, elective e1 and a positioning
    /// feature; page 1: subjective q6).
    /// </summary>
    public class ClientRecognizeTests
    {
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

        static ClientRecognizeTests()
        {
            var cookies = CardUploaderTests.Login();
            GlobalParams.ServerProxy = new ServerProxy(cookies, "2001", "1001", CardUploaderTests.Plan, CardUploaderTests.Paper);
            GlobalParams.examPaper = ExamPaper.FromJson(CardUploaderTests.Get("http://kssj.area1.com/kssj-kw/ws/paper/" + CardUploaderTests.Paper));
            GlobalParams.tmplDto = TmplDto.FromJson(JObject.Parse(Template).ToString());
        }

        /// <summary>Runs the chain from its first processor, as RecognizeStep does, on Good changed at path.</summary>
        static RecognizeRecord Process(bool xphy, string path = null, string value = null)
        {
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
    }
}
