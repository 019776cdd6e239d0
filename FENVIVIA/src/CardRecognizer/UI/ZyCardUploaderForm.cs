/*
 * Runs the homework answer-card scan and upload window. It fills in the base form's hooks by
 * handing them to a ZyCardUploaderController. Status properties read the controller's model and
 * upload service. Scan, show, delete, upload and reset actions are forwarded unchanged.
 * OpenScanner wires the TWAIN helper and upload-success saving, then offers to resume zips left
 * from an earlier session. CloseScanner releases the helper, then the controller, then the shared
 * bitmaps.
 */
using FENVIVIA.CardRecognizer.Controller;
using FENVIVIA.CardRecognizer.Model;
using FENVIVIA.CardRecognizer.Util;
using FENVIVIA.Common.Twain;
using System.ComponentModel;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 作业答题卡扫描上传界面
    /// </summary>
    public class ZyCardUploaderForm : SheetUploaderForm
    {
        private ZyCardUploaderController controller;

        public ZyCardUploaderController Controller
        {
            get { return controller; }
        }

        /// <summary>
        /// The title is built from the parameter, because the field is only assigned after the base
        /// constructor has run.
        /// </summary>
        public ZyCardUploaderForm(ZyCardUploaderController controller)
            : base("作业答题卡扫描上传 - " + controller.Model.ZyName + " " + controller.Model.CourseName)
        {
            this.controller = controller;
        }

        protected override INotifyPropertyChanged Model { get { return controller.Model; } }
        protected override string ScannedCountStr { get { return controller.Model.ScannedCountStr; } }
        protected override string ScannedAllCount { get { return controller.Model.ScannedAllCount; } }
        protected override UploadStatus Status { get { return controller.Model.Status; } }
        protected override UploadFileStatus UploadFileStatus { get { return controller.UploadFileService.UploadFileStatus; } }

        protected override void OpenScanner()
        {
            // Scanned pages go to the controller's page handler; the end of a scan goes to the
            // base form's onScanFinished.
            ZyTwainHelper.Instance.Init(this, controller.ScannerEvent_PageDone, onScanFinished);
            // Each successful upload passes its zips to the controller for saving.
            controller.UploadFileService.UploadFileStatus.UploadSuccess += (s, zips) => controller.SaveZips(zips);

            // 上次关闭时还有未上传的zip包，询问是否继续上传
            ZyZipStep zipStep = (ZyZipStep)controller.UploadFileService.zipStep;
            // The leftover lookup is keyed by ZyId_CourseId inside the controller's TempDir; the
            // message halves the count with integer division, e.g. 7 gives 3.
            int count = zipStep.HasUnUploadImage(controller.Model.ZyId + "_" + controller.Model.CourseId, controller.TempDir);
            if (count > 0 && MessageBox.Show("上次还有" + count / 2 + "张卡未上传完成，是否继续上传？", "系统提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Resuming happens only on Yes; otherwise the leftovers are left untouched.
                zipStep.ContinueLastTimeUpload();
            }
        }

        protected override void CloseScanner()
        {
            ZyTwainHelper.Instance.Clean();
            controller.Destroy();
            // DisposeBmp is static, so this frees the same bitmaps as ClearImg.
            ZyCardUploaderController.DisposeBmp();
        }

        protected override void StartScan(bool isSynUpload)
        {
            controller.StartScan(isSynUpload);
        }

        protected override void ShowSheet(int sheetNo)
        {
            controller.ImageTreeNodeSelected(sheetNo);
        }

        protected override void DeleteSheet(int sheetNo)
        {
            controller.DeleteOneOfLocalPathList(sheetNo);
        }

        protected override void Upload()
        {
            controller.Upload();
        }

        protected override void ResetModel()
        {
            controller.ResetModel();
        }

        public override void ClearImg()
        {
            ZyCardUploaderController.DisposeBmp();
        }
    }
}
