/*
 * Offers three ways to open an image. Each button stores its choice in OpenImgType and closes the
 * form, so OpenImgType holds the outcome once the form is gone.
 */
using System;
using System.Windows.Forms;
using FENVIVIA.MainApp.Properties;

namespace BlankCardUploder.UI
{
    public partial class OpenImgChoiceForm : Form
    {
        public FENVIVIA.BlankCardUploder.Constent.OpenImgType OpenImgType { get; set; }

        public OpenImgChoiceForm()
        {
            InitializeComponent();
        }

        private void btnLocalImg_Click(object sender, EventArgs e)
        {
            OpenImgType = FENVIVIA.BlankCardUploder.Constent.OpenImgType.LocalImg;
            this.Close();
        }

        private void btnLocalScanImg_Click(object sender, EventArgs e)
        {
            OpenImgType = FENVIVIA.BlankCardUploder.Constent.OpenImgType.LocalScanImg;
            this.Close();
        }

        private void btnServerScanImg_Click(object sender, EventArgs e)
        {
            OpenImgType = FENVIVIA.BlankCardUploder.Constent.OpenImgType.ServerScanImg;
            this.Close();
        }

        /// <summary>
        /// Closing from the title bar bypasses the button handlers, so NoChoice is recorded before
        /// base processing closes the form. A button's own Close does not pass through this message
        /// and keeps its choice.
        /// </summary>
        protected override void WndProc(ref Message msg) {

            if (0x112 == msg.Msg)
            {
                if ((int)msg.WParam == 0xF060)
                { //监听右上角的关闭事件
                    OpenImgType = FENVIVIA.BlankCardUploder.Constent.OpenImgType.NoChoice;
                }
            }
            base.WndProc(ref msg);
        }
    }
}
