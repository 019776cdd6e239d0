/*
 * One question in a choice group, with whether it is currently selected.
 */
using System;

namespace FENVIVIA.Common.Model.DataModel
{
    /// <summary>
    /// 选考题组中的一道题
    /// </summary>
    public class QsGroupItemModel
    {
        public String QsNo { get; set; }
        public String QsName { get; set; }
        public bool Selected { get; set; }
    }
}
