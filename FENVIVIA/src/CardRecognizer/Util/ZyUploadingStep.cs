/*
 * Holds the ZyUploadTask objects that are being uploaded, in a BlockingDictionary created with
 * capacity 2. Add stores a task and starts it. When a task finishes with Success, it is passed to
 * the next step, removed from the cache, and Restart relaunches any faulted siblings. A failed
 * task stays in the cache as Fault. A one-second timer publishes the count, the error flag and the
 * summed speed to UploadFileStatus. It calls Restart when every cached task is Fault, so failed
 * uploads are retried for as long as the step lives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using NLog;

namespace FENVIVIA.CardRecognizer.Util
{
    public class ZyUploadingStep : IStep
    {
        /// <summary>
        /// This is the capacity passed to the cache, so at most two tasks are kept in it.
        /// </summary>
        private const int maxSize = 2;
        private ZyServerProxy serverProxy;
        private BlockingDictionary<ZyUploadTask> cache;
        private Timer timer;
        private IStep nextStep;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public ZyUploadingStep(UploadFileStatus uploadFileStatus, ZyServerProxy serverProxy)
        {
            cache = new BlockingDictionary<ZyUploadTask>(maxSize);
            this.serverProxy = serverProxy;
            timer = new Timer();
            // AutoReset keeps its default, so this fires every second until Destroy disables it.
            timer.Elapsed += (object sender, ElapsedEventArgs eventArgs) =>
            {
                SumUploadSpeed(uploadFileStatus);
                RestartUploadWhenAllTaskFault();
            };
            timer.Interval = TimeSpan.FromSeconds(1).TotalMilliseconds;
            timer.Enabled = true;
        }

        private void RestartUploadWhenAllTaskFault()
        {
            // The Count check is needed because All on an empty cache is true, which would
            // otherwise restart with nothing to do.
            var success = cache.Count > 0 && cache.All((uploadTask =>
                        uploadTask.Status == UploadTaskStatus.Fault));
            if (success)
            {
                Restart();
            }
        }

        private void SumUploadSpeed(UploadFileStatus uploadFileStatus)
        {
            uploadFileStatus.UploadingCount = cache.Count;
            // The error flag is set only when at least one task exists and all of them are Fault.
            uploadFileStatus.Error = cache.Count == 0 ? false : cache.All(obj => obj.Status == UploadTaskStatus.Fault);
            if (cache.Count == 0)
            {
                Console.WriteLine(">>>>>>cache.count=0");
                uploadFileStatus.Speed = 0;
            }
            else if (uploadFileStatus.Error)
            {
                Console.WriteLine(">>>>>>all task error");
                uploadFileStatus.Speed = 0;
            }
            else
            {
                var arrayCount = cache.Select(obj => obj.Speed);
                Console.WriteLine(">>>>>>>>arrayCount=" + arrayCount.Count());
                // The speed is the sum over cached tasks; for example, tasks at 120 and 80 report
                // 200. Faulted tasks add their last measured speed.
                uploadFileStatus.Speed = arrayCount.Sum();
            }
        }

        void IStep.ConnectTo(IStep nextStep)
        {
            this.nextStep = nextStep;
        }

        void IStep.Add(Object obj)
        {
            var uploadTask = obj as ZyUploadTask;
            // The task is in the cache before it starts, so the timer and Restart can see it at
            // once.
            cache.AddWithBlock(uploadTask);
            logger.Info("***************" + "UploadingStep中task直接上传" + "<zipPath>" + uploadTask.ZipFilePath);
            // Run catches its own upload exceptions and returns the same ZyUploadTask, which the
            // continuation reads back through Result.
            uploadTask.Start(serverProxy).ContinueWith(task => OnUploadTaskComplete(task.Result));
        }

        private void OnUploadTaskComplete(ZyUploadTask uploadTask)
        {
            // A non-success task is left in the cache as Fault, to be retried by a later success
            // or by the timer.
            if (uploadTask.Status == UploadTaskStatus.Success)
            {
                ConnectToNextStep(uploadTask);
                // After a success, any faulted sibling is relaunched right away instead of waiting
                // for all of them to fail.
                Restart();

            }
        }

        private void ConnectToNextStep(ZyUploadTask uploadTask)
        {
            if (nextStep != null)
            {
                nextStep.Add(uploadTask);
                // Removal happens only after the next step has the task; with no next step, the
                // successful task stays cached.
                cache.Remove(uploadTask);
            }
        }

        public void Reset()
        {
            foreach (var item in cache)
            {
                // Running uploads are cancelled before the cache is emptied.
                item.Cancel();
            }
            cache.Clear();
        }

        public void Destroy()
        {
            Reset();
            timer.Enabled = false;
            timer.Dispose();
        }

        public void Restart()
        {
            foreach (var uploadTask in cache)
            {
                // Tasks that are still running or already succeeded are skipped; only Fault tasks
                // start another run of up to three attempts.
                if (uploadTask.Status == UploadTaskStatus.Fault)
                {
                    uploadTask.Start(serverProxy).ContinueWith(task => OnUploadTaskComplete(task.Result));
                }

            }
        }

        public void ReduceOne()
        {
        }
    }
}
