/*
 * Drives the window where an operator resolves cards whose recognition came back abnormal, one
 * record at a time. Each refresh reloads the abnormal records from the local database into an
 * AbnormalChain and picks the current record and type. It then rebuilds both cut models, rebuilds
 * the image viewers if the layout changed, and shows the single tab page for that type, whose Init
 * method adds overlay borders and returns the key of the area to center on. Submit handlers
 * rewrite the record's recognizeResult JSON, run it through
 * ClientRecognizeService.ProcessAbnormalResult and save it. Records that reach
 * RecognizedAfterHandle go to the parent uploader form, then the form refreshes again.
 */
namespace FENVIVIA.CardRecognizer.UI
{
    using ICSharpCode.SharpZipLib.Zip;
    using FENVIVIA.CardRecognizer.Model.ClientRecognize;
    using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
    using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service;
    using FENVIVIA.CardRecognizer.UI.Abnormal.Model;
    using FENVIVIA.CardRecognizer.Util;
    using FENVIVIA.Common.Model.Tmpl;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using TemplateBuilder.UI.Draw;

    /// <summary>
    /// 异常卡处理窗体(AbnormalProcessForm)
    /// </summary>
    /// <remarks>包括考号异常处理、模板异常处理、重卡处理、拼图异常卡处理等交互页面和功能操作
    /// 父窗体：UploadForm</remarks>
    public partial class AbnormalProcessForm : Form
    {
        private IContainer components;

        private Panel panelLeftNav;
        private TabControl tcAbnormal;

        private TabPage tpExamNo;
        private TabPage tpPageNo;
        private TableLayoutPanel tableLayoutPanel2;

        private TabPage tpAbsent;        
        private TabPage tpAb;

        private TabPage tpObjective;

        private TabPage tpElective;
        private TabPage tpSubjective;
        /// <summary>
        /// 卡图像处理面板
        /// </summary>
        private Panel panelProcess;

        private TextBox tbExamNo;
        private Button btnSubmitExamNo;

        private TableLayoutPanel tableLayoutPanel5;
        private Panel panelShow;
        private Panel panelTc;
        private ComboBox cbbExamNoPageNo;

        private Label label26;
        private Label label27;
        private GroupBox groupBox2;
        private TextBox txtSearchName;
        private Button btnNameSearch;
        private GroupBox gbOkResult;
        private Label label31;
        private Label lblSearchStuName;
        private Label label33;
        private Label label29;
        private Label lblSearchStuClass;
        private Label lblSearchStuNo;
        private GroupBox gbNoResult;
        private Label label39;
        private GroupBox groupBox3;
        private Label label9;
        private Button btnSubmitPageNo;
        private ComboBox cbbPageNoFirst;
        private Label label6;
        private ComboBox cbbPageNoSecond;
        private GroupBox groupBox4;
        private Button btnSubmitAbsent;
        private RadioButton rbtNoAbsent;
        private RadioButton rbtAbsent;
        private Panel panel5;
        private Label label12;
        private ComboBox cbbAbsentSelectPage;
        private GroupBox groupBox5;
        private Label label15;
        private ComboBox cbbAbSelectPage;
        private Panel panel6;
        private RadioButton rbtnB;
        private RadioButton rbtnA;
        private Button btnSubmitAb;
        private Button btnSubmitEle;
        private Button btnSubmitObjective;
        private Button btnSubmitSubjective;
        private Label label18;
        private Label label21;
        private Label lblSearchStuGrade;
        private Label label30;
        private Label lblSearchStuSchool;
        private Label label24;        
        private Button btnHowTo;
        //缓存图像状态：单张、双张、双排
        public CardShowControl.CardShowState ShowState;
        /// <summary>
        /// In the single layout this one viewer shows whichever side is selected. backCardShow is
        /// assigned only by the double and affine layouts.
        /// </summary>
        private CardShowControl.CardShow frontCardShow;
        private CardShowControl.CardShow backCardShow;

        private List<FuZhuDingWeiModel> frontAffineList;
        private List<FuZhuDingWeiModel> backAffineList;

        /// <summary>
        /// Template viewers exist only in the affine layout, where ChangeImageLayout binds each one
        /// to the student viewer of the same side.
        /// </summary>
        private CardShowControl.CardShow frontCardShowTmpl;
        private CardShowControl.CardShow backCardShowTmpl;
        /// <summary>
        /// Static, so shared by every instance of the form. DrawNewAffine has parameters with these
        /// same names, which hide these fields inside that method.
        /// </summary>
        private static string DrawingQsId = null;
        private static int DrawingPageNo = -1;
        /// <summary>
        /// Fallback page number that InitCutModel uses when the current record cannot give one.
        /// LoadImage and the Fill methods declare locals of the same name instead of reading this
        /// field.
        /// </summary>
        private int minPageNo;
        private Button redrawAffineButton;

        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, int minSize, int maxSize);

        private TabPage tpSubject;
        private GroupBox groupBox1;
        private Button btnSubmitSubject;
        private Label label23;
        private Label lblSubjectName;
        public StudentInfo selectedStudent;
        /// <summary>
        /// Built by InitObjective from the abnormal questions. btnSubmitObjective_Click reads the
        /// operator's edited options back out of its model.
        /// </summary>
        private ObjectiveQs objectiveQs;
        private SubjectiveQs subjectiveQs;
        private Button btnBatchKillSubjectCards;
        private Label label34;
        private ComboBox cbbSubjectSelectPage;
        private Label label36;
        private TabPage tpAffine;
        private ServerProxy ServerProxy;
        private CardUploaderForm father;
        private string currentSubjectName;
        private NavPanel navPanel;
        /// <summary>
        /// Holds the abnormal records grouped by type plus a pointer to the current record.
        /// RefreshAbnormalCount refills it from the database each time.
        /// </summary>
        private AbnormalChain abnormalChain;
        private GroupBox groupBox6;
        private Button btnPassAffine;
        private Label lblAffine1;
        private Button btnSubmitAffine;
        private Label lblAffine2;
        private Label lblAffine3;
        private Button btnRedrawAffine1;
        private Button btnRedrawAffine3;
        private Button btnRedrawAffine2;
        private Button btnRedrawAffine6;
        private Label lblAffine6;
        private Button btnRedrawAffine5;
        private Label lblAffine5;
        private Button btnRedrawAffine4;
        private Label lblAffine4;
        private Label label46;
        private Label label37;
        private Label label38;
        private Label label41;
        private Label label40;
        private Label label44;
        private Label label45;
        private Label label47;
        private TableLayoutPanel cardShowTable;
        private PictureBox affinePic1;
        private PictureBox affinePic6;
        private PictureBox affinePic5;
        private PictureBox affinePic4;
        private PictureBox affinePic3;
        private PictureBox affinePic2;
        private GroupBox gbObjectiveTitle;
        private Label label1;
        private GroupBox gbEleTitle;
        private Label label2;
        private GroupBox gbSubjectiveTitle;
        private Label label3;
        private Label lbNoExamNo;
        private Label lbNoXingming;
        private Label lbNoCourse;
        private Label lbNoSchool;
        private Label lbNoBanji;

