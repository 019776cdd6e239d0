/*
 * The text of a selectable button and whether that button is selected.
 */
using System;

namespace FENVIVIA.Common.Model.DataModel
{
    /// <summary>
    /// 可选中的按钮
    /// </summary>
    public class SelectButtonModel
    {
        public String text { get; set; }
        public bool selected { get; set; }
    }
}
