using FENVIVIA.MainApp.Properties;
namespace TemplateBuilder.UI
{
    partial class OpenImgChoiceForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnLocalImg = new System.Windows.Forms.Button();
            this.btnLocalScanImg = new System.Windows.Forms.Button();
            this.btnServerScanImg = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnLocalImg
            // 
            this.btnLocalImg.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnLocalImg.Image = global::FENVIVIA.MainApp.Properties.Resources.imgS;
            this.btnLocalImg.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnLocalImg.Location = new System.Drawing.Point(49, 46);
            this.btnLocalImg.Name = "btnLocalImg";
            this.btnLocalImg.Size = new System.Drawing.Size(128, 35);
            this.btnLocalImg.TabIndex = 10;
            this.btnLocalImg.Text = "打开本地图片";
            this.btnLocalImg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnLocalImg.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnLocalImg.UseVisualStyleBackColor = true;
            this.btnLocalImg.Click += new System.EventHandler(this.btnLocalImg_Click);
            // 
            // btnLocalScanImg
            // 
            this.btnLocalScanImg.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnLocalScanImg.Image = global::FENVIVIA.MainApp.Properties.Resources.scanS;
            this.btnLocalScanImg.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnLocalScanImg.Location = new System.Drawing.Point(208, 46);
            this.btnLocalScanImg.Name = "btnLocalScanImg";
            this.btnLocalScanImg.Size = new System.Drawing.Size(153, 35);
            this.btnLocalScanImg.TabIndex = 11;
            this.btnLocalScanImg.Text = "打开本地扫描图片";
            this.btnLocalScanImg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnLocalScanImg.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnLocalScanImg.UseVisualStyleBackColor = true;
            this.btnLocalScanImg.Click += new System.EventHandler(this.btnLocalScanImg_Click);
            // 
            // btnServerScanImg
            // 
            this.btnServerScanImg.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnServerScanImg.Image = global::FENVIVIA.MainApp.Properties.Resources.scanS;
            this.btnServerScanImg.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnServerScanImg.Location = new System.Drawing.Point(392, 46);
            this.btnServerScanImg.Name = "btnServerScanImg";
            this.btnServerScanImg.Size = new System.Drawing.Size(155, 35);
            this.btnServerScanImg.TabIndex = 12;
            this.btnServerScanImg.Text = "打开网络扫描图片";
            this.btnServerScanImg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnServerScanImg.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnServerScanImg.UseVisualStyleBackColor = true;
            this.btnServerScanImg.Click += new System.EventHandler(this.btnServerScanImg_Click);
            // 
            // OpenImgChoiceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(595, 128);
            this.Controls.Add(this.btnServerScanImg);
            this.Controls.Add(this.btnLocalScanImg);
            this.Controls.Add(this.btnLocalImg);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OpenImgChoiceForm";
            this.Text = "选择打开图片的方式";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnLocalImg;
        private System.Windows.Forms.Button btnLocalScanImg;
        private System.Windows.Forms.Button btnServerScanImg;
    }
}