        /// <summary>
        /// 学生卡上的切割框（正反两页）
        /// </summary>
        private AbnormalProcessFormCutModel cutModel;
        /// <summary>
        /// 空白卡模板上的切割框（正反两页）
        /// </summary>
        private AbnormalProcessFormCutModel cutModelTmpl;
        /// <summary>
        /// 纠偏异常以外的异常使用的图像布局
        /// </summary>
        private CardShowControl.CardShowState DefaultCardShowState = CardShowControl.CardShowState.Single;
        /// <summary>
        /// 选考题页上的题组控件
        /// </summary>
        private List<QsGroup> qsGroupList;

        public AbnormalProcessForm(CardUploaderForm father)
        {
            // Runs first so the designer-created tab pages and controls exist before any refresh
            // touches them.
            InitializeComponent();
            this.father = father;
            this.ServerProxy = GlobalParams.ServerProxy;
            // The subject name is read once at construction, so it reflects the parent's model at
            // the moment the form is opened.
            this.currentSubjectName = father.Controller.Model.SubjectName;
            this.abnormalChain = new AbnormalChain();
            this.cutModel = new AbnormalProcessFormCutModel();
            this.cutModelTmpl = new AbnormalProcessFormCutModel();
            this.qsGroupList = new List<QsGroup>();
            // Registers the open form globally; FormClosed sets this back to null so the global
            // never points at a closed form.
            GlobalParams.AbnormalProcessForm = this;
        }

        private void AbnormalProcessForm_Load(object sender, EventArgs e)
        {
            // Asks for page-number abnormalities first without skipping ahead. Which record
            // actually becomes current is up to AbnormalChain.SetCurrentRecord.
            RefreshAbnormalCount(AbnormalType.PageNoUnrecognized, false);
        }

