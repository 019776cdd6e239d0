using FENVIVIA.MainApp.src.BlankCardUploder.UI;
namespace BlankCardUploder.UI
{
    partial class BlankCardUploadForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ZoomPanel zoomPanel;
        public DraggableTabControl TabControlTmpl;
        private System.Windows.Forms.Button btnScanMulti;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Panel panelFunc;
        private System.Windows.Forms.Panel panelBtns;
        private ZoomPanel zoomPanel1;
        private AutoFitPictureBox picBoxFront;
        private AutoFitPictureBox picBoxBack;
        private System.Windows.Forms.Label lblSubjectName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblExamPlanName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblBack;
        private System.Windows.Forms.Label lblFront;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Panel logoPanel;
        private System.Windows.Forms.Button btnRotateLeftFront;
        private System.Windows.Forms.Button btnRotateRightFront;
        private System.Windows.Forms.Button btnRotateRightBack;
        private System.Windows.Forms.Button btnRotateLeftBack;
        private System.Windows.Forms.Button btnExchangeForAndBack;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BlankCardUploadForm));
            this.panelFunc = new System.Windows.Forms.Panel();
            this.logoPanel = new System.Windows.Forms.Panel();
            this.lblSubjectName = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblExamPlanName = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panelBtns = new System.Windows.Forms.Panel();
            this.btnScanMulti = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnRotateRightBack = new System.Windows.Forms.Button();
            this.btnRotateLeftBack = new System.Windows.Forms.Button();
            this.zoomPanel = new BlankCardUploder.UI.ZoomPanel();
            this.picBoxBack = new FENVIVIA.MainApp.src.BlankCardUploder.UI.AutoFitPictureBox();
            this.lblBack = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnExchangeForAndBack = new System.Windows.Forms.Button();
            this.btnRotateRightFront = new System.Windows.Forms.Button();
            this.btnRotateLeftFront = new System.Windows.Forms.Button();
            this.zoomPanel1 = new BlankCardUploder.UI.ZoomPanel();
            this.picBoxFront = new FENVIVIA.MainApp.src.BlankCardUploder.UI.AutoFitPictureBox();
            this.lblFront = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.TabControlTmpl = new BlankCardUploder.UI.DraggableTabControl();
            this.panelFunc.SuspendLayout();
            this.panelBtns.SuspendLayout();
            this.panel2.SuspendLayout();
            this.zoomPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxBack)).BeginInit();
            this.panel1.SuspendLayout();
            this.zoomPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picBoxFront)).BeginInit();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelFunc
            // 
            this.panelFunc.Controls.Add(this.logoPanel);
            this.panelFunc.Controls.Add(this.lblSubjectName);
            this.panelFunc.Controls.Add(this.label3);
            this.panelFunc.Controls.Add(this.lblExamPlanName);
            this.panelFunc.Controls.Add(this.label1);
            this.panelFunc.Controls.Add(this.panelBtns);
            this.panelFunc.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelFunc.Location = new System.Drawing.Point(0, 0);
            this.panelFunc.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panelFunc.Name = "panelFunc";
            this.panelFunc.Size = new System.Drawing.Size(1394, 93);
            this.panelFunc.TabIndex = 9;
            // 
            // logoPanel
            // 
            this.logoPanel.BackgroundImage = global::FENVIVIA.MainApp.Properties.Resources.velleno_logo;
            this.logoPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.logoPanel.Location = new System.Drawing.Point(0, 0);
            this.logoPanel.Name = "logoPanel";
            this.logoPanel.Size = new System.Drawing.Size(249, 93);
            this.logoPanel.TabIndex = 17;
            // 
            // lblSubjectName
            // 
            this.lblSubjectName.AutoSize = true;
            this.lblSubjectName.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblSubjectName.ForeColor = System.Drawing.Color.Green;
            this.lblSubjectName.Location = new System.Drawing.Point(442, 56);
            this.lblSubjectName.Name = "lblSubjectName";
            this.lblSubjectName.Size = new System.Drawing.Size(50, 20);
            this.lblSubjectName.TabIndex = 16;
            this.lblSubjectName.Text = "label4";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label3.ForeColor = System.Drawing.Color.Green;
            this.label3.Location = new System.Drawing.Point(306, 56);
            this.label3.Name = "label3";
            this.label3.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label3.Size = new System.Drawing.Size(68, 20);
            this.label3.TabIndex = 15;
            this.label3.Text = "学科名称:";
            // 
            // lblExamPlanName
            // 
            this.lblExamPlanName.AutoSize = true;
            this.lblExamPlanName.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblExamPlanName.ForeColor = System.Drawing.Color.Green;
            this.lblExamPlanName.Location = new System.Drawing.Point(442, 31);
            this.lblExamPlanName.Name = "lblExamPlanName";
            this.lblExamPlanName.Size = new System.Drawing.Size(50, 20);
            this.lblExamPlanName.TabIndex = 14;
            this.lblExamPlanName.Text = "label2";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.Green;
            this.label1.Location = new System.Drawing.Point(306, 31);
            this.label1.Name = "label1";
            this.label1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.label1.Size = new System.Drawing.Size(96, 20);
            this.label1.TabIndex = 13;
            this.label1.Text = "考试计划名称:";
            // 
            // panelBtns
            // 
            this.panelBtns.Controls.Add(this.btnScanMulti);
            this.panelBtns.Controls.Add(this.btnSave);
            this.panelBtns.Location = new System.Drawing.Point(1085, 24);
            this.panelBtns.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panelBtns.Name = "panelBtns";
            this.panelBtns.Size = new System.Drawing.Size(285, 50);
            this.panelBtns.TabIndex = 10;
            // 
            // btnScanMulti
            // 
            this.btnScanMulti.BackColor = System.Drawing.Color.White;
            this.btnScanMulti.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnScanMulti.Image = global::FENVIVIA.MainApp.Properties.Resources.scanS;
            this.btnScanMulti.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnScanMulti.Location = new System.Drawing.Point(2, 0);
            this.btnScanMulti.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnScanMulti.Name = "btnScanMulti";
            this.btnScanMulti.Size = new System.Drawing.Size(166, 40);
            this.btnScanMulti.TabIndex = 7;
            this.btnScanMulti.Text = "扫描空白答题卡";
            this.btnScanMulti.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnScanMulti.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.btnScanMulti.UseVisualStyleBackColor = false;
            this.btnScanMulti.Click += new System.EventHandler(this.btnScanMulti_Click);
            // 
            // btnSave
            // 
            this.btnSave.BackColor = System.Drawing.Color.White;
            this.btnSave.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnSave.Image = global::FENVIVIA.MainApp.Properties.Resources.saveS;
            this.btnSave.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSave.Location = new System.Drawing.Point(190, 0);
            this.btnSave.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(90, 40);
            this.btnSave.TabIndex = 8;
            this.btnSave.Text = "保存";
            this.btnSave.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSave.UseVisualStyleBackColor = false;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnRotateRightBack);
            this.panel2.Controls.Add(this.btnRotateLeftBack);
            this.panel2.Controls.Add(this.zoomPanel);
            this.panel2.Controls.Add(this.lblBack);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(700, 4);
            this.panel2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(691, 914);
            this.panel2.TabIndex = 24;
            // 
            // btnRotateRightBack
            // 
            this.btnRotateRightBack.BackColor = System.Drawing.Color.White;
            this.btnRotateRightBack.Location = new System.Drawing.Point(144, 0);
            this.btnRotateRightBack.Name = "btnRotateRightBack";
            this.btnRotateRightBack.Size = new System.Drawing.Size(75, 23);
            this.btnRotateRightBack.TabIndex = 26;
            this.btnRotateRightBack.Text = "右旋90度";
            this.btnRotateRightBack.UseVisualStyleBackColor = false;
            this.btnRotateRightBack.Click += new System.EventHandler(this.btnRotateRightBack_Click);
            // 
            // btnRotateLeftBack
            // 
            this.btnRotateLeftBack.BackColor = System.Drawing.Color.White;
            this.btnRotateLeftBack.Location = new System.Drawing.Point(63, 0);
            this.btnRotateLeftBack.Name = "btnRotateLeftBack";
            this.btnRotateLeftBack.Size = new System.Drawing.Size(75, 23);
            this.btnRotateLeftBack.TabIndex = 25;
            this.btnRotateLeftBack.Text = "左旋90度";
            this.btnRotateLeftBack.UseVisualStyleBackColor = false;
            this.btnRotateLeftBack.Click += new System.EventHandler(this.btnRotateLeftBack_Click);
            // 
            // zoomPanel
            // 
            this.zoomPanel.AutoScroll = true;
            this.zoomPanel.AutoScrollMargin = new System.Drawing.Size(30, 30);
            this.zoomPanel.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.zoomPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.zoomPanel.Controls.Add(this.picBoxBack);
            this.zoomPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zoomPanel.Location = new System.Drawing.Point(0, 25);
            this.zoomPanel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.zoomPanel.Name = "zoomPanel";
            this.zoomPanel.Size = new System.Drawing.Size(691, 889);
            this.zoomPanel.TabIndex = 1;
            this.zoomPanel.ZoomOffset = 0.1F;
            // 
            // picBoxBack
            // 
            this.picBoxBack.BackColor = System.Drawing.Color.DarkGray;
            this.picBoxBack.ImageSize = new System.Drawing.Size(0, 0);
            this.picBoxBack.Location = new System.Drawing.Point(30, 30);
            this.picBoxBack.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.picBoxBack.Name = "picBoxBack";
            this.picBoxBack.Size = new System.Drawing.Size(629, 827);
            this.picBoxBack.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picBoxBack.TabIndex = 0;
            this.picBoxBack.TabStop = false;
            this.picBoxBack.WaitOnLoad = true;
            this.picBoxBack.MouseEnter += new System.EventHandler(this.pictureBoxBack_MouseEnter);
            // 
            // lblBack
            // 
            this.lblBack.AutoSize = true;
            this.lblBack.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblBack.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblBack.ForeColor = System.Drawing.Color.Blue;
            this.lblBack.Location = new System.Drawing.Point(0, 0);
            this.lblBack.Name = "lblBack";
            this.lblBack.Size = new System.Drawing.Size(50, 25);
            this.lblBack.TabIndex = 23;
            this.lblBack.Text = "反面";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnExchangeForAndBack);
            this.panel1.Controls.Add(this.btnRotateRightFront);
            this.panel1.Controls.Add(this.btnRotateLeftFront);
            this.panel1.Controls.Add(this.zoomPanel1);
            this.panel1.Controls.Add(this.lblFront);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 4);
            this.panel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(691, 914);
            this.panel1.TabIndex = 23;
            // 
            // btnExchangeForAndBack
            // 
            this.btnExchangeForAndBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExchangeForAndBack.BackColor = System.Drawing.Color.White;
            this.btnExchangeForAndBack.Location = new System.Drawing.Point(432, 0);
            this.btnExchangeForAndBack.Name = "btnExchangeForAndBack";
            this.btnExchangeForAndBack.Size = new System.Drawing.Size(92, 23);
            this.btnExchangeForAndBack.TabIndex = 25;
            this.btnExchangeForAndBack.Text = "正反面互换";
            this.btnExchangeForAndBack.UseVisualStyleBackColor = false;
            this.btnExchangeForAndBack.Click += new System.EventHandler(this.btnExchangeForAndBack_Click);
            // 
            // btnRotateRightFront
            // 
            this.btnRotateRightFront.BackColor = System.Drawing.Color.White;
            this.btnRotateRightFront.Location = new System.Drawing.Point(137, 0);
            this.btnRotateRightFront.Name = "btnRotateRightFront";
            this.btnRotateRightFront.Size = new System.Drawing.Size(75, 23);
            this.btnRotateRightFront.TabIndex = 24;
            this.btnRotateRightFront.Text = "右旋90度";
            this.btnRotateRightFront.UseVisualStyleBackColor = false;
            this.btnRotateRightFront.Click += new System.EventHandler(this.btnRotateRightFront_Click);
            // 
            // btnRotateLeftFront
            // 
            this.btnRotateLeftFront.BackColor = System.Drawing.Color.White;
            this.btnRotateLeftFront.Location = new System.Drawing.Point(56, 0);
            this.btnRotateLeftFront.Name = "btnRotateLeftFront";
            this.btnRotateLeftFront.Size = new System.Drawing.Size(75, 23);
            this.btnRotateLeftFront.TabIndex = 23;
            this.btnRotateLeftFront.Text = "左旋90度";
            this.btnRotateLeftFront.UseVisualStyleBackColor = false;
            this.btnRotateLeftFront.Click += new System.EventHandler(this.btnRotateLeftFront_Click);
            // 
            // zoomPanel1
            // 
            this.zoomPanel1.AutoScroll = true;
            this.zoomPanel1.AutoScrollMargin = new System.Drawing.Size(30, 30);
            this.zoomPanel1.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.zoomPanel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.zoomPanel1.Controls.Add(this.picBoxFront);
            this.zoomPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zoomPanel1.Location = new System.Drawing.Point(0, 25);
            this.zoomPanel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.zoomPanel1.Name = "zoomPanel1";
            this.zoomPanel1.Size = new System.Drawing.Size(691, 889);
            this.zoomPanel1.TabIndex = 0;
            this.zoomPanel1.ZoomOffset = 0.1F;
            // 
            // picBoxFront
            // 
            this.picBoxFront.BackColor = System.Drawing.Color.DarkGray;
            this.picBoxFront.ImageSize = new System.Drawing.Size(0, 0);
            this.picBoxFront.Location = new System.Drawing.Point(30, 30);
            this.picBoxFront.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.picBoxFront.Name = "picBoxFront";
            this.picBoxFront.Size = new System.Drawing.Size(629, 827);
            this.picBoxFront.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picBoxFront.TabIndex = 0;
            this.picBoxFront.TabStop = false;
            this.picBoxFront.WaitOnLoad = true;
            this.picBoxFront.MouseEnter += new System.EventHandler(this.picBoxFront_MouseEnter);
            // 
            // lblFront
            // 
            this.lblFront.AutoSize = true;
            this.lblFront.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblFront.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblFront.ForeColor = System.Drawing.Color.Blue;
            this.lblFront.Location = new System.Drawing.Point(0, 0);
            this.lblFront.Name = "lblFront";
            this.lblFront.Size = new System.Drawing.Size(50, 25);
            this.lblFront.TabIndex = 22;
            this.lblFront.Text = "正面";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.panel2, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 140);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(1394, 922);
            this.tableLayoutPanel2.TabIndex = 25;
            // 
            // TabControlTmpl
            // 
            this.TabControlTmpl.AllowDrop = true;
            this.TabControlTmpl.Controller = null;
            this.TabControlTmpl.Dock = System.Windows.Forms.DockStyle.Top;
            this.TabControlTmpl.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.TabControlTmpl.Location = new System.Drawing.Point(0, 93);
            this.TabControlTmpl.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.TabControlTmpl.Name = "TabControlTmpl";
            this.TabControlTmpl.Padding = new System.Drawing.Point(10, 12);
            this.TabControlTmpl.SelectedIndex = 0;
            this.TabControlTmpl.Size = new System.Drawing.Size(1394, 47);
            this.TabControlTmpl.TabIndex = 0;
            this.TabControlTmpl.TabStop = false;
            // 
            // BlankCardUploadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1394, 1062);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.TabControlTmpl);
            this.Controls.Add(this.panelFunc);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "BlankCardUploadForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "答题卡--模板编辑";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BlankCardUploadForm_FormClosed);
            this.Load += new System.EventHandler(this.BlankCardUploadForm_Load);
            this.panelFunc.ResumeLayout(false);
            this.panelFunc.PerformLayout();
            this.panelBtns.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.zoomPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBoxBack)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.zoomPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picBoxFront)).EndInit();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
