/*
 * Small dialog that stores which image source the user picked in OpenImgType and closes itself.
 * Closing it through the title bar or the system menu records NoChoice instead.
 */
namespace TemplateBuilder.UI
{
    using static FENVIVIA.TemplateBuilder.Constent;
    using System;
    using System.Windows.Forms;

    public partial class OpenImgChoiceForm : Form
    {
        public OpenImgType OpenImgType { get; set; }

        public OpenImgChoiceForm()
        {
            InitializeComponent();
        }

        private void btnLocalImg_Click(object sender, EventArgs e)
        {
            this.OpenImgType = OpenImgType.LocalImg;
            this.Close();
        }

        private void btnLocalScanImg_Click(object sender, EventArgs e)
        {
            this.OpenImgType = OpenImgType.LocalScanImg;
            this.Close();
        }

        private void btnServerScanImg_Click(object sender, EventArgs e)
        {
            this.OpenImgType = OpenImgType.ServerScanImg;
            this.Close();
        }

        protected override void WndProc(ref Message msg)
        {
            // 0x0112 is WM_SYSCOMMAND and 0xF060 is SC_CLOSE, so the close command sets NoChoice
            // before the base handler closes the form.
            if (msg.Msg == 0x0112 && msg.WParam.ToInt32() == 0xF060)
            {
                this.OpenImgType = OpenImgType.NoChoice;
            }
            base.WndProc(ref msg);
        }    
    }
}