        private void AbnormalProcessForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clears the global flags that RefreshAbnormalCount sets, so they do not stay set
            // after the window is gone.
            GlobalParams.isProcessExamNo = false;
            GlobalParams.HasSelected = false;
            GlobalParams.AbnormalProcessForm = null;
        }

        /// <summary>
        /// 按钮防连点：距上次点击不足rate毫秒时返回false
        /// </summary>
        private bool CheckClickRate(int rate = 1000)
        {
            // The timestamp is shared through GlobalParams, so every button using this check
            // throttles against the last accepted click of any button. For example, with
            // LastClickTime 10000 and a click at 10400 under rate 1000, 400 < 1000 returns false
            // and the stored time is left alone. A click at 11000 passes and stores 11000. A 250
            // ms front-image click right after a submit is measured against the submit's time.
            long now = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            if (now - GlobalParams.LastClickTime < rate)
            {
                return false;
            }
            GlobalParams.LastClickTime = now;
            return true;
        }

        /// <summary>
        /// 从本地库重新读取异常卡，定位到指定异常（isNext时为该异常的下一张），刷新图像、处理页和数量；没有异常卡时关闭窗体
        /// </summary>
        public void RefreshAbnormalCount(AbnormalType abnormalType, bool isNext)
        {
            // Rereads the whole abnormal list each time, so records that handlers saved or deleted
            // are reflected in the chain and in the counts.
            List<RecognizeRecord> records = AccessDbHelper.Instance.QueryAbnormalResult();
            abnormalChain.UpdateItems(records);
            // The parent is told the new total before the form might close, so its count is
            // correct even when nothing remains.
            father.RefreshAbnormalCount(records.Count);
            // With no records left there is no current record to show, so the form closes before
            // any layout or tab code runs.
            if (records.Count == 0)
            {
                this.Close();
                return;
            }
            // Chooses the current record only after the items are replaced. isNext true moves past
            // the record that was current.
            abnormalChain.SetCurrentRecord(abnormalType, isNext);
            navPanel.RefreshCount(abnormalChain);

            // Fresh cut models drop the overlay borders of the previous record. The order matters:
            // InitCutModel sets the pages, the Init method below adds borders for the current
            // type, and LoadImage then reads those borders.
            cutModel = new AbnormalProcessFormCutModel();
            cutModelTmpl = new AbnormalProcessFormCutModel();
            InitCutModel(abnormalChain);
            CreateLayout(abnormalChain);
            // Global flag that is true only while an exam-number abnormality is on screen.
            // HasSelected is reset for every record.
            GlobalParams.isProcessExamNo = abnormalChain.currentType == AbnormalType.ExamNoUnrecognized;
            GlobalParams.HasSelected = false;

            // Only the tab page matching the current type is shown. A type not listed in the
            // switch, such as NoneAbnormal, leaves no tab and a null qsId.
            tcAbnormal.TabPages.Clear();
            // The key of the area to center on. Null means nothing is centered and, in the single
            // layout, the front image is loaded.
            string qsId = null;
            switch (abnormalChain.currentType)
            {
                case AbnormalType.PageNoUnrecognized:
                    tcAbnormal.TabPages.Add(tpPageNo);
                    qsId = InitPageNo();
                    break;
                case AbnormalType.AffineUnrecognized:
                    tcAbnormal.TabPages.Add(tpAffine);
                    qsId = InitAffine();
                    break;
                case AbnormalType.ExamSubjectUnrecognized:
                    tcAbnormal.TabPages.Add(tpSubject);
                    qsId = InitSubject();
                    break;
                case AbnormalType.ExamNoUnrecognized:
                    tcAbnormal.TabPages.Add(tpExamNo);
                    qsId = InitExamNo();
                    break;
                case AbnormalType.AbsentUnrecognized:
                    tcAbnormal.TabPages.Add(tpAbsent);
                    qsId = InitAbsent();
                    break;
                case AbnormalType.ABPaperUnrecognized:
                    tcAbnormal.TabPages.Add(tpAb);
                    qsId = InitAb();
                    break;
                case AbnormalType.ObjectiveQuestionUnrecognized:
                    tcAbnormal.TabPages.Add(tpObjective);
                    qsId = InitObjective();
                    break;
                case AbnormalType.ElectiveQuestionUnrecognized:
                    tcAbnormal.TabPages.Add(tpElective);
                    qsId = InitElective();
                    break;
                case AbnormalType.SubjectiveScoreUnrecognized:
                    tcAbnormal.TabPages.Add(tpSubjective);
                    qsId = InitSubjective();
                    break;
            }
            ChangeFunctionalItems(true);
            // isPageNo is passed as true only for page-number abnormalities.
            LoadImage(qsId, abnormalChain.currentType == AbnormalType.PageNoUnrecognized);
            MoveAbnormalAreaToCenter(qsId);
        }

        /// <summary>
        /// 创建拼图异常处理窗体时，记录有异常的链
        /// </summary>
        /// <param name="abnormalChain"></param>
        public void CreateLayout(AbnormalChain abnormalChain)
        {
            // Affine abnormalities use the 2x2 student-plus-template layout, NoneAbnormal uses two
            // side-by-side images, and every other type uses DefaultCardShowState, which is
            // Single.
            switch (abnormalChain.currentType)
            {
                case AbnormalType.AffineUnrecognized:
                    {
                        if (ShowState != CardShowControl.CardShowState.Affine)
                        {
                            ShowState = CardShowControl.CardShowState.Affine;
                            ChangeImageLayout();
                        }
                        break;
                    }             
                case AbnormalType.NoneAbnormal:
                    {
                        if (ShowState != CardShowControl.CardShowState.Double)
                        {
                            ShowState = CardShowControl.CardShowState.Double;
                            ChangeImageLayout();
                        }
                        break;
                    }
                default:
                    {
                        if (ShowState != DefaultCardShowState)
                        {
                            ShowState = DefaultCardShowState;
                            ChangeImageLayout();
                        }
                        break;
                    }
            }

            // Whether or not the layout was rebuilt, each viewer of the current layout gets its
            // image area reset and its select tool set. The final branch covers the affine layout
            // with all four viewers.
            if (ShowState == CardShowControl.CardShowState.Single)
            {
                frontCardShow.ResetImageAreaSize();
                frontCardShow.ChangeSelectTool();
            }
            else if (ShowState == CardShowControl.CardShowState.Double)
            {
                frontCardShow.ResetImageAreaSize();
                backCardShow.ResetImageAreaSize();
                frontCardShow.ChangeSelectTool();
                backCardShow.ChangeSelectTool();
            }
            else 
            {
                frontCardShow.ResetImageAreaSize();
                backCardShow.ResetImageAreaSize();
                frontCardShowTmpl.ResetImageAreaSize();
                backCardShowTmpl.ResetImageAreaSize();
                frontCardShow.ChangeSelectTool();
                backCardShow.ChangeSelectTool();
                frontCardShowTmpl.ChangeSelectTool();
                backCardShowTmpl.ChangeSelectTool();
            }
        }

        private void InitCutModel(AbnormalChain abnormalChain)
        {
            try
            {
                // The student card is treated as two consecutive pages. For example, a record
                // whose lowest page number is 3 sets both models to pages 3 and 4. The parameter
                // and the field are the same object when this is called from RefreshAbnormalCount.
                int firstPageNo = this.abnormalChain.GetCurrentRecord().FindMinPageNo();
                cutModel.InitModel(firstPageNo, firstPageNo + 1);
                cutModelTmpl.InitModel(firstPageNo, firstPageNo + 1);
            }
            catch (Exception)
            {
                // Reached when reading the current record or its page number throws; the minPageNo
                // field is used instead.
                cutModel.InitModel(minPageNo, 0);
                cutModelTmpl.InitModel(minPageNo, 1);
            }
        }


        //cardShowTable
        //单张： RowCount =1， ColumnCount = 1
        //双张： RowCount =1， ColumnCount = 2
        //拼图： RowCount =2， ColumnCount = 2
        //布局： 1张、 2张、 拼图；


        /// <summary>
        /// 切换图像控件布局
        /// </summary>
        public void ChangeImageLayout()
        {
            // Clearing the table drops the previous viewers. New CardShow instances are then built
            // for the selected layout and stored in the viewer fields.
            cardShowTable.Dock = DockStyle.Fill;
            cardShowTable.Controls.Clear();

            if (ShowState == CardShowControl.CardShowState.Single)
            {
                cardShowTable.RowCount = 1;
                cardShowTable.ColumnCount = 1;

                // Every viewer is wired to the same five handlers, so its buttons always act on
                // the chain's current record. The final argument is true only for the template
                // viewers.
                CardShowControl.CardShow cardShow = new CardShowControl.CardShow(
                    "",
                    new EventHandler(btnFrontImg_Click),
                    new EventHandler(btnBackImg_Click),
                    new EventHandler(btnKillCard_Click),
                    new EventHandler(btnDownload_Click),
                    new EventHandler(btnProcessNext_Click),
                    false);

                cardShow.Dock = DockStyle.Fill;
                cardShowTable.Controls.Add(cardShow);
                // Called after the viewer has been added to the table, as in every branch.
                cardShow.ChangeFunctionalPosition();

                this.frontCardShow = cardShow;
            }
            else if (ShowState == CardShowControl.CardShowState.Double)
            {
                cardShowTable.RowCount = 1;
                cardShowTable.ColumnCount = 2;

                CardShowControl.CardShow frontCardShow = new CardShowControl.CardShow(
                    "学生卡正面",
                    new EventHandler(btnFrontImg_Click),
                    new EventHandler(btnBackImg_Click),
                    new EventHandler(btnKillCard_Click),
                    new EventHandler(btnDownload_Click),
                    new EventHandler(btnProcessNext_Click),
                    false);

                frontCardShow.Dock = DockStyle.Fill;
                frontCardShow.ChangePicBoxState();//设置图片旋转为horizontal
                cardShowTable.Controls.Add(frontCardShow);
                frontCardShow.ChangeFunctionalPosition();

                this.frontCardShow = frontCardShow;

                CardShowControl.CardShow backCardShow = new CardShowControl.CardShow(
                    "学生卡反面",
                    new EventHandler(btnFrontImg_Click),
                    new EventHandler(btnBackImg_Click),
                    new EventHandler(btnKillCard_Click),
                    new EventHandler(btnDownload_Click),
                    new EventHandler(btnProcessNext_Click),
                    false);

                backCardShow.Dock = DockStyle.Fill;
                // This second call targets backCardShow, so the back viewer also has
                // ChangePicBoxState applied to it.
                backCardShow.ChangePicBoxState();//设置图片旋转为horizontal
                cardShowTable.Controls.Add(backCardShow);
                backCardShow.ChangeFunctionalPosition();

                this.backCardShow = backCardShow;
            }
            else
            {
                // Controls added without a cell go into the table in row-major order. The add
                // order below therefore puts template front and student front in the top row, and
                // template back and student back in the bottom row.
                cardShowTable.RowCount = 2;
                cardShowTable.ColumnCount = 2;

                CardShowControl.CardShow frontCardShow = new CardShowControl.CardShow(
                    "学生卡正面",
                    new EventHandler(btnFrontImg_Click),
                    new EventHandler(btnBackImg_Click),
                    new EventHandler(btnKillCard_Click),
                    new EventHandler(btnDownload_Click),
                    new EventHandler(btnProcessNext_Click),
                    false);

                frontCardShow.Dock = DockStyle.Fill;

                this.frontCardShow = frontCardShow;

                CardShowControl.CardShow backCardShow = new CardShowControl.CardShow(
                    "学生卡反面",
                    new EventHandler(btnFrontImg_Click),
                    new EventHandler(btnBackImg_Click),
                    new EventHandler(btnKillCard_Click),
                    new EventHandler(btnDownload_Click),
                    new EventHandler(btnProcessNext_Click),
                    false);

                backCardShow.Dock = DockStyle.Fill;

                this.backCardShow = backCardShow;

                CardShowControl.CardShow frontCardShowTmpl = new CardShowControl.CardShow(
                   "模板正面",
                   new EventHandler(btnFrontImg_Click),
                   new EventHandler(btnBackImg_Click),
                   new EventHandler(btnKillCard_Click),
                   new EventHandler(btnDownload_Click),
                   new EventHandler(btnProcessNext_Click),
                    true);

                frontCardShowTmpl.Dock = DockStyle.Fill;

                this.frontCardShowTmpl = frontCardShowTmpl;


                CardShowControl.CardShow backCardShowTmpl = new CardShowControl.CardShow(
                    "模板反面",
                    new EventHandler(btnFrontImg_Click),
                    new EventHandler(btnBackImg_Click),
                    new EventHandler(btnKillCard_Click),
                    new EventHandler(btnDownload_Click),
                    new EventHandler(btnProcessNext_Click),
                    true);

                backCardShowTmpl.Dock = DockStyle.Fill;

                this.backCardShowTmpl = backCardShowTmpl;

                cardShowTable.Controls.Add(frontCardShowTmpl);
                frontCardShowTmpl.ChangeFunctionalPosition();

                cardShowTable.Controls.Add(frontCardShow);
                frontCardShow.ChangeFunctionalPosition();

                cardShowTable.Controls.Add(backCardShowTmpl);
                backCardShowTmpl.ChangeFunctionalPosition();


                cardShowTable.Controls.Add(backCardShow);
                backCardShow.ChangeFunctionalPosition();

                // Pairs each student side with the template of the same side.
                frontCardShow.BindOtherCardShow(frontCardShowTmpl);
                backCardShow.BindOtherCardShow(backCardShowTmpl);
            }

        }
        public void LoadImage(string qsId, bool isPageNo = false)
        {
            RecognizeRecord record = abnormalChain.GetCurrentRecord();

            // In the single layout the page comes from the cut model. The front image is used when
            // qsId is null or lies on the first page, and the back image when qsId lies on the
            // second page. If qsId is on neither, no image is loaded and the viewer keeps what it
            // had.
            if (ShowState == CardShowControl.CardShowState.Single)
            {
                /* 单张显示模式*/
                if (qsId == null)
                {
                    frontCardShow.LoadImage(record.GetRealFrontPath(), cutModel.GetFrontDrawObjectList(), isPageNo);
                }
                else if (cutModel.InFirstPage(qsId))
                {
                    frontCardShow.LoadImage(record.GetRealFrontPath(), cutModel.GetFrontDrawObjectList(), isPageNo);
                }
                else if (cutModel.InSecondPage(qsId))
                {
                    frontCardShow.LoadImage(record.GetRealBackPath(), cutModel.GetBackDrawObjectList(), isPageNo);
                }
            }
            else if (ShowState == CardShowControl.CardShowState.Double)
            {
                /* 双张显示模式 */
                frontCardShow.LoadImage(record.GetRealFrontPath(), cutModel.GetFrontDrawObjectList(), isPageNo);
                backCardShow.LoadImage(record.GetRealBackPath(), cutModel.GetBackDrawObjectList(), isPageNo);
            }
            else
            {
                /* 拼图异常卡显示模式 */
                frontCardShow.LoadImage(record.GetRealFrontPath(), cutModel.GetFrontDrawObjectList(), isPageNo);
                backCardShow.LoadImage(record.GetRealBackPath(), cutModel.GetBackDrawObjectList(), isPageNo);
                // Template images are picked from localBlankCards by position. A card whose lowest
                // page is 2 uses entries 2 and 3 for the front and back templates.
                int minPageNo = record.FindMinPageNo();
                frontCardShowTmpl.LoadImage(GlobalParams.localBlankCards[minPageNo], cutModelTmpl.GetFrontDrawObjectList(), isPageNo);
                backCardShowTmpl.LoadImage(GlobalParams.localBlankCards[minPageNo + 1], cutModelTmpl.GetBackDrawObjectList(), isPageNo);
            }
        }

        public void MoveAbnormalAreaToCenter(string qsId)
        {
            // InitAffine returns null, so affine records never center here; they use
            // MoveAffineAbnormalAreaToCenter.
            if (qsId == null)
            {
                return;
            }
            DrawObject drwa = cutModel.FindDrawObjectByQsId(qsId);
            if (drwa == null)
            {
                return;
            }

            RectangleF drawAreaRect = drwa.Area;
            // Only the single and double layouts are handled. In the single layout the front
            // viewer already holds the page LoadImage chose for this same qsId, so the rectangle
            // matches the image shown.
            if (ShowState == CardShowControl.CardShowState.Single)
            {
                frontCardShow.MoveAbnormalAreaToCenter(drawAreaRect);
            }
            else if (ShowState == CardShowControl.CardShowState.Double)
            {
                if (cutModel.InFirstPage(qsId))
                {
                    frontCardShow.MoveAbnormalAreaToCenter(drawAreaRect);
                }
                if (cutModel.InSecondPage(qsId))
                {
                    backCardShow.MoveAbnormalAreaToCenter(drawAreaRect);
                }
            }
        }

        /// <summary>
        /// 只显示一张图像时，draw已经被转移
        /// </summary>
        /// <param name="isFront"></param>
        /// <param name="drawAreRect"></param>
        public void MoveAffineAbnormalAreaToCenter(bool isFront, RectangleF drawAreRect)
        {
            if (isFront)
            {
                // Highlights the side being worked on and resets the other side's color. The
                // student and template viewers of that side then move by the same rectangle, so
                // the pair stays aligned.
                frontCardShow.HoverCardShowPanel();
                backCardShow.InitCardShowPanelBackColor();
                frontCardShow.MoveAbnormalAreaToCenter(drawAreRect);
                frontCardShowTmpl.MoveAbnormalAreaToCenter(drawAreRect);
            }
            else
            {
                frontCardShow.InitCardShowPanelBackColor();
                backCardShow.HoverCardShowPanel();
                backCardShow.MoveAbnormalAreaToCenter(drawAreRect);
                backCardShowTmpl.MoveAbnormalAreaToCenter(drawAreRect);
            }
        }

        /// <summary>
        /// 根据双张布局高低来启动不同的功能项
        /// </summary>
        /// <param name="xuan"></param>
        public void ChangeFunctionalItems(bool xuan)
        {
            // The last three flags are turned on for one student viewer per layout: the only
            // viewer in the single layout, the back viewer in the double layout and the front
            // viewer in the affine layout. Template viewers get every flag false.
            if (ShowState == CardShowControl.CardShowState.Single)
            {
                frontCardShow.ChangeFunctionalItems(true, true, xuan, true, true, true);
            }
            else if (ShowState == CardShowControl.CardShowState.Double)
            {
                frontCardShow.ChangeFunctionalItems(false, false, xuan, false, false, false);
                backCardShow.ChangeFunctionalItems(false, false, xuan, true, true, true);
            }
            else
            {
                frontCardShow.ChangeFunctionalItems(false, false, xuan, true, true, true);
                backCardShow.ChangeFunctionalItems(false, false, xuan, false, false, false);
                frontCardShowTmpl.ChangeFunctionalItems(false, false, false, false, false, false);
                backCardShowTmpl.ChangeFunctionalItems(false, false, false, false, false, false);
            }
        }

        /// <summary>
        /// 缩放图像显示比例
        /// </summary>
        /// <param name="rate"></param>
        public void ZoomOut(int rate)
        {
            // The same rate goes to every viewer of the current layout, so all displayed images
            // keep one scale.
            if (ShowState == CardShowControl.CardShowState.Single)
            {
                frontCardShow.ZoomOut(rate);
            }
            else if (ShowState == CardShowControl.CardShowState.Double)
            {
                frontCardShow.ZoomOut(rate);
                backCardShow.ZoomOut(rate);
            }
            else
            {
                frontCardShow.ZoomOut(rate);
                backCardShow.ZoomOut(rate);
                frontCardShowTmpl.ZoomOut(rate);
                backCardShowTmpl.ZoomOut(rate);
            }
        }

        public void DeleteDrawObjectByQsId(bool isFront, string qsId)
        {
            // isFront picks the front or back viewer field; the call is made on that viewer alone.
            if (isFront)
            {
                frontCardShow.DeleteDrawObjectByQsId(qsId);
            }
            else
            {
                backCardShow.DeleteDrawObjectByQsId(qsId);
            }
        }

        private void ShowFrontImage()
        {
            // Has an effect only in the single layout, where one viewer switches sides. The other
            // layouts already show both sides at once.
            if (ShowState == CardShowControl.CardShowState.Single)
            {
                frontCardShow.LoadImage(this.abnormalChain.GetCurrentRecord().GetRealFrontPath(), this.cutModel.GetFrontDrawObjectList(), false);
            }
        }

        private void ShowBackImage()
        {
            if (ShowState == CardShowControl.CardShowState.Single)
            {
                frontCardShow.LoadImage(this.abnormalChain.GetCurrentRecord().GetRealBackPath(), this.cutModel.GetBackDrawObjectList(), false);
            }
        }

        /// <summary>
        /// 画新的拼图显示框，pageNo
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="index"></param>
        public bool DrawNewAffine(RectangleF rect, int index,string DrawingQsId, int DrawingPageNo, AbnormalProcessFormCutModel cutModel)
        {
            // Indices up to 3 belong to the front viewer and higher ones to the back viewer, so
            // index 2 draws on the front and 5 on the back. This form's own cutModel field is what
            // reaches the viewer.
            if (index <= 3)
            {
                return frontCardShow.DrawNewAffine(rect, index, DrawingQsId, DrawingPageNo, this.cutModel);
            }
            else
            {
                return backCardShow.DrawNewAffine(rect, index, DrawingQsId, DrawingPageNo, this.cutModel);
            }
        }

        private void btnFrontImg_Click(object sender, EventArgs e)
        {
            // Switching sides uses a shorter 250 ms throttle than the 1000 ms default used by the
            // submit buttons.
            if (!CheckClickRate(250))
            {
                return;
            }
            ShowFrontImage();
        }

        private void btnBackImg_Click(object sender, EventArgs e)
        {
            if (!CheckClickRate(250))
            {
                return;
            }
            ShowBackImage();
        }

        private void btnKillCard_Click(object sender, EventArgs e)
        {
            if (!CheckClickRate())
            {
                return;
            }

            // The record's frontPath serves as its id for the delete, and the parent uploader is
            // told to throw the same card.
            AccessDbHelper.Instance.DeleteRecognizeResultById(abnormalChain.GetCurrentRecord().frontPath);
            this.father.ThrowRecognizeRecord(this.abnormalChain.GetCurrentRecord().frontPath);

            // The chain is only reloaded inside RefreshAbnormalCount, so GetCurrentRecord here
            // still returns the record just deleted. Its type keeps the operator on the same kind
            // of abnormality.
            RefreshAbnormalCount(abnormalChain.GetCurrentRecord().abnormalType, false);
        }

        private void btnProcessNext_Click(object sender, EventArgs e)
        {
            if (!CheckClickRate())
            {
                return;
            }

            if (this.abnormalChain.GetCurrentRecord() != null)
            {
                // isNext true skips to another record without saving anything for this one.
                RefreshAbnormalCount(this.abnormalChain.GetCurrentRecord().abnormalType, true);
            }
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            folderDialog.Description = "请选择文件路径";
            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                DateTime time = DateTime.Now;
                // The subfolder name is the selected path plus the template prefix and the year,
                // month, day, hour, minute and second concatenated. If the directory still does
                // not exist after the create call, the selected folder itself is used.
                string path = folderDialog.SelectedPath + "\\模板" + time.Year + time.Month + time.Day +
                    time.Hour + time.Minute + time.Second; //选择路径
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                if (!Directory.Exists(path))
                {
                    path = folderDialog.SelectedPath;
                }
                //将templateInfo.json文件拷贝到模板同一个目录下
                string sourceFile = Environment.CurrentDirectory + "\\templateInfo.json";
                File.Copy(sourceFile, path + "\\templateInfo.json", true);
                // The record is read again from the database by its real front path, and its
                // stored paths are used for the copies.
                RecognizeRecord currentRecord = AccessDbHelper.Instance.GetRecognizeRecord(abnormalChain.GetCurrentRecord().GetRealFrontPath());
                // The _ori.png variant of each side is copied when it exists; otherwise the plain
                // image is copied. The output name records which one was taken.
                if (File.Exists(currentRecord.frontPath.Replace(".png", "_ori.png")))
                {
                    File.Copy(currentRecord.frontPath.Replace(".png", "_ori.png"), path + "\\异常卡1_ori.png", true);
                }
                else
                {
                    File.Copy(currentRecord.frontPath, path + "\\异常卡1.png", true);
                }
                if (File.Exists(currentRecord.backPath.Replace(".png", "_ori.png")))
                {
                    File.Copy(currentRecord.backPath.Replace(".png", "_ori.png"), path + "\\异常卡2_ori.png", true);
                }
                else
                {
                    File.Copy(currentRecord.backPath, path + "\\异常卡2.png", true);
                }

                // Every local blank card is copied with the template prefix added to its file
                // name. Overwrite is true, so repeating a download into the same folder replaces
                // the files.
                foreach (string fileName in GlobalParams.localBlankCards)
                {
                    //下载时自动加模板前缀
                    string name = "模板" + Path.GetFileName(fileName);
                    string filePath = Path.Combine(path, name);                                        
                    File.Copy(fileName, filePath, true);
                }

                MessageBox.Show("下载完成！");
            }
        }

        private void cbbAbSelectPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 shows the front image and any other index the back. This only changes the
            // image in the single layout.
            if (this.cbbAbSelectPage.SelectedIndex == 0)
            {
                ShowFrontImage();
            }
            else
            {
                ShowBackImage();
            }
        }

        private string InitAb()
        { 
            // Both radio buttons start unchecked so the operator must make a choice before
            // submitting. Setting SelectedIndex to 0 raises SelectedIndexChanged only if the index
            // actually changes.
            this.rbtnA.Checked = false;
            this.rbtnB.Checked = false;
            this.cbbAbSelectPage.SelectedIndex = 0;
            FillAbBorder();
            // The AB key returned here is the key under which FillAbBorder stores the border, so
            // LoadImage and MoveAbnormalAreaToCenter can find it.
            return AbnormalProcessFormCutModel.AB_TYPE;
        }

        /// <summary>
        /// AB卷
        /// </summary>
        private void FillAbBorder()
        {
            int minPageNo = abnormalChain.GetCurrentRecord().FindMinPageNo();
            int maxPageNo = minPageNo + 1;
            // Looks on the card's first template page and falls back to the next page when the
            // first is missing or has no AB region. For a card with pages 2 and 3 whose AB box is
            // on page 3, the second lookup supplies it.
            PageDto page = GlobalParams.tmplDto.Pages.Find(item => item.pageNo == minPageNo);
            if (page == null || page.ABPaper == null)
            {
                page = GlobalParams.tmplDto.Pages.Find(item => item.pageNo == maxPageNo);
            }

            if (page == null)
            {
                return;
            }

            DrawObject border = new DrawObject(page.ABPaper.Border.ToRect(), "");
            border.DefaultStroke();
            border.StrokeWidth = 3f;
            border.Title = "AB卷标识框";

            // The border is stored under the page where it was found, which later decides whether
            // the front or back image is shown and centered.
            cutModel.AddDrawObject(page.pageNo, AbnormalProcessFormCutModel.AB_TYPE, border);
        }

        private void btnSubmitAb_Click(object sender, EventArgs e)
        {
            if (!CheckClickRate())
            {
                return;
            }

            int pageIndex = this.cbbAbSelectPage.SelectedIndex;
            // SelectedIndex is -1 when nothing is selected, which this check rejects.
            if (pageIndex != 0 && pageIndex != 1) {
                MessageBox.Show("请选择页号！");
                return;
            }
            if (!this.rbtnA.Checked && !this.rbtnB.Checked)
            {
                MessageBox.Show("请选择AB卷！");
                return;
            }

            // Index 0 returns the front image path and index 1 the back image path, so the
            // recognition result is looked up under the file name of the selected page.
            string filePath = pageIndex == 0 ? this.abnormalChain.GetCurrentRecord().GetRealFrontPath()
                : this.abnormalChain.GetCurrentRecord().GetRealBackPath();


            // The JSON is parsed fresh, edited, and written back to the record before
            // ProcessAbnormalResult runs, because that service is given the record rather than the
            // edited object.
            RecognizeResult result = RecognizeResult.FromJson(this.abnormalChain.GetCurrentRecord().recognizeResult);

            SingleRecognizeResult singleResult = result.RecognizeResults[Path.GetFileName(filePath)];

            singleResult.abpaper_mark = new AbPaperMark();
            singleResult.abpaper_mark.code = Constant.S_6000;
            singleResult.abpaper_mark.msg = Constant.S_6000_MSG;

            singleResult.abpaper_mark.value = new List<string>();
            // The value holds two entries in A, B order. A checked gives [OPTION_SELECTED,
            // OPTION_NON_SELECTED], and B checked gives the reverse.
            singleResult.abpaper_mark.value
                .Add(this.rbtnA.Checked ? Constant.OPTION_SELECTED : Constant.OPTION_NON_SELECTED);
            singleResult.abpaper_mark.value
                .Add(this.rbtnA.Checked ? Constant.OPTION_NON_SELECTED : Constant.OPTION_SELECTED);

            singleResult.abpaper_mark.status = Constant.SUCCESS;

            this.abnormalChain.GetCurrentRecord().recognizeResult = result.ToJson();

            /*要把相应的异常卡拿出来，放到匹配成功后的卡中去*/
            RecognizeRecord record = ClientRecognizeService.Instance.ProcessAbnormalResult(this.abnormalChain.GetCurrentRecord());

            AccessDbHelper.Instance.SaveRecord(record);

            // Same steps as SaveAndGoOn: save, pass fully recognized records to the parent, then
            // refresh this abnormality type.
            if (record.recognizeStatus == RecognizeStatus.RecognizedAfterHandle)
            {
                this.father.AbnormalGoOn(record);
            }
            //更新异常卡数
            RefreshAbnormalCount(
              AbnormalType.ABPaperUnrecognized, false);
        }


        private string InitAffine()
        {
            // Only the affine borders are added. Null is returned because affine centering is done
            // per side through MoveAffineAbnormalAreaToCenter.
            FillAffineBorder();
            return null;
        }

        private void cbbAbsentSelectPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.cbbAbsentSelectPage.SelectedIndex == 0)
            {
                ShowFrontImage();
            }
            else
            {
                ShowBackImage();
            }
        }

        /// <summary>
        /// 缺考：两个选项都清空，由操作员重新选择
        /// </summary>
        private string InitAbsent()
        {
            this.rbtAbsent.Checked = false;
            this.rbtNoAbsent.Checked = false;
            this.cbbAbsentSelectPage.SelectedIndex = 0;
            FillAbsentBorder();
            return AbnormalProcessFormCutModel.ABSENT_TYPE;
        }

        private void FillAbsentBorder()
        {
            // Same page lookup as FillAbBorder, but it falls back to the next page when the first
            // has no absent region.
            int minPageNo = abnormalChain.GetCurrentRecord().FindMinPageNo();
            int maxPageNo = minPageNo + 1;
            PageDto page = GlobalParams.tmplDto.Pages.Find(item => item.pageNo == minPageNo);
            if (page == null || page.Absent == null)
            {
                page = GlobalParams.tmplDto.Pages.Find(item => item.pageNo == maxPageNo);
            }
            if (page == null)
            {
                return;
            }

            DrawObject border = new DrawObject(page.Absent.Border.ToRect(), "");
            border.DefaultStroke();
            border.StrokeWidth = 3f;
            border.Title = "缺考标识框";
            cutModel.AddDrawObject(page.pageNo, AbnormalProcessFormCutModel.ABSENT_TYPE, border);
        }

        private void btnSubmitAbsent_Click(object sender, EventArgs e)
        {
            if (!CheckClickRate())
            {
                return;
            }

            int pageIndex = this.cbbAbsentSelectPage.SelectedIndex;
            if (pageIndex != 0 && pageIndex != 1)
            {
                MessageBox.Show("请选择页号！");
                return;
            }
            if (!this.rbtAbsent.Checked && !this.rbtNoAbsent.Checked)
            {
                MessageBox.Show("请选择是否缺考！");
                return;
            }

            string filePath = pageIndex == 0 ? this.abnormalChain.GetCurrentRecord().GetRealFrontPath()
                : this.abnormalChain.GetCurrentRecord().GetRealBackPath();
            RecognizeResult result = RecognizeResult.FromJson(this.abnormalChain.GetCurrentRecord().recognizeResult);
            SingleRecognizeResult singleResult = result.RecognizeResults[Path.GetFileName(filePath)];

            singleResult.absent_mark = new AbsentMark();
            singleResult.absent_mark.code = Constant.S_5000;
            singleResult.absent_mark.msg = Constant.S_5000_MSG;
            // Unlike the AB mark, the absent mark carries a single value: selected when the absent
            // button is checked, non-selected otherwise.
            singleResult.absent_mark.value = this.rbtAbsent.Checked ? Constant.OPTION_SELECTED : Constant.OPTION_NON_SELECTED;
            singleResult.absent_mark.status = Constant.SUCCESS;
            this.abnormalChain.GetCurrentRecord().recognizeResult = result.ToJson();

            SaveAndGoOn(ClientRecognizeService.Instance.ProcessAbnormalResult(this.abnormalChain.GetCurrentRecord()), AbnormalType.AbsentUnrecognized);
        }

        /// <summary>
        /// 客观题：列出所有异常题，返回第一道题的id
        /// </summary>
        private string InitObjective()
        {
            // The abnormal objective questions come from the stored result. They get overlay
            // borders and also become the model that the operator edits.
            RecognizeResult result = RecognizeResult.FromJson(abnormalChain.GetCurrentRecord().recognizeResult);
            List<ObjQuestionItem> allAbnormalObjQsList = result.FindAllAbnormalObjQs();
            FillAbnormalObjQsBorder(allAbnormalObjQsList);

            // The tab is rebuilt for each record. The question control sits at y 70, the title box
            // at the top, and the submit button below the control at its height plus 100, so a
            // 300-pixel control puts the button at y 400.
            tpObjective.Controls.Clear();
            ObjectiveQsModel objModel = new ObjectiveQsModel();
            objModel.ObjQuestionItemList = allAbnormalObjQsList;
            objectiveQs = new ObjectiveQs(objModel);
            objectiveQs.Location = new Point(0, 70);
            tpObjective.Controls.Add(objectiveQs);
            gbObjectiveTitle.Location = new Point(2, 7);
            tpObjective.Controls.Add(gbObjectiveTitle);
            btnSubmitObjective.Location = new Point(5, objectiveQs.Height + 100);
            tpObjective.Controls.Add(btnSubmitObjective);
            // The first abnormal question becomes the area to center on. Null when the list is
            // empty.
            return allAbnormalObjQsList.Count > 0 ? allAbnormalObjQsList[0].q_id : null;
        }

        private void FillAbnormalObjQsBorder(List<ObjQuestionItem> allAbnormalObjQsList)
        {
            // Every template page and objective block is checked for each abnormal question.
            // AddDrawObject is called once per matching block, under the question's id and the
            // page where the block was found.
            foreach (ObjQuestionItem eachQs in allAbnormalObjQsList)
            {
                foreach (PageDto eachPageDto in GlobalParams.tmplDto.Pages)
                {
                    if (eachPageDto.KeGuanTi != null && eachPageDto.KeGuanTi.Count > 0)
                    {
                        foreach (KeGuanTiModel eachKgItem in eachPageDto.KeGuanTi)
                        {
                            if (eachKgItem.No.Contains(eachQs.q_id))
                            {
                                DrawObject d = new DrawObject(eachKgItem.Border.ToRect(), "");
                                d.DefaultStroke();
                                d.StrokeWidth = 3;
                                d.Title = eachQs.q_name;
                                cutModel.AddDrawObject(eachPageDto.pageNo, eachQs.q_id, d);
                            }
                        }
                    }
                }
            }
        }

        private void btnSubmitObjective_Click(object sender, EventArgs e)
        {
            if (!CheckClickRate())
            {
                return;
            }
            RecognizeResult result = RecognizeResult.FromJson(abnormalChain.GetCurrentRecord().recognizeResult);
            // Each question in every page result that matches an edited question by q_id takes the
            // edited options and is marked not abnormal. Questions missing from the edited list
            // keep their recognized values, and results with no objective section are skipped.
            foreach (SingleRecognizeResult single in result.RecognizeResults.Values)
            {
                if (single.objective_question == null || single.objective_question.value == null)
                {
                    continue;
                }
                foreach (ObjQuestionItem item in single.objective_question.value)
                {
                    ObjQuestionItem fixedItem = objectiveQs.objectiveQsModel.ObjQuestionItemList.Find(o => o.q_id == item.q_id);
                    if (fixedItem != null)
                    {
                        item.q_options = fixedItem.q_options;
                        item.abnormal = false;
                    }
                }
            }
            abnormalChain.GetCurrentRecord().recognizeResult = result.ToJson();
            SaveAndGoOn(ClientRecognizeService.Instance.ProcessAbnormalResult(abnormalChain.GetCurrentRecord()), AbnormalType.ObjectiveQuestionUnrecognized);
        }

        private void cbbSubjectSelectPage_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.cbbSubjectSelectPage.SelectedIndex == 0)
            {
                ShowFrontImage();
            }
            else
            {
                ShowBackImage();
            }
        }

        /// <summary>
        /// 学科：确认此卡为当前学科，学科标识记为识别正常
        /// </summary>
        private void btnSubmitSubject_Click(object sender, EventArgs e)
        {
            if (!CheckClickRate())
            {
                return;
            }
            RecognizeResult result = RecognizeResult.FromJson(abnormalChain.GetCurrentRecord().recognizeResult);
            foreach (SingleRecognizeResult single in result.RecognizeResults.Values)
            {
                // Only subject marks carrying the E_8001 code are switched to the success code.
                // Other marks and null marks are left unchanged.
                if (single.subject_mark != null && single.subject_mark.code.Equals(Constant.E_8001))
                {
                    single.subject_mark.code = Constant.S_8000;
                    single.subject_mark.msg = Constant.S_8000_MSG;
                    single.subject_mark.status = Constant.SUCCESS;
                }
            }
            abnormalChain.GetCurrentRecord().recognizeResult = result.ToJson();
            // The chain goes on from the exam number check, which waits on the server: run it off the
            // UI thread as the affine tab does.
            Func<RecognizeRecord> processCallback = () =>
            {
                // Runs on a thread-pool thread through the delegate's BeginInvoke. It reads the
                // current record when it runs, not when the button was clicked.
                return ClientRecognizeService.Instance.ProcessAbnormalResult(abnormalChain.GetCurrentRecord());
            };
            AsyncCallback asyncCallback = x =>
            {
                // EndInvoke collects the result or rethrows an exception from the worker.
                // this.BeginInvoke then moves the save and refresh back onto the UI thread, since
                // SaveAndGoOn updates controls.
                RecognizeRecord recognizeRecord = processCallback.EndInvoke(x);
                this.BeginInvoke(new ProcessAbnormalResult(SubjectGoOn), recognizeRecord);
            };
            processCallback.BeginInvoke(asyncCallback, null);
        }

        private void SubjectGoOn(RecognizeRecord record)
        {
            SaveAndGoOn(record, AbnormalType.ExamSubjectUnrecognized);
        }

        /// <summary>
        /// 保存处理后的记录，识别完成的卡交给上传窗体继续打包上传，然后刷新该类异常
        /// </summary>
        private void SaveAndGoOn(RecognizeRecord record, AbnormalType abnormalType)
        {
            AccessDbHelper.Instance.SaveRecord(record);
            // Only records the service marks RecognizedAfterHandle go to the parent to carry on.
            // Others are saved and stay in the abnormal list.
            if (record.recognizeStatus == RecognizeStatus.RecognizedAfterHandle)
            {
                father.AbnormalGoOn(record);
            }
            // isNext is false, so the reloaded chain decides which record of this type is shown
            // next.
            RefreshAbnormalCount(abnormalType, false);
        }

        /// <summary>
        /// 抛弃所有学科异常的卡（非本学科的卡）
        /// </summary>
        private void btnBatchKillSubjectCards_Click(object sender, EventArgs e)
        {
            if (!CheckClickRate())
            {
                return;
            }
            // Uses the subject-abnormal records held by the chain since the last refresh and
            // throws each card in the parent by its front path. The database rows of that type are
            // then removed in a single call.
            foreach (RecognizeRecord record in abnormalChain.GetItemByType(AbnormalType.ExamSubjectUnrecognized).abnormalRecords)
            {
                this.father.ThrowRecognizeRecord(record.frontPath);
            }
            AccessDbHelper.Instance.DeleteRecognizeResultByAbnormalType(AbnormalType.ExamSubjectUnrecognized);
            RefreshAbnormalCount(AbnormalType.ExamSubjectUnrecognized, false);
        }

    }
}
