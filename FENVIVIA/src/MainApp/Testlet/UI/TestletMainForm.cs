/*
 * A window for setting up question groups. It passes the exam data it was given to the shared
 * TestletController on Load, then fills itself from the controller's events: the paper names, one
 * tab per page image and the group tree. The controller's current page and group follow the UI.
 * Save validates the model, then stores the groups, or only their areas when no group has
 * questions, and closes. Leaving through 上一步 or the window's close asks for confirmation only when
 * the model has changes. The controller is destroyed once the window has closed.
 */
using FENVIVIA.MainApp.Testlet.Controller;
using FENVIVIA.MainApp.Testlet.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static FENVIVIA.MainApp.Testlet.Constent;

namespace FENVIVIA.MainApp.Testlet.UI
{
    /// <summary>
    /// 题组窗体：左侧题组树，右侧每页答题卡一个标签页，在页面上画题组区域和留痕区域并保存
    /// </summary>
    public class TestletMainForm : Form
    {
        /// <summary>
        /// Used only to log exceptions thrown while saving.
        /// </summary>
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 关闭窗体的发送者，用户直接关闭窗体时为NOWOLRD
        /// </summary>
        public CloseSender CloseSender { get; set; }

        /// <summary>
        /// These four constructor values are kept only to be handed to InitModel when the form
        /// loads.
        /// </summary>
        private readonly string examInfo;
        private readonly string userInfo;
        private readonly Dictionary<string, string> cookies;
        private readonly string questionGroups;
        /// <summary>
        /// Set before an intended Close, so FormClosing does not ask for confirmation a second
        /// time.
        /// </summary>
        private bool closeConfirmed;

        private TestletTree testletTree;
        private TabControl tabControl;
        private Panel topPanel;
        private Label lbExamPlanName;
        private Label lbSubjectName;
        private Button btnPre;
        private Button btnSave;

        public TestletMainForm(string examInfo, string userInfo, Dictionary<string, string> cookies, string questionGroups)
        {
            this.examInfo = examInfo;
            this.userInfo = userInfo;
            this.cookies = cookies;
            this.questionGroups = questionGroups;
            // Stays NOWOLRD unless the form is closed through Save or 上一步.
            CloseSender = CloseSender.NOWOLRD;
            InitializeComponent();
            var controller = TestletController.Instance;
            // The handlers are attached before Load calls InitModel, so events raised while the
            // model loads reach this form.
            controller.PaperInfoLoaded += Instance_PaperInfoLoaded;
            controller.PicturesLoaded += Instance_PicturesLoaded;
            controller.ModelLoaded += Instance_ModelLoaded;
            controller.CoordObjectSelected += Instance_CoordObjectSelected;
        }

        private void TestletMainForm_Load(object sender, EventArgs e)
        {
            TestletController.Instance.InitModel(examInfo, userInfo, cookies, questionGroups);
        }

        private void Instance_PaperInfoLoaded(object sender, PaperInfoModel model)
        {
            lbExamPlanName.Text = model.ExamPlanName;
            lbSubjectName.Text = model.SubjectName;
        }

        private void Instance_PicturesLoaded(object sender, List<string> paths)
        {
            tabControl.TabPages.Clear();
            for (int i = 0; i < paths.Count; i++)
            {
                int pageNo = i + 1;
                // Two pages per sheet: index 3 gives 第2张反面, index 4 gives 第3张正面.
                var page = new TabPage(NO + ((i / 2) + 1) + PAGE + (i % 2 == 0 ? FRONT_PAGE : BACK_PAGE));
                var show = new TestletShow(pageNo, paths[i]) { Dock = DockStyle.Fill };
                // The 1-based page number in Tag is what the tree selection and the tab change
                // read back.
                page.Tag = pageNo;
                page.Controls.Add(show);
                tabControl.TabPages.Add(page);
            }
            TestletController.Instance.ChangeCurrentPageNo(1);
        }

        private void Instance_ModelLoaded(object sender, TestletModel model)
        {
            testletTree.LoadTreeByModel(model);
            // The first group in the list becomes the current group.
            TestletController.Instance.ChangeCurrentGroupID(model.GroupList[0].QuestionGroupId);
        }

        private void Instance_CoordObjectSelected(object sender, string id)
        {
            // Only selections coming from the tree are handled here.
            if (!(sender is TestletTree))
                return;
            var controller = TestletController.Instance;
            var coord = controller.FindeCoordObjByCoordObjId(id);
            // The id is looked up as a mark area only when no coordinate object has it.
            QsMarkArea markArea = coord == null ? TestletController.QsMarkAreasModel.GetQsMarkAreaByQsId(id) : null;
            if (coord == null && markArea == null)
                return;
            int pageNo = coord != null ? coord.AnswerSheetPageOrder : markArea.MarkArea.AnswerSheetPageOrder;
            foreach (TabPage page in tabControl.TabPages)
            {
                if ((int)page.Tag == pageNo)
                {
                    tabControl.SelectedTab = page;
                    // Controls[0] is the TestletShow added when the pictures loaded.
                    var show = (TestletShow)page.Controls[0];
                    show.UnselectAll();
                    show.SelectObjById(id);
                }
            }
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedTab is null while the tabs are being cleared.
            if (tabControl.SelectedTab != null)
                TestletController.Instance.ChangeCurrentPageNo((int)tabControl.SelectedTab.Tag);
        }

