/*
 * Settings dialog with four check boxes. The upload and client-recognition boxes ask their event
 * subscribers whether a change is allowed, and flip back when refused. The image-display and DPI
 * boxes write straight into GlobalParams. The constructor seeds the two vetoable boxes without
 * raising their events, then Load applies the global overrides and shows the stored values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;

namespace FENVIVIA.MainApp.src.CardUploader.UI
{
    internal class SetConfig : Form
    {
        public delegate bool SetConfigHandle(bool isChecked);

        /// <summary>
        /// Backing delegate for clientRecognizeChanged; it stays null until a subscriber is added.
        /// </summary>
        private SetConfig.SetConfigHandle clientRecognizeChangedHandler;
        public event SetConfig.SetConfigHandle clientRecognizeChanged
        {
            add
            {
                // Lock-free add: read the field, combine, and swap only if the field is still the
                // value read. If another thread changed it meanwhile, CompareExchange returns that
                // newer value and the loop retries with it.
                SetConfigHandle _handle = this.clientRecognizeChangedHandler;
                while (true)
                {
                    SetConfigHandle handle2 = _handle;
                    SetConfigHandle handle3 = (SetConfigHandle)Delegate.Combine(handle2, value);
                    _handle = Interlocked.CompareExchange<SetConfigHandle>(ref this.clientRecognizeChangedHandler, handle3, handle2);
                    if (ReferenceEquals(_handle, handle2))
                    {
                        break;
                    }
                }
            }
            remove
            {
                // Same compare-and-swap retry loop as add, but with Delegate.Remove.
                SetConfigHandle _handle = this.clientRecognizeChangedHandler;
                while (true)
                {
                    SetConfigHandle handle2 = _handle;
                    SetConfigHandle handle3 =
                        (SetConfigHandle)Delegate.Remove(handle2, value);
                    _handle = Interlocked.CompareExchange<SetConfigHandle>(ref this.clientRecognizeChangedHandler, handle3, handle2);
                    if (ReferenceEquals(_handle, handle2))
                    {
                        break;
                    }
                }
            }
        }

        private SetConfig.SetConfigHandle synUploadChangedHandler;
        public event SetConfig.SetConfigHandle synUploadChanged
        {
            add
            {
                SetConfigHandle _handle = this.synUploadChangedHandler;
                while (true)
                {
                    SetConfigHandle handle2 = _handle;
                    SetConfigHandle handle3 = (SetConfigHandle)Delegate.Combine(handle2, value);
                    _handle = Interlocked.CompareExchange<SetConfigHandle>(ref this.synUploadChangedHandler, handle3, handle2);
                    if (ReferenceEquals(_handle, handle2))
                    {
                        break;
                    }
                }
            }
            remove
            {
                SetConfigHandle _handle = this.synUploadChangedHandler;
                while (true)
                {
                    SetConfigHandle handle2 = _handle;
                    SetConfigHandle handle3 =
                        (SetConfigHandle)Delegate.Remove(handle2, value);
                    _handle = Interlocked.CompareExchange<SetConfigHandle>(ref this.synUploadChangedHandler, handle3, handle2);
                    if (ReferenceEquals(_handle, handle2))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Kept from the constructor for Load, which runs later when the form is shown.
        /// </summary>
        private bool canclientRecognize = false;

        private IContainer components = null;
        private CheckBox ckbShowImg;
        private Label label1;
        private Label label2;
        private Label label3;
        private CheckBox ckbSynUpload;
        private Label label4;
        private CheckBox ckbClientRecognize;
        private CheckBox resizeDpi;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label label10;

        public SetConfig(bool clientRecognize, bool clientRecGoOnZip,bool canclientRecognize)
        {
            // InitializeComponent wires the CheckedChanged handlers, so each vetoable box is
            // unhooked around its initial assignment. No subscriber can be attached before the
            // constructor returns.
            InitializeComponent();
            //绑定前关闭事件，否则造成会连续弹出确认框无佬
            this.ckbSynUpload.CheckedChanged -= this.ckbSynUpload_CheckedChanged;
            this.ckbSynUpload.Checked = clientRecGoOnZip;
            this.ckbSynUpload.CheckedChanged += this.ckbSynUpload_CheckedChanged;

            this.ckbClientRecognize.CheckedChanged -= this.ckbClientRecognize_CheckedChanged;
            this.ckbClientRecognize.Checked = clientRecognize;
            this.ckbClientRecognize.CheckedChanged += this.ckbClientRecognize_CheckedChanged;

            this.canclientRecognize = canclientRecognize;
        }

        private void SetConfig_Load(object sender, EventArgs e)
        {
            // Order matters: the IsXphy override comes first and the capability check second. If
            // both apply, the box ends unchecked and disabled. These assignments do raise
            // ckbClientRecognize_CheckedChanged when the state changes, so subscribers are
            // consulted.
            if (GlobalParams.IsXphy)
            {
                this.ckbClientRecognize.Checked = true;
                this.ckbClientRecognize.Enabled = false;
            }
            if (!this.canclientRecognize)
            {
                this.ckbClientRecognize.Checked = false;
                this.ckbClientRecognize.Enabled = false;
            }
            this.ckbShowImg.Checked = !GlobalParams.IsNotShowImg;
            // With IsXphy the DPI box is forced off and the return skips the Is200Dpi mapping. The
            // box starts unchecked, so setting false raises no event and GlobalParams.Is200Dpi
            // keeps its value.
            if (GlobalParams.IsXphy)
            {
                this.resizeDpi.Checked = false;
                this.resizeDpi.Enabled = false;
                return;
            }
            // Inverted mapping: checked means the 300 dpi check is on. For example, Is200Dpi false
            // gives a checked box.
            this.resizeDpi.Checked = !GlobalParams.Is200Dpi;
        }

        private void ckbSynUpload_CheckedChanged(object sender, EventArgs e)
        {
            // Multicast invocation returns only the last subscriber's answer. A false answer
            // undoes the user's click.
            bool isCanChange = this.synUploadChangedHandler(this.ckbSynUpload.Checked);
            if (!isCanChange)
            {
                // The handler is unhooked while reverting, so the reverted state is not sent back
                // to the subscriber as a new request.
                this.ckbSynUpload.CheckedChanged -= this.ckbSynUpload_CheckedChanged;
                this.ckbSynUpload.Checked = !this.ckbSynUpload.Checked;
                this.ckbSynUpload.CheckedChanged += this.ckbSynUpload_CheckedChanged;
            }
        }

        private void ckbClientRecognize_CheckedChanged(object sender, EventArgs e)
        {
            // Same veto-and-revert scheme as the upload box. If the user checks the box and the
            // subscriber returns false, it goes back to unchecked.
            bool isCanChange = this.clientRecognizeChangedHandler(this.ckbClientRecognize.Checked);
            if (!isCanChange)
            {
                this.ckbClientRecognize.CheckedChanged -= this.ckbClientRecognize_CheckedChanged;
                this.ckbClientRecognize.Checked = !this.ckbClientRecognize.Checked;
                this.ckbClientRecognize.CheckedChanged += this.ckbClientRecognize_CheckedChanged;
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // The box shows images when checked, and the global flag stores the inverse.
            GlobalParams.IsNotShowImg = !this.ckbShowImg.Checked;
        }

        private void resizeDpi_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking switches to 200 dpi mode by setting Is200Dpi true.
            GlobalParams.Is200Dpi = !this.resizeDpi.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            // Only on explicit disposal are the designer components released, before the base form
            // cleans up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and positions the controls between SuspendLayout and ResumeLayout and hooks
        /// every CheckedChanged handler. The constructor's unhook/rehook steps depend on that
        /// wiring having happened already.
        /// </summary>
        private void InitializeComponent()
        {
            this.ckbShowImg = new CheckBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.ckbSynUpload = new CheckBox();
            this.label4 = new Label();
            this.ckbClientRecognize = new CheckBox();
            this.resizeDpi = new CheckBox();
            this.label5 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.label8 = new Label();
            this.label9 = new Label();
            this.label10 = new Label();
            this.SuspendLayout();
            // 
            // ckbShowImg
            // 
            this.ckbShowImg.AutoSize = true;
            this.ckbShowImg.Font = new Font("微软雅黑", 10.5F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            this.ckbShowImg.Location = new Point(12, 125);
            this.ckbShowImg.Name = "ckbShowImg";
            this.ckbShowImg.Size = new Size(168, 23);
            this.ckbShowImg.TabIndex = 0;
            this.ckbShowImg.Text = "同步显示扫描的答题卡";
            this.ckbShowImg.UseVisualStyleBackColor = true;
            this.ckbShowImg.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new Point(28, 153);
            this.label1.Name = "label1";
            this.label1.Size = new Size(248, 17);
            this.label1.TabIndex = 1;
            this.label1.Text = "同步显示扫描的答题卡会占用一部分电脑性能";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new Point(28, 170);
            this.label2.Name = "label2";
            this.label2.Size = new Size(296, 17);
            this.label2.TabIndex = 2;
            this.label2.Text = "如果您的电脑配置较低建议不要同步显示扫描的答题卡";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label3.Location = new Point(28, 39);
            this.label3.Name = "label3";
            this.label3.Size = new Size(200, 17);
            this.label3.TabIndex = 4;
            this.label3.Text = "扫描的同时将答题卡上传到服务器上";
            // 
            // ckbSynUpload
            // 
            this.ckbSynUpload.AutoSize = true;
            this.ckbSynUpload.Font = new Font("微软雅黑", 10.5F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            this.ckbSynUpload.Location = new Point(12, 11);
            this.ckbSynUpload.Name = "ckbSynUpload";
            this.ckbSynUpload.Size = new Size(84, 23);
            this.ckbSynUpload.TabIndex = 3;
            this.ckbSynUpload.Text = "同步上传";
            this.ckbSynUpload.UseVisualStyleBackColor = true;
            this.ckbSynUpload.CheckedChanged += new EventHandler(this.ckbSynUpload_CheckedChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label4.Location = new Point(28, 96);
            this.label4.Name = "label4";
            this.label4.Size = new Size(284, 17);
            this.label4.TabIndex = 6;
            this.label4.Text = "扫描上来的答题卡在客户端上进行识别和处理异常卡";
            // 
            // ckbClientRecognize
            // 
            this.ckbClientRecognize.AutoSize = true;
            this.ckbClientRecognize.Font = new Font("微软雅黑", 10.5F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            this.ckbClientRecognize.Location = new Point(12, 68);
            this.ckbClientRecognize.Name = "ckbClientRecognize";
            this.ckbClientRecognize.Size = new Size(168, 23);
            this.ckbClientRecognize.TabIndex = 5;
            this.ckbClientRecognize.Text = "客户端识别处理答题卡";
            this.ckbClientRecognize.UseVisualStyleBackColor = true;
            this.ckbClientRecognize.CheckedChanged += new EventHandler(this.ckbClientRecognize_CheckedChanged);
            // 
            // resizeDpi
            // 
            this.resizeDpi.AutoSize = true;
            this.resizeDpi.Font = new Font("微软雅黑", 10.5F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            this.resizeDpi.Location = new Point(12, 199);
            this.resizeDpi.Name = "resizeDpi";
            this.resizeDpi.Size = new Size(175, 23);
            this.resizeDpi.TabIndex = 7;
            this.resizeDpi.Text = "校验扫描参数是300dpi";
            this.resizeDpi.UseVisualStyleBackColor = true;
            this.resizeDpi.CheckedChanged += new EventHandler(this.resizeDpi_CheckedChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label5.Location = new Point(28, 241);
            this.label5.Name = "label5";
            this.label5.Size = new Size(312, 17);
            this.label5.TabIndex = 8;
            this.label5.Text = "如果扫描仪出现降速的情况，可以将dpi修改为200，并取";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label6.Location = new Point(28, 258);
            this.label6.Name = "label6";
            this.label6.Size = new Size(312, 17);
            this.label6.TabIndex = 9;
            this.label6.Text = "消勾选此选项，扫描时将不会校验dpi是否是300。但需要";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label7.Location = new Point(28, 275);
            this.label7.Name = "label7";
            this.label7.Size = new Size(320, 17);
            this.label7.TabIndex = 10;
            this.label7.Text = "注意的是此项修改可能会影响识别，因此修改参数后，先尝";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label8.Location = new Point(28, 292);
            this.label8.Name = "label8";
            this.label8.Size = new Size(320, 17);
            this.label8.TabIndex = 11;
            this.label8.Text = "试扫描一些答题卡，如果可以正常识别，则可以继续扫描。";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label9.Location = new Point(28, 309);
            this.label9.Name = "label9";
            this.label9.Size = new Size(224, 17);
            this.label9.TabIndex = 12;
            this.label9.Text = "如果影响识别结果，建议不要修改参数。";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label10.Location = new Point(28, 225);
            this.label10.Name = "label10";
            this.label10.Size = new Size(312, 17);
            this.label10.TabIndex = 13;
            this.label10.Text = "系统默认会要求使用300dpi进行扫描和识别学生答题卡，";
            // 
            // SetConfig
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(365, 344);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.resizeDpi);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.ckbClientRecognize);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.ckbSynUpload);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ckbShowImg);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetConfig";
            this.Padding = new Padding(9, 8, 9, 8);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "设置";
            this.Load += new EventHandler(this.SetConfig_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
