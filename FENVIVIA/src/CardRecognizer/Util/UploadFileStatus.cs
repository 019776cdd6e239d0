/*
 * Observable counters for the upload pipeline, written by the stages from their own threads and
 * timers. Each setter stores a new value and raises PropertyChanged only when the value differs.
 * The notification is marshalled through Invoker.Invoke onto that control's thread. Any exception
 * there, including one from a null Invoker, is swallowed, so the field still updates. Setting
 * UploadSuccessTotal also re-derives UploadSuccessHalfTotal. The UploadSuccess event hands
 * descriptions of uploaded zips to subscribers with a null sender.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using System.Runtime.Remoting.Lifetime;

namespace FENVIVIA.CardRecognizer.Util
{
    public class UploadFileStatus : INotifyPropertyChanged
    {
        private long recognizeLeft;
        private long recognizeTotal;
        private long beforeZipCount;
        private long beforeZipTotal;
        private long waitingUploadCount;
        private long uploadingCount;
        private long uploadSuccessTotal;
        private long uploadSuccessHalfTotal;

        private long speed;
        private bool error;

        private int abnormalCount;
        private int processingCount;
        private long dpiResizeCount;
        private long dpiResizeTotal;
        /// <summary>
        /// Control.Invoke is synchronous, so a stage that sets a property waits until the control's
        /// thread has run the handlers.
        /// </summary>
        public Control Invoker { get; set; }

        //左上角进度条 - 待识别数量
        public long RecognizeLeft
        {
            get { return this.recognizeLeft; }
            set
            {
                // Same-value writes return early, so the once-a-second timers that rewrite counts
                // raise no event unless a number changed. Every setter below follows this pattern.
                if (this.recognizeLeft == value)
                    return;
                this.recognizeLeft = value;
                this.NotifyPropertyChanged("RecognizeLeft");
            }
        }

        //已进入识别队列，等待识别数量
        public long RecognizeTotal
        {
            get { return this.recognizeTotal; }
            set
            {
                if (this.recognizeTotal == value)
                    return;
                this.recognizeTotal = value;
                this.NotifyPropertyChanged("RecognizeTotal");
            }
        }

        /// <summary>
        /// 等待压缩文件包（上传前最终打包）个数
        /// </summary>
        public long BeforeZipCount
        {
            get { return this.beforeZipCount; }
            set
            {
                if (this.beforeZipCount == value)
                    return;
                this.beforeZipCount = value;
                this.NotifyPropertyChanged("BeforeZipCount");
            }
        }



        /// <summary>
        /// 上传前最终打包总包数
        /// </summary>

        public long BeforeZipTotal
        {
            get { return this.beforeZipTotal; }
            set
            {
                if (this.beforeZipTotal == value)
                    return;
                this.beforeZipTotal = value;
                this.NotifyPropertyChanged("BeforeZipTotal");
            }
        }

        public long WaitingUploadCount
        {
            get { return this.waitingUploadCount; }
            set
            {
                if (this.waitingUploadCount == value)
                    return;
                this.waitingUploadCount = value;
                this.NotifyPropertyChanged("WaitingUploadCount");
            }
        }

        public long UploadingCount
        {
            get { return this.uploadingCount; }
            set
            {
                if (this.uploadingCount == value)
                    return;
                this.uploadingCount = value;
                this.NotifyPropertyChanged("UploadingCount");
            }
        }

        public long UploadSuccessTotal
        {
            get { return this.uploadSuccessTotal; }
            set
            {
                if (this.uploadSuccessTotal == value)
                    return;
                this.uploadSuccessTotal = value;
                this.NotifyPropertyChanged("UploadSuccessTotal");

                // Integer division, so a total of 33 gives 16 and 66 gives 33. This runs only when
                // the total actually changed, after the total's own notification.
                this.UploadSuccessHalfTotal = this.uploadSuccessTotal / 2;
            }
        }
        /// <summary>
        /// Can be set on its own, but the next change to UploadSuccessTotal overwrites it.
        /// </summary>
        public long UploadSuccessHalfTotal
        {
            get { return this.uploadSuccessHalfTotal; }
            set
            {
                if (this.uploadSuccessHalfTotal == value)
                    return;
                this.uploadSuccessHalfTotal = value;
                this.NotifyPropertyChanged("UploadSuccessHalfTotal");
            }
        }


        /// <summary>
        /// Summed bytes per millisecond of the cached uploads. The uploading stage sets it to 0
        /// when its cache is empty or all tasks have faulted.
        /// </summary>
        public long Speed
        {
            get { return this.speed; }
            set
            {
                if (this.speed == value)
                    return;
                this.speed = value;
                this.NotifyPropertyChanged("Speed");
            }
        }

        /// <summary>
        /// True only when the uploading stage holds tasks and all of them have faulted.
        /// </summary>
        public bool Error
        {
            get { return this.error; }
            set
            {
                if (this.error == value)
                    return;
                this.error = value;
                this.NotifyPropertyChanged("Error");
            }
        }

        public int AbnormalCount
        {
            get { return this.abnormalCount; }
            set
            {
                if (this.abnormalCount == value)
                    return;
                this.abnormalCount = value;
                this.NotifyPropertyChanged("AbnormalCount");
            }
        }

        public int ProcessingCount
        {
            get { return this.processingCount; }
            set
            {
                if (this.processingCount == value)
                    return;
                this.processingCount = value;
                this.NotifyPropertyChanged("ProcessingCount");
            }
        }

        public long DpiResizeCount
        {
            get { return this.dpiResizeCount; }
            set
            {
                if (this.dpiResizeCount == value)
                    return;
                this.dpiResizeCount = value;
                this.NotifyPropertyChanged("DpiResizeCount");
            }
        }

        public long DpiResizeTotal
        {
            get { return this.dpiResizeTotal; }
            set
            {
                if (this.dpiResizeTotal == value)
                    return;
                this.dpiResizeTotal = value;
                this.NotifyPropertyChanged("DpiResizeTotal");
            }
        }

        public event EventHandler<ZipInfo[]> UploadSuccess;
        public void FireUploadSuccess(ZipInfo[] args)
        {
            // Copying the delegate keeps a concurrent unsubscribe from nulling it between the
            // check and the call. Handlers run on the caller's thread, not through Invoker.
            EventHandler<ZipInfo[]> handler = this.UploadSuccess;
            if (handler != null)
                handler(null, args);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The parameter carries the property name given to PropertyChangedEventArgs.
        /// </summary>
        public void NotifyPropertyChanged(string newValue)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                try
                {
                    // Invoke with a delegate and its argument array calls handler(this, args) on
                    // the thread that owns Invoker.
                    this.Invoker.Invoke(handler, this, new PropertyChangedEventArgs(newValue));
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Only these counters are zeroed, and the other properties keep their values. Zeroing
        /// UploadSuccessTotal already zeroes the half total, unless the total was already 0 while
        /// the half had been set on its own.
        /// </summary>
        public void ResetData()
        {
            this.DpiResizeCount = 0;

            this.UploadSuccessTotal = 0;
            this.UploadSuccessHalfTotal = 0;
            this.AbnormalCount = 0;
            RecognizeTotal = 0;
        }
    }
}
