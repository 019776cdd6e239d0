/*
 * A fixed dialog without a control box that only shows a centred message while a barcode
 * downloads.
 */
using System.Windows.Forms;

namespace FENVIVIA.MainApp.BarCodePrinter.UI
{
    /// <summary>
    /// 条形码下载中窗体
    /// </summary>
    public class BarCodeLodingForm : Form
    {
        private Label lbMessage;

        public BarCodeLodingForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.lbMessage = new Label();
            this.SuspendLayout();
            this.lbMessage.Dock = DockStyle.Fill;
            this.lbMessage.Text = "正在下载条形码,请稍候...";
            this.lbMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ClientSize = new System.Drawing.Size(284, 75);
            this.Controls.Add(this.lbMessage);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.Name = "BarCodeLodingForm";
            this.Text = "正在下载";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
