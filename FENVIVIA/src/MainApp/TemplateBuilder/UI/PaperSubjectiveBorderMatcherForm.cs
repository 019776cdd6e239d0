/*
 * Collects a run of consecutive subjective questions and a layout choice for batch border
 * matching. On confirm, the form copies the chosen questions' keys and values into static lists
 * and stores the layout index, so they can still be read after the form closes. If the count runs
 * past the end of the question list, it reports an error instead.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FENVIVIA.TemplateBuilder.Controller;

namespace FENVIVIA.MainApp.TemplateBuilder.UI
{
    /// <summary>
    /// 主观题边框批量选择: consecutive subjective questions, one box each, side by side (0) or one
    /// below another (1). The lists are statics read by index while the boxes are built.
    /// </summary>
    public class PaperSubjectiveBorderMatcherForm : PaperMatcherFormBase
    {
        /// <summary>
        /// Index of the layout combo: 0 is 横向 (side by side), 1 is 竖向 (one below another).
        /// </summary>
        public static int Orientation { get; set; }
        /// <summary>
        /// Values and keys are stored in the same order, so item i of each list belongs to the same
        /// question; both are replaced only on a successful confirm.
        /// </summary>
        public static List<string> ComBoxValueList { get; set; } = new List<string>();
        public static List<string> ComBoxKeyList { get; set; } = new List<string>();

        public PaperSubjectiveBorderMatcherForm() : base("主观题边框选择")
        {
            List<KeyValuePair<string, string>> dic = TmplBuilderController.Instance.PaperSubjectiveDic;
            ComboBox cmbFrom = AddCombo("起始题号", "cmbFrom", dic.Select(kv => kv.Key));
            NumericUpDown numCount = AddNumber("题目个数", "numCount", dic.Count);
            ComboBox cmbOrientation = AddCombo("题目排列", "cmbOrientation", new[] { "横向", "竖向" });
            AddButtons(() =>
            {
                // A null range leaves the static lists and Orientation holding whatever was stored
                // before.
                var range = Range(dic, cmbFrom.SelectedIndex, (int)numCount.Value);
                if (range == null)
                {
                    return "题目个数超出试卷主观题范围!";
                }
                ComBoxKeyList = range.Select(kv => kv.Key).ToList();
                ComBoxValueList = range.Select(kv => kv.Value).ToList();
                Orientation = cmbOrientation.SelectedIndex;
                return null;
            });
        }
    }
}
