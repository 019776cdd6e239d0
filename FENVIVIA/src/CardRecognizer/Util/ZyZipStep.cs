/*
 * Collects image paths and packs them into zip files that go to the next step as ZyUploadTask
 * objects. A one-shot timer, re-armed after each run, ticks about once a second. On each tick it
 * publishes the queue counts and zips images whenever at least 10 are queued, or whenever some are
 * queued and 5 s have passed since the last Add. Images are taken as matching A/B pairs: a leading
 * lone B is dropped, and a mismatched pair is discarded. Each zip gets a .lst file listing its
 * images, in a directory named after the image directory plus "_zip". HasUnUploadImage and
 * ContinueLastTimeUpload use those zip/.lst pairs to resume an earlier session.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using ICSharpCode.SharpZipLib.Zip;
using NLog;

namespace FENVIVIA.CardRecognizer.Util
{
    public class ZyZipStep : IStep
    {
        /// <summary>
        /// Up to 10 images per zip, which is five A/B pairs.
        /// </summary>
        const int max_img_in_zip = 10;
        /// <summary>
        /// A short batch is zipped once no new image has arrived for this many milliseconds.
        /// </summary>
        const int timeout_ms = 5000;
        private int addTimeMS;
        /// <summary>
        /// Counts every Add since the last Reset, including images later dropped. It is reported as
        /// BeforeZipTotal.
        /// </summary>
        private int total;
        private Queue<string> cache;
        private readonly object cacheLock = new object();
        private Timer timer;
        private IStep nextStep;
        /// <summary>
        /// Filled by HasUnUploadImageInDisk and read by ContinueLastTimeUpload, so that method
        /// needs a successful HasUnUploadImage call first. The query is lazy, so the directory is
        /// listed again whenever it is enumerated.
        /// </summary>
        private IEnumerable<string> remainZips; // using for resume previous uploading task
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public ZyZipStep(UploadFileStatus uploadFileStatus)
        {
            cache = new Queue<string>();
            timer = new Timer();
            // With AutoReset off, the timer is restarted only in the finally block. Ticks
            // therefore never overlap, and an exception does not stop later ticks.
            timer.Elapsed += (object sender, ElapsedEventArgs eventArgs) =>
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
            };
            timer.Interval = TimeSpan.FromSeconds(1).TotalMilliseconds;
            timer.AutoReset = false;
            timer.Enabled = true;
        }

        private void UpdateStatus(UploadFileStatus uploadFileStatus)
        {
            uploadFileStatus.BeforeZipCount = cache.Count;
            uploadFileStatus.BeforeZipTotal = total;
        }

        void IStep.ConnectTo(IStep nextStep)
        {
            this.nextStep = nextStep;
        }

        private void DoZipAndConnectToNextStep()
        {
            // Nothing is taken from the queue until a next step is connected, so images just pile
            // up before then.
            if (nextStep == null)
            {
                return;
            }
            // Example: with 12 queued, the first pass takes 10. The remaining 2 are taken only
            // once 5 s have passed since the last Add.
            while (cache.Count >= max_img_in_zip || ((cache.Count > 0) && Environment.TickCount - addTimeMS >= timeout_ms))
            {
                List<string> imgs;
                lock (cacheLock)
                {
                    // The lock covers only the dequeuing; compression below runs outside it, so
                    // Add is not blocked while a zip is written.
                    imgs = CheckImageAndTake();
                }
                // This return stops the loop when a single image is left. Without it, that image
                // would keep the loop condition true forever. Images from mismatched pairs have
                // already been removed and are not put back.
                if (imgs == null || imgs.Count == 0)
                {
                    return;
                }
                string zipFilePath = Zip(imgs);
                if (zipFilePath == null)
                {
                    // Put the images back at the head of the queue and try again on a later tick.
                    lock (cacheLock)
                    {
                        // The failed batch goes back in front of the remaining images, keeping its
                        // order for the retry on a later tick.
                        cache = new Queue<string>(imgs.Concat(cache));
                    }
                    return;
                }

                logger.Info("***************" + "缓存中积压图片数大于"+ max_img_in_zip+"张,打包zip文件路径:" + zipFilePath);
                // The file count is the number of images in the zip, so the success total counts
                // images.
                var zipTask = new ZyUploadTask(zipFilePath, imgs.Count());
                
                nextStep.Add(zipTask);

            }
        }

        void IStep.Add(Object obj)
        {
            lock (cacheLock)
            {
                cache.Enqueue(obj as string);
                // Every Add pushes the idle timeout back by 5 s.
                addTimeMS = Environment.TickCount;
                total++;
            }
        }

        public void Reset()
        {
            lock (cacheLock)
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
            Reset();
            timer.Enabled = false;
            timer.Dispose();
        }
        /// <summary>
        /// check image file name and find out which is A and B
        /// </summary>
        private List<string> CheckImageAndTake()
        {
            if (cache.Count == 0)
            {
                return null;
            }

            // Example: a queue that starts with "x B.png", "y A.png", "y B.png" loses "x B.png"
            // here.
            while (cache.Count > 0 && isCardB(cache.Peek()))
            {
                // skip if single B found
                cache.Dequeue();
            }
            // A single remaining image cannot form a pair, so it stays queued.
            if (cache.Count <= 1)
            {
                return null;
            }

            // Example: 10 or more queued gives 10, 7 gives 6, and 3 gives 2.
            int take = max_img_in_zip;
            if (cache.Count < max_img_in_zip)
            {
                take = cache.Count;
            }
            if (take % 2 == 1) // avoid odd
            {
                take = take - 1;
            }

            List<string> ret = new List<string>();
            // Each pass removes two images. Since take is even and no larger than the queue, the
            // dequeues never run out.
            for (int i = take; i > 0; )
            {
                var currCardFile = cache.Dequeue();
                var nextCardFile = cache.Dequeue();
                i -= 2;
                // The first image must end in A.png, the second in B.png, and both must share the
                // rest of the path. Otherwise both are dropped.
                if (isCardA(currCardFile) && isCardB(nextCardFile) && isCardAMatchCardB(currCardFile, nextCardFile))
                {
                    ret.Add(currCardFile);
                    ret.Add(nextCardFile);
                    logger.Info("Good Image for zip, A=[{0}]", currCardFile);
                    logger.Info("Good Image for zip, B=[{0}]", nextCardFile);
                }
                else
                {
                    logger.Info("Wrong Image for zip, A=[{0}]", currCardFile);
                    logger.Info("Wrong Image for zip, B=[{0}]", nextCardFile);
                }
            }
            return ret;
        }


        private bool isCardAMatchCardB(String cardA, String cardB)
        {
            // For example, ".../s01A.png" and ".../s01B.png" both reduce to ".../s01". Replace
            // removes every occurrence, not only the suffix.
            return cardA.Replace("A.png", "").Equals(cardB.Replace("B.png", ""));
        }

        private bool isCardA(String path)
        {
            return path.EndsWith("A.png");
        }

        private bool isCardB(String path)
        {
            return path.EndsWith("B.png");
        }


        /// <summary>
        /// Zip implementation
        /// </summary>
        /// <param name="filenames"></param>
        private string Zip(List<string> filenames)
        {
            if (filenames.Count == 0)
            {
                return null;
            }
            // Example: images in "C:\imgs" are zipped into "C:\imgs_zip".
            var imgDir = Path.GetDirectoryName(filenames[0]);
            var zipDir = imgDir + "_zip";
            if (!Directory.Exists(zipDir))
            {
                Directory.CreateDirectory(zipDir);
            }

            // The zip and list files are named after the first image, so a later batch with the
            // same first name overwrites them.
            var zipFilePath = Path.Combine(zipDir, Path.GetFileNameWithoutExtension(filenames[0]) + ".zip");
            var lstFilePath = Path.Combine(zipDir, Path.GetFileNameWithoutExtension(filenames[0]) + ".lst");
            try
            {
                using (ZipOutputStream s = new ZipOutputStream(File.Create(zipFilePath)))
                {

                    s.SetLevel(9); // 0 - store only to 9 - means best compression

                    byte[] buffer = new byte[4096];
                    foreach (string file in filenames)
                    {
                        var cardPng = Path.GetFileName(file);

                        ZipEntry entry = new ZipEntry(cardPng);
                        entry.DateTime = DateTime.Now;
                        s.PutNextEntry(entry);

                        using (FileStream fs = File.OpenRead(file))
                        {
                            int sourceBytes;
                            // The file is copied in 4 KB chunks until Read returns 0.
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
                logger.Info("Create ZIP, file=[{0}]", zipFilePath);

                // The list file is written only after the zip is closed. Resume scanning treats a
                // zip as complete only when its .lst exists.
                File.WriteAllLines(lstFilePath, filenames);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception during processing {0}", ex);
                // Any failure returns null, and the caller then requeues the images. A partly
                // written zip without a .lst is ignored by resume scanning.
                return null;
            }
            return zipFilePath;
        }

        public void ReduceOne()
        {
        }



        /// <summary>
        /// If there were still file not uploaded, should do last time upload task
        /// at first. So cache all file to disk for next time
        /// </summary>
        public int HasUnUploadImage(String key, String imgDir)
        {
            var config = FENVIVIA.Common.Util.JsonConfig.Load<StuCardUploadConfig>();
            // A missing config or a different key means there is no earlier session to resume. In
            // that case remainZips is not set.
            if (config == null || !config.Key.Equals(key))
            {
                return 0;
            }
            // The "_zip" suffix matches the directory Zip writes to.
            return HasUnUploadImageInDisk(config.ImgDir, config.ImgDir + "_zip");
        }

        private int HasUnUploadImageInDisk(String imgDir, String zipDir)
        {
            if (!Directory.Exists(imgDir))
            {
                // With no image directory, remainZips is left unset as well.
                return 0;
            }
            var lst = new List<string>();
            if (Directory.Exists(zipDir))
            {
                remainZips = Directory.EnumerateFiles(zipDir, "*.zip").Where(z => File.Exists(Path.ChangeExtension(z, ".lst")));
                foreach (var zip in remainZips)
                {
                    var listFile = zip.Replace(".zip", ".lst");
                    // Leftover zips without a .lst beside them are skipped.
                    lst.AddRange(File.ReadAllLines(listFile));
                }
            }
            else
            {
                // An empty list lets ContinueLastTimeUpload run with no zips.
                this.remainZips = new List<string>();
            }
            // Returns the number of image paths, not zips. For example, two lists with 10 and 4
            // lines give 14.
            return lst.Count();
        }

        public void ContinueLastTimeUpload()
        {
            // This needs nextStep to be connected and remainZips set by HasUnUploadImage.
            foreach (var zip in remainZips)
            {
                var list = Path.Combine(Path.GetDirectoryName(zip), Path.GetFileNameWithoutExtension(zip) + ".lst");
                var lines = File.ReadAllLines(list);
                // The file count comes from the list, matching what a freshly made zip would
                // report.
                var zipTask = new ZyUploadTask(zip, lines.Count());
                nextStep.Add(zipTask);
            }
        }
    }
}
