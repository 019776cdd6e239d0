/*
 * Elective question group: its option list, title, the number of options it requires, and an
 * abnormal flag.
 */
using System;
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    public class QuestionGroupItem
    {
        public String group_id { get; set; }
        //选修题组下的若干组选项
        public List<ElectiveItem> question_list { get; set; }
        public String title { get; set; }
        //选修题组的配置限制项
        public int needSelectCount { get; set; }
        public Boolean abnormal { get; set; }
    }
}
