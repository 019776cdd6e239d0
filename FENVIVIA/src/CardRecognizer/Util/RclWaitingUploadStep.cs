/*
 * Holds Rcl upload tasks in a locked FIFO queue until the uploading step takes them. ConnectTo
 * starts a background loop that dequeues one task at a time and passes it to the next step,
 * sleeping a second when the queue is empty. That loop calls the next step's Add synchronously, so
 * it waits for each hand-off before taking another task. A separate loop started in the
 * constructor copies the queue length into the status every second.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace FENVIVIA.CardRecognizer.Util
{
    public class RclWaitingUploadStep : IStep
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private Queue<RclUploadTask> cache;
        private bool continueLoop = true;

        public RclWaitingUploadStep(UploadFileStatus uploadFileStatus)
        {
            cache = new Queue<RclUploadTask>();
            // This reporting loop has no exit condition and keeps running after Destroy. It reads
            // Count outside the lock.
            Task.Run(() =>
            {
                while (true)
                {
                    uploadFileStatus.WaitingUploadCount = cache.Count;
                    Thread.Sleep(1000);
                }
            });
        }

        void IStep.ConnectTo(IStep nextStep)
        {
            // Nothing leaves the queue until ConnectTo runs, and each call starts one more loop
            // draining it.
            Task.Run(() =>
            {
                while (continueLoop)
                {
                    var obj = Take();
                    if (obj == null)
                    {
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        logger.Info("***************WaitingUploadStep" + obj.ZipFilePath);
                        nextStep.Add(obj);
                    }
                }
            });
        }

        void IStep.Add(object obj)
        {
            var uploadTask = obj as RclUploadTask;
            lock (cache) { cache.Enqueue(uploadTask); }
        }

        public void Reset()
        {
            lock (cache) { cache.Clear(); }
        }

        void IStep.Restart()
        {
            //WaitingUploadStep无需restart
        }

        void IStep.Destroy()
        {
            Reset();
            // continueLoop is checked only at the top of each pass, so a task already taken is
            // still handed on.
            continueLoop = false;
        }

        /// <summary>
        /// Returns null instead of waiting when the queue is empty, and the loop treats that as a
        /// cue to sleep.
        /// </summary>
        public RclUploadTask Take()
        {
            lock (cache)
            {
                if (cache.Count > 0)
                {
                    return cache.Dequeue();
                }
                else
                {
                    return null;
                }
            }
        }

        public void ReduceOne()
        {
            //WaitingUploadStep的ReduceOne是不需要的
        }
    }
}
