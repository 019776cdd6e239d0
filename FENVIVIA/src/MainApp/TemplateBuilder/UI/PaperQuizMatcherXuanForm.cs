/*
 * Lets the user pick one elective question group. On 确定 it splits the group's value into GroupId
 * and the question IDs, and splits its key into the question labels.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FENVIVIA.TemplateBuilder.Controller;

namespace FENVIVIA.MainApp.TemplateBuilder.UI
{
    /// <summary>
    /// 选考题组选择: one elective group of the paper structure; its questions become the option boxes.
    /// </summary>
    public class PaperQuizMatcherXuanForm : PaperMatcherFormBase
    {
        public string GroupId { get; set; }
        public List<string> ComBoxValueList { get; set; } = new List<string>();
        public List<string> ComBoxKeyList { get; set; } = new List<string>();

        public PaperQuizMatcherXuanForm() : base("选考题选择")
        {
            List<KeyValuePair<string, string>> dic = TmplBuilderController.Instance.PaperXuankaotiDic;
            ComboBox cmbGroup = AddCombo("选考题组", "cmbGroup", dic.Select(kv => kv.Key));
            AddButtons(() =>
            {
                // With no elective groups the combo is empty and its index stays -1.
                if (cmbGroup.SelectedIndex < 0)
                {
                    return "试卷没有选考题!";
                }
                // 键如 "选考题组1: 22,23"，值如 "组ID:题ID,题ID"
                KeyValuePair<string, string> kv = dic[cmbGroup.SelectedIndex];
                // Trace: a value "g:q1,q2" gives GroupId "g" and IDs [q1, q2]; the key "选考题组1:
                // 22,23" gives labels [22, 23], matched by position.
                int colon = kv.Value.IndexOf(':');
                GroupId = kv.Value.Substring(0, colon);
                ComBoxValueList = kv.Value.Substring(colon + 1).Split(',').ToList();
                ComBoxKeyList = kv.Key.Substring(kv.Key.IndexOf(": ") + 2).Split(',').ToList();
                return null;
            });
        }
    }
}
