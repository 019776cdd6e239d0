/*
 * One option of an elective question group, held in QuestionGroupItem.question_list.
 */
using System;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    public class ElectiveItem
    {
        //选修题题库选项的题库信息
        public String question_id { get; set; }//选项的id值
        public String judge { get; set; }//判定选项的状态：勾选/未勾选
        public String questionName { get; set; }//选项名称
    }
}
