/*
 * Queues ZyUploadTask objects in FIFO order between the zip step and the uploading step. Add and
 * Take lock the queue. Take returns null when the queue is empty instead of waiting. ConnectTo
 * starts a background loop that passes one task at a time to the next step and sleeps a second
 * whenever the queue is empty. A separate loop started in the constructor writes the queue length
 * to WaitingUploadCount once a second.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace FENVIVIA.CardRecognizer.Util
{
    public class ZyWaitingUploadStep : IStep
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private Queue<ZyUploadTask> cache;
        /// <summary>
        /// Destroy clears this, and the forwarding loop then ends after its current pass.
        /// </summary>
        bool continueLoop = true;
        public ZyWaitingUploadStep(UploadFileStatus uploadFileStatus)
        {
            cache = new Queue<ZyUploadTask>();
            // This loop has no exit condition and runs for the life of the process.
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
            // The loop starts when ConnectTo is called, so tasks added earlier wait in the queue
            // until then.
            Task.Run(() =>
            {
                while (continueLoop)
                {
                    ZyUploadTask zipFilePath = Take();
                    if (zipFilePath == null)
                    {
                        Thread.Sleep(1000);
                    }
                    else
                    {
                        logger.Info("***************" + "WaitingUploadStep" + zipFilePath.ZipFilePath);
                        // Tasks are handed on one at a time, so a slow Add in the next step holds
                        // back everything behind it.
                        nextStep.Add(zipFilePath);
                    }
                }
            });
        }

        void IStep.Add(Object obj)
        {
            var zipFilePath = obj as ZyUploadTask;
            // Add, Take and Reset share this lock, because the forwarding loop dequeues on another
            // thread.
            lock (cache)
            {
                cache.Enqueue(zipFilePath);
            }
        }

        public void Reset()
        {
            lock (cache)
            {
                cache.Clear();
            }
        }

        void IStep.Restart()
        {
        }

        void IStep.Destroy()
        {
            Reset();
            continueLoop = false;
        }

        public ZyUploadTask Take()
        {
            // Returning null rather than blocking lets the caller sleep and check the loop flag
            // again.
            lock (cache)
            {
                if (cache.Count > 0)
                {
                    return cache.Dequeue();
                }
                return null;
            }
        }

        public void ReduceOne()
        {
        }


    }
}
