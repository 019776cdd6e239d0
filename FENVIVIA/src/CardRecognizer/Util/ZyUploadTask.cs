/*
 * Represents one upload of a zip file. The constructor gives it a fresh GUID TaskId and puts it in
 * the Queuing state. Start runs the upload on the thread pool and returns the task itself, so a
 * continuation can read the result. The result is Status, plus ServerZipPath when Status is
 * Success. Each run makes up to three UploadFile attempts: cancellation stops at once with Fault,
 * and any result other than Success ends as Fault. Start can be called again on a faulted task,
 * and the progress callback updates Speed while bytes move.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace FENVIVIA.CardRecognizer.Util
{
    public class ZyUploadTask
    {
        public string ServerZipPath
        {
            get { return serverZipPath; }
        }
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private string zipFilePath;
        /// <summary>
        /// TickCount taken at the start of the current attempt; Speed is measured from this point.
        /// </summary>
        private int startMS;
        private int fileCount;
        /// <summary>
        /// This one source is used for every attempt and every restart. A cancelled
        /// CancellationTokenSource cannot be reset, so Cancel affects all later Start calls too.
        /// </summary>
        private CancellationTokenSource cts;
        private UploadTaskStatus status;
        private long speed;
        /// <summary>
        /// Set only when an attempt returns a non-empty server path.
        /// </summary>
        private string serverZipPath;

        public UploadTaskStatus Status { get { return status; } }
        public long Speed { get { return speed; } }
        public string ZipFilePath { get { return zipFilePath; } }
        public int FileCount { get { return fileCount; } }

        public string TaskId { get; set; }

        public ZyUploadTask(string zipFilePath, int fileCount)
        {
            TaskId = Guid.NewGuid().ToString();
            this.zipFilePath = zipFilePath;
            this.status = UploadTaskStatus.Queuing;
            this.fileCount = fileCount;
            this.cts = new CancellationTokenSource();
        }

        public Task<ZyUploadTask> Start(ZyServerProxy serverProxy)
        {
            logger.Info("******TaskId: "+ this.TaskId + "  Start!!!");
            return Task.Run(() => Run(serverProxy));
        }

        private ZyUploadTask Run(ZyServerProxy serverProxy)
        {
            // Only the first run starts from Queuing; a rerun after Fault is marked Retry.
            if (status == UploadTaskStatus.Queuing)
            {
                status = UploadTaskStatus.Start;
            }
            else
            {
                status = UploadTaskStatus.Retry;
            }
            // Up to three attempts. An empty return or a non-cancellation exception leads to
            // another try.
            for (int i = 0; i < 3; i++)
            {

                // The clock restarts on each attempt, so Speed reflects only the current attempt.
                startMS = Environment.TickCount;

                try
                {
                    string zipServerPath = serverProxy.UploadFile(this.TaskId, zipFilePath, ProcessCallBack , cts);
                    if (!string.IsNullOrEmpty(zipServerPath))
                    {
                        this.serverZipPath = zipServerPath;
                        status = UploadTaskStatus.Success;
                        break;
                    }
                    else
                    {
                        status = UploadTaskStatus.Retry;
                    }
                }
                catch (Exception e)
                {
                    // Exception.ToString includes inner exceptions, so a cancellation wrapped
                    // inside another exception is also caught here and ends the retries.
                    if (e.ToString().Contains("System.Threading.Tasks.TaskCanceledException"))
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
            if (status != UploadTaskStatus.Success)
            {
                // After three failed attempts, Retry is turned into Fault, which is the state
                // ZyUploadingStep looks for when it restarts tasks.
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
            // Any progress report moves the task out of Fault. This keeps ZyUploadingStep from
            // treating it as failed while bytes are moving.
            status = UploadTaskStatus.Uploading;
            int currentMS = Environment.TickCount;
            double diffMS = Convert.ToDouble(currentMS - startMS);
            if (diffMS == 0)
            {
                this.speed = 0;
                return;
            }
            // The rate is transferred units per millisecond, rounded to a whole number. For
            // example, 50000 after 250 ms gives 200.
            this.speed = Convert.ToInt64(transferred / diffMS);
        }

    }
}