        private async void btnSave_Click(object sender, EventArgs e)
        {
            var controller = TestletController.Instance;
            if (controller.Model == null)
                return;
            // Mark areas are checked only after the group check passes; an empty string means the
            // model is valid.
            string message = controller.Model.IsValidated();
            if (message == string.Empty)
                message = controller.Model.IsMarkAreaValidated();
            if (message != string.Empty)
            {
                MessageBox.Show(message, "提示");
                return;
            }
            // Disabled while the awaits run, so another click cannot start a second save; finally
            // turns it back on.
            btnSave.Enabled = false;
            try
            {
                // 没有试题的题组只保存区域
                bool hasQuiz = controller.Model.GroupList.Any(g => g.MarkPapersQuestionList.Count > 0);
                string result = hasQuiz ? await controller.SaveTestlet() : await controller.SaveTestletArea();
                // Mark-area info is sent only after the groups were saved; a null result from
                // either step counts as a failure.
                if (result != null && hasQuiz)
                    result = await controller.ServerProxy.SaveQsMarkAreaInfo(TestletController.QsMarkAreasModel.ToJson());
                if (result == null)
                {
                    MessageBox.Show(ERROR_MESSAGE_3, "错误");
                    return;
                }
                // Called only after a successful save, just before the form closes.
                controller.SetOriginalModelStr();
                MessageBox.Show(hasQuiz ? SUCCESS_MESSAGE_1 : SUCCESS_MESSAGE_4, "提示");
                CloseSender = CloseSender.CloseBtn;
                closeConfirmed = true;
                Close();
            }
            catch (Exception ex)
            {
                // The exception is logged and the user sees the same message as for a null result.
                logger.Error(ex, "SaveTestlet error. ");
                MessageBox.Show(ERROR_MESSAGE_3, "错误");
            }
            finally
            {
                btnSave.Enabled = true;
            }
        }

        private void btnPre_Click(object sender, EventArgs e)
        {
            // Declining keeps the form open and leaves CloseSender unchanged.
            if (!ConfirmLeave(ERROR_MESSAGE_5))
                return;
            CloseSender = CloseSender.PreBtn;
            closeConfirmed = true;
            Close();
        }

        /// <summary>
        /// 内容修改过时询问是否放弃修改
        /// </summary>
        private bool ConfirmLeave(string message)
        {
            var controller = TestletController.Instance;
            // With no model, or no changes, the user can leave without a prompt.
            if (controller.Model == null || !controller.HasModified())
                return true;
            return MessageBox.Show(message, "确认", MessageBoxButtons.YesNo) == DialogResult.Yes;
        }

        private void TestletMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Reached on every close; after Save or 上一步, closeConfirmed skips the second prompt.
            if (!closeConfirmed && !ConfirmLeave(ERROR_MESSAGE_6))
            {
                e.Cancel = true;
            }
        }

        private void TestletMainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs only after the close went through, not when FormClosing cancelled it.
            TestletController.Instance.Destroy();
        }

        /// <summary>
        /// The fill tab control is added first and the top panel last. WinForms docks in reverse
        /// order of addition, so the panel takes the top strip, the tree takes the left side and
        /// the tabs fill what is left.
        /// </summary>
        private void InitializeComponent()
        {
            this.testletTree = new TestletTree();
            this.tabControl = new TabControl();
            this.topPanel = new Panel();
            this.lbExamPlanName = new Label();
            this.lbSubjectName = new Label();
            this.btnPre = new Button();
            this.btnSave = new Button();
            this.topPanel.SuspendLayout();
            this.SuspendLayout();
            this.topPanel.Dock = DockStyle.Top;
            this.topPanel.Size = new System.Drawing.Size(1184, 38);
            this.lbExamPlanName.AutoSize = true;
            this.lbExamPlanName.Location = new System.Drawing.Point(12, 12);
            this.lbSubjectName.AutoSize = true;
            this.lbSubjectName.Location = new System.Drawing.Point(300, 12);
            this.btnPre.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnPre.Location = new System.Drawing.Point(1000, 6);
            this.btnPre.Size = new System.Drawing.Size(80, 26);
            this.btnPre.Name = "btnPre";
            this.btnPre.Text = "上一步";
            this.btnPre.Click += new EventHandler(this.btnPre_Click);
            this.btnSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnSave.Location = new System.Drawing.Point(1090, 6);
            this.btnSave.Size = new System.Drawing.Size(80, 26);
            this.btnSave.Name = "btnSave";
            this.btnSave.Text = "保存";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.topPanel.Controls.Add(this.lbExamPlanName);
            this.topPanel.Controls.Add(this.lbSubjectName);
            this.topPanel.Controls.Add(this.btnPre);
            this.topPanel.Controls.Add(this.btnSave);
            this.testletTree.Dock = DockStyle.Left;
            this.testletTree.Width = 260;
            this.tabControl.Dock = DockStyle.Fill;
            this.tabControl.SelectedIndexChanged += new EventHandler(this.tabControl_SelectedIndexChanged);
            this.ClientSize = new System.Drawing.Size(1184, 761);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.testletTree);
            this.Controls.Add(this.topPanel);
            this.Name = "TestletMainForm";
            this.Text = "题组设置";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.TestletMainForm_Load);
            this.FormClosing += new FormClosingEventHandler(this.TestletMainForm_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.TestletMainForm_FormClosed);
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
