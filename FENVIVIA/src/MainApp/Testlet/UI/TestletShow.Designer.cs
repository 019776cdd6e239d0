namespace FENVIVIA.MainApp.Testlet.UI
{
    partial class TestletShow
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.zoomPanel = new TestletZoomPanel();
            this.workSpcPanel = new TestletWorkSpacePanel();
            this.drawArea = new TestletDrawArea();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.zoomPanel.SuspendLayout();
            this.workSpcPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // zoomPanel
            // 
            this.zoomPanel.AutoScroll = true;
            this.zoomPanel.AutoScrollMargin = new System.Drawing.Size(30, 30);
            this.zoomPanel.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.zoomPanel.Controls.Add(this.workSpcPanel);
            this.zoomPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zoomPanel.Location = new System.Drawing.Point(0, 0);
            this.zoomPanel.Name = "zoomPanel";
            this.zoomPanel.OffsetValue = 0F;
            this.zoomPanel.Size = new System.Drawing.Size(938, 608);
            this.zoomPanel.TabIndex = 0;
            this.zoomPanel.ZoomOffset = 0.1F;
            // 
            // workSpcPanel
            // 
            this.workSpcPanel.BackColor = System.Drawing.SystemColors.Control;
            this.workSpcPanel.Controls.Add(this.drawArea);
            this.workSpcPanel.Controls.Add(this.pictureBox);
            this.workSpcPanel.Location = new System.Drawing.Point(30, 30);
            this.workSpcPanel.Margin = new System.Windows.Forms.Padding(0);
            this.workSpcPanel.Name = "workSpcPanel";
            this.workSpcPanel.Size = new System.Drawing.Size(853, 533);
            this.workSpcPanel.TabIndex = 0;
            // 
            // drawArea
            // 
            this.drawArea.BackColor = System.Drawing.Color.Transparent;
            this.drawArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.drawArea.ForeColor = System.Drawing.Color.Transparent;
            this.drawArea.Location = new System.Drawing.Point(0, 0);
            this.drawArea.Margin = new System.Windows.Forms.Padding(4);
            this.drawArea.Name = "drawArea";
            this.drawArea.Size = new System.Drawing.Size(853, 533);
            this.drawArea.TabIndex = 3;
            // 
            // pictureBox
            // 
            this.pictureBox.BackColor = System.Drawing.Color.White;
            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox.Location = new System.Drawing.Point(0, 0);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(853, 533);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox.TabIndex = 2;
            this.pictureBox.TabStop = false;
            // 
            // TestletShow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.zoomPanel);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "TestletShow";
            this.Size = new System.Drawing.Size(938, 608);
            this.zoomPanel.ResumeLayout(false);
            this.workSpcPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
