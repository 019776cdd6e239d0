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
        private ZyCardUploaderController c;

        public ZyCardUploaderController Controller
        {
            get { return c; }
        }

        public ZyCardUploaderForm(ZyCardUploaderController c)
            : base("作业答题卡扫描上传 - " + c.Model.ZyName + " " + c.Model.CourseName)
        {
            this.c = c;
        }

        protected override INotifyPropertyChanged Model { get { return c.Model; } }
        protected override string ScannedCountStr { get { return c.Model.ScannedCountStr; } }
        protected override string ScannedAllCount { get { return c.Model.ScannedAllCount; } }
        protected override UploadStatus Status { get { return c.Model.Status; } }
        protected override UploadFileStatus UploadFileStatus { get { return c.UploadFileService.UploadFileStatus; } }

        protected override void OpenScanner()
        {
            ZyTwainHelper.Instance.Init(this, c.ScannerEvent_PageDone, onScanFinished);
            c.UploadFileService.UploadFileStatus.UploadSuccess += (s, zips) => c.SaveZips(zips);

            // 上次关闭时还有未上传的zip包，询问是否继续上传
            ZyZipStep zipStep = (ZyZipStep)c.UploadFileService.zipStep;
            int count = zipStep.HasUnUploadImage(c.Model.ZyId + "_" + c.Model.CourseId, c.TempDir);
            if (count > 0 && MessageBox.Show("上次还有" + count / 2 + "张卡未上传完成，是否继续上传？", "系统提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                zipStep.ContinueLastTimeUpload();
            }
        }

        protected override void CloseScanner()
        {
            ZyTwainHelper.Instance.Clean();
            c.Destroy();
            ZyCardUploaderController.DisposeBmp();
        }

        protected override void StartScan(bool isSynUpload)
        {
            c.StartScan(isSynUpload);
        }

        protected override void ShowSheet(int sheetNo)
        {
            c.ImageTreeNodeSelected(sheetNo);
        }

        protected override void DeleteSheet(int sheetNo)
        {
            c.DeleteOneOfLocalPathList(sheetNo);
        }

        protected override void Upload()
        {
            c.Upload();
        }

        protected override void ResetModel()
        {
            c.ResetModel();
        }

        public override void ClearImg()
        {
            ZyCardUploaderController.DisposeBmp();
        }
    }
}
