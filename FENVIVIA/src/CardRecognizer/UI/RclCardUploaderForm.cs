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
        private RclCardUploaderController c;

        public RclCardUploaderController Controller
        {
            get { return c; }
        }

        public RclCardUploaderForm(RclCardUploaderController c)
            : base("每日练习答题卡扫描上传 - " + c.Model.RclName + " " + c.Model.CourseName)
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
            RclTwainHelper.Instance.Init(this, c.ScannerEvent_PageDone, onScanFinished);
            c.UploadFileService.UploadFileStatus.UploadSuccess += (s, zips) => c.SaveZips(zips);

            // 上次关闭时还有未上传的zip包，询问是否继续上传
            RclZipStep zipStep = (RclZipStep)c.UploadFileService.zipStep;
            int count = zipStep.HasUnUploadImage(c.Model.RclId + "_" + c.Model.CourseId, c.TempDir);
            if (count > 0 && MessageBox.Show("上次还有" + count / 2 + "张卡未上传完成，是否继续上传？", "系统提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                zipStep.ContinueLastTimeUpload();
            }
        }

        protected override void CloseScanner()
        {
            RclTwainHelper.Instance.Clean();
            c.Destroy();
            RclCardUploaderController.DisposeBmp();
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
            RclCardUploaderController.DisposeBmp();
        }
    }
}
