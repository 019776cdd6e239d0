/*
 * Drives one subject's answer-card scanning and upload from a WinForms window, with the controller
 * holding the scanned image paths, the model state and the upload service. Scanner callbacks from
 * TwainHelper feed the controller, whose Model and UploadFileStatus change notifications are
 * mapped here onto picture boxes, counters and the upload button state. Scanned images are kept as
 * front/back pairs in Model.LocalPathList, and the tree lists one node per card with the newest
 * card first, so sheet numbers are converted between the two orders. The static
 * GlobalParams.StartGoOnZip flag is the shared switch that pause, retry and reset use to stop or
 * resume packaging, and turning on client recognition first downloads template, blank-card and
 * paper data and sends the template to the local recognizer.
 */
using FENVIVIA.CardRecognizer.Controller;
using FENVIVIA.CardRecognizer.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.CardRecognizer.Util;
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.Common.Twain;
using FENVIVIA.MainApp.CardUploader.UI;
using FENVIVIA.MainApp.src.CardUploader.UI;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 答题卡扫描上传界面
    /// </summary>
    public class CardUploaderForm : Form
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private CardUploaderController controller;
        /// <summary>
        /// When true, StartScan is told to upload while scanning and CallScan starts an upload each
        /// time recognized cards reach packaging; only the settings dialog changes it.
        /// </summary>
        private bool isSynUpload;

        public CardUploaderController Controller
        {
            get { return controller; }
        }

        public TreeView treeView;
        private PictureBox picBoxFront;
        private PictureBox picBoxBack;
        private Button btnScan;
        private Button btnDelete;
        private Button btnReset;
        private Button btnSetting;
        private Button btnAbnormal;
        private UploadArea uploadArea;
        private Label lblScannedCount;
        private Label lblScannedAll;
        private Label lblScannedDpi;
        private Label lblUploadSuccess;
        private Label lblWaiting;
        private Label lblSpeed;
        private Label lblRecognize;
        private Label lblAbnormal;
        private Label lblStatus;

        public CardUploaderForm(CardUploaderController controller)
        {
            this.controller = controller;
            InitializeComponent();
            this.Text = "答题卡扫描上传 - " + controller.Model.SubjectName;
        }

        private void CardUploaderForm_Load(object sender, EventArgs e)
        {
            // Registers the page-done, scan-finished and DPI-error callbacks, with this form as
            // the scanner's owner window.
            TwainHelper.Instance.Init(this, controller.ScannerEvent_PageDone, onScanFinished, controller.ScannerEvent_PageDPIError);
            // 新打开的界面还没有开始上传
            GlobalParams.StartGoOnZip = false;
            controller.Model.PropertyChanged += Model_PropertyChanged;
            controller.UploadFileService.UploadFileStatus.PropertyChanged += UploadFileStatus_PropertyChanged;
            // Every batch of zips reported as uploaded is handed back to the controller to be
            // saved.
            controller.UploadFileService.UploadFileStatus.UploadSuccess += (s, zips) => controller.SaveZips(zips);
            this.btnAbnormal.Visible = GlobalParams.IsClientRecognize;
            // 离线模式强制客户端识别
            if (GlobalParams.IsXphy && !GlobalParams.IsClientRecognize)
            {
                // Goes through the same checks as the settings switch, so the mode is only forced
                // on if cards are absent, the recognizer answers and the data loads.
                SetConfig_clientRecognizeChanged(true);
            }
        }

        private void CardUploaderForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Releases the scanner first, then stops the scan-count timer and tears down the
            // controller.
            TwainHelper.Instance.Clean();
            controller.closeCheckScanCountTimer();
            controller.Destroy();
        }

        #region 扫描

        private void btnScan_Click(object sender, EventArgs e)
        {
            // Stays disabled until onScanFinished re-enables it, so a second scan cannot start
            // while one is running.
            this.btnScan.Enabled = false;
            controller.StartScan(isSynUpload);
        }

        private void onScanFinished(object sender, EventArgs e)
        {
            // 扫描结束时只扫了正面的卡无法成对，删掉
            if (controller.Model.ScannedCount % 2 == 1 && controller.Model.CurrentPathList.Count > 0)
            {
                controller.RemoveTheLastImgPath();
                MessageBox.Show("最后一张卡只扫描了一面，已删除，请重新扫描该卡！", "系统提示");
            }
            this.btnScan.Enabled = true;
            RefreshUploadArea();
        }

        /// <summary>
        /// 识别通过的卡进入打包后，请求继续扫描
        /// </summary>
        public void CallScan()
        {
            // BeginInvoke queues the work on the form's UI thread and returns at once, so the
            // caller does not wait for the controls to update.
            this.BeginInvoke(new Action(() =>
            {
                if (isSynUpload)
                {
                    controller.Upload();
                }
                RefreshUploadArea();
            }));
        }

        #endregion

        #region 卡列表

        /// <summary>
        /// 树节点按扫描顺序倒序排列，最新的卡在最上面
        /// </summary>
        private int SelectedSheetNo()
        {
            // Returning 0 means no selection; callers such as btnDelete_Click rely on 0 never
            // being a real sheet number.
            if (treeView.SelectedNode == null)
            {
                return 0;
            }
            // Tree index 0 holds the newest card, so with 5 nodes index 0 maps to sheet 5 and
            // index 4 to sheet 1.
            return treeView.Nodes.Count - treeView.SelectedNode.Index;
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            controller.ImageTreeNodeSelected(SelectedSheetNo());
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            int sheetNo = SelectedSheetNo();
            if (sheetNo == 0)
            {
                MessageBox.Show("请选择要删除的卡！", "系统提示");
                return;
            }
            if (MessageBox.Show("确定删除选中的卡？", "系统提示", MessageBoxButtons.OKCancel) != DialogResult.OK)
            {
                return;
            }
            DeleteSheet(sheetNo, false);
        }

        private void DeleteSheet(int sheetNo, bool isAbnormal)
        {
            // The controller removes the card first; the node index below is computed from the
            // count before the node is removed, which is the inverse of SelectedSheetNo (5 nodes,
            // sheet 2 gives index 3).
            controller.DeleteOneOfLocalPathList(sheetNo, isAbnormal);
            treeView.Nodes.RemoveAt(treeView.Nodes.Count - sheetNo);
            // Resets the controller's selected card after the list has shrunk.
            controller.InitImageTreeNodeSelected();
            RefreshUploadArea();
        }

        #endregion

        #region 异常卡

        private void btnAbnormal_Click(object sender, EventArgs e)
        {
            if (controller.UploadFileService.UploadFileStatus.AbnormalCount == 0)
            {
                MessageBox.Show("没有需要处理的异常卡！", "系统提示");
                return;
            }
            // Passes this form so the dialog can call back RefreshAbnormalCount,
            // ThrowRecognizeRecord and AbnormalGoOn.
            AbnormalProcessForm abnormalProcessForm = new AbnormalProcessForm(this);
            abnormalProcessForm.ShowDialog(this);
        }

        /// <summary>
        /// 异常卡界面刷新异常卡数
        /// </summary>
        public void RefreshAbnormalCount(int count)
        {
            controller.UploadFileService.UploadFileStatus.AbnormalCount = count;
        }

        /// <summary>
        /// 异常卡界面丢弃一张卡
        /// </summary>
        public void ThrowRecognizeRecord(string frontPath)
        {
            // Front and back paths sit next to each other with the front at the even index, so
            // index 4 is the front of sheet 3 (4 / 2 + 1).
            int index = controller.Model.LocalPathList.IndexOf(frontPath);
            if (index >= 0)
            {
                // Passed as abnormal so the controller deletes it as an abnormal card rather than
                // a user deletion.
                DeleteSheet(index / 2 + 1, true);
            }
        }

        /// <summary>
        /// 异常卡处理后继续打包上传
        /// </summary>
        public void AbnormalGoOn(RecognizeRecord record)
        {
            ((ZipStep)controller.UploadFileService.zipStep).BatchAdd(record.frontPath, record.backPath, true);
        }

        #endregion

        #region 上传

        private void uploadArea_BtnClick(object sender, EventArgs e)
        {
            // The area's current status decides what the single button does: start, pause, or
            // retry.
            switch (uploadArea.UploadStatus)
            {
                case UploadAreaStatus.Upload:
                    controller.Upload();
                    break;
                case UploadAreaStatus.CancelUpload:
                    // Pausing only clears the packaging flag; Model.Status stays Uploading, and
                    // because the area no longer shows CancelUpload, CheckUploadDone will not
                    // report completion while paused.
                    GlobalParams.StartGoOnZip = false;
                    uploadArea.UploadStatus = UploadAreaStatus.Upload;
                    lblStatus.Text = "状态：已暂停";
                    break;
                case UploadAreaStatus.RetryUpload:
                    Restart();
                    break;
            }
        }

        /// <summary>
        /// 停止并重试
        /// </summary>
        private void Restart()
        {
            // Setting Status first lets Model_PropertyChanged switch the area to CancelUpload
            // before the service restarts.
            controller.Model.Status = UploadStatus.Uploading;
            GlobalParams.StartGoOnZip = true;
            controller.UploadFileService.Restart();
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("重置将清空本次扫描的卡，确定重置？", "系统提示", MessageBoxButtons.OKCancel) != DialogResult.OK)
            {
                return;
            }
            // Stops packaging before the model is cleared so no queued card is picked up from the
            // emptied list.
            GlobalParams.StartGoOnZip = false;
            controller.ResetModel();
            // 清空的卡的识别记录不再使用
            AccessDbHelper.Instance.DeleteRecognizeResult();
            treeView.Nodes.Clear();
            lblStatus.Text = "状态：";
            RefreshUploadArea();
        }

        private void RefreshUploadArea()
        {
            // While an upload runs or has failed, the button belongs to that state and is left
            // alone here.
            if (uploadArea.UploadStatus == UploadAreaStatus.CancelUpload || uploadArea.UploadStatus == UploadAreaStatus.RetryUpload)
            {
                return;
            }
            // At least two paths, one full card, are needed before upload is offered.
            uploadArea.UploadStatus = controller.Model.LocalPathList.Count >= 2 ? UploadAreaStatus.Upload : UploadAreaStatus.DisabledUpload;
        }

        /// <summary>
        /// 本次所有的卡都已上传（异常卡除外）时，状态为上传完成
        /// </summary>
        private void CheckUploadDone()
        {
            UploadFileStatus status = controller.UploadFileService.UploadFileStatus;
            // Only checked while uploading and not paused; each abnormal card stands for two
            // images, so with 10 paths, 8 uploaded and 1 abnormal card, 8 + 2 reaches 10 and the
            // upload is marked complete.
            if (controller.Model.Status == UploadStatus.Uploading && uploadArea.UploadStatus == UploadAreaStatus.CancelUpload
                && controller.Model.LocalPathList.Count > 0
                && status.UploadSuccessTotal + status.AbnormalCount * 2 >= controller.Model.LocalPathList.Count)
            {
                // Changing Status raises the model's "Status" notification, whose Successed branch
                // resets the button and label.
                controller.Model.Status = UploadStatus.Successed;
            }
        }

        #endregion

        #region 设置

        private void btnSetting_Click(object sender, EventArgs e)
        {
            // The two handlers return false to report that a requested change was refused.
            SetConfig setConfig = new SetConfig(GlobalParams.IsClientRecognize, isSynUpload, true);
            setConfig.clientRecognizeChanged += SetConfig_clientRecognizeChanged;
            setConfig.synUploadChanged += SetConfig_synUploadChanged;
            setConfig.ShowDialog(this);
        }

        /// <summary>
        /// 边扫边传
        /// </summary>
        public bool SetConfig_synUploadChanged(bool isChecked)
        {
            isSynUpload = isChecked;
            return true;
        }

        /// <summary>
        /// 客户端识别开关
        /// </summary>
        public bool SetConfig_clientRecognizeChanged(bool isChecked)
        {
            // Turning recognition off is always accepted and needs no checks.
            if (!isChecked)
            {
                GlobalParams.IsClientRecognize = false;
                this.btnAbnormal.Visible = false;
                return true;
            }
            // Cards already scanned were not recognized, so the mode can only be switched on with
            // an empty list.
            if (controller.Model.LocalPathList.Count > 0)
            {
                MessageBox.Show("请先上传或重置已扫描的卡，再开启客户端识别！", "系统提示");
                return false;
            }
            // 同步请求不能在界面线程上等待
            if (!Task.Run(() => controller.ServerProxy.CheckRecognizeExe()).Result)
            {
                MessageBox.Show("客户端识别程序未启动，无法开启客户端识别！", "系统提示");
                return false;
            }
            try
            {
                // Task.Run unwraps the async method, so Wait blocks until every download and the
                // template upload finish; any failure surfaces here wrapped in an
                // AggregateException and is caught below.
                Task.Run(() => LoadClientRecognizeData()).Wait();
            }
            catch (Exception e)
            {
                logger.Error(e, "客户端识别数据加载失败");
                MessageBox.Show("客户端识别模板数据加载失败，无法开启客户端识别！", "系统提示");
                return false;
            }
            GlobalParams.IsClientRecognize = true;
            this.btnAbnormal.Visible = true;
            return true;
        }

        /// <summary>
        /// 加载客户端识别需要的模板、空白卡、试卷信息，并将模板交给本地识别程序
        /// </summary>
        private async Task LoadClientRecognizeData()
        {
            ServerProxy proxy = controller.ServerProxy;
            string tmplJson = proxy.GetTmplAtOnece();
            // The response's tmplContent field is itself a JSON string, which TmplDto parses into
            // the template.
            GlobalParams.tmplDto = TmplDto.FromJson(JToken.Parse(tmplJson).Value<string>("tmplContent"));

            string blankCardJson = await proxy.GetBlankCardInfo();
            // One folder per paper, so blank cards of different papers do not overwrite each
            // other.
            string blankDir = Path.Combine(Path.GetTempPath(), "FENVIVIACardUploader", "BlankCard_" + controller.Model.PaperId);
            Directory.CreateDirectory(blankDir);
            List<string> localBlankCards = new List<string>();
            foreach (JToken serverPath in JToken.Parse(blankCardJson)["serverPathList"])
            {
                byte[] bytes = await proxy.GetBlankCardImageByteArray(serverPath.ToString());
                // The running count prefix keeps files unique and in server order even when two
                // server paths end in the same file name.
                string localPath = Path.Combine(blankDir, localBlankCards.Count + "_" + Path.GetFileName(serverPath.ToString()));
                File.WriteAllBytes(localPath, bytes);
                localBlankCards.Add(localPath);
            }
            // Published only after every image is written, so GlobalParams never holds a partial
            // list.
            GlobalParams.localBlankCards = localBlankCards;

            GlobalParams.examPaper = ExamPaper.FromJson(await proxy.GetPaperByPaperId(controller.Model.PaperId));

            RecognizeTemplatePostBody body = new RecognizeTemplatePostBody();
            body.template_papers = localBlankCards;
            body.template_infos = GlobalParams.tmplDto;
            string templateInfo = body.ToJson();
            // A copy of the exact body sent to the recognizer is written to the working directory.
            File.WriteAllText(Path.Combine(Environment.CurrentDirectory, "templateInfo.json"), templateInfo);
            await proxy.UploadTemplate(templateInfo);

            // 上次未处理完的识别记录不再使用
            if (AccessDbHelper.Instance.HasUnhandledResult())
            {
                AccessDbHelper.Instance.DeleteRecognizeResult();
            }
        }

        #endregion

        #region 数据绑定

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Property names are matched as plain strings, so they must stay identical to the
                // names the model raises.
                case "frontImagePath":
                    ShowImage(picBoxFront, controller.Model.FrontImagePath);
                    break;
                case "backImagePath":
                    ShowImage(picBoxBack, controller.Model.BackImagePath);
                    break;
                case "scannedCountStr":
                    lblScannedCount.Text = controller.Model.ScannedCountStr;
                    RefreshUploadArea();
                    break;
                case "scannedAllCount":
                    lblScannedAll.Text = controller.Model.ScannedAllCount;
                    break;
                case "scannedDpiCount":
                    lblScannedDpi.Text = controller.Model.ScannedDpiCount;
                    break;
                case "Status":
                    switch (controller.Model.Status)
                    {
                        case UploadStatus.Uploading:
                            // Entering Uploading turns the button into a pause button and
                            // immediately checks whether everything is already uploaded.
                            uploadArea.UploadStatus = UploadAreaStatus.CancelUpload;
                            lblStatus.Text = "状态：上传中";
                            CheckUploadDone();
                            break;
                        case UploadStatus.Failed:
                            uploadArea.UploadStatus = UploadAreaStatus.RetryUpload;
                            lblStatus.Text = "状态：上传失败，请重试";
                            break;
                        case UploadStatus.Successed:
                            uploadArea.UploadStatus = UploadAreaStatus.Upload;
                            lblStatus.Text = "状态：上传完成";
                            break;
                    }
                    break;
            }
        }

        private void UploadFileStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UploadFileStatus status = controller.UploadFileService.UploadFileStatus;
            switch (e.PropertyName)
            {
                // Completion is rechecked on every counter that feeds CheckUploadDone, in any
                // order they change.
                case "UploadSuccessHalfTotal":
                    lblUploadSuccess.Text = "已上传: " + status.UploadSuccessHalfTotal + "张";
                    CheckUploadDone();
                    break;
                case "WaitingUploadCount":
                case "UploadingCount":
                case "BeforeZipCount":
                    // BeforeZipCount counts images, so it is halved into cards (integer division:
                    // 7 images shows 3).
                    lblWaiting.Text = "待打包: " + status.BeforeZipCount / 2 + "张  待上传: " + status.WaitingUploadCount + "包  上传中: " + status.UploadingCount + "包";
                    break;
                case "Speed":
                case "Error":
                    // Error takes priority over speed; otherwise Speed is scaled by 1000/1024, so
                    // 512 shows as 500KB/s.
                    lblSpeed.Text = status.Error ? "网络异常，正在重试..." : "速度: " + status.Speed * 1000 / 1024 + "KB/s";
                    break;
                case "RecognizeTotal":
                case "RecognizeLeft":
                    lblRecognize.Text = "已识别: " + status.RecognizeTotal + "张  待识别: " + status.RecognizeLeft + "张";
                    break;
                case "AbnormalCount":
                    lblAbnormal.Text = "异常卡: " + status.AbnormalCount + "张";
                    CheckUploadDone();
                    break;
            }
        }

        private void ShowImage(PictureBox pictureBox, string path)
        {
            // The old image is detached before it is disposed so the PictureBox never paints a
            // disposed image.
            Image old = pictureBox.Image;
            pictureBox.Image = null;
            if (old != null)
            {
                old.Dispose();
            }
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }
            // 读入内存，不占用文件（删除卡时需要删除文件）
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (Image img = Image.FromStream(fs))
                {
                    // Image.FromStream needs its stream kept open, so a Bitmap copy is taken to
                    // let the file stream close at once.
                    pictureBox.Image = new Bitmap(img);
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds the layout in code; WinForms docks the last added control first, so the toolbar,
        /// status bar and left panel claim their edges and the image panel, added first, fills what
        /// is left, and in leftPanel the delete button docks below before the tree fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.treeView = new TreeView();
            this.picBoxFront = new PictureBox();
            this.picBoxBack = new PictureBox();
            this.btnScan = new Button();
            this.btnDelete = new Button();
            this.btnReset = new Button();
            this.btnSetting = new Button();
            this.btnAbnormal = new Button();
            this.uploadArea = new UploadArea();
            this.lblScannedCount = new Label();
            this.lblScannedAll = new Label();
            this.lblScannedDpi = new Label();
            this.lblUploadSuccess = new Label();
            this.lblWaiting = new Label();
            this.lblSpeed = new Label();
            this.lblRecognize = new Label();
            this.lblAbnormal = new Label();
            this.lblStatus = new Label();
            FlowLayoutPanel toolPanel = new FlowLayoutPanel();
            FlowLayoutPanel statusPanel = new FlowLayoutPanel();
            Panel leftPanel = new Panel();
            TableLayoutPanel imagePanel = new TableLayoutPanel();
            this.SuspendLayout();

            foreach (Button btn in new Button[] { btnScan, btnReset, btnSetting, btnAbnormal })
            {
                btn.Size = new Size(100, 50);
                btn.Margin = new Padding(6, 6, 6, 6);
            }
            this.btnScan.Text = "扫描";
            this.btnScan.Click += btnScan_Click;
            this.btnReset.Text = "重置";
            this.btnReset.Click += btnReset_Click;
            this.btnSetting.Text = "设置";
            this.btnSetting.Click += btnSetting_Click;
            this.btnAbnormal.Text = "异常卡处理";
            this.btnAbnormal.Visible = false;
            this.btnAbnormal.Click += btnAbnormal_Click;
            this.uploadArea.BtnClick += uploadArea_BtnClick;
            toolPanel.Dock = DockStyle.Top;
            toolPanel.Height = 66;
            toolPanel.Controls.Add(this.btnScan);
            toolPanel.Controls.Add(this.uploadArea);
            toolPanel.Controls.Add(this.btnReset);
            toolPanel.Controls.Add(this.btnSetting);
            toolPanel.Controls.Add(this.btnAbnormal);

            foreach (Label lbl in new Label[] { lblScannedCount, lblScannedAll, lblScannedDpi, lblUploadSuccess, lblWaiting, lblSpeed, lblRecognize, lblAbnormal, lblStatus })
            {
                lbl.AutoSize = true;
                lbl.Margin = new Padding(8, 6, 8, 6);
            }
            this.lblScannedCount.Text = "已扫描张数: 0";
            this.lblUploadSuccess.Text = "已上传: 0张";
            this.lblStatus.Text = "状态：";
            statusPanel.Dock = DockStyle.Bottom;
            statusPanel.Height = 56;
            statusPanel.Controls.AddRange(new Control[] { lblScannedCount, lblScannedAll, lblScannedDpi, lblUploadSuccess, lblWaiting, lblSpeed, lblRecognize, lblAbnormal, lblStatus });

            this.treeView.Dock = DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.AfterSelect += treeView_AfterSelect;
            this.btnDelete.Dock = DockStyle.Bottom;
            this.btnDelete.Height = 32;
            this.btnDelete.Text = "删除选中的卡";
            this.btnDelete.Click += btnDelete_Click;
            leftPanel.Dock = DockStyle.Left;
            leftPanel.Width = 160;
            leftPanel.Controls.Add(this.treeView);
            leftPanel.Controls.Add(this.btnDelete);

            this.picBoxFront.Dock = DockStyle.Fill;
            this.picBoxFront.SizeMode = PictureBoxSizeMode.Zoom;
            this.picBoxFront.BorderStyle = BorderStyle.FixedSingle;
            this.picBoxBack.Dock = DockStyle.Fill;
            this.picBoxBack.SizeMode = PictureBoxSizeMode.Zoom;
            this.picBoxBack.BorderStyle = BorderStyle.FixedSingle;
            imagePanel.Dock = DockStyle.Fill;
            imagePanel.ColumnCount = 2;
            imagePanel.RowCount = 1;
            imagePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            imagePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            imagePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            imagePanel.Controls.Add(this.picBoxFront, 0, 0);
            imagePanel.Controls.Add(this.picBoxBack, 1, 0);

            this.Controls.Add(imagePanel);
            this.Controls.Add(leftPanel);
            this.Controls.Add(statusPanel);
            this.Controls.Add(toolPanel);
            this.ClientSize = new Size(1100, 720);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += CardUploaderForm_Load;
            this.FormClosing += CardUploaderForm_FormClosing;
            this.ResumeLayout(false);
        }
    }
}
