using System;

namespace FENVIVIA.CardRecognizer.Util
{
    /// <summary>
    /// Final stage for UploadTask packages; like the Rcl variant but also passes the recognition
    /// record and original-package path.
    /// </summary>
    public class UploadSuccessStep : IStep
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private int total;
        private UploadFileStatus uploadFileStatus;

        public UploadSuccessStep(UploadFileStatus uploadFileStatus)
        {
            this.uploadFileStatus = uploadFileStatus;
        }

        void IStep.ConnectTo(IStep nextStep)
        {
            //UploadSuccessStep是最后一步，它无需连接到下一步
            throw new NotSupportedException();
        }

        public void Add(object obj)
        {
            var uploadTask = obj as UploadTask;
            // Counts files, not packages; two packages of 33 files set UploadSuccessTotal to 66.
            total += uploadTask.FileCount;
            uploadFileStatus.UploadSuccessTotal = total;

            var zipInfo = new ZipInfo[]{new ZipInfo(uploadTask.ServerZipPath, uploadTask.FileCount, uploadTask.RecognizeRecord,uploadTask.OriServerZipPath)};
            uploadFileStatus.FireUploadSuccess(zipInfo);
            {
                // Runs after the UploadSuccess handlers return, since FireUploadSuccess calls them
                // synchronously.
                System.IO.File.Delete(uploadTask.ZipFilePath);


                // The flag is read at deletion time, so the original zip is removed only if client
                // recognition is on when the upload succeeds and the original has a server path.
                if (FENVIVIA.CardRecognizer.Model.ClientRecognize.GlobalParams.IsClientRecognize
                    && !string.IsNullOrEmpty(uploadTask.OriServerZipPath))
                    System.IO.File.Delete(uploadTask.OriZipFilePath);
                       
            }
        }

        public void Reset()
        {
            total = 0;
        }

        public void ReduceOne()
        {
            total -= 2; //因为每个任务33张图片，显示上传进度的时候，多余的2张丢弃。
        }

        void IStep.Restart()
        {
            //no use
        }

        void IStep.Destroy()
        {
            Reset();
        }
    }
}
