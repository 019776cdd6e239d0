/*
 * Queues upload tasks in FIFO order behind a lock. A background loop started by ConnectTo feeds
 * them to the next step, polling every 500 ms while the queue is empty. Each hand-off calls the
 * next step's Add synchronously, so the loop waits for it before taking another task. A loop
 * started in the constructor never ends and copies the queue length into the status twice a
 * second.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;

namespace FENVIVIA.CardRecognizer.Util
{
    public class WaitingUploadStep : IStep
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private Queue<UploadTask> cache;
        /// <summary>
        /// Read by the hand-off loop without a lock. Destroy sets it to false, which ends the loop
        /// after its current pass.
        /// </summary>
        private bool continueLoop = true;

        public WaitingUploadStep(UploadFileStatus uploadFileStatus)
        {
            cache = new Queue<UploadTask>();
            Task.Run(() =>
            {
                while (true)
                {
                    uploadFileStatus.WaitingUploadCount = cache.Count;
                    Thread.Sleep(500);
                }
            });
        }

        void IStep.ConnectTo(IStep nextStep)
        {
            Task.Run(() =>
            {
                while (continueLoop)
                {
                    var obj = Take();
                    if (obj == null)
                    {
                        Thread.Sleep(500);
                    }
                    else
                    {
                        logger.Info("***************WaitingUploadStep" + obj.ZipFilePath);
                        // Only one task is taken at a time, so the loop moves at the pace of the
                        // next step's Add.
                        nextStep.Add(obj);
                    }
                }
            });
        }

        void IStep.Add(object obj)
        {
            // A non-UploadTask argument is enqueued as null. The loop then treats it like an empty
            // queue and sleeps, so it is skipped.
            var uploadTask = obj as UploadTask;
            lock (cache) cache.Enqueue(uploadTask);
        }

        public void Reset()
        {
            lock (cache) cache.Clear();
        }

        void IStep.Restart()
        {
            //WaitingUploadStep无需restart
        }

        void IStep.Destroy()
        {
            Reset();
            continueLoop = false;
        }

        public UploadTask Take()
        {
            // The lock covers the whole if/else, so the Count check and the Dequeue happen
            // together.
            lock (cache)
            if (cache.Count > 0)
            {
                return cache.Dequeue();
            }
            else
            {
                return null;
            }
        }

        public void ReduceOne()
        {
            //WaitingUploadStep的ReduceOne是不需要的
        }
    }
}
