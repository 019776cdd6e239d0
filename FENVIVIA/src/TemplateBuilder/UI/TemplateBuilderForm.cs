/*
 * Wires the template editor window to the shared controller: the constructor fills its request and
 * user models from JSON, builds the controls, hooks page loading and starts the server proxy with
 * the cookies. Button clicks pass action keys on, and closing the form releases the controller's
 * resources.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FENVIVIA.MainApp.TemplateBuilder.Model;
using FENVIVIA.TemplateBuilder.Controller;
using FENVIVIA.TemplateBuilder.Model;
using FENVIVIA.TemplateBuilder.UI;

namespace TemplateBuilder.UI
{
    /// <summary>
    /// 模板制作窗口: the blank card pages as tabs over a zoomable work space, the template tree on
    /// the left and a button per drawing action; everything else runs in TmplBuilderController.
    /// </summary>
    public class TemplateBuilderForm : Form
    {
        private TmplBuilderController controller;
        private ZoomPanel zoomPanel;
        private WorkSpacePanel workSpacePanel;
        private TmplTreeViewPanel tmplTreeViewPanel;
        private DraggableTabControl tabControlTmpl;
        private FlowLayoutPanel panelBtns;

        /// <summary>
        /// The actions WantAction takes, with the button captions.
        /// </summary>
        private static readonly string[][] actions = new string[][]
        {
            new[] { "Select", "选择" }, new[] { "ShiBie", "页号识别点" }, new[] { "ShiBieLine", "定位线" },
            new[] { "FuZhuDingWei", "纠偏点" }, new[] { "KeGuanTi", "客观题" }, new[] { "KeGuanTiBatch", "客观题批量" },
            new[] { "SubjectiveScore", "主观题分数" }, new[] { "SubjectiveBorder", "主观题边框" }, new[] { "Barcode", "二维码" },
            new[] { "AB", "AB面" }, new[] { "ABPaper", "AB卷标识" }, new[] { "QueKao", "空白页" }, new[] { "Absent", "缺考标识" },
            new[] { "XuanKaoTi", "选考题" }, new[] { "Watermark", "水印" }, new[] { "Subject", "学科标识" }
        };

        public TemplateBuilderForm(string paramInfo, string userInfo, Dictionary<string, string> cookieInfo)
        {
            controller = TmplBuilderController.Instance;
            controller.HttpModel = HttpModel.FromJson(paramInfo);
            controller.UserModel = UserInfoModel.FromJson(userInfo);
            // Must follow the two model assignments, because it reads HttpModel for the window
            // title.
            InitializeComponent();
            tmplTreeViewPanel.Init(controller);
            // The work space subscribed in its constructor, so it holds the pages before the tabs
            // switch to the first of them.
            controller.AllPageLoaded += Controller_AllPageLoaded;
            // Runs after the AllPageLoaded subscription, so pages it reports reach the handler.
            controller.InitServerProxy(cookieInfo);
        }

        private void Controller_AllPageLoaded(object sender, List<TmplBuilderModel> pageList)
        {
            // No pages: the controller has told the user why; nothing to build on.
            if (pageList == null)
            {
                this.Close();
                return;
            }
            foreach (TmplBuilderModel page in pageList)
            {
                // Adds one tab per page; the tab control names it from its own queue, not from the
                // page.
                tabControlTmpl.AddTabPageOnly();
            }
        }

        private void ActionButton_Click(object sender, EventArgs e)
        {
            // Sends the key from the first column of actions, kept in Tag; the caption is not
            // used.
            controller.WantAction((string)((Button)sender).Tag);
        }

        private async void btnSave_Click(object sender, EventArgs e)
        {
            await controller.SaveTmplInfoToDB();
        }

        private void TemplateBuilderForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            controller.DisposeResource();
        }

        /// <summary>
        /// Controls dock from the last added back to the first, so the button strip spans the top,
        /// the tree takes the left below it, the tabs sit above the rest and the zoom panel fills
        /// what remains.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Text = "模板制作 - " + controller.HttpModel.ExamPlanName + " " + controller.HttpModel.SubjectName;
            this.Font = new Font("微软雅黑", 9F);
            this.ClientSize = new Size(1280, 900);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.WindowState = FormWindowState.Maximized;

            this.panelBtns = new FlowLayoutPanel() { Name = "panelBtns", Dock = DockStyle.Top, Height = 76, Padding = new Padding(5) };
            foreach (string[] action in actions)
            {
                Button btn = new Button() { Name = "btn" + action[0], Text = action[1], Tag = action[0], Size = new Size(96, 30), BackColor = Color.White };
                btn.Click += ActionButton_Click;
                this.panelBtns.Controls.Add(btn);
            }
            Button btnSave = new Button() { Name = "btnSave", Text = "保存", Size = new Size(96, 30), BackColor = Color.White, Image = FENVIVIA.MainApp.Properties.Resources.saveS, ImageAlign = ContentAlignment.MiddleLeft, TextAlign = ContentAlignment.MiddleRight };
            btnSave.Click += btnSave_Click;
            this.panelBtns.Controls.Add(btnSave);

            this.tmplTreeViewPanel = new TmplTreeViewPanel() { Name = "tmplTreeViewPanel", Dock = DockStyle.Left, Width = 260 };

            this.workSpacePanel = new WorkSpacePanel() { Name = "workSpacePanel" };
            this.zoomPanel = new ZoomPanel() { Name = "zoomPanel", Dock = DockStyle.Fill, ZoomOffset = 0.1F, AutoScrollMargin = new Size(30, 30), BackColor = SystemColors.AppWorkspace, BorderStyle = BorderStyle.FixedSingle };
            this.zoomPanel.Controls.Add(this.workSpacePanel);

            this.tabControlTmpl = new DraggableTabControl() { Name = "tabControlTmpl", Dock = DockStyle.Top, Height = 44, SizeMode = TabSizeMode.Fixed, ItemSize = new Size(110, 36) };

            this.Controls.Add(this.zoomPanel);
            this.Controls.Add(this.tabControlTmpl);
            this.Controls.Add(this.tmplTreeViewPanel);
            this.Controls.Add(this.panelBtns);
            this.FormClosed += TemplateBuilderForm_FormClosed;
            this.ResumeLayout(false);
        }
    }
}
