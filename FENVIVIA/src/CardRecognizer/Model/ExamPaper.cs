/*
 * Exam paper definition parsed from JSON, with elective groups and a question tree that is
 * searched recursively by id.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model
{
    public class ExamPaper
    {
        public string examId { get; set; }
        public string examPaperId { get; set; }
        public List<ElectiveGroup> electiveQuetionGroups { get; set; }
        public List<Question> subQuestionList { get; set; }
        public static ExamPaper FromJson(string jsonString)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<ExamPaper>(jsonString);
        }
        //根据问答题id返回该问答题对象
        public Question FindQsByQsId(List<Question> questions, string qsId)
        {
             // Depth-first, pre-order search: each question is compared before its sub-questions,
             // so a parent with id Q1 is returned before a child with the same id. A null or empty
             // list gives null, and the method reads only its arguments.
             Question result = null;
            if (questions != null && questions.Count > 0)
            {
                foreach (Question question in questions)
                {
                    if (question.testQuestionId.Equals(qsId)) //找到直接返回
                    {
                        return question;
                    }
                    else
                    {
                        Question tmp = FindQsByQsId(question.subQuestionList, qsId);//递归查找
                        if (tmp != null)
                        {
                            return tmp;
                        }
                    }
                }
            }
            return result;
        }
    }
}
