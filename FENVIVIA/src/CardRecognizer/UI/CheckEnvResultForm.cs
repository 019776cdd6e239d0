/*
 * Dialog that shows, with one label each, whether the VC++ 2013, 2015 and 2017 runtimes are
 * installed; OK closes it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 运行环境校验结果
    /// </summary>
    public class CheckEnvResultForm : Form
    {
        private Label lblVc2013;
        private Label lblVc2015;
        private Label lblVc2017;
        private Button btnOk;

        public CheckEnvResultForm()
        {
            InitializeComponent();
            // Each check runs once here, after InitializeComponent has created the labels, so the
            // text does not refresh while the dialog stays open.
            this.lblVc2013.Text = "VC++2013运行环境：" + (CheckEnvCplus.HaveInstallVc2013() ? "已安装" : "未安装");
            this.lblVc2015.Text = "VC++2015运行环境：" + (CheckEnvCplus.HaveInstallVc2015() ? "已安装" : "未安装");
            this.lblVc2017.Text = "VC++2017运行环境：" + (CheckEnvCplus.HaveInstallVc2017() ? "已安装" : "未安装");
        }

        private void InitializeComponent()
        {
            this.lblVc2013 = new Label();
            this.lblVc2015 = new Label();
            this.lblVc2017 = new Label();
            this.btnOk = new Button();
            this.SuspendLayout();
            this.lblVc2013.Location = new Point(20, 20);
            this.lblVc2013.Size = new Size(300, 20);
            this.lblVc2015.Location = new Point(20, 48);
            this.lblVc2015.Size = new Size(300, 20);
            this.lblVc2017.Location = new Point(20, 76);
            this.lblVc2017.Size = new Size(300, 20);
            this.btnOk.Location = new Point(130, 110);
            this.btnOk.Size = new Size(80, 28);
            this.btnOk.Text = "确定";
            this.btnOk.DialogResult = DialogResult.OK;
            this.AcceptButton = this.btnOk;
            this.ClientSize = new Size(340, 150);
            this.Controls.Add(this.lblVc2013);
            this.Controls.Add(this.lblVc2015);
            this.Controls.Add(this.lblVc2017);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "环境检测";
            this.ResumeLayout(false);
        }
    }
}
