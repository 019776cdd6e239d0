/*
 * Lays out a fixed-size update dialog: a 0 to 100 progress bar, three status labels, and download
 * and cancel buttons.
 */
namespace MelleRiaAutoUpdater
{
    using System.Windows.Forms;

    /// <summary>
    /// 下载新版本安装程序的进度窗口
    /// </summary>
    public class UpdateForm : Form
    {
        /// <summary>
        /// Public, and no handlers are attached here.
        /// </summary>
        public Button downloadBtn;
        public Button cancelBtn;
        public ProgressBar progressBar;
        public Label labelSpeed;
        public Label labelPerc;
        public Label labelDownloaded;

        public UpdateForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.downloadBtn = new Button();
            this.cancelBtn = new Button();
            this.progressBar = new ProgressBar();
            this.labelSpeed = new Label();
            this.labelPerc = new Label();
            this.labelDownloaded = new Label();
            this.SuspendLayout();
            this.progressBar.Location = new System.Drawing.Point(12, 12);
            this.progressBar.Size = new System.Drawing.Size(360, 23);
            this.progressBar.Minimum = 0;
            this.progressBar.Maximum = 100;
            this.labelPerc.Location = new System.Drawing.Point(12, 45);
            this.labelPerc.Size = new System.Drawing.Size(60, 20);
            this.labelSpeed.Location = new System.Drawing.Point(80, 45);
            this.labelSpeed.Size = new System.Drawing.Size(100, 20);
            this.labelDownloaded.Location = new System.Drawing.Point(190, 45);
            this.labelDownloaded.Size = new System.Drawing.Size(182, 20);
            this.downloadBtn.Location = new System.Drawing.Point(216, 75);
            this.downloadBtn.Size = new System.Drawing.Size(75, 23);
            this.downloadBtn.Text = "下载";
            this.cancelBtn.Location = new System.Drawing.Point(297, 75);
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.Text = "取消";
            this.ClientSize = new System.Drawing.Size(384, 110);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelPerc);
            this.Controls.Add(this.labelSpeed);
            this.Controls.Add(this.labelDownloaded);
            this.Controls.Add(this.downloadBtn);
            this.Controls.Add(this.cancelBtn);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "UpdateForm";
            this.Text = "程序更新";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
