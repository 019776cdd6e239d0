/*
 * Plain data holders for one question group: its drawn answer-card rectangles, the questions it
 * contains and the group's name, with QuestionInfo carrying one question's id and name.
 */
using System;
using System.Collections.Generic;

namespace FENVIVIA.MainApp.Testlet.Model
{
    public class QuestionInfo
    {
        //试题ID
        public String testQuestionId { get; set; }
        //试题名称
        public String questionName { get; set; }

    }
    public class QuestionGroup
    {
        public int QuestionGroupId { get; set; }

        public List<CoordObject> AnswerCardInfos { get; set; }
        public List<QuestionInfo> MarkPapersQuestionList { get; set; }

        public string BigQuestionName { get; set; }
    }
}
