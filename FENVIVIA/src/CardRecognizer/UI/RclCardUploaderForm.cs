/*
 * Daily-practice variant of the shared scan-and-upload form. The title adds the model's practice
 * and course names, each abstract property reads the controller's model or upload service, and
 * each action forwards to the controller. OpenScanner, run from the base form's Load, wires the
 * Twain helper to the controller's page handler and to onScanFinished, saves zips after each
 * successful upload and offers to resume leftovers. CloseScanner releases the helper, the
 * controller and the bitmaps.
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
    /// 每日练习答题卡扫描上传界面
    /// </summary>
    public class RclCardUploaderForm : SheetUploaderForm
    {
        private RclCardUploaderController controller;

        public RclCardUploaderController Controller
        {
            get { return controller; }
        }

        public RclCardUploaderForm(RclCardUploaderController controller)
            : base("每日练习答题卡扫描上传 - " + controller.Model.RclName + " " + controller.Model.CourseName)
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
            RclTwainHelper.Instance.Init(this, controller.ScannerEvent_PageDone, onScanFinished);
            controller.UploadFileService.UploadFileStatus.UploadSuccess += (s, zips) => controller.SaveZips(zips);

            // 上次关闭时还有未上传的zip包，询问是否继续上传
            RclZipStep zipStep = (RclZipStep)controller.UploadFileService.zipStep;
            // Leftovers are looked up under the practice and course ids joined by "_", so 12 and 3
            // give "12_3", inside the controller's temp folder.
            int count = zipStep.HasUnUploadImage(controller.Model.RclId + "_" + controller.Model.CourseId, controller.TempDir);
            // The prompt halves the returned count, so 6 becomes 3 cards, and integer division
            // drops an odd leftover; answering No skips the resume.
            if (count > 0 && MessageBox.Show("上次还有" + count / 2 + "张卡未上传完成，是否继续上传？", "系统提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                zipStep.ContinueLastTimeUpload();
            }
        }

        protected override void CloseScanner()
        {
            RclTwainHelper.Instance.Clean();
            controller.Destroy();
            // Bitmaps are released through the static DisposeBmp, after the controller instance
            // has been destroyed.
            RclCardUploaderController.DisposeBmp();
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
            RclCardUploaderController.DisposeBmp();
        }
    }
}
