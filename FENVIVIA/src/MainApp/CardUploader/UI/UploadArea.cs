/*
 * A user control with one button whose label, enabled state and image follow the UploadStatus
 * property. Each of the four known statuses maps to one private Set method. BtnClick subscriptions
 * are forwarded to the inner button's Click, so handlers receive that Button as sender.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.MainApp.CardUploader.UI
{
    public partial class UploadArea : UserControl
    {
        /// <summary>
        /// Not assigned in the constructor. Until UploadStatus is set, the button keeps its
        /// designer look.
        /// </summary>
        private UploadAreaStatus uploadStatus;

        /// <summary>
        /// 点击事件
        /// </summary>
        public event EventHandler BtnClick
        {
            add
            {
                // Handlers are attached directly to the button, so sender is the Button, not this
                // UploadArea.
                this.btnUpload.Click += value;
            }
            remove
            {
                this.btnUpload.Click -= value;
            }
        }

        public UploadAreaStatus UploadStatus
        {
            get => uploadStatus;
            // Stores the value and restyles the button on every set, even when the value is
            // unchanged. A value outside the four cases is stored, but the button is left as it
            // was.
            set
            {
                // 记录状态
                this.uploadStatus = value;
                // 设置显示样式
                switch (this.uploadStatus)
                {
                    case UploadAreaStatus.DisabledUpload:
                        SetDisabledUpload();
                        break;
                    case UploadAreaStatus.Upload:
                        SetUpload();
                        break;
                    case UploadAreaStatus.CancelUpload:
                        SetCancelUpload();
                        break;
                    case UploadAreaStatus.RetryUpload:
                        SetRetryUpload();
                        break;
                }
            }
        }

        public UploadArea()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Same text and image as the Upload state, but the button cannot be clicked.
        /// </summary>
        private void SetDisabledUpload()
        {
            this.btnUpload.Text = "开始上传";
            this.btnUpload.Enabled = false;
            this.btnUpload.Image = Properties.Resources.upload;
        }

        private void SetUpload()
        {
            this.btnUpload.Text = "开始上传";
            this.btnUpload.Enabled = true;
            this.btnUpload.Image = Properties.Resources.upload;
        }

        /// <summary>
        /// The only state that shows the stop image, and its label switches the button to
        /// cancelling.
        /// </summary>
        private void SetCancelUpload()
        {
            this.btnUpload.Text = "取消上传";
            this.btnUpload.Enabled = true;
            this.btnUpload.Image = Properties.Resources.stop;
        }

        private void SetRetryUpload()
        {
            this.btnUpload.Text = "重试";
            this.btnUpload.Enabled = true;
            this.btnUpload.Image = Properties.Resources.upload;
        }
    }
}
