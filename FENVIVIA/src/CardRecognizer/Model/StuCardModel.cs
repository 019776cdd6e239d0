using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model
{
    /// <summary>
    /// 主观题打分
    /// </summary>
    public class UpSubjectiveQuestionScore
    {
        /// <summary>
        /// 主观题标识
        /// </summary>
        public String questionId { get; set; }

        /// <summary>
        /// 主观题名称
        /// </summary>
        public String questionName { get; set; }

        /// <summary>
        /// 主观题分数
        /// </summary>
        public List<double> selectedScores { get; set; }
    }
    /// <summary>
    /// Lowercase property names are the serialized JSON keys under Newtonsoft's defaults.
    /// </summary>
    public class UpElectiveQuestion
    {
        /// <summary>
        /// 选修题组标识
        /// </summary>
        public String groupId { get; set; }

        /// <summary>
        ///选修题组下组题列表标识集合
        /// </summary>
        public String[] questionIds { get; set; }
        /// <summary>
        ///选修题组中考生答题列表标识集合 
        /// </summary> 
        public String[] selectedQsIds { get; set; }
    }
    public class UpObjectiveQuestion
    {
        /// <summary>
        /// 客观题的主键
        /// </summary>
        public String questionId { get; set; }

        /// <summary>
        /// 客观题名称
        /// </summary>
        public String questionName { get; set; }

        /// <summary>
        /// 客观题选项集合
        /// </summary>
        public String[] questionOptions { get; set; }

        /// <summary>
        /// 考生的客观题填涂的选项集合
        /// </summary>
        public String[] selectedOptions { get; set; }

    }

    /// <summary>
    /// Float coordinates of the exam-number area, carried inside UpExamNo.
    /// </summary>
    public class UpExamNoBorder
    {
        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }

        /// <summary>
        /// The only constructor. Newtonsoft fills it by matching parameter names to the JSON keys
        /// x, y, width and height.
        /// </summary>
        public UpExamNoBorder(float x,float y,float width,float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
    public class UpExamNo
    {
        /// <summary>
        /// 准考证号的数值
        /// </summary>
        public long examNo { get; set; }

        public UpExamNoBorder examNoBorder { get; set; }

    }
    /// <summary>
    /// One recognized side of a card. ClientStudentCard holds one for the front and one for the
    /// back.
    /// </summary>
    public class AnswerCardRecognitionResult
    {
        public AnswerCardRecognitionResult()
        {
        }

        /// <summary>
        /// 老师允许打印的版本有4种,例如1,2,3,6
        /// </summary>
        public Int32 paperNumber { get; set; }

        public UpExamNo examNo { get; set; }

        public List<UpObjectiveQuestion> objectiveQuestions { get; set; }

        /// <summary>
        /// 主观题打分
        /// </summary>
        public List<UpSubjectiveQuestionScore> subjectiveQuestionScore { get; set; }

        //选修题
        public List<UpElectiveQuestion> electiveQuestions { get; set; }

        /// <summary>
        /// 缺考标记
        /// </summary>
        public Boolean absentFlag { get; set; }

        /// <summary>
        /// 考试科目标记
        /// </summary>
        public AbPaperType abPaperType { get; set; }
    }


    /// <summary>
    /// 客户端识别获得的学生答题卡物理业务对象
    /// </summary>
    [Serializable]
    public class ClientStudentCard
    {
        /// <summary>
        /// Serialized through ToJson, so property names are the JSON keys.
        /// </summary>
        public ClientStudentCard()
        {
        }

        /// <summary>
        /// 试卷计划（后台获取题库与对应版本客观题信息和选做题强制信息，封装成模版提供给客户端使用）
        /// </summary>
        public String examPlanId { get; set; }

        /// <summary>
        /// 老师允许打印的版本有4种,例如1,2,3,6
        /// </summary>
        public String paperId { get; set; }

        /// <summary>
        /// 导入人员标识，增加适配多用户登录PC的情况
        /// </summary>
        public String userId { get; set; }

        /// <summary>
        /// 客户端识别过程中返回的学号
        /// </summary>
        public Int64 studentId { get; set; }

        /// <summary>
        /// 学生答题卡正面识别后的物理对象
        /// </summary>
        public AnswerCardRecognitionResult frontRecognizedResult { get; set; }

        /// <summary>
        /// 学生答题卡反面识别后的物理对象
        /// </summary>
        public AnswerCardRecognitionResult backRecognizedResult { get; set; }

        /// <summary>
        /// mac地址
        /// </summary>
        public String macAddress { get; set; }

        /// <summary>
        /// 答题卡图片集合  正面、皮面
        /// </summary>
        public List<String> zipPathList { get; set; }

        /// <summary>
        /// 异常标记
        /// </summary>
        public Boolean abnormalFlag { get; set; }

        /// <summary>
        /// 异常情况
        /// </summary>
        public String abnormalTrace { get; set; }

        /// <summary>
        /// 原始识别信息
        /// </summary>
        public String oriRecognizeResult { get; set; }
        /// <summary>
        /// 原始的卡的地址
        /// </summary>
        public List<String> oriZipPathList { get; set; }

        /// <summary>
        /// Null properties are left out, so unset lists and objects are omitted. Value fields such
        /// as studentId 0 and abnormalFlag false are always written.
        /// </summary>
        public String ToJson()
        {
            return JsonConvert.SerializeObject(this,Formatting.None, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
