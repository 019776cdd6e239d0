/*
 * Holds an exam paper's id, its paper type and its objective, subjective and elective question
 * lists. It maps them to JSON keys through Newtonsoft.Json attributes. Static FromJson reads this
 * model from a JSON string, and ToJson writes it back out.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FENVIVIA.MainApp.TemplateBuilder.Model
{
    /// <summary>
    /// 考试数据统一返回模型
    /// </summary>
    [Serializable]
    public class QuizConsModel
    {

        /// <summary>
        /// 试卷id
        /// </summary>
        [JsonProperty("examPaperId")]
        public string ExamPaperId { get; set; }

        /// <summary>
        /// 客观题列表
        /// </summary>
        [JsonProperty("objectiveQuestions")]
        public List<Question> ObjectiveQuestions { get; set; }
        /// <summary>
        /// 主观题列表
        /// </summary>
        [JsonProperty("subjectiveQuestions")]
        public List<SubjectiveQuestion> SubjectiveQuestions { get; set; }
        /// <summary>
        /// 考试类型
        /// </summary>
        [JsonProperty("abPaperType")]
        public string abPaperType { get; set; }

        public static QuizConsModel FromJson(string jsonString)
        {
            return JsonConvert.DeserializeObject<QuizConsModel>(jsonString);
        }

        public string ToJson()
        {
            // Null properties are left out of the output, so an unset list is absent from the JSON
            // rather than written as null, and FromJson leaves it null again.
            return JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        [JsonProperty("electiveQuestions")]
        public List<ElectiveQuestion> ElectiveQuestions { get; set; }
    }

    /// <summary>
    /// This class has no JsonProperty attributes, so its members map to JSON keys by their own
    /// names under the default serializer settings.
    /// </summary>
    public class Question
    {
        public string QuestionId { get; set; }
        public string TestQuestionId { get; set; }
        public string QuestionName { get; set; }
        public string SelectAnswerNums { get; set; }
        public List<Question> SubQuestionList { get; set; }
    }
}
