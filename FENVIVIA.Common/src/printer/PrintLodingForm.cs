/*
 * A fixed dialog shows print progress as a bar and two labels for the current page and the page
 * count. They are refreshed whenever the PrintHelper passed to InitDataBinding raises
 * PropertyChanged, and clicks on the cancel button are exposed through BtnClick.
 */
using System;
using System.Windows.Forms;

namespace FENVIVIA.Common.printer
{
    /// <summary>
    /// 打印进度窗口，绑定PrintHelper的CurrentPage和PageCount
    /// </summary>
    public class PrintLodingForm : Form
    {
        public event EventHandler BtnClick
        {
            add { this.btnCancel.Click += value; }
            remove { this.btnCancel.Click -= value; }
        }

        private ProgressBar progressBar;
        private Label lbCurrentPage;
        private Label lbPageCount;
        private Button btnCancel;

        public PrintLodingForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 绑定打印进度
        /// </summary>
        public void InitDataBinding(PrintHelper printHelper)
        {
            // Set from PropertyChanged (raised on this form's thread): Mono's bindings never subscribe to it.
            printHelper.PropertyChanged += (sender, e) =>
            {
                // Maximum is set before Value, and Value is clamped to PageCount, because
                // ProgressBar throws when Value exceeds Maximum. For example, CurrentPage 5 of 4
                // shows a full bar while the label still reads 5.
                this.progressBar.Maximum = printHelper.PageCount;
                this.progressBar.Value = Math.Min(printHelper.CurrentPage, printHelper.PageCount);
                this.lbCurrentPage.Text = printHelper.CurrentPage.ToString();
                this.lbPageCount.Text = printHelper.PageCount.ToString();
            };
        }

        private void InitializeComponent()
        {
            this.progressBar = new ProgressBar();
            this.lbCurrentPage = new Label();
            this.lbPageCount = new Label();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.progressBar.Location = new System.Drawing.Point(12, 12);
            this.progressBar.Size = new System.Drawing.Size(260, 20);
            this.lbCurrentPage.Location = new System.Drawing.Point(12, 42);
            this.lbCurrentPage.Size = new System.Drawing.Size(50, 20);
            this.lbPageCount.Location = new System.Drawing.Point(70, 42);
            this.lbPageCount.Size = new System.Drawing.Size(50, 20);
            this.btnCancel.Location = new System.Drawing.Point(197, 40);
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "取消打印";
            this.ClientSize = new System.Drawing.Size(284, 75);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lbCurrentPage);
            this.Controls.Add(this.lbPageCount);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.Name = "PrintLodingForm";
            this.Text = "正在打印";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
