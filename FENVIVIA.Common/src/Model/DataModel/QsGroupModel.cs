/*
 * A choice group for display, with its id, title, how many questions must be picked, and the
 * question items.
 */
using System;
using System.Collections.Generic;

namespace FENVIVIA.Common.Model.DataModel
{
    /// <summary>
    /// 选考题组的显示模型
    /// </summary>
    public class QsGroupModel
    {
        public String GroupId { get; set; }
        public String Title { get; set; }
        //需要选择的题数
        public int NeedSelectCount { get; set; }
        public List<QsGroupItemModel> QsGroupItemList { get; set; }
    }
}
