/*
 * Collects scanned page paths and hands them on in pairs, the A side followed by the B side, on a
 * half-second timer. Each pair is resized first when the 200 dpi setting is on, and gets "_ori"
 * copies when client recognition is on outside Xphy mode. The pair then goes to the next step,
 * which must be a RecognizeStep linked through ConnectTo. Add and the timer run on different
 * threads, so every queue access that changes it takes a lock on the queue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Timers;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.CardRecognizer.Util;
using FENVIVIA.Common.Util;
using NLog;

namespace FENVIVIA.MainApp.CardUploader.UploadStep
{
    class PageDoneFirstStep : IStep
    {
        /// <summary>
        /// Paths must arrive as A then B for each sheet. With an odd count, the last path waits for
        /// its partner.
        /// </summary>
        Queue<String> cache = new Queue<String>();
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 轮询定时器
        /// </summary>
        private Timer timer;
        private IStep nextStep;

        public PageDoneFirstStep(UploadFileStatus uploadFileStatus)
        {
            timer = new Timer();
            // System.Timers.Timer raises Elapsed on thread-pool threads. A slow DoResize can
            // overlap the next tick, and the locked dequeue keeps each pair from being taken
            // twice.
            timer.Elapsed += (sender, eventArgs) =>
            {
                try
                {
                    // An unlocked quick check; DoResize checks the count again under the lock.
                    if (cache.Count > 0)
                    {
                        DoResize(uploadFileStatus);
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged at Info level and the timer keeps ticking.
                    logger.Info("第一个队列转换dpi异常: " + e.Message);
                }
            };
            timer.Interval = TimeSpan.FromSeconds(0.5).TotalMilliseconds;
            timer.AutoReset = true; //一直执行，直到调用timer.Enabled=false
            timer.Enabled = true;
        }

        void IStep.Add(Object obj)
        {
            lock (cache)
            {
                // Anything that is not a string is queued as null.
                cache.Enqueue(obj as String);
            }
        }

        /// <summary>
        /// 链接下一个步骤
        /// </summary>
        /// <param name="nextStep"></param>
        void IStep.ConnectTo(IStep nextStep)
        {
            this.nextStep = nextStep;
        }

        /// <summary>
        /// 重置该步骤
        /// </summary>
        public void Reset()
        {
            lock (cache)
            {
                cache.Clear();
            }
        }

        void IStep.Destroy()
        {
            Reset();
            // Reset alone leaves the timer running. Destroy also stops and disposes it.
            timer.Enabled = false;
            timer.Dispose();
        }
        //重新开始该步骤
        void IStep.Restart()
        {
        }

        void IStep.ReduceOne()
        {
        }

        /// <summary>
        /// dpi转换
        /// </summary>
        /// <param name="uploadFileStatus"></param>
        private void DoResize(UploadFileStatus uploadFileStatus)
        {
            String aCardPath = null;
            String bCardPath = null;
            lock (cache)
            {
                if (cache.Count == 0 || cache.Count < 2)
                {
                    return;
                }

                aCardPath = cache.Dequeue();
                bCardPath = cache.Dequeue();
            }
            // Pairs still waiting. For example, 7 paths left gives 3. Set outside the lock:
            // the setter waits for the UI thread, which may itself be waiting for the lock.
            uploadFileStatus.DpiResizeCount = cache.Count / 2;
            // A failed resize or copy is logged, and the pair is still passed on below. If no
            // RecognizeStep was connected, the cast or call throws into the timer handler's catch,
            // and this pair is lost.
            try
            {
                DpiResize(uploadFileStatus, aCardPath, bCardPath);
                // The exam number is read from the "_ori" copy; offline mode makes it at scan time.
                if (GlobalParams.IsClientRecognize && !GlobalParams.IsXphy)
                {
                    CopyOriImage(aCardPath);
                    CopyOriImage(bCardPath);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "客户端转换错误");
                logger.Error("客户端转换错误:A面=" + aCardPath);
                logger.Error("客户端转换错误:B面=" + bCardPath);
            }
            ((RecognizeStep)nextStep).BatchAdd(aCardPath, bCardPath);
        }

        /// <summary>
        /// dpi转换
        /// </summary>
        private void DpiResize(UploadFileStatus uploadFileStatus, String aCardPath, String bCardPath)
        {
            if (!GlobalParams.Is200Dpi)
            {
                return;
            }
            OpencvThresholdUtil.ResizeImg(aCardPath);
            OpencvThresholdUtil.ResizeImg(bCardPath);
            // Counts pairs, not images, and only when a resize actually ran.
            uploadFileStatus.DpiResizeTotal += 1;
        }

        private void CopyOriImage(string filePath)
        {
            using (var image = Image.FromFile(filePath))
            {
                // For example, "C:\scan\p1.jpg" is saved again as "C:\scan\p1_ori.jpg". The using
                // block releases the source file once the copy is written.
                string newFileName = Path.Combine(Path.GetDirectoryName(filePath),
                    Path.GetFileNameWithoutExtension(filePath) + "_ori" +
                    Path.GetExtension(filePath));
                image.Save(newFileName);
            }
        }
    }
}
