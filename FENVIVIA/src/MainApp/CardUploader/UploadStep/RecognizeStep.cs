/*
 * Takes A/B page pairs from the previous step and, on a half-second timer, either forwards them
 * unchanged or recognizes them. Without client recognition, every complete pair is passed straight
 * to the next step. With it on, each tick takes at most one pair. It sends the pair to the server,
 * inserts the raw result through AccessDbHelper, runs ClientRecognizeService.Process, and saves
 * the outcome. Recognized pairs go on to a ZipStep, and Abnormal ones are counted. Ticks can
 * overlap, so several pairs may be in flight. A new one starts only when none is processing or CPU
 * load is at most 80.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Timers;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.CardRecognizer.Util;
using NLog;

namespace FENVIVIA.MainApp.CardUploader.UploadStep
{
    class RecognizeStep : IStep
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        Queue<String> cache = new Queue<String>();

        /// <summary>
        /// Guards the abnormal and total counters on the shared status object across overlapping
        /// ticks.
        /// </summary>
        object lockObject = new object();
        private Timer timer;

        private IStep nextStep;
        private SystemInfo systemInfo;

        public RecognizeStep(UploadFileStatus uploadFileStatus)
        {
            try
            {
                systemInfo = new SystemInfo();
            }
            catch (Exception e)
            {
                // With systemInfo null, the CPU check throws into the tick's catch. Recognition
                // then runs only on ticks where nothing is processing.
                systemInfo = null;
            }
            timer = new Timer();
            timer.Elapsed += (sender, eventArgs) =>
            {
                if (!GlobalParams.IsClientRecognize)
                {
                    lock (cache)
                    {
                        // Forwards all complete pairs in this tick and keeps the A, B order. A
                        // lone path stays queued.
                        while (cache.Count >= 2)
                        {
                            var aCardPath = cache.Dequeue();
                            var bCardPath = cache.Dequeue();
                            nextStep.Add(aCardPath);
                            nextStep.Add(bCardPath);
                        }
                    }
                }
                else
                {
                    try
                    {
                        // Starts a pair when nothing is in flight. Otherwise it starts one only
                        // while the CPU check passes.
                        if (uploadFileStatus.ProcessingCount == 0)
                        {
                            DoRecognize(uploadFileStatus);
                        }
                        else if (CheckComputerResoure())
                        {
                            DoRecognize(uploadFileStatus);
                        }
                    }
                    catch (Exception e)
                    {
                        // Catches failures from the CPU check. DoRecognize handles errors inside
                        // its own try block.
                        logger.Info("检测cpu使用情况异常");
                    }
                }
            };
            timer.Interval = TimeSpan.FromSeconds(0.5).TotalMilliseconds;
            timer.AutoReset = true; //一直执行，直到调用timer.Enabled=false
            timer.Enabled = true;
        }

        /// <summary>
        /// 识别 A4 纸
        /// </summary>
        private void DoRecognize(UploadFileStatus uploadFileStatus)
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
            // Pairs still waiting. For example, 5 paths left gives 2. Set outside the lock:
            // the setter waits for the UI thread, which may itself be waiting for the lock.
            uploadFileStatus.RecognizeLeft = cache.Count / 2;

            try
            {
                LogDebug("开始识别:A面=" + aCardPath);
                LogDebug("开始识别:B面=" + bCardPath);
                // Raised before the server call so that overlapping ticks see work in flight and
                // consult the CPU check.
                uploadFileStatus.ProcessingCount += 1;
                //识别单张A4纸
                var record = RecognizeCards(aCardPath, bCardPath);
                // An Abnormal record came from an empty server result. Its inserted row is left as
                // it is and not processed further.
                if (record.recognizeStatus != RecognizeStatus.Abnormal)
                {
                    // Process returns a new record, and its status decides the routing below.
                    // SaveRecord updates the row whose recognizeId is the A-side path.
                    record = ClientRecognizeService.Instance.Process(aCardPath, bCardPath, RecognizeResult.FromInnerJson(record.recognizeResult), typeof(ExamPageProcessor), false);
                    AccessDbHelper.Instance.SaveRecord(record);
                }
                // Only Recognized pairs go on, and nextStep must be a ZipStep for the cast. Any
                // status other than Recognized or Abnormal is counted in the total only.
                if (record.recognizeStatus == RecognizeStatus.Recognized)
                {
                    ((ZipStep)nextStep).BatchAdd(aCardPath, bCardPath, false);
                }
                else if (record.recognizeStatus == RecognizeStatus.Abnormal)
                {
                    lock (lockObject)
                    {
                        uploadFileStatus.AbnormalCount = uploadFileStatus.AbnormalCount + 1;
                    }
                }

                LogDebug("结束识别:A面=" + aCardPath);
                LogDebug("结束识别:B面=" + bCardPath);
                lock (lockObject)
                {
                    // Counts every pair that finishes without an exception, whatever its status.
                    uploadFileStatus.RecognizeTotal += 1;
                    uploadFileStatus.ProcessingCount -= 1;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "客户端识别错误");
                logger.Error("客户端识别错误:A面=" + aCardPath);
                logger.Error("客户端识别错误:B面=" + bCardPath);
                uploadFileStatus.ProcessingCount -= 1;
            }
        }

        /// <summary>
        /// 获取卡面信息
        /// </summary>
        public RecognizeRecord RecognizeCards(String aCardPath, String bCardPath)
        {
            // Three tries with no pause between them. Null is returned only when all three throw.
            var tryTime = 3;
            while (tryTime > 0)
            {
                try
                {
                    // 上传识别
                    var serverProxy = new ServerProxy();
                    // Passes 2 as the mode in Xphy mode and 1 otherwise.
                    var recognizeResult = serverProxy.RecognizeStudentCard(aCardPath, bCardPath, GlobalParams.IsXphy ? 2 : 1);
                    
                    // 封装结果
                    RecognizeRecord recognizeRecord = null;
                    // The literal text "null" is treated like an empty reply. The A-side path
                    // serves as both recognizeId and frontPath, so later updates and lookups key
                    // on it.
                    if (string.IsNullOrEmpty(recognizeResult) || recognizeResult == "null")
                    {
                        recognizeRecord = new RecognizeRecord(aCardPath, aCardPath, bCardPath, null, RecognizeStatus.Abnormal, AbnormalType.PageNoUnrecognized, null);
                    }
                    else
                    {
                        // The raw server reply is stored twice, as recognizeResult and
                        // oriRecognizeResult. Later saves replace only recognizeResult.
                        recognizeRecord = new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult, RecognizeStatus.Created, AbnormalType.None, recognizeResult);
                    }
                    // InsertRecord swallows its own failures, so a failed insert does not cause
                    // another server call here.
                    AccessDbHelper.Instance.InsertRecord(recognizeRecord);
                    return recognizeRecord;
                }
                catch (Exception e)
                {
                    --tryTime;
                    continue;
                }
            }
            return null;
        }


        /// <summary>
        /// 缓存里面是否还有卡面信息
        /// </summary>
        /// <returns></returns>
        public Boolean CacheExistedCard()
        {
            return cache.Count > 0;
        }

        public void Add(Object obj)
        {
            // Takes no lock itself. BatchAdd wraps two calls in the queue lock so a pair stays
            // adjacent and no tick can dequeue between them.
            cache.Enqueue(obj as String);
        }

        public void BatchAdd(Object pageA, Object pageB)
        {
            lock (cache)
            {
                Add(pageA);
                Add(pageB);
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
            // Reset clears the queue; Destroy also stops and disposes the timer so no further
            // ticks run.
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

        private void LogDebug(String msg)
        {
            var env = ConfigurationManager.AppSettings["APP_ENV"];
            // Reads APP_ENV on every call, and only the exact value "debug" enables these
            // messages.
            if (env == "debug")
            {
                logger.Debug(msg);
            }
        }

        private Boolean CheckComputerResoure()
        {
            var systemUse = (int)systemInfo.CpuLoad;
            // The threshold is inclusive: a load of 80 still allows another pair to start.
            return systemUse <= 80;
        }
    }
}
