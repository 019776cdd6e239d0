/*
 * Uploads zip tasks in one of two modes, chosen at each Add by GlobalParams.IsClientRecognize. In
 * normal mode a task enters a cache created with size two and starts at once. On success it is
 * handed to the next step and removed, and any faulted tasks are restarted. In client-recognition
 * mode the task is also cached but is queued. A 0.3-second timer dequeues one task per tick, runs
 * ClientStart synchronously on the timer thread, and forwards it on success. A one-second timer
 * publishes the count, error flag and speed for all cached tasks from both modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using System.Windows.Forms;
using System.Threading;

namespace FENVIVIA.CardRecognizer.Util
{
    public class UploadingStep : IStep
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private const int maxSize = 2;
        private ServerProxy serverProxy;
        private BlockingDictionary<UploadTask> cache;
        private System.Timers.Timer timer;

        private System.Timers.Timer clientTimer; // 客户端识别任务提交其他线程

        //回掉函数会在其他线程执行 =>需要通过nextstep的add方法
        private IStep nextStep;

        //客户端识别缓存 => WaitingUploadStep 所有任务在这里只需要继续传递
        Queue<UploadTask> clientCache = new Queue<UploadTask>();

        public UploadingStep(UploadFileStatus uploadFileStatus, ServerProxy serverProxy)
        {
            // Shared by both modes, so client-recognition tasks also count toward UploadingCount
            // and the error and speed figures.
            cache = new BlockingDictionary<UploadTask>(maxSize);
            this.serverProxy = serverProxy;
            timer = new System.Timers.Timer();
            timer.Elapsed += (object sender, System.Timers.ElapsedEventArgs eventArgs) =>
            {
                //每秒统计速度，及判断重试  
                SumUploadSpeed(uploadFileStatus);
                RestartUploadWhenAllTaskFault();
            };
            timer.Interval = TimeSpan.FromSeconds(1).TotalMilliseconds;
            timer.Enabled = true;

            // 运行客户端识别的timer
            StartClientRecTimer();
        }

        private void StartClientRecTimer()
        {
            clientTimer = new System.Timers.Timer();
            // With AutoReset, Elapsed fires every 0.3 s on a pool thread regardless of how long
            // the previous handler takes. A slow ClientStart can therefore overlap the next tick.
            clientTimer.Elapsed += (object sender, ElapsedEventArgs eventArgs) =>
            {
                // 循环执行客户端识别代码
                if (GlobalParams.IsClientRecognize && clientCache.Count > 0)
                {
                    UploadTask uplTask;
                    // Count was read outside the lock, so an overlapping tick may already have
                    // emptied the queue. Dequeue then throws and this tick ends without work.
                    try
                    {
                        lock (clientCache) uplTask = clientCache.Dequeue();
                    }
                    catch (Exception ex)
                    {
                        return;
                    }

                    // The task has already left the queue. Only a Success result is forwarded, and
                    // no other outcome is retried from this timer.
                    uplTask = uplTask.ClientStart(serverProxy);

                    if (uplTask.Status == UploadTaskStatus.Success)
                        ConnectToNextStep(uplTask);
                }
                clientTimer.Start();
            };
            clientTimer.Interval = TimeSpan.FromSeconds(0.3).TotalMilliseconds;
            clientTimer.AutoReset = true; // ensure
            clientTimer.Enabled = true;    
        }

        private void RestartUploadWhenAllTaskFault()
        {
            // The Count check is needed because All on an empty cache is true.
            bool needRestartUpload = cache.Count > 0 && cache.All(uploadTask =>
                uploadTask.Status == UploadTaskStatus.Fault);
            if (needRestartUpload)
            {
                Restart();
            }
        }

        private void SumUploadSpeed(UploadFileStatus uploadFileStatus)
        {
            //每秒统计下载速度
            uploadFileStatus.UploadingCount = cache.Count;

            if (cache.Count == 0)
            {
                uploadFileStatus.Error = false;
            }
            else
            {
                // True only when the cache holds tasks and every one has faulted.
                uploadFileStatus.Error = cache.All(obj => obj.Status == UploadTaskStatus.Fault);
            }

            if (cache.Count == 0)
            {
                uploadFileStatus.Speed = 0;
            }
            else if (uploadFileStatus.Error)
            {
                uploadFileStatus.Speed = 0;
            }
            else
            {
                // Faulted tasks keep their last Speed value, so it still counts when only some
                // have failed.
                var arrayCount = cache.Select(obj => obj.Speed);
                //得到任务正在进行的计算速度
                uploadFileStatus.Speed = arrayCount.Sum();
            }
        }

        void IStep.ConnectTo(IStep nextStep)
        {
            this.nextStep = nextStep;
        }

        void IStep.Add(object obj)
        {
            // The flag is read on every Add, so changing it affects only how later tasks are
            // routed.
            if (GlobalParams.IsClientRecognize == false)
            {// 传统上传 ==> 不变
                var uploadTask = obj as UploadTask;
                cache.AddWithBlock(uploadTask);
                logger.Info("***************UploadingStep中task直接上传<zipPath>" + uploadTask.ZipFilePath);


                uploadTask.Start(serverProxy).ContinueWith(task =>
                {
                    OnUploadTaskComplete(task.Result);
                });
            }
            else
            {// 客户端识别, 需要改变
                var uploadTask = obj as UploadTask;
                // The task takes a cache slot just as a normal upload does.
                cache.AddWithBlock(uploadTask);//滞留1~2个


                // 客户端识别任务放到队列里
                lock (clientCache) clientCache.Enqueue(uploadTask);
            }
        }

        private void OnUploadTaskComplete(UploadTask uploadTask)
        {
            if (uploadTask.Status == UploadTaskStatus.Success)
            {
                ConnectToNextStep(uploadTask);
                // Any success triggers Restart, so faulted tasks are retried whenever another
                // upload finishes.
                Restart();
            }
        }

        private void ConnectToNextStep(UploadTask uploadTask)
        {
            //上传成功后，将任务传给UploadSuccessStep

            if (nextStep != null)
            {
                // Handed on before removal, so the task still occupies the cache during the next
                // step's Add. Without a next step it is never removed.
                nextStep.Add(uploadTask);
                cache.Remove(uploadTask);
            }
        }

        public void Reset()
        {
            //UploadingStep中清除任务，取消上传
            foreach (var obj in cache)
            {
                obj.Cancel();
            }
            // The client queue is emptied under its lock before the cache is cleared.
            lock (clientCache) clientCache.Clear();
            cache.Clear();

        }

        public void Destroy()
        {
            //UploadingStep中终止任务
            Reset();
            // Only the one-second timer is stopped. clientTimer keeps ticking, but it finds the
            // queue emptied by Reset.
            timer.Enabled = false;
            timer.Dispose();
        }

        public void Restart()
        {
            //UploadingStep中重启任务，重传
            foreach (var obj in cache)
            {
                // Every faulted cached task is restarted through Start, the normal upload path,
                // including tasks that arrived in client-recognition mode.
                if (obj.Status == UploadTaskStatus.Fault)
                {
                    obj.Start(serverProxy).ContinueWith(task =>
                    {
                        OnUploadTaskComplete(task.Result);
                    });
                }
            }
        }

        public void ReduceOne()
        {
            //UploadingStep的ReduceOne是不需要的
        }
    }
}
