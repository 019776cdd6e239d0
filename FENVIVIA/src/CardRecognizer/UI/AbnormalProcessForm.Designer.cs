using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    partial class AbnormalProcessForm
    {
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel5 = new TableLayoutPanel();
            this.panelLeftNav = new Panel();
            this.navPanel = new NavPanel(this);
            this.panelShow = new Panel();
            this.cardShowTable = new TableLayoutPanel();
            this.panelProcess = new Panel();
            this.panelTc = new Panel();
            this.tcAbnormal = new TabControl();
            this.tpPageNo = new TabPage();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.groupBox3 = new GroupBox();
            this.label9 = new Label();
            this.cbbPageNoFirst = new ComboBox();
            this.label6 = new Label();
            this.cbbPageNoSecond = new ComboBox();
            this.btnSubmitPageNo = new Button();
            this.tpAffine = new TabPage();
            this.groupBox6 = new GroupBox();
            this.label46 = new Label();
            this.label37 = new Label();
            this.label38 = new Label();
            this.label40 = new Label();
            this.label41 = new Label();
            this.label44 = new Label();
            this.label45 = new Label();
            this.label47 = new Label();
            this.lblAffine1 = new Label();
            this.lblAffine2 = new Label();
            this.lblAffine3 = new Label();
            this.lblAffine4 = new Label();
            this.lblAffine5 = new Label();
            this.lblAffine6 = new Label();
            this.affinePic1 = new PictureBox();
            this.affinePic2 = new PictureBox();
            this.affinePic3 = new PictureBox();
            this.affinePic4 = new PictureBox();
            this.affinePic5 = new PictureBox();
            this.affinePic6 = new PictureBox();
            this.btnRedrawAffine1 = new Button();
            this.btnRedrawAffine2 = new Button();
            this.btnRedrawAffine3 = new Button();
            this.btnRedrawAffine4 = new Button();
            this.btnRedrawAffine5 = new Button();
            this.btnRedrawAffine6 = new Button();
            this.btnSubmitAffine = new Button();
            this.btnPassAffine = new Button();
            this.tpSubject = new TabPage();
            this.groupBox1 = new GroupBox();
            this.label23 = new Label();
            this.lblSubjectName = new Label();
            this.label34 = new Label();
            this.cbbSubjectSelectPage = new ComboBox();
            this.label36 = new Label();
            this.btnSubmitSubject = new Button();
            this.btnBatchKillSubjectCards = new Button();
            this.tpExamNo = new TabPage();
            this.label26 = new Label();
            this.cbbExamNoPageNo = new ComboBox();
            this.groupBox2 = new GroupBox();
            this.txtSearchName = new TextBox();
            this.btnNameSearch = new Button();
            this.gbOkResult = new GroupBox();
            this.label31 = new Label();
            this.lblSearchStuName = new Label();
            this.label33 = new Label();
            this.lblSearchStuNo = new Label();
            this.label29 = new Label();
            this.lblSearchStuClass = new Label();
            this.label18 = new Label();
            this.lblSearchStuGrade = new Label();
            this.label21 = new Label();
            this.lblSearchStuSchool = new Label();
            this.label30 = new Label();
            this.label24 = new Label();
            this.gbNoResult = new GroupBox();
            this.label39 = new Label();
            this.lbNoExamNo = new Label();
            this.lbNoXingming = new Label();
            this.lbNoCourse = new Label();
            this.lbNoSchool = new Label();
            this.lbNoBanji = new Label();
            this.label27 = new Label();
            this.tbExamNo = new TextBox();
            this.btnSubmitExamNo = new Button();
            this.tpAbsent = new TabPage();
            this.groupBox4 = new GroupBox();
            this.label12 = new Label();
            this.cbbAbsentSelectPage = new ComboBox();
            this.panel5 = new Panel();
            this.rbtAbsent = new RadioButton();
            this.rbtNoAbsent = new RadioButton();
            this.btnSubmitAbsent = new Button();
            this.tpAb = new TabPage();
            this.groupBox5 = new GroupBox();
            this.label15 = new Label();
            this.cbbAbSelectPage = new ComboBox();
            this.panel6 = new Panel();
            this.rbtnA = new RadioButton();
            this.rbtnB = new RadioButton();
            this.btnSubmitAb = new Button();
            this.tpObjective = new TabPage();
            this.gbObjectiveTitle = new GroupBox();
            this.label1 = new Label();
            this.btnSubmitObjective = new Button();
            this.tpElective = new TabPage();
            this.gbEleTitle = new GroupBox();
            this.label2 = new Label();
            this.btnSubmitEle = new Button();
            this.btnHowTo = new Button();
            this.tpSubjective = new TabPage();
            this.gbSubjectiveTitle = new GroupBox();
            this.label3 = new Label();
            this.btnSubmitSubjective = new Button();
            this.SuspendLayout();
            // 
            // tableLayoutPanel5：左导航 | 卡图像 | 处理页
            // 
            this.tableLayoutPanel5.ColumnCount = 3;
            this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170F));
            this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 360F));
            this.tableLayoutPanel5.RowCount = 1;
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel5.Dock = DockStyle.Fill;
            this.tableLayoutPanel5.Margin = new Padding(0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.Controls.Add(this.panelLeftNav, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.panelShow, 1, 0);
            this.tableLayoutPanel5.Controls.Add(this.panelProcess, 2, 0);
            this.panelLeftNav.Dock = DockStyle.Fill;
            this.panelLeftNav.Margin = new Padding(0);
            this.panelLeftNav.Name = "panelLeftNav";
            this.panelLeftNav.Controls.Add(this.navPanel);
            this.navPanel.Dock = DockStyle.Fill;
            this.navPanel.Name = "navPanel";
            this.panelShow.Dock = DockStyle.Fill;
            this.panelShow.Margin = new Padding(0);
            this.panelShow.Name = "panelShow";
            this.panelShow.Controls.Add(this.cardShowTable);
            this.cardShowTable.Dock = DockStyle.Fill;
            this.cardShowTable.Margin = new Padding(0);
            this.cardShowTable.Name = "cardShowTable";
            this.cardShowTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.cardShowTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.cardShowTable.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.cardShowTable.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.panelProcess.Dock = DockStyle.Fill;
            this.panelProcess.Margin = new Padding(0);
            this.panelProcess.Name = "panelProcess";
            this.panelProcess.Controls.Add(this.panelTc);
            this.panelTc.Dock = DockStyle.Fill;
            this.panelTc.Name = "panelTc";
            this.panelTc.Controls.Add(this.tcAbnormal);
            this.tcAbnormal.Dock = DockStyle.Fill;
            this.tcAbnormal.Name = "tcAbnormal";
            this.tcAbnormal.TabPages.AddRange(new TabPage[] { this.tpPageNo, this.tpAffine, this.tpSubject, this.tpExamNo,
                this.tpAbsent, this.tpAb, this.tpObjective, this.tpElective, this.tpSubjective });
            // 
            // tpPageNo
            // 
            this.tpPageNo.Name = "tpPageNo";
            this.tpPageNo.Text = "页号异常";
            this.tpPageNo.Controls.Add(this.tableLayoutPanel2);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.Dock = DockStyle.Top;
            this.tableLayoutPanel2.Height = 200;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.Controls.Add(this.groupBox3, 0, 0);
            this.groupBox3.Dock = DockStyle.Fill;
            this.groupBox3.Text = "请选择此卡正反面的页号";
            this.groupBox3.Controls.AddRange(new Control[] { this.label9, this.cbbPageNoFirst, this.label6, this.cbbPageNoSecond, this.btnSubmitPageNo });
            this.label9.Text = "正面页号：";
            this.label9.Location = new Point(15, 35);
            this.label9.AutoSize = true;
            this.cbbPageNoFirst.Name = "cbbPageNoFirst";
            this.cbbPageNoFirst.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbbPageNoFirst.Location = new Point(100, 31);
            this.cbbPageNoFirst.Width = 100;
            this.cbbPageNoFirst.SelectedIndexChanged += new System.EventHandler(this.cbbPageNoFirst_SelectedIndexChanged);
            this.label6.Text = "反面页号：";
            this.label6.Location = new Point(15, 75);
            this.label6.AutoSize = true;
            this.cbbPageNoSecond.Name = "cbbPageNoSecond";
            this.cbbPageNoSecond.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbbPageNoSecond.Location = new Point(100, 71);
            this.cbbPageNoSecond.Width = 100;
            this.btnSubmitPageNo.Name = "btnSubmitPageNo";
            this.btnSubmitPageNo.Text = "提交";
            this.btnSubmitPageNo.Location = new Point(15, 120);
            this.btnSubmitPageNo.Click += new System.EventHandler(this.btnSubmitPageNo_Click);
            // 
            // tpAffine：纠偏点 1-3 在正面，4-6 在反面
            // 
            this.tpAffine.Name = "tpAffine";
            this.tpAffine.Text = "纠偏异常";
            this.tpAffine.Controls.Add(this.groupBox6);
            this.groupBox6.Dock = DockStyle.Top;
            this.groupBox6.Height = 420;
            this.groupBox6.Text = "纠偏点";
            this.groupBox6.Controls.AddRange(new Control[] { this.label46, this.label37, this.label38, this.label40, this.label41,
                this.label44, this.label45, this.label47, this.btnSubmitAffine, this.btnPassAffine });
            this.label46.Text = "点击序号定位纠偏点，点击“重画”在学生卡上框出该纠偏点";
            this.label46.Location = new Point(10, 20);
            this.label46.Size = new Size(330, 34);
            this.label37.Text = "正面";
            this.label37.Location = new Point(10, 60);
            this.label37.AutoSize = true;
            this.label38.Text = "反面";
            this.label38.Location = new Point(10, 200);
            this.label38.AutoSize = true;
            this.label40.Text = "绿勾：已识别";
            this.label40.Location = new Point(10, 340);
            this.label40.AutoSize = true;
            this.label41.Text = "红叉：未识别";
            this.label41.Location = new Point(120, 340);
            this.label41.AutoSize = true;
            this.label44.Text = "左上";
            this.label44.Location = new Point(230, 60);
            this.label44.AutoSize = true;
            this.label45.Text = "右上";
            this.label45.Location = new Point(270, 60);
            this.label45.AutoSize = true;
            this.label47.Text = "左下";
            this.label47.Location = new Point(310, 60);
            this.label47.AutoSize = true;
            Label[] lblAffines = new Label[] { this.lblAffine1, this.lblAffine2, this.lblAffine3, this.lblAffine4, this.lblAffine5, this.lblAffine6 };
            PictureBox[] affinePics = new PictureBox[] { this.affinePic1, this.affinePic2, this.affinePic3, this.affinePic4, this.affinePic5, this.affinePic6 };
            Button[] btnRedraws = new Button[] { this.btnRedrawAffine1, this.btnRedrawAffine2, this.btnRedrawAffine3, this.btnRedrawAffine4, this.btnRedrawAffine5, this.btnRedrawAffine6 };
            for (int i = 0; i < 6; i++)
            {
                int top = 85 + (i % 3) * 36 + (i / 3) * 140;
                affinePics[i].Name = "affinePic" + (i + 1);
                affinePics[i].Location = new Point(15, top);
                affinePics[i].Size = new Size(24, 24);
                affinePics[i].SizeMode = PictureBoxSizeMode.StretchImage;
                lblAffines[i].Name = "lblAffine" + (i + 1);
                lblAffines[i].Text = "纠偏点" + (i % 3 + 1);
                lblAffines[i].ForeColor = Color.Red;
                lblAffines[i].Cursor = Cursors.Hand;
                lblAffines[i].Location = new Point(45, top + 4);
                lblAffines[i].Size = new Size(80, 20);
                btnRedraws[i].Name = "btnRedrawAffine" + (i + 1);
                btnRedraws[i].Text = "重画";
                btnRedraws[i].Location = new Point(140, top);
                btnRedraws[i].Size = new Size(60, 26);
                this.groupBox6.Controls.Add(affinePics[i]);
                this.groupBox6.Controls.Add(lblAffines[i]);
                this.groupBox6.Controls.Add(btnRedraws[i]);
            }
            this.btnSubmitAffine.Name = "btnSubmitAffine";
            this.btnSubmitAffine.Text = "提交";
            this.btnSubmitAffine.Location = new Point(15, 370);
            this.btnSubmitAffine.Click += new System.EventHandler(this.btnSubmitAffine_Click);
            this.btnPassAffine.Name = "btnPassAffine";
            this.btnPassAffine.Text = "不处理";
            this.btnPassAffine.Location = new Point(110, 370);
            this.btnPassAffine.Click += new System.EventHandler(this.btnPassAffine_Click);
            // 
            // tpSubject
            // 
            this.tpSubject.Name = "tpSubject";
            this.tpSubject.Text = "学科异常";
            this.tpSubject.Controls.Add(this.groupBox1);
            this.groupBox1.Dock = DockStyle.Top;
            this.groupBox1.Height = 220;
            this.groupBox1.Text = "学科确认";
            this.groupBox1.Controls.AddRange(new Control[] { this.label23, this.lblSubjectName, this.label34, this.cbbSubjectSelectPage,
                this.label36, this.btnSubmitSubject, this.btnBatchKillSubjectCards });
            this.label23.Text = "当前学科：";
            this.label23.Location = new Point(15, 30);
            this.label23.AutoSize = true;
            this.lblSubjectName.Name = "lblSubjectName";
            this.lblSubjectName.Location = new Point(100, 30);
            this.lblSubjectName.AutoSize = true;
            this.label34.Text = "页：";
            this.label34.Location = new Point(15, 65);
            this.label34.AutoSize = true;
            this.cbbSubjectSelectPage.Name = "cbbSubjectSelectPage";
            this.cbbSubjectSelectPage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbbSubjectSelectPage.Items.AddRange(new object[] { "正面", "反面" });
            this.cbbSubjectSelectPage.Location = new Point(100, 61);
            this.cbbSubjectSelectPage.SelectedIndexChanged += new System.EventHandler(this.cbbSubjectSelectPage_SelectedIndexChanged);
            this.label36.Text = "此卡是当前学科的答题卡时点击“确认”，否则抛弃";
            this.label36.Location = new Point(15, 100);
            this.label36.Size = new Size(320, 34);
            this.btnSubmitSubject.Name = "btnSubmitSubject";
            this.btnSubmitSubject.Text = "确认";
            this.btnSubmitSubject.Location = new Point(15, 145);
            this.btnSubmitSubject.Click += new System.EventHandler(this.btnSubmitSubject_Click);
            this.btnBatchKillSubjectCards.Name = "btnBatchKillSubjectCards";
            this.btnBatchKillSubjectCards.Text = "全部抛弃";
            this.btnBatchKillSubjectCards.Location = new Point(110, 145);
            this.btnBatchKillSubjectCards.Click += new System.EventHandler(this.btnBatchKillSubjectCards_Click);
            // 
            // tpExamNo
            // 
            this.tpExamNo.Name = "tpExamNo";
            this.tpExamNo.Text = "考号异常";
            this.tpExamNo.Controls.AddRange(new Control[] { this.label26, this.cbbExamNoPageNo, this.groupBox2, this.gbOkResult, this.gbNoResult,
                this.label27, this.tbExamNo, this.btnSubmitExamNo });
            this.label26.Text = "页：";
            this.label26.Location = new Point(10, 15);
            this.label26.AutoSize = true;
            this.cbbExamNoPageNo.Name = "cbbExamNoPageNo";
            this.cbbExamNoPageNo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbbExamNoPageNo.Items.AddRange(new object[] { "正面", "反面" });
            this.cbbExamNoPageNo.Location = new Point(60, 11);
            this.cbbExamNoPageNo.SelectedIndexChanged += new System.EventHandler(this.cbbExamNoPageNo_SelectedIndexChanged);
            this.groupBox2.Text = "查询考生";
            this.groupBox2.Location = new Point(5, 45);
            this.groupBox2.Size = new Size(340, 65);
            this.groupBox2.Controls.AddRange(new Control[] { this.txtSearchName, this.btnNameSearch });
            this.txtSearchName.Name = "txtSearchName";
            this.txtSearchName.Location = new Point(10, 25);
            this.txtSearchName.Width = 220;
            this.txtSearchName.MouseClick += new MouseEventHandler(this.txtSearchName_MouseClick);
            this.txtSearchName.KeyDown += new KeyEventHandler(this.txtSearchName_KeyDown);
            this.btnNameSearch.Name = "btnNameSearch";
            this.btnNameSearch.Text = "查询";
            this.btnNameSearch.Location = new Point(245, 23);
            this.btnNameSearch.Click += new System.EventHandler(this.btnSearchStuSure_Click);
            this.gbOkResult.Text = "考生信息";
            this.gbOkResult.Location = new Point(5, 115);
            this.gbOkResult.Size = new Size(340, 180);
            this.gbOkResult.Visible = false;
            Label[] okLabels = new Label[] { this.label31, this.lblSearchStuName, this.label33, this.lblSearchStuNo, this.label29, this.lblSearchStuClass,
                this.label18, this.lblSearchStuGrade, this.label21, this.lblSearchStuSchool };
            string[] okTitles = new string[] { "姓名：", "学号：", "班级：", "年级：", "学校：" };
            for (int i = 0; i < okLabels.Length; i++)
            {
                okLabels[i].Location = new Point(i % 2 == 0 ? 15 : 80, 25 + (i / 2) * 28);
                okLabels[i].AutoSize = true;
                if (i % 2 == 0)
                {
                    okLabels[i].Text = okTitles[i / 2];
                }
                this.gbOkResult.Controls.Add(okLabels[i]);
            }
            this.lblSearchStuName.Name = "lblSearchStuName";
            this.lblSearchStuNo.Name = "lblSearchStuNo";
            this.lblSearchStuClass.Name = "lblSearchStuClass";
            this.lblSearchStuGrade.Name = "lblSearchStuGrade";
            this.lblSearchStuSchool.Name = "lblSearchStuSchool";
            this.label30.Text = "确认考生后点击“提交”";
            this.label30.Location = new Point(15, 150);
            this.label30.AutoSize = true;
            this.label24.Text = "";
            this.label24.Location = new Point(200, 150);
            this.label24.AutoSize = true;
            this.gbOkResult.Controls.Add(this.label30);
            this.gbOkResult.Controls.Add(this.label24);
            this.gbNoResult.Text = "查询结果";
            this.gbNoResult.Location = new Point(5, 115);
            this.gbNoResult.Size = new Size(340, 180);
            this.gbNoResult.Visible = false;
            this.label39.Text = "未查询到考生，请核对姓名或考号";
            this.label39.Location = new Point(15, 25);
            this.label39.AutoSize = true;
            this.gbNoResult.Controls.Add(this.label39);
            Label[] noLabels = new Label[] { this.lbNoExamNo, this.lbNoXingming, this.lbNoCourse, this.lbNoSchool, this.lbNoBanji };
            for (int i = 0; i < noLabels.Length; i++)
            {
                noLabels[i].Location = new Point(15, 50 + i * 24);
                noLabels[i].AutoSize = true;
                this.gbNoResult.Controls.Add(noLabels[i]);
            }
            this.label27.Text = "考号：";
            this.label27.Location = new Point(10, 310);
            this.label27.AutoSize = true;
            this.tbExamNo.Name = "tbExamNo";
            this.tbExamNo.Location = new Point(60, 306);
            this.tbExamNo.Width = 180;
            this.btnSubmitExamNo.Name = "btnSubmitExamNo";
            this.btnSubmitExamNo.Text = "提交";
            this.btnSubmitExamNo.Location = new Point(250, 304);
            this.btnSubmitExamNo.Click += new System.EventHandler(this.btnSubmitExamNo_Click);
            // 
            // tpAbsent
            // 
            this.tpAbsent.Name = "tpAbsent";
            this.tpAbsent.Text = "缺考异常";
            this.tpAbsent.Controls.Add(this.groupBox4);
            this.groupBox4.Dock = DockStyle.Top;
            this.groupBox4.Height = 200;
            this.groupBox4.Text = "缺考标识";
            this.groupBox4.Controls.AddRange(new Control[] { this.label12, this.cbbAbsentSelectPage, this.panel5, this.btnSubmitAbsent });
            this.label12.Text = "页：";
            this.label12.Location = new Point(15, 30);
            this.label12.AutoSize = true;
            this.cbbAbsentSelectPage.Name = "cbbAbsentSelectPage";
            this.cbbAbsentSelectPage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbbAbsentSelectPage.Items.AddRange(new object[] { "正面", "反面" });
            this.cbbAbsentSelectPage.Location = new Point(60, 26);
            this.cbbAbsentSelectPage.SelectedIndexChanged += new System.EventHandler(this.cbbAbsentSelectPage_SelectedIndexChanged);
            this.panel5.Location = new Point(15, 65);
            this.panel5.Size = new Size(300, 35);
            this.panel5.Controls.AddRange(new Control[] { this.rbtAbsent, this.rbtNoAbsent });
            this.rbtAbsent.Name = "rbtAbsent";
            this.rbtAbsent.Text = "缺考";
            this.rbtAbsent.Location = new Point(0, 5);
            this.rbtNoAbsent.Name = "rbtNoAbsent";
            this.rbtNoAbsent.Text = "未缺考";
            this.rbtNoAbsent.Location = new Point(120, 5);
            this.btnSubmitAbsent.Name = "btnSubmitAbsent";
            this.btnSubmitAbsent.Text = "提交";
            this.btnSubmitAbsent.Location = new Point(15, 115);
            this.btnSubmitAbsent.Click += new System.EventHandler(this.btnSubmitAbsent_Click);
            // 
            // tpAb
            // 
            this.tpAb.Name = "tpAb";
            this.tpAb.Text = "AB卷异常";
            this.tpAb.Controls.Add(this.groupBox5);
            this.groupBox5.Dock = DockStyle.Top;
            this.groupBox5.Height = 200;
            this.groupBox5.Text = "AB卷标识";
            this.groupBox5.Controls.AddRange(new Control[] { this.label15, this.cbbAbSelectPage, this.panel6, this.btnSubmitAb });
            this.label15.Text = "页：";
            this.label15.Location = new Point(15, 30);
            this.label15.AutoSize = true;
            this.cbbAbSelectPage.Name = "cbbAbSelectPage";
            this.cbbAbSelectPage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbbAbSelectPage.Items.AddRange(new object[] { "正面", "反面" });
            this.cbbAbSelectPage.Location = new Point(60, 26);
            this.cbbAbSelectPage.SelectedIndexChanged += new System.EventHandler(this.cbbAbSelectPage_SelectedIndexChanged);
            this.panel6.Location = new Point(15, 65);
            this.panel6.Size = new Size(300, 35);
            this.panel6.Controls.AddRange(new Control[] { this.rbtnA, this.rbtnB });
            this.rbtnA.Name = "rbtnA";
            this.rbtnA.Text = "A卷";
            this.rbtnA.Location = new Point(0, 5);
            this.rbtnB.Name = "rbtnB";
            this.rbtnB.Text = "B卷";
            this.rbtnB.Location = new Point(120, 5);
            this.btnSubmitAb.Name = "btnSubmitAb";
            this.btnSubmitAb.Text = "提交";
            this.btnSubmitAb.Location = new Point(15, 115);
            this.btnSubmitAb.Click += new System.EventHandler(this.btnSubmitAb_Click);
            // 
            // tpObjective / tpElective / tpSubjective：题目控件在处理每张卡时生成
            // 
            this.tpObjective.Name = "tpObjective";
            this.tpObjective.Text = "客观题异常";
            this.tpObjective.AutoScroll = true;
            this.gbObjectiveTitle.Size = new Size(330, 55);
            this.gbObjectiveTitle.Text = "客观题";
            this.gbObjectiveTitle.Controls.Add(this.label1);
            this.label1.Text = "对照卡上的填涂，点选每道题考生所选的选项";
            this.label1.Location = new Point(10, 22);
            this.label1.AutoSize = true;
            this.btnSubmitObjective.Name = "btnSubmitObjective";
            this.btnSubmitObjective.Text = "提交";
            this.btnSubmitObjective.Click += new System.EventHandler(this.btnSubmitObjective_Click);
            this.tpElective.Name = "tpElective";
            this.tpElective.Text = "选考题异常";
            this.tpElective.AutoScroll = true;
            this.gbEleTitle.Size = new Size(330, 55);
            this.gbEleTitle.Text = "选考题";
            this.gbEleTitle.Controls.Add(this.label2);
            this.label2.Text = "每个题组选出考生所选的题目";
            this.label2.Location = new Point(10, 22);
            this.label2.AutoSize = true;
            this.btnSubmitEle.Name = "btnSubmitEle";
            this.btnSubmitEle.Text = "提交";
            this.btnSubmitEle.Click += new System.EventHandler(this.btnSubmitEle_Click);
            this.btnHowTo.Name = "btnHowTo";
            this.btnHowTo.Text = "如何处理";
            this.btnHowTo.Click += new System.EventHandler(this.btnHowTo_Click);
            this.tpSubjective.Name = "tpSubjective";
            this.tpSubjective.Text = "主观题异常";
            this.tpSubjective.AutoScroll = true;
            this.gbSubjectiveTitle.Size = new Size(330, 55);
            this.gbSubjectiveTitle.Text = "主观题";
            this.gbSubjectiveTitle.Controls.Add(this.label3);
            this.label3.Text = "对照卡上的打分，点选每道题的分数";
            this.label3.Location = new Point(10, 22);
            this.label3.AutoSize = true;
            this.btnSubmitSubjective.Name = "btnSubmitSubjective";
            this.btnSubmitSubjective.Text = "提交";
            this.btnSubmitSubjective.Click += new System.EventHandler(this.btnSubmitSubjective_Click);
            // 
            // AbnormalProcessForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1400, 860);
            this.Controls.Add(this.tableLayoutPanel5);
            this.Name = "AbnormalProcessForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "异常卡处理";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.AbnormalProcessForm_Load);
            this.FormClosed += new FormClosedEventHandler(this.AbnormalProcessForm_FormClosed);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
