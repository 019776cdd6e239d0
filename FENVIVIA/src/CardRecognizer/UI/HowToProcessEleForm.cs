/*
 * Fixed help dialog listing the steps for fixing an optional-question abnormality: jump to a
 * group, toggle the chosen questions, match each group's required count, then submit. The button
 * or Enter closes it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 选考题异常的处理说明
    /// </summary>
    public class HowToProcessEleForm : Form
    {
        public HowToProcessEleForm()
        {
            this.Text = "如何处理选考题异常";
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            // The size is fixed and maximize is off, so the 390×130 label must hold all four
            // steps.
            this.ClientSize = new Size(420, 200);
            Label lbl = new Label();
            lbl.Location = new Point(15, 15);
            lbl.Size = new Size(390, 130);
            lbl.Text = "1. 点击题组标题，图像移动到该题组的填涂区域；\r\n"
                + "2. 对照答题卡上考生的填涂，点选考生所选的题目，再次点击可取消；\r\n"
                + "3. 每个题组选中的题数须等于该题组要求的选做题数；\r\n"
                + "4. 所有题组选择完成后点击“提交”。";
            this.Controls.Add(lbl);
            Button btnOk = new Button();
            btnOk.Text = "知道了";
            btnOk.Location = new Point(170, 155);
            btnOk.DialogResult = DialogResult.OK;
            this.Controls.Add(btnOk);
            this.AcceptButton = btnOk;
        }
    }
}
