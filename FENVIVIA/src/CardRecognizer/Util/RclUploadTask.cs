/*
 * Wraps the upload of one zip. Start runs Run on a pool task, which makes up to three attempts
 * through the server proxy. The status moves from Queuing to Start, or to Retry on a rerun, then
 * to Uploading through the progress callback, and ends as Success or Fault. The returned task
 * yields this same instance, so continuations can read Status and ServerZipPath. Cancel signals
 * the shared token source, and a resulting cancellation ends the attempts at once as Fault.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FENVIVIA.CardRecognizer.Util
{
    public class RclUploadTask
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private string zipFilePath;
        private int startMS;
        private int fileCount;
        private CancellationTokenSource cts;

        private UploadTaskStatus status;
        private long speed;
        private string serverZipPath;
        public string ServerZipPath
        {
            get { return serverZipPath; }
        } //上传成功后服务器压缩包的路径
        public UploadTaskStatus Status
        {
            get { return status; }
        }
        public long Speed
        {
            get { return speed; }
        } //上传速度，单位B/ms 

        public string ZipFilePath
        {
            get { return zipFilePath; }
        }

        public int FileCount
        {
            get { return fileCount; }
        }
        public string TaskId { get; set; }
        /// <summary>
        /// Every task gets a new GUID as TaskId, which is passed to the proxy on each attempt.
        /// </summary>
        public RclUploadTask(string zipFilePath, int fileCount)
        {
            TaskId = Guid.NewGuid().ToString();
            this.zipFilePath = zipFilePath;
            this.status = UploadTaskStatus.Queuing;
            this.fileCount = fileCount;
            cts = new CancellationTokenSource();
        }

        public Task<RclUploadTask> Start(RclServerProxy serverProxy)
        {
            logger.Info("******TaskId: " + TaskId + "  Start!!!");
            return Task.Run(() => Run(serverProxy));
        }

        private RclUploadTask Run(RclServerProxy serverProxy)
        {
            // A first run moves Queuing to Start. Any later run, such as a restart after Fault, is
            // marked Retry.
            if (this.status == UploadTaskStatus.Queuing)
            {
                this.status = UploadTaskStatus.Start;
            }
            else
            {
                this.status = UploadTaskStatus.Retry;
            }

            // An attempt that returns a null or empty path, or throws a non-cancellation
            // exception, sets Retry and tries again. After the third failure the status falls
            // through to Fault below.
            for (int i = 0; i < 3; ++i)
            {
                // Reset per attempt, so Speed measures only the current attempt.
                this.startMS = Environment.TickCount;
                try
                {
                    string uploadedPath = serverProxy.UploadFile(TaskId,
                        this.zipFilePath,//上传文件的地址zip路径
                        this.ProcessCallBack, this.cts);//永恒调用回调函数
                    if (!string.IsNullOrEmpty(uploadedPath))
                    {
                        this.serverZipPath = uploadedPath;
                        this.status = UploadTaskStatus.Success;
                        break;
                    }
                    this.status = UploadTaskStatus.Retry;
                }
                catch (Exception ex)
                {
                    // Cancellation is recognised from the exception text. Exception.ToString
                    // includes inner exceptions, so a wrapped TaskCanceledException also matches,
                    // and retries stop immediately.
                    if (ex.ToString().Contains("System.Threading.Tasks.TaskCanceledException"))
                    {
                        this.status = UploadTaskStatus.Fault;
                        break;
                    }

                    this.status = UploadTaskStatus.Retry;
                    continue;
                }
            }

            if (this.status != UploadTaskStatus.Success)
            {
                this.status = UploadTaskStatus.Fault;
            }

            return this;
        }

        public void Cancel()
        {
            cts.Cancel();
        }

        //接受上传时显示进度
        private void ProcessCallBack(long transferred, long? total)
        {
            // Any progress report marks the task Uploading, replacing Start or Retry.
            this.status = UploadTaskStatus.Uploading;

            int endMS = Environment.TickCount;
            // TickCount is in milliseconds. For example, 50000 transferred after 200 ms gives a
            // speed of 250. The zero interval is handled apart because dividing by 0.0 gives
            // infinity, which Convert.ToInt64 cannot convert.
            double spendMS = Convert.ToDouble(endMS - this.startMS);
            if (spendMS == 0)
            {
                //除0
                this.speed = 0;
            }
            else
            {
                this.speed = Convert.ToInt64(transferred / spendMS);
            }
        }
    }
}
