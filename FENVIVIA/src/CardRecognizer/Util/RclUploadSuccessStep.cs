/*
 * Last stage of the Rcl upload chain. Each uploaded task it receives adds its file count to a
 * running total, which is published to the shared status. It then raises the upload-success event
 * and deletes the local zip. It has no next step, and Reset or Destroy set the total back to zero.
 */
using System;

namespace FENVIVIA.CardRecognizer.Util
{
    public class RclUploadSuccessStep : IStep
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Files uploaded since the last Reset. ReduceOne lowers it without publishing, so the
        /// status shows the change only at the next Add.
        /// </summary>
        private int total;
        private UploadFileStatus uploadFileStatus;

        public RclUploadSuccessStep(UploadFileStatus uploadFileStatus)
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
            var uploadTask = obj as RclUploadTask;
            // A non-RclUploadTask argument becomes null through the cast, and this dereference
            // then throws.
            total += uploadTask.FileCount;
            uploadFileStatus.UploadSuccessTotal = total;
            // The Rcl path has no recognition record or original server path, so both are passed
            // as null.
            var zipInfo = new ZipInfo[]{new ZipInfo(uploadTask.ServerZipPath, uploadTask.FileCount, null,null)};
            // Handlers run synchronously, so the local zip is deleted only after every subscriber
            // has returned.
            uploadFileStatus.FireUploadSuccess(zipInfo);
            {
                System.IO.File.Delete(uploadTask.ZipFilePath);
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
