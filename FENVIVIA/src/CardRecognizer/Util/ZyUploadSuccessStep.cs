/*
 * Last step of the homework pipeline. For each finished ZyUploadTask it adds the task's file count
 * to a running total and publishes that total in UploadSuccessTotal. It then fires the success
 * event with the task's server path and deletes the local zip. It has no successor.
 */
using System;
using System.IO;
using FENVIVIA.Common.Model;
using NLog;

namespace FENVIVIA.CardRecognizer.Util
{
    public class ZyUploadSuccessStep : IStep
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private int total;
        private UploadFileStatus uploadFileStatus;
        public ZyUploadSuccessStep(UploadFileStatus uploadFileStatus)
        {
            this.uploadFileStatus = uploadFileStatus;
        }

        void IStep.ConnectTo(IStep nextStep)
        {
            // Nothing follows this step, so wiring a successor is rejected.
            throw new NotSupportedException();
        }

        public void Add(Object obj)
        {
            var uploadTask = obj as ZyUploadTask;
            // The total counts images, not zips. For example, tasks with 10 and 4 files give 14.
            total = total + uploadTask.FileCount;
            uploadFileStatus.UploadSuccessTotal = total;
            ZipInfo[] zip = { new ZipInfo(uploadTask.ServerZipPath, uploadTask.FileCount, null, null) };
            uploadFileStatus.FireUploadSuccess(zip);
            // Only the zip is deleted and its .lst file stays behind. Resume scanning lists *.zip
            // files, so a lone .lst is not picked up again.
            File.Delete(uploadTask.ZipFilePath);
        }

        public void Reset()
        {
            // UploadSuccessTotal is not touched here; it changes on the next Add.
            total = 0;
        }

        public void ReduceOne()
        {
            // The lowered total reaches UploadSuccessTotal only when the next Add publishes it.
            total = total - 2;
        }

        void IStep.Restart()
        {
        }

        void IStep.Destroy()
        {
            Reset();
        }
    }
}
