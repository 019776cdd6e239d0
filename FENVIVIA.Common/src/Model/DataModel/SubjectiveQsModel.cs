/*
 * Display model for subjective scoring, holding the list of subjective question items.
 */
using System.Collections.Generic;

namespace FENVIVIA.Common.Model.DataModel
{
    /// <summary>
    /// 主观题打分的显示模型
    /// </summary>
    public class SubjectiveQsModel
    {
        public List<SubjectiveQsItemModel> SubjectiveQsItemList { get; set; }
    }
}
