/*
 * Uploads one zip archive through ServerProxy and records its status, upload speed and the
 * server-side path. Start runs the attempts on the thread pool with up to three tries, while
 * ClientStart runs on the caller's thread with up to ten and may also upload the original-image
 * archive. Status moves from Queuing to Start, or to Retry on a re-run, then to Uploading during
 * progress callbacks, and ends as Success or Fault. Cancel signals the token source shared by
 * every attempt, and a cancellation ends the attempts as Fault.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using NLog;
using File = System.IO.File;

namespace FENVIVIA.CardRecognizer.Util
{
    public class UploadTask
    {

        private string zipFilePath;
        /// <summary>
        /// Tick count taken when the current attempt began; ProcessCallBack measures speed from it.
        /// </summary>
        private int startMS;
        private int fileCount;
        /// <summary>
        /// One source per task is passed to every UploadFile call, so after Cancel all later
        /// attempts and both archives are cancelled as well.
        /// </summary>
        private System.Threading.CancellationTokenSource cts;
        private UploadTaskStatus status;
        /// <summary>
        /// Bytes per millisecond for the current attempt.
        /// </summary>
        private long speed;
        /// <summary>
        /// Set only when an upload returns a non-empty server path.
        /// </summary>
        private string serverZipPath;
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public String RecognizeJson { get; set; }
        public RecognizeRecord RecognizeRecord { get; set; }
        public string OriZipFilePath { get; set; }
        public string OriServerZipPath { get; set; }

        public string ServerZipPath
        {
            get { return serverZipPath; }
        }

        public UploadTaskStatus Status
        {
            get { return status; }
        }

        public long Speed
        {
            get { return speed; }
        }

        public string ZipFilePath
        {
            get { return zipFilePath; }
        }

        //zip包中图片的个数
        public int FileCount
        {
            get { return fileCount; }
        }

        public string TaskId { get; set; }

        public UploadTask(string zipFilePath, int fileCount)
        {
            // A new GUID for each task, sent to the server with each upload.
            this.TaskId = System.Guid.NewGuid().ToString();
            this.zipFilePath = zipFilePath;
            this.status = UploadTaskStatus.Queuing;
            this.fileCount = fileCount;
            this.cts = new System.Threading.CancellationTokenSource();
        }

        //开始上传zip文件
        public System.Threading.Tasks.Task<UploadTask> Start(ServerProxy serverProxy)
        {
            logger.Info("******TaskId: " + TaskId + "  Start!!!");
            // The Task's result is this same instance, so callers read Status and ServerZipPath
            // after it completes.
            return Task.Run(() => Run(serverProxy));
        }

        public UploadTask ClientStart(ServerProxy serverProxy)
        {
            return ClientRun(serverProxy);
        }

        private UploadTask Run(ServerProxy serverProxy)
        {
            // Running a task that already ran reports Retry from the start rather than Start.
            if (status == UploadTaskStatus.Queuing)
                status = UploadTaskStatus.Start;
            else
                status = UploadTaskStatus.Retry;

            for (int i = 0; i < 3; i++)
            {
                startMS = Environment.TickCount;
                try
                {
                    // A null or empty returned path counts as a failed attempt and the loop tries
                    // again.
                    string filePath = serverProxy.UploadFile(TaskId,ZipFilePath, ProcessCallBack, cts);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        serverZipPath = filePath;
                        status = UploadTaskStatus.Success;
                        break;
                    }
                    else
                    {
                        status = UploadTaskStatus.Retry;
                    }
                }
                catch (System.Exception exception)
                {
                    // Cancellation is detected by the type name in the exception text, which
                    // includes inner exceptions, and it ends the retries at once.
                    if (exception.ToString().Contains("System.Threading.Tasks.TaskCanceledException"))
                    {
                        status = UploadTaskStatus.Fault;
                        break;
                    }
                    else
                    {
                        status = UploadTaskStatus.Retry;
                    }
                }
            }

            //设置任务状态
            if (status != UploadTaskStatus.Success)
            {
                // For example, three failed attempts leave Retry, which becomes Fault here.
                status = UploadTaskStatus.Fault;
            }
            return this;
        }

        private UploadTask ClientRun(ServerProxy serverProxy)
        {
            if (status == UploadTaskStatus.Queuing)
                status = UploadTaskStatus.Start;
            else
                status = UploadTaskStatus.Retry;

            // Ten attempts instead of three, with the same rules for success and cancellation.
            for (int i = 0; i < 10; i++)
            {
                startMS = Environment.TickCount;
                try
                {
                    string filePath = serverProxy.UploadFile(TaskId, ZipFilePath, ProcessCallBack, cts);
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        // The original-image archive, when it could be built, is uploaded only after
                        // the main one succeeds. Its path is stored as returned, even if empty, and
                        // it does not affect Success.
                        if (GlobalParams.IsClientRecognize && OriZipFilePath != null)
                        {
                            // startMS is not reset for this second upload, so speed reported
                            // during it is measured from the start of the main attempt.
                            OriServerZipPath =
                                serverProxy.UploadFile(TaskId, OriZipFilePath, ProcessCallBack, cts);
                        }

                        serverZipPath = filePath;
                        status = UploadTaskStatus.Success;
                        break;
                    }
                    else
                    {
                        status = UploadTaskStatus.Retry;
                    }
                }
                catch (System.Exception exception)
                {
                    if (exception.ToString().Contains("System.Threading.Tasks.TaskCanceledException"))
                    {
                        status = UploadTaskStatus.Fault;
                        break;
                    }
                    else
                    {
                        status = UploadTaskStatus.Retry;
                    }
                }
            }

            //设置任务状态
            if (status != UploadTaskStatus.Success)
            {
                status = UploadTaskStatus.Fault;
            }
            return this;
        }

        public void Cancel()
        {
            cts.Cancel();
        }

        private void ProcessCallBack(long transferred, long? total)
        {
            // Each progress report overwrites Start or Retry with Uploading until the final status
            // is set.
            status = UploadTaskStatus.Uploading;

            double deta = Convert.ToDouble(Environment.TickCount - startMS);
            if (deta == 0)
            {
                this.speed = 0;
                return;
            }

            // Speed is bytes transferred divided by elapsed milliseconds; for example, 500000
            // bytes after 250 ms gives 2000. The zero check above avoids dividing by zero in the
            // first millisecond.
            this.speed = Convert.ToInt64((transferred) / deta);

        }
    }
}
