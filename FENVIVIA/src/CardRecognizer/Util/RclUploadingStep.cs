/*
 * Uploads Rcl tasks. Add places a task in a cache created with size two through AddWithBlock, then
 * starts it. When an upload succeeds, the task is handed to the next step, removed from the cache,
 * and any faulted tasks are restarted. A one-second timer publishes the cached count, an error
 * flag and the summed speed to the shared status. It also restarts faulted tasks when every cached
 * task has faulted. Failed tasks stay in the cache until a restart succeeds or Reset clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Threading;

namespace FENVIVIA.CardRecognizer.Util
{
    public class RclUploadingStep : IStep
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private const int maxSize = 2;
        private RclServerProxy serverProxy;
        private BlockingDictionary<RclUploadTask> cache;
        private System.Timers.Timer timer;
        private IStep nextStep;

        public RclUploadingStep(UploadFileStatus uploadFileStatus, RclServerProxy serverProxy)
        {
            cache = new BlockingDictionary<RclUploadTask>(maxSize);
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
        }

        private void RestartUploadWhenAllTaskFault()
        {
            // The Count check matters because All on an empty cache is true, which would otherwise
            // make an idle step restart.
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

            // Error is true only when the cache holds tasks and all of them have faulted. A mix of
            // running and faulted tasks reports no error.
            if (cache.Count == 0)
            {
                uploadFileStatus.Error = false;
            }
            else
            {
                uploadFileStatus.Error = cache.All(obj => obj.Status == UploadTaskStatus.Fault);
            }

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
                // Speed is the sum of each cached task's last B/ms figure. A faulted task keeps
                // its last Speed, so it is still counted when only some tasks have failed.
                var arrayCount = cache.Select(obj => obj.Speed);
                Console.WriteLine(">>>>>>>>arrayCount=" + arrayCount.Count());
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
            //31.6使用客户端识别不需要拆分zip包 ===============
            {
                var uploadTask = obj as RclUploadTask;
                cache.AddWithBlock(uploadTask);
                logger.Info("***************UploadingStep中task直接上传<zipPath>" + uploadTask.ZipFilePath);


                // The continuation runs when Run returns. task.Result is the same RclUploadTask,
                // now either Success or Fault.
                uploadTask.Start(serverProxy).ContinueWith(task =>
                {

                    OnUploadTaskComplete(task.Result);
                });
            }
        }

        private void OnUploadTaskComplete(RclUploadTask uploadTask)
        {
            // Only success is handled here. A faulted task waits in the cache until the timer or
            // another task's success calls Restart.
            if (uploadTask.Status == UploadTaskStatus.Success)
            {
                ConnectToNextStep(uploadTask);
                Restart();
            }
        }

        private void ConnectToNextStep(RclUploadTask uploadTask)
        {
            //上传成功后，将任务传给UploadSuccessStep

            if (nextStep != null)
            {
                // The task is handed on before it is removed, so it still occupies the cache while
                // the next step's Add runs. With no next step connected, it is never removed.
                nextStep.Add(uploadTask);
                cache.Remove(uploadTask);
            }
        }

        public void Reset()
        {
            //UploadingStep中清除任务，取消上传
            foreach (var obj in cache)
            {
                // Each cached upload's token is cancelled before the cache is emptied. The timer
                // keeps running.
                obj.Cancel();
            }
            cache.Clear();
        }

        public void Destroy()
        {
            //UploadingStep中终止任务
            Reset();
            // The timer is stopped after Reset, so it no longer publishes status or triggers
            // restarts.
            timer.Enabled = false;
            timer.Dispose();
            
        }

        public void Restart()
        {
            //UploadingStep中重启任务，重传
            foreach (var obj in cache)
            {
                // Only faulted tasks are started again. Each goes through Run's Retry path with
                // three new attempts.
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
