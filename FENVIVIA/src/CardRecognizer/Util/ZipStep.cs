/*
 * Queues card image paths and zips them for upload, in one of two modes chosen by
 * GlobalParams.IsClientRecognize. In the first mode a one-second timer packs .tif pages in batches
 * of up to 20. In client-recognize mode a 200 ms timer packs .png pairs and adds an archive of the
 * original images and a recognize record to each UploadTask. Both timers work only while
 * GlobalParams.StartGoOnZip is set, and each built task goes to the step linked by ConnectTo. The
 * cache queue, guarded by a lock on itself, is shared by Add, BatchAdd, Reset and the take step,
 * and AddedItemSet remembers every path added since the last Reset.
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
    public class ZipStep : IStep
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Batch size outside client-recognize mode, and the backlog that starts zipping without
        /// waiting.
        /// </summary>
        private const int max_img_in_zip = 20;
        /// <summary>
        /// Batch size in client-recognize mode: one A/B pair.
        /// </summary>
        private const int client_max_img_in_zip = 2;
        /// <summary>
        /// Idle milliseconds after the last Add before a backlog below the batch size is zipped
        /// anyway.
        /// </summary>
        private const int timeout_ms = 5000;
        int addTimeMS;
        int total;
        Queue<string> cache;
        System.Timers.Timer timer;
        /// <summary>
        /// Drives client-recognize mode at a faster interval than timer.
        /// </summary>
        System.Timers.Timer clientTimer;
        IStep nextStep;//连接下一个步骤
        IEnumerable<string> remainZips;
        private CardUploaderForm form;
        /// <summary>
        /// Paths are kept here after they leave the queue, until Reset clears them.
        /// </summary>
        private HashSet<string> AddedItemSet; 

        public ZipStep(UploadFileStatus uploadFileStatus,CardUploaderForm form)
        {
            this.form = form;
            AddedItemSet = new HashSet<string>();
            cache = new Queue<string>();
            timer = new System.Timers.Timer();
            timer.Elapsed += new ElapsedEventHandler((sender,eventArgs) =>
            {
                try
                {
                    // The two timers test opposite values of IsClientRecognize, so only one of
                    // them zips on a given tick, while both keep ticking.
                    if (!GlobalParams.IsClientRecognize && GlobalParams.StartGoOnZip)
                    {
                        UpdateStatus(uploadFileStatus);
                        DoZipAndConnectToNextStep();
                    }
                    
                }
                catch (Exception ex)
                {
                    logger.Error(ex ,"**********打zip包的线程出现异常**********");
                }
                finally
                {
                    // The restart runs in finally, so an exception does not end further zipping.
                    timer.Start();
                }
            });
            timer.Interval = TimeSpan.FromSeconds(1).TotalMilliseconds;
            timer.AutoReset = false;
            timer.Enabled = true;
            
            StartClientRecTimer(uploadFileStatus);
        }

        private void StartClientRecTimer(UploadFileStatus uploadFileStatus)
        {
            clientTimer = new System.Timers.Timer();
            clientTimer.Elapsed += new ElapsedEventHandler((sender, eventArgs) =>
            {
                try
                {
                    if (GlobalParams.IsClientRecognize && GlobalParams.StartGoOnZip)
                    {
                        UpdateStatus(uploadFileStatus);
                        ClientDoZipAndConnectToNextStep();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex ,"**********打zip包的线程出现异常**********");
                }
                finally
                {
                    clientTimer.Start();
                }
            });
            // Every 200 ms, so single pairs go out quickly.
            clientTimer.Interval = TimeSpan.FromSeconds(0.2).TotalMilliseconds;
            clientTimer.AutoReset = false;
            clientTimer.Enabled = true;
        }
        private void UpdateStatus(UploadFileStatus uploadFileStatus)
        {
            uploadFileStatus.BeforeZipCount = cache.Count;
            uploadFileStatus.BeforeZipTotal = total;
        }

        //连接下一个步骤
        void IStep.ConnectTo(IStep nextStep)
        {
            this.nextStep = nextStep;
        }

        /// <summary>
        /// Server-mode loop; for example, 25 queued gives a batch of 20, and the 5 left wait for
        /// the timeout, then go as 4 with 1 left behind.
        /// </summary>
        private void DoZipAndConnectToNextStep()
        {
            if (nextStep == null)
                return;

            var count = max_img_in_zip;
            while (cache.Count >= count || cache.Count > 0 && Environment.TickCount - addTimeMS >= timeout_ms)
            {
                List<string> filesToZip;
                lock (cache)
                    filesToZip = CheckImageAndTake();

                if (filesToZip == null || filesToZip.Count == 0)
                    break;

                var zipPath = Zip(filesToZip);
                if (zipPath == null)
                {
                    // Failed images return to the head of the queue and the tick ends, so the next
                    // tick retries them.
                    PutBack(cache, filesToZip);
                    break;
                }
                logger.Info($"***************缓存中积压图片数大于{count}张,打包zip文件路径:{zipPath}");

                var task = new UploadTask(zipPath, filesToZip.Count());
                nextStep.Add(task);
            }
        }

        private void ClientDoZipAndConnectToNextStep()
        {
            if (nextStep == null)
                return;

            // The same loop with a threshold of two images, for one pair per archive.
            while (cache.Count >= client_max_img_in_zip || cache.Count > 0 && Environment.TickCount - addTimeMS >= timeout_ms)
            {
                List<string> filesToZip;
                lock (cache)
                    filesToZip = CheckImageAndTake();

                if (filesToZip == null || filesToZip.Count == 0)
                    break;

                var zipPath = Zip(filesToZip);
                if (zipPath == null)
                {
                    PutBack(cache, filesToZip);
                    break;
                }
                //构建上报识别结果文件的参数
                var task = new UploadTask(zipPath, filesToZip.Count());
                // The flag is read again here, so if it was cleared during the loop the
                // original-image archive and the record are not added.
                if (GlobalParams.IsClientRecognize)
                {
                    // The originals are archived beside the main zip under names such as
                    // 0001A_ori.zip; if that zip fails the path is null and ClientRun skips that
                    // upload.
                    task.OriZipFilePath = Zip(getOrgZipPaths(filesToZip));
                    // The recognize record is looked up by the path of the pair's first image.
                    task.RecognizeRecord = AccessDbHelper.Instance.GetRecognizeRecord(filesToZip[0]);
                }
                nextStep.Add(task);
            }
        }

        // Puts images whose zip failed back at the head of the queue, to try again on a later tick.
        // RclZipStep uses it too, on its own queue.
        internal static void PutBack(Queue<string> cache, List<string> files)
        {
            lock (cache)
            {
                // For example, failed [a, b] with queue [c, d] becomes [a, b, c, d]; the lock can
                // be re-entered if the caller already holds it.
                var rest = cache.ToArray();
                cache.Clear();
                foreach (var file in files.Concat(rest))
                    cache.Enqueue(file);
            }
        }

        private List<string> getOrgZipPaths(List<string> imgList)
        {
            List<string> oriList = new List<string>();
            foreach (string item in imgList)
            {
                // Replace changes every ".png" in the path, turning "0001A.png" into
                // "0001A_ori.png".
                oriList.Add(item.Replace(".png", "_ori.png"));
            }
            return oriList;
        }

        public void BatchAdd(object pageA, object pageB,bool isFromAbnormal)
        {
            // Holding the lock across both adds keeps the pair adjacent, so no other Add lands
            // between them; Add re-enters the same lock.
            lock (cache)
            {
                Add(pageA);
                Add(pageB);
            }
            // 从异常图片区移入数据时，不调用扫描接口
            if(!isFromAbnormal)
            {
                // A new scan is requested only when the queue length is even, which is read after
                // the lock is released.
                if(cache.Count % 2 == 0)
                    form.CallScan();
            }


        }

        public void Add(object obj)
        {
            lock (cache)
            {
                // Paths go both to the queue and to AddedItemSet; the timestamp restarts the idle
                // timeout.
                cache.Enqueue(obj as string);
                AddedItemSet.Add(obj as string);
                addTimeMS = Environment.TickCount;
                total++;
            }
        }

        public void Reset()
        {
            // Clears queue, remembered paths and total together, under the lock.
            lock (cache)
            {
                cache.Clear();
                AddedItemSet.Clear();
                total = 0;
            }
        }

        void IStep.Restart()
        {
           
        }

        void IStep.Destroy()
        {
            // Only the server-mode timer is stopped and disposed here.
            Reset();
            timer.Enabled = false;
            timer.Dispose();
        }

        //提取
        List<string> CheckImageAndTake()
        {
            // Callers hold the lock on cache, since this method dequeues.
            if (cache.Count == 0)
                return null;
            //先去掉没有的B
            while (cache.Count > 0 && isCardB(cache.Peek()))
            {
                // A B page at the head has no A page before it, so it is discarded.
                cache.Dequeue();
            }
            if (cache.Count <= 1)
                return null;

            //从缓存中取出zip文件
            var takeCount = GlobalParams.IsClientRecognize?client_max_img_in_zip:max_img_in_zip;
            if (cache.Count < takeCount)
                takeCount = cache.Count;
            if (takeCount % 2 == 1)
                takeCount--;

            var imagesToZip = new List<string>();
            var remain = takeCount;
            while (remain > 0)
            {
                // Pages are paired by position; a pair that fails the checks is logged and
                // dropped, not requeued.
                var pageA = cache.Dequeue();
                var pageB = cache.Dequeue();
                remain -= 2;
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

        private bool isCardAMatchCardB(string cardA,string cardB)
        {
            // The page extension follows the mode: .png in client-recognize mode, .tif otherwise.
            if (GlobalParams.IsClientRecognize)
            {
                return cardA.Replace("A.png", "").Equals(cardB.Replace("B.png", ""));
            }
            else
            {
                return cardA.Replace("A.tif", "").Equals(cardB.Replace("B.tif", ""));
            }
        }
        private bool isCardA(string path)
        {
            if (GlobalParams.IsClientRecognize)
            {
                return path.EndsWith("A.png");
            }
            else
            {
                return path.EndsWith("A.tif");
            }
        }
        private bool isCardB(string path)
        {
            if (GlobalParams.IsClientRecognize)
            {
                return path.EndsWith("B.png");
            }
            else
            {
                return path.EndsWith("B.tif");
            }
        }

        //打包
        string Zip(List<string> filenames)
        {
            if (filenames.Count == 0)
                return null;

            // The archive goes in a sibling folder named after the image folder plus "_zip", and
            // is named after the first image.
            var folder = Path.GetDirectoryName(filenames[0]) + "_zip";
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            var zipFileName = Path.Combine(folder, Path.GetFileNameWithoutExtension(filenames[0]) + @".zip");
            var lstFileName = Path.Combine(folder, Path.GetFileNameWithoutExtension(filenames[0]) + @".lst");

            try
            {
                using (ZipOutputStream s = new ZipOutputStream(File.Create(zipFileName)))
                {
                    s.SetLevel(9); // 0 - store only to 9 - means best compression
                    byte[] buffer = new byte[4096];
                    foreach (var filename in filenames)
                    {
                        var entry = new ZipEntry(Path.GetFileName(filename));
                        entry.DateTime = DateTime.Now;

                        s.PutNextEntry(entry);

                        // Each image is copied in 4 KB chunks until Read returns 0.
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
                // The .lst file is written only after the archive has closed, so a zip with a .lst
                // is a complete archive.
                File.WriteAllLines(lstFileName, filenames);
            }
            catch (Exception ex)
            {
                // Logs the failure and returns null, which the callers treat as a signal to put
                // the images back.
                logger.Error(ex, "Exception during processing zip() .");
                return null;
            }

            return zipFileName;
        }

        public void ReduceOne()
        {
        }

        public bool CacheExistedCard()
        {
            // Reads the queue count without taking the lock.
            if (cache.Count > 0)
                return true;
            return false; 
        }

        public bool ExistedInCache(string path)
        {
            if(cache.Count>0)
            {
                string result;
                // A linear scan under the lock using string equality; the unlocked count check
                // before it only skips the scan when the queue looks empty.
                lock (cache)
                    result = cache.FirstOrDefault(item => item.Equals(path));
                if(result!=null)
                    return true;
            }

            return false;
        }

        public bool ExistedInSet(string path)
        {
            // Also true for paths already zipped or discarded, until Reset clears the set.
            return AddedItemSet.Contains(path);
        }
    }
}
