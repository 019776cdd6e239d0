/*
 * Asks for a run of consecutive objective questions and how they are split into blocks. It reads
 * the paper's objective list from TmplBuilderController. On 确定 it copies the chosen slice and
 * numbers into static properties. Because these are static, they outlive the dialog and each
 * confirmed run overwrites them. Cancelling leaves the previous values in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FENVIVIA.TemplateBuilder.Controller;

namespace FENVIVIA.MainApp.TemplateBuilder.UI
{
    /// <summary>
    /// 客观题批量选择: consecutive objective questions split into blocks; the values are kept in
    /// statics that KeGuanTiBatchTmpl reads after the dialog closes.
    /// </summary>
    public class PaperQuizBatchMatcherForm : PaperMatcherFormBase
    {
        /// <summary>
        /// Index into 横向/竖向: 0 is horizontal, 1 is vertical; QsOrientation uses the same encoding.
        /// </summary>
        public static int BlockOrientation { get; set; }
        public static int QsOrientation { get; set; }
        /// <summary>
        /// Built from the entries' Values, while QuestionNames takes their Keys in the same order.
        /// </summary>
        public static List<string> QuestionNos { get; set; }
        public static List<string> QuestionNames { get; set; }
        public static int BlockCount { get; set; }
        public static int HBlockCount { get; set; }
        public static int QsCountPerBlock { get; set; }
        /// <summary>
        /// Options per question.
        /// </summary>
        public static int OptionsCount { get; set; }

        public PaperQuizBatchMatcherForm() : base("客观题批量选择")
        {
            List<KeyValuePair<string, string>> dic = TmplBuilderController.Instance.PaperKeguantiDic;
            ComboBox cmbFrom = AddCombo("起始题号", "cmbFrom", dic.Select(kv => kv.Key));
            // The total and per-block counts default to the whole list, i.e. one block holding
            // every question; an empty list clamps both to 1, which Range then rejects.
            NumericUpDown numCount = AddNumber("题目总数", "numCount", dic.Count);
            NumericUpDown numBlockCount = AddNumber("区块个数", "numBlockCount", 1);
            NumericUpDown numHBlockCount = AddNumber("每行区块个数", "numHBlockCount", 1);
            NumericUpDown numQsPerBlock = AddNumber("每块题目个数", "numQsPerBlock", dic.Count);
            NumericUpDown numOptions = AddNumber("每题选项个数", "numOptions", 4);
            ComboBox cmbBlockOrientation = AddCombo("区块排列", "cmbBlockOrientation", new[] { "横向", "竖向" });
            ComboBox cmbQsOrientation = AddCombo("题目排列", "cmbQsOrientation", new[] { "横向", "竖向" });
            AddButtons(() =>
            {
                // Example: start index 5 with a total of 20 on a 20-question paper needs 25
                // entries, so the error is shown.
                var range = Range(dic, cmbFrom.SelectedIndex, (int)numCount.Value);
                if (range == null)
                {
                    return "题目总数超出试卷客观题范围!";
                }
                QuestionNames = range.Select(kv => kv.Key).ToList();
                QuestionNos = range.Select(kv => kv.Value).ToList();
                // The block counts are stored as entered and are not checked against the total.
                BlockCount = (int)numBlockCount.Value;
                HBlockCount = (int)numHBlockCount.Value;
                QsCountPerBlock = (int)numQsPerBlock.Value;
                OptionsCount = (int)numOptions.Value;
                BlockOrientation = cmbBlockOrientation.SelectedIndex;
                QsOrientation = cmbQsOrientation.SelectedIndex;
                return null;
            });
        }
    }
}
