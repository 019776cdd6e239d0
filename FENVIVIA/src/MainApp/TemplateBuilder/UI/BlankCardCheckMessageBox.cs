/*
 * Shows a fixed-size modal notice telling the user to upload a blank answer card before building a
 * template, with a single 确定 button that closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.MainApp.UI
{
    /// <summary>
    /// Shown when the paper has neither a template nor a blank card to build one on.
    /// </summary>
    public class BlankCardCheckMessageBox : Form
    {
        public BlankCardCheckMessageBox()
        {
            this.Text = "提示";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Font = new Font("微软雅黑", 10.5F);
            this.ClientSize = new Size(380, 140);
            this.Controls.Add(new Label() { Name = "lblMessage", Text = "该试卷还没有上传空白答题卡，请先上传空白卡后再制作模板!", Location = new Point(20, 20), Size = new Size(340, 50) });
            Button btnOk = new Button() { Name = "btnOk", Text = "确定", Location = new Point(145, 90), Size = new Size(90, 30) };
            btnOk.Click += (s, e) => this.Close();
            this.Controls.Add(btnOk);
            // Makes Enter close the box the same way a click on 确定 does.
            this.AcceptButton = btnOk;
        }
    }
}
