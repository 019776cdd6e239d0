/*
 * Shared frame for the scan-and-upload forms: a toolbar, a card tree with a delete button, two
 * side-by-side zoomed picture boxes and a status bar. Subclasses supply the model, counts, status
 * and scanner or controller actions through abstract members. Load subscribes to the
 * PropertyChanged events of the model and the upload service, then calls OpenScanner; FormClosed
 * unsubscribes and calls CloseScanner. Tree positions map to sheet numbers counted from the
 * bottom, and sheet number 0 stands for no selection.
 */
using FENVIVIA.CardRecognizer.Model;
using FENVIVIA.CardRecognizer.Util;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 每日练习与作业答题卡扫描上传界面的共用部分：扫描、卡树、正反面图片、删除、上传、重置和计数。
    /// 子类把按钮接到各自的控制器和扫描仪上。
    /// </summary>
    public abstract class SheetUploaderForm : Form
    {
        public TreeView treeView;
        public PictureBox picBoxLeft;
        public PictureBox picBoxRight;
        private Button btnScan;
        private CheckBox chkSynUpload;
        private Button btnUpload;
        private Button btnReset;
        private Button btnDelete;
        private Label lblScannedCount;
        private Label lblScannedAll;
        private Label lblUploadSuccess;
        private Label lblStatus;

        protected SheetUploaderForm(string title)
        {
            InitializeComponent();
            this.Text = title;
        }

        /// <summary>控制器的模型，其计数显示在状态栏</summary>
        protected abstract INotifyPropertyChanged Model { get; }
        protected abstract string ScannedCountStr { get; }
        protected abstract string ScannedAllCount { get; }
        protected abstract UploadStatus Status { get; }
        protected abstract UploadFileStatus UploadFileStatus { get; }

        /// <summary>打开时：初始化扫描仪，接上上传成功事件，询问是否继续上次未上传的卡</summary>
        protected abstract void OpenScanner();
        /// <summary>关闭时：释放扫描仪、控制器和图片</summary>
        protected abstract void CloseScanner();
        protected abstract void StartScan(bool isSynUpload);
        protected abstract void ShowSheet(int sheetNo);
        protected abstract void DeleteSheet(int sheetNo);
        protected abstract void Upload();
        protected abstract void ResetModel();

        /// <summary>
        /// 图片框已置空，释放图片
        /// </summary>
        public abstract void ClearImg();

        private void SheetUploaderForm_Load(object sender, EventArgs e)
        {
            // Subscribing before OpenScanner means counts raised while the scanner starts already
            // reach the labels.
            Model.PropertyChanged += Model_PropertyChanged;
            UploadFileStatus.PropertyChanged += UploadFileStatus_PropertyChanged;
            OpenScanner();
        }

        private void SheetUploaderForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Both handlers come off before CloseScanner, so events raised while the controller is
            // torn down no longer touch the closing form.
            Model.PropertyChanged -= Model_PropertyChanged;
            UploadFileStatus.PropertyChanged -= UploadFileStatus_PropertyChanged;
            CloseScanner();
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names must match the model's raised strings exactly, case included; any other
            // property is ignored.
            switch (e.PropertyName)
            {
                case "scannedCountStr":
                    lblScannedCount.Text = ScannedCountStr;
                    break;
                case "scannedAllCount":
                    lblScannedAll.Text = ScannedAllCount;
                    break;
                case "Status":
                    ShowStatus();
                    break;
            }
        }

        private void UploadFileStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "UploadSuccessHalfTotal")
            {
                lblUploadSuccess.Text = "已上传: " + UploadFileStatus.UploadSuccessHalfTotal + "张";
            }
            else if (e.PropertyName == "Error")
            {
                ShowStatus();
            }
        }

        private void ShowStatus()
        {
            // A network error outranks a failed upload; otherwise only the bare prefix is shown.
            lblStatus.Text = UploadFileStatus.Error ? "状态：网络异常，正在重试..." : Status == UploadStatus.Failed ? "状态：上传失败" : "状态：";
        }

        private void btnScan_Click(object sender, EventArgs e)
        {
            // Scan stays disabled until onScanFinished, which the subclass hands to its scanner,
            // so this button cannot start a second scan while one is running.
            btnScan.Enabled = false;
            StartScan(chkSynUpload.Checked);
        }

        protected void onScanFinished(object sender, EventArgs e)
        {
            btnScan.Enabled = true;
        }

        /// <summary>
        /// 树节点最新的卡在最上面，第n张卡为从下往上数第n个
        /// </summary>
        private int SelectedSheetNo()
        {
            // Newest cards are at the top: with 5 nodes the top node (index 0) is sheet 5 and the
            // bottom one (index 4) is sheet 1.
            return treeView.SelectedNode == null ? 0 : treeView.Nodes.Count - treeView.SelectedNode.Index;
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ShowSheet(SelectedSheetNo());
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            int sheetNo = SelectedSheetNo();
            if (sheetNo == 0)
            {
                MessageBox.Show("请选择要删除的卡！", "系统提示");
                return;
            }
            DeleteSheet(sheetNo);
            // The model drops the sheet before its node is removed, then 0, the no-selection
            // number, goes to ShowSheet.
            treeView.Nodes.Remove(treeView.SelectedNode);
            ShowSheet(0);
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            Upload();
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            // The tree first: clearing it moves the selection, which shows a sheet the model still holds.
            treeView.Nodes.Clear();
            ResetModel();
            // After the model is reset, ShowSheet(0) and ShowStatus bring the view in line with
            // the emptied model.
            ShowSheet(0);
            ShowStatus();
        }

        private void InitializeComponent()
        {
            this.treeView = new TreeView();
            this.picBoxLeft = new PictureBox();
            this.picBoxRight = new PictureBox();
            this.btnScan = new Button();
            this.chkSynUpload = new CheckBox();
            this.btnUpload = new Button();
            this.btnReset = new Button();
            this.btnDelete = new Button();
            this.lblScannedCount = new Label();
            this.lblScannedAll = new Label();
            this.lblUploadSuccess = new Label();
            this.lblStatus = new Label();
            FlowLayoutPanel toolPanel = new FlowLayoutPanel();
            FlowLayoutPanel statusPanel = new FlowLayoutPanel();
            Panel leftPanel = new Panel();
            TableLayoutPanel imagePanel = new TableLayoutPanel();
            this.SuspendLayout();

            this.btnScan.Name = "btnScan";
            this.btnScan.Text = "扫描";
            this.btnScan.Click += btnScan_Click;
            this.chkSynUpload.Name = "chkSynUpload";
            this.chkSynUpload.Text = "边扫边传";
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Text = "上传";
            this.btnUpload.Click += btnUpload_Click;
            this.btnReset.Name = "btnReset";
            this.btnReset.Text = "重置";
            this.btnReset.Click += btnReset_Click;
            foreach (Control ctl in new Control[] { btnScan, chkSynUpload, btnUpload, btnReset })
            {
                ctl.Size = new Size(100, 40);
                ctl.Margin = new Padding(6);
            }
            toolPanel.Dock = DockStyle.Top;
            toolPanel.Height = 54;
            toolPanel.Controls.AddRange(new Control[] { btnScan, chkSynUpload, btnUpload, btnReset });

            foreach (Label lbl in new Label[] { lblScannedCount, lblScannedAll, lblUploadSuccess, lblStatus })
            {
                lbl.AutoSize = true;
                lbl.Margin = new Padding(8, 6, 8, 6);
            }
            this.lblScannedCount.Name = "lblScannedCount";
            this.lblUploadSuccess.Name = "lblUploadSuccess";
            this.lblScannedCount.Text = "已扫描张数: 0";
            this.lblUploadSuccess.Text = "已上传: 0张";
            this.lblStatus.Text = "状态：";
            statusPanel.Dock = DockStyle.Bottom;
            statusPanel.Height = 32;
            statusPanel.Controls.AddRange(new Control[] { lblScannedCount, lblScannedAll, lblUploadSuccess, lblStatus });

            this.treeView.Dock = DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.AfterSelect += treeView_AfterSelect;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Dock = DockStyle.Bottom;
            this.btnDelete.Height = 32;
            this.btnDelete.Text = "删除选中的卡";
            this.btnDelete.Click += btnDelete_Click;
            leftPanel.Dock = DockStyle.Left;
            leftPanel.Width = 160;
            leftPanel.Controls.Add(this.treeView);
            leftPanel.Controls.Add(this.btnDelete);

            foreach (PictureBox box in new PictureBox[] { picBoxLeft, picBoxRight })
            {
                box.Dock = DockStyle.Fill;
                box.SizeMode = PictureBoxSizeMode.Zoom;
                box.BorderStyle = BorderStyle.FixedSingle;
            }
            imagePanel.Dock = DockStyle.Fill;
            imagePanel.ColumnCount = 2;
            imagePanel.RowCount = 1;
            imagePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            imagePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            imagePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            imagePanel.Controls.Add(this.picBoxLeft, 0, 0);
            imagePanel.Controls.Add(this.picBoxRight, 1, 0);

            this.Controls.Add(imagePanel);
            this.Controls.Add(leftPanel);
            this.Controls.Add(statusPanel);
            this.Controls.Add(toolPanel);
            this.ClientSize = new Size(1000, 680);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Load += SheetUploaderForm_Load;
            this.FormClosed += SheetUploaderForm_FormClosed;
            this.ResumeLayout(false);
        }
    }
}
