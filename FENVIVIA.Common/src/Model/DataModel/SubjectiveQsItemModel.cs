/*
 * One subjective question with its number, name and score, and the selectable score buttons shown
 * for it.
 */
using System;
using System.Collections.Generic;

namespace FENVIVIA.Common.Model.DataModel
{
    /// <summary>
    /// 一道主观题及其分数按钮
    /// </summary>
    public class SubjectiveQsItemModel
    {
        public String QsNo { get; set; }
        public String QsName { get; set; }
        public Double QsScore { get; set; }
        public List<SelectButtonModel> SelectButtonModelList { get; set; }
    }
}
