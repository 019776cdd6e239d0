/*
 * Dialog that records whether OK or Cancel closed it. Callers read IsOk after the form closes.
 */
using System.Windows.Forms;
using System;
using Newtonsoft.Json;

namespace FENVIVIA.Common.printer
{
    public partial class ConfirmMessageBox : Form
    {
        /// <summary>
        /// 是否确认
        /// </summary>
        public bool IsOk { get; set; }

        public ConfirmMessageBox()
        {
            InitializeComponent();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // IsOk is set before Close so the result is in place when the caller resumes.
            IsOk = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            IsOk = false;
            this.Close();
        }
    }
}
