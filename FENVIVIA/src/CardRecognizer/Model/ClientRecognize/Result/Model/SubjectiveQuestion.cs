/*
 * Subjective question results: each item holds an id, name, options map, title, score and abnormal
 * flag, and SubjectiveQuestion wraps a list of them with status, code and message; Validate is its
 * only logic.
 */
using System;
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    public class SubjectiveQuestionItem
    {
        //题号的唯一标识
        public String q_id { get; set; }
        //题的名称
        public String q_name { get; set; }
        //题号的选项
        public Dictionary<String, String> q_options { get; set; }
        //标题栏展示
        public String title { get; set; }
        //题库对应的分数
        public Double qsScore { get; set; }
        public Boolean abnormal { get; set; }
    }

    public class SubjectiveQuestion
    {
        public String status { get; set; }
        public String code { get; set; }

        public String msg { get; set; }

        //主观题本项中打分的情况，可能存在数字填写框无法找到的情况
        public List<SubjectiveQuestionItem> value { get; set; }

        /// <summary>
        /// 验证内容是否为空或全部分数框是否搜索到
        /// </summary>
        /// <returns></returns>
        public Boolean Validate()
        {
            // A null list counts as valid; the first abnormal item returns false, e.g. with three
            // items and the second abnormal, the third is never checked.
            if (value == null) return true;

            foreach (var svalue in value)
            {
                if (svalue.abnormal) return false;
            }

            return true;
        }
    }
}
