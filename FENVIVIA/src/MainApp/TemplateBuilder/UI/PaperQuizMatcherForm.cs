/*
 * Picks a run of consecutive objective questions plus the options per question. Changing the start
 * question reloads the default option count from PaperKeguantiOptionDic. On 确定 it fills the
 * instance key and value lists for the chosen slice, and sets the static OptionsCount and
 * Orientation read after the dialog closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FENVIVIA.TemplateBuilder.Controller;

namespace FENVIVIA.MainApp.TemplateBuilder.UI
{
    /// <summary>
    /// 客观题选择: consecutive objective questions of the paper structure, options per question and
    /// their orientation. OptionsCount is the total of option boxes in the block.
    /// </summary>
    public class PaperQuizMatcherForm : PaperMatcherFormBase
    {
        public static int OptionsCount { get; set; }
        /// <summary>
        /// 0 each question is a row, 1 each question is a column.
        /// </summary>
        public static int Orientation { get; set; }
        /// <summary>
        /// Holds the entries' Values, i.e. the question IDs, aligned by position with
        /// ComBoxKeyList's names.
        /// </summary>
        public List<string> ComBoxValueList { get; set; } = new List<string>();
        public List<string> ComBoxKeyList { get; set; } = new List<string>();

        public PaperQuizMatcherForm() : base("客观题选择")
        {
            TmplBuilderController controller = TmplBuilderController.Instance;
            List<KeyValuePair<string, string>> dic = controller.PaperKeguantiDic;
            ComboBox cmbFrom = AddCombo("起始题号", "cmbFrom", dic.Select(kv => kv.Key));
            NumericUpDown numCount = AddNumber("题目个数", "numCount", 1);
            NumericUpDown numOptions = AddNumber("每题选项个数", "numOptions", 4);
            ComboBox cmbOrientation = AddCombo("题目排列", "cmbOrientation", new[] { "横向", "竖向" });
            cmbFrom.SelectedIndexChanged += (s, e) =>
            {
                if (cmbFrom.SelectedIndex < 0)
                    return;
                // 每题选项个数默认取卷结构中该题的选项数
                string id = dic[cmbFrom.SelectedIndex].Value;
                // If several entries match the ID, the last positive integer wins; a non-numeric
                // or zero value keeps the current count.
                foreach (var kv in controller.PaperKeguantiOptionDic.Where(kv => kv.Key == id))
                {
                    int n;
                    if (int.TryParse(kv.Value, out n) && n > 0)
                        numOptions.Value = n;
                }
            };
            if (dic.Count > 0)
            {
                // Setting the index that is already selected raises no SelectedIndexChanged, so it
                // is cleared first to make the handler load the first question's options.
                cmbFrom.SelectedIndex = -1;
                cmbFrom.SelectedIndex = 0;
            }
            AddButtons(() =>
            {
                var range = Range(dic, cmbFrom.SelectedIndex, (int)numCount.Value);
                if (range == null)
                {
                    return "题目个数超出试卷客观题范围!";
                }
                ComBoxKeyList = range.Select(kv => kv.Key).ToList();
                ComBoxValueList = range.Select(kv => kv.Value).ToList();
                // Example: 5 questions with 4 options each gives 20 boxes.
                OptionsCount = (int)numOptions.Value * range.Count;
                Orientation = cmbOrientation.SelectedIndex;
                return null;
            });
        }
    }
}
