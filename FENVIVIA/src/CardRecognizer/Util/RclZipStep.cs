/*
 * Collects card image paths and, on a one-second timer, takes them off the queue in A/B pairs.
 * Each pair is packed into a zip archive with a .lst list of its images beside it and handed to
 * the step linked by ConnectTo as an RclUploadTask. Add, Reset and the take step share the cache
 * queue under a lock on that queue, and each tick copies the backlog and the running total into
 * UploadFileStatus. HasUnUploadImage must run before ContinueLastTimeUpload, because it fills
 * remainZips with archives left over from an earlier run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Timers;
using System.IO;
using System.Threading;
using System.Net.Http;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.Common.Util;
using FENVIVIA.CardRecognizer.UI;
using NLog;
using ICSharpCode.SharpZipLib.Zip;

namespace FENVIVIA.CardRecognizer.Util
{
    public class RclZipStep : IStep
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Images per archive, which is one A/B pair, and also the backlog size that starts zipping
        /// without waiting.
        /// </summary>
        private const int max_img_in_zip = 2;
        /// <summary>
        /// Once this many milliseconds pass after the last Add, a backlog smaller than
        /// max_img_in_zip is zipped anyway.
        /// </summary>
        private const int timeout_ms = 5000;

        /// <summary>
        /// Environment.TickCount at the most recent Add; the zip loop subtracts it from the current
        /// tick to measure how long the queue has been idle.
        /// </summary>
        int addTimeMS;
        /// <summary>
        /// Counts images added since the last Reset and is not lowered when images are taken, so it
        /// reports total input rather than backlog.
        /// </summary>
        int total;
        Queue<string> cache;
        System.Timers.Timer timer;
        IStep nextStep;//连接下一个步骤
        /// <summary>
        /// Filled by HasUnUploadImageInDisk and read by ContinueLastTimeUpload; the deferred query
        /// scans the directory again each time it is enumerated.
        /// </summary>
        IEnumerable<string> remainZips;

        public RclZipStep(UploadFileStatus uploadFileStatus)
        {
            cache = new Queue<string>();

            timer = new System.Timers.Timer();
            // Each tick publishes the counts and then zips; the restart in finally keeps the timer
            // going even if zipping throws.
            timer.Elapsed += new ElapsedEventHandler((sender, eventArgs) =>
            {
                try
                {
                    UpdateStatus(uploadFileStatus);
                    DoZipAndConnectToNextStep();
                }
                finally
                {
                    timer.Start();
                }
            });
            timer.Interval = TimeSpan.FromSeconds(1).TotalMilliseconds;
            // With AutoReset off, the timer fires once per Start, so the next tick begins a second
            // after the handler ends and ticks never overlap.
            timer.AutoReset = false;
            timer.Enabled = true;
        }

        private void UpdateStatus(UploadFileStatus uploadFileStatus)
        {
            // These are plain writes to the shared status object, taken outside the cache lock.
            uploadFileStatus.BeforeZipCount = cache.Count;
            uploadFileStatus.BeforeZipTotal = total;
        }

        //连接下一个步骤
        void IStep.ConnectTo(IStep nextStep)
        {
            this.nextStep = nextStep;
        }

        private void DoZipAndConnectToNextStep()
        {
            // With no next step linked, images stay queued and nothing is taken.
            if (nextStep == null)
                return;

            // Zips when two or more images wait, or when any wait and 5000 ms have passed since
            // the last Add; a lone image after the timeout still yields null below, so it waits
            // for its partner.
            while (cache.Count >= max_img_in_zip || cache.Count > 0 && Environment.TickCount - addTimeMS >= timeout_ms)
            {
                List<string> filesToZip;
                lock (cache)
                    filesToZip = CheckImageAndTake();

                // An empty list means every pair taken was mismatched; those images were already
                // dequeued and are dropped.
                if (filesToZip == null || filesToZip.Count == 0)
                    break;

                var zipPath = Zip(filesToZip);
                if (zipPath == null)
                {
                    // The break stops this tick after a failed zip, so the same images are not
                    // retried in a tight loop.
                    ZipStep.PutBack(cache, filesToZip);
                    break;
                }
                logger.Info($"***************缓存中积压图片数大于{max_img_in_zip}张,打包zip文件路径:{zipPath}");

                // The count passed is the number of images inside the archive.
                var task = new RclUploadTask(zipPath, filesToZip.Count());
                nextStep.Add(task);
            }
        }

        void IStep.Add(object obj)
        {
            // The queue is locked here because the timer thread dequeues from it.
            lock (cache)
            {
                // The object is queued as a path string; stamping addTimeMS restarts the idle
                // timeout.
                cache.Enqueue(obj as string);
                addTimeMS = Environment.TickCount;
                total++;
            }
        }

        public void Reset()
        {
            // Clears the backlog and the total, but leaves addTimeMS unchanged.
            lock (cache)
            {
                cache.Clear();
                total = 0;
            }
        }

        void IStep.Restart()
        {

        }

        void IStep.Destroy()
        {
            // Empties the queue before stopping and disposing the timer.
            Reset();
            timer.Enabled = false;
            timer.Dispose();
        }

        //提取
        List<string> CheckImageAndTake()
        {
            // Callers hold the lock on cache, since this dequeues.
            if (cache.Count == 0)
                return null;

            //先去掉没有的B
            while (cache.Count > 0 && isCardB(cache.Peek()))
            {
                // A B page at the head has no A page queued before it, so it can never pair and is
                // discarded.
                cache.Dequeue();
            }

            // A single remaining image can't make a pair, so it stays queued.
            if (cache.Count <= 1)
                return null;

            //从缓存中取出zip文件
            var takeCount = max_img_in_zip;
            // Caps the take at the queue length and rounds it down to an even number; for example,
            // 5 queued gives a take of 2.
            if (cache.Count < max_img_in_zip)
                takeCount = cache.Count;
            if (takeCount % 2 == 1)
                takeCount--;

            var imagesToZip = new List<string>();
            var remain = takeCount;
            while (remain > 0)
            {
                // Pages are paired by position, not searched for; a mismatched pair is logged and
                // both pages are discarded.
                var pageA = cache.Dequeue();
                var pageB = cache.Dequeue();
                remain -= 2;
                // For example, "0001A.png" and "0001B.png" both reduce to "0001" and match, while
                // "0001A.png" with "0002B.png" does not.
                if (isCardA(pageA) && isCardB(pageB) && isCardAMatchCardB(pageA, pageB))
                {
                    imagesToZip.Add(pageA);
                    imagesToZip.Add(pageB);

                    logger.Info("Good Image for zip, A=[{0}]", pageA);
                    logger.Info("Good Image for zip, B=[{0}]", pageB);
                }
                else
                {
                    logger.Info("Wrong Image for zip, A=[{0}]", pageA);
                    logger.Info("Wrong Image for zip, B=[{0}]", pageB);
                }
            }

            return imagesToZip;

        }

        private bool isCardAMatchCardB(string cardA, string cardB)
        {
                return cardA.Replace("A.png", "").Equals(cardB.Replace("B.png", ""));
        }
        private bool isCardA(string path)
        {
            return path.EndsWith("A.png");
        }
        private bool isCardB(string path)
        {
            return path.EndsWith("B.png");
        }

        //打包
        string Zip(List<string> filenames)
        {
            if (filenames.Count == 0)
                return null;

            // The archive folder sits beside the image folder, with "_zip" appended to the folder
            // name.
            var folder = Path.GetDirectoryName(filenames[0]) + "_zip";
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            // The archive and its list are named after the first image, for example 0001A.zip and
            // 0001A.lst; File.Create overwrites an older archive of the same name.
            var zipFileName = Path.Combine(folder, Path.GetFileNameWithoutExtension(filenames[0]) + @".zip");
            var lstFileName = Path.Combine(folder, Path.GetFileNameWithoutExtension(filenames[0]) + @".lst");

            try
            {
                using (ZipOutputStream s = new ZipOutputStream(File.Create(zipFileName)))
                {
                    s.SetLevel(9); // 0 - store only to 9 - means best compression
                    // Each image is copied in 4 KB chunks; the final Read returns 0, writes
                    // nothing and ends the loop.
                    byte[] buffer = new byte[4096];
                    foreach(var filename in filenames)
                    {
                        var entry = new ZipEntry(Path.GetFileName(filename));
                        entry.DateTime = DateTime.Now;

                        s.PutNextEntry(entry);

                        using (FileStream fs = File.OpenRead(filename))
                        {
                            int sourceBytes;
                            do
                            {
                                sourceBytes = fs.Read(buffer, 0, buffer.Length);
                                s.Write(buffer, 0, sourceBytes);
                            } while (sourceBytes > 0);
                        }
                    }

                    s.Finish();
                    s.Close();
                }

                logger.Info("Create ZIP, file=[{0}]", zipFileName);
                // The .lst file is written only after the archive has closed, one image path per
                // line; disk recovery counts only zips that have one.
                File.WriteAllLines(lstFileName, filenames);
            }
            catch (Exception ex)
            {
                // On any failure a partly written .zip may remain without a .lst, and the null
                // return makes the caller put the images back.
                Console.WriteLine("Exception during processing {0}", ex);
                return null;
            }

            return zipFileName;
        }

        public void ReduceOne()
        {
        }

        //检查当前计算机中是否有积压待上传的文件
        public int HasUnUploadImage(string key,string imgDir)
        {
            // Gives 0 when no saved config exists or its key differs; otherwise it counts
            // leftovers under the saved ImgDir.
            StuCardUploadConfig config = JsonConfig.Load<StuCardUploadConfig>();
            if (null == config)
            {
                return 0;
            }

            if(!config.Key.Equals(key))
            {
                return 0;
            }
            return HasUnUploadImageInDisk(config.ImgDir, config.ImgDir + "_zip");
        }

        private int HasUnUploadImageInDisk(string imgDir, string zipDir)
        {
            if (!Directory.Exists(imgDir))
                return 0;

            var lstAllPages = new List<string>();
            if (Directory.Exists(zipDir))
            {
                remainZips = Directory.EnumerateFiles(zipDir, "*.zip").Where(z => File.Exists(Path.ChangeExtension(z, ".lst")));
                foreach(var remainZip in remainZips)
                {
                    var lst = remainZip.Replace(".zip", ".lst");
                    // Leftover zips without a .lst beside them are skipped.
                    lstAllPages.AddRange(File.ReadAllLines(lst));
                }
            }
            else
            {
                // An empty list makes ContinueLastTimeUpload do nothing.
                remainZips = new List<string>();
            }

            // Returns images, not archives; for example, two leftover zips of two images each give
            // 4.
            return lstAllPages.Count();
        }

        public void ContinueLastTimeUpload()
        {
            // Re-queues each leftover archive to the next step, with its .lst line count as the
            // image count.
            foreach (var zipName in remainZips)
            {
                var lst = Path.Combine(Path.GetDirectoryName(zipName), Path.GetFileNameWithoutExtension(zipName) + ".lst");
                string[] files = File.ReadAllLines(lst);
                var task = new RclUploadTask(zipName, files.Count());
                nextStep.Add(task);
            }
        }

    }
}
