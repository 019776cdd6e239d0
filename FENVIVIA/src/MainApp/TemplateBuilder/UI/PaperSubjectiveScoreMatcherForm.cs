/*
 * Collects a start question, a question count and a comma-separated list of score points for one
 * block of score boxes. Choosing a start question fills the score text with defaults derived from
 * that question's full score. On confirm, the text is split and checked, then stored with the
 * selected question keys and values. The number of points also goes to a static count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FENVIVIA.TemplateBuilder.Controller;

namespace FENVIVIA.MainApp.TemplateBuilder.UI
{
    /// <summary>
    /// 主观题分数点选择: the question(s) of the block and the score of each box, left to right.
    /// OptionsCount is the number of boxes.
    /// </summary>
    public class PaperSubjectiveScoreMatcherForm : PaperMatcherFormBase
    {
        /// <summary>
        /// Static, unlike the lists below, so the box count stays readable after this instance is
        /// gone.
        /// </summary>
        public static int OptionsCount { get; set; }
        public List<string> ComBoxValueList { get; set; } = new List<string>();
        public List<string> ComBoxKeyList { get; set; } = new List<string>();
        public List<string> ScoreList { get; set; } = new List<string>();

        public PaperSubjectiveScoreMatcherForm() : base("主观题分数点选择")
        {
            TmplBuilderController controller = TmplBuilderController.Instance;
            List<KeyValuePair<string, string>> dic = controller.PaperSubjectiveDic;
            ComboBox cmbFrom = AddCombo("起始题号", "cmbFrom", dic.Select(kv => kv.Key));
            NumericUpDown numCount = AddNumber("题目个数", "numCount", 1);
            TextBox txtScores = AddRow("分数点(逗号分隔)", "txtScores", new TextBox());
            cmbFrom.SelectedIndexChanged += (s, e) =>
            {
                if (cmbFrom.SelectedIndex < 0)
                    return;
                // 默认分数点: 满分不超过10分时为1..满分，否则为十位10..和个位1..9
                string score;
                // The full score is looked up by the question's value, not its key; if there is
                // none, the text is left unchanged.
                if (!controller.PaperSubjectiveScoreDic.TryGetValue(dic[cmbFrom.SelectedIndex].Value, out score))
                    return;
                // Any fraction is truncated: "7.5" gives 7.
                int full = (int)float.Parse(score);
                // Full 6 gives 1,2,3,4,5,6; full 25 gives 10,20 then 1..9; full 0 gives an empty
                // text.
                IEnumerable<int> scores = full <= 10 ? Enumerable.Range(1, full)
                    : Enumerable.Range(1, full / 10).Select(t => t * 10).Concat(Enumerable.Range(1, 9));
                txtScores.Text = string.Join(",", scores);
            };
            if (dic.Count > 0)
            {
                // Going through -1 makes the event fire even when index 0 was already selected, so
                // the defaults are filled on open.
                cmbFrom.SelectedIndex = -1;
                cmbFrom.SelectedIndex = 0;
            }
            AddButtons(() =>
            {
                var range = Range(dic, cmbFrom.SelectedIndex, (int)numCount.Value);
                if (range == null)
                {
                    return "题目个数超出试卷主观题范围!";
                }
                float f;
                // "10, 20,,1" becomes ["10","20","1"]; blank entries are dropped before checking.
                List<string> scores = txtScores.Text.Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).ToList();
                // f only receives TryParse's output; a single bad entry rejects the whole list.
                if (scores.Count == 0 || scores.Any(t => !float.TryParse(t, out f)))
                {
                    return "请正确填写分数点!";
                }
                ComBoxKeyList = range.Select(kv => kv.Key).ToList();
                ComBoxValueList = range.Select(kv => kv.Value).ToList();
                ScoreList = scores;
                // One box per score point, so three points give OptionsCount 3.
                OptionsCount = scores.Count;
                return null;
            });
        }
    }
}
