/*
 * Node of a question tree; subQuestionList holds child questions, which ExamPaper.FindQsByQsId
 * walks recursively.
 */
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model
{
    public class Question
    {
        public int depthLevel { get; set; }
        public string questionMode { get; set; }
        public string questionName { get; set; }
        public List<Question> subQuestionList { get; set; }
        public string[] answers { get; set; }

        //选项的个数  if questionMode  == 'OBJECTIVE' or ‘SELECTIVE’
        public int objectiveQuestionAnswerCount { get; set; }
        //选中的选项的个数 
        public int selectAnswerNums { get; set; }
        /// <summary>
        /// Matched by ExamPaper.FindQsByQsId with string Equals, so the comparison is exact and
        /// case-sensitive.
        /// </summary>
        public string testQuestionId { get; set; }

        public double totalScore { get; set; }
    }
}
