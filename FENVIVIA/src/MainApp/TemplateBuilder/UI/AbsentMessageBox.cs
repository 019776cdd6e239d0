using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.MainApp.UI
{
    /// <summary>
    /// Asked on saving a template without an absent mark: result 0 goes back to mark it (also when
    /// the box is closed), 1 saves without it.
    /// </summary>
    public class AbsentMessageBox : Form
    {
        public int result;

        public AbsentMessageBox()
        {
            this.Text = "提示";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Font = new Font("微软雅黑", 10.5F);
            this.ClientSize = new Size(380, 140);
            this.Controls.Add(new Label() { Name = "lblMessage", Text = "模板中没有标记缺考标识，确定不标记缺考标识吗?", Location = new Point(20, 20), Size = new Size(340, 50) });
            Button btnBack = new Button() { Name = "btnBack", Text = "返回标记", Location = new Point(70, 90), Size = new Size(100, 30) };
            Button btnSave = new Button() { Name = "btnSave", Text = "继续保存", Location = new Point(210, 90), Size = new Size(100, 30) };
            btnBack.Click += (s, e) => { result = 0; this.Close(); };
            btnSave.Click += (s, e) => { result = 1; this.Close(); };
            this.Controls.Add(btnBack);
            this.Controls.Add(btnSave);
        }
    }
}
