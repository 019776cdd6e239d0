/*
 * Fixed, topmost dialog saying this card failed because the scanner is not at 300 dpi; OK or Enter
 * closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 扫描仪dpi错误提示
    /// </summary>
    public class DpiMessageBox : Form
    {
        private Label lblMessage;
        private Button btnOk;

        public DpiMessageBox()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.btnOk = new Button();
            this.SuspendLayout();
            this.lblMessage.Location = new Point(20, 20);
            this.lblMessage.Size = new Size(320, 60);
            this.lblMessage.Text = "扫描仪dpi不是300，本张卡扫描失败，请将扫描仪分辨率设置为300dpi后重新扫描！";
            this.btnOk.Location = new Point(140, 90);
            this.btnOk.Size = new Size(80, 28);
            this.btnOk.Text = "确定";
            this.btnOk.DialogResult = DialogResult.OK;
            this.AcceptButton = this.btnOk;
            this.ClientSize = new Size(360, 130);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.Text = "系统提示";
            this.ResumeLayout(false);
        }
    }
}
