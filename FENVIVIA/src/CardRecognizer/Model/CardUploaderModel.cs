/*
 * Holds the state of one answer-sheet scan and upload: exam, paper, subject, scanner and teacher
 * identifiers and the zip paths, which round-trip through JSON, plus scan counters and image paths
 * that a form binds to. The counter setters rebuild their display strings and halve the raw image
 * counts, two images per sheet. Every change notification is marshalled through Invoker.Invoke, so
 * Invoker must be set before anything subscribes to PropertyChanged, and handlers run on Invoker's
 * thread.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.Model
{
    /// <summary>
    /// 答题卡上传识别
    /// </summary>
    [Serializable]
    public class CardUploaderModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Excluded from JSON, so a deserialized model has no Invoker until one is assigned.
        /// </summary>
        [JsonIgnore]
        public Control Invoker { get; set; }


        /// <summary>
        /// 考试计划id
        /// </summary>
        [JsonProperty("examPlanId")]
        public string ExamPlanId { get; set; }

        /// <summary>
        /// 试卷id
        /// </summary>
        [JsonProperty("paperId")]
        public string PaperId { get; set; }

        /// <summary>
        /// 科目名称
        /// </summary>
        [JsonProperty("subjectName")]
        public string SubjectName { get; set; }
        /// <summary>
        /// 客户端扫描仪物理地址
        /// </summary>
        [JsonProperty("macAddress")]
        public string MacAddress { get; set; }
        /// <summary>
        /// 教师id
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; }
       
        /// <summary>
        /// 扫描张数
        /// </summary>
        [JsonProperty("cardCount")]
        public int CardCount { get; set; }
        /// <summary>
        /// zip路径列表
        /// </summary>
        [JsonProperty("zipPathList")]
        public List<string> ZipPathList { get; set; }
        /// <summary>
        /// 当前扫描的张数（未除以2）
        /// </summary>
        public int CurrentScannedCount { get; set; }
        

        /// <summary>
        /// 本次上传图片列表
        /// </summary>
        public List<string> CurrentPathList { get; set; }
        /// <summary>
        /// 本次zip名称列表
        /// </summary>
        public List<string> LocalPathList { get; set; }
        /// <summary>
        /// 预删除的路径列表
        /// </summary>
        public List<string> PreDelLocalPaths { get; set; }

        #region 界面相关
        private string scannedAllCount;
        private string scannedDpiCount;
        private int dpiScannedCount { get; set; }
        public int DpiScannedCount
        {
            get { return dpiScannedCount; }
            set
            {
                this.dpiScannedCount = value;
                // The sum is taken before integer division. ScannedCount 7 and DpiScannedCount 3
                // give (7+3)/2 = 5 sheets in total, while the failure text shows 3/2 = 1.
                this.ScannedAllCount = "共扫描: " + (this.scannedCount + dpiScannedCount) / 2 + "张";
                this.ScannedDpiCount = "扫描失败数：" + (dpiScannedCount / 2) + "张（原因：扫描仪dpi不是300）";
            }
        }
        public string ScannedAllCount
        {
            get { return scannedAllCount; }
            // The notified names are the field names, so handlers that filter on e.PropertyName
            // must compare against these exact strings.
            set { scannedAllCount = value; NotifyPropertyChanged("scannedAllCount"); }
        }
        public string ScannedDpiCount
        {
            get { return scannedDpiCount; }
            set { scannedDpiCount = value; NotifyPropertyChanged("scannedDpiCount"); }
        }



        private int scannedCount;
        private int scannedHalfCount;
        private string scannedCountStr;

        public int ScannedCount
        {
            get { return scannedCount; }
            set
            {
                // This also sets ScannedCountStr and ScannedHalfCount through their setters, each
                // raising its own notification. With 7 images both show 3, because integer
                // division drops the odd image.
                scannedCount = value;
                this.ScannedCountStr = "已扫描张数: " + (scannedCount / 2);
                this.ScannedHalfCount = scannedCount / 2;
                NotifyPropertyChanged("scannedCount");
                // The total is written to the field directly, which bypasses ScannedAllCount's
                // setter, so the notification is raised on the next line instead.
                this.scannedAllCount = "共扫描: " + (this.scannedCount + this.dpiScannedCount) / 2 + "张";
                NotifyPropertyChanged("scannedAllCount");
            }
        }
        public int ScannedHalfCount
        {
            get { return scannedHalfCount; }
            set { scannedHalfCount = value; NotifyPropertyChanged("ScannedHalfCount"); }
        }
        public string ScannedCountStr
        {
            get { return scannedCountStr; }
            set { scannedCountStr = value; NotifyPropertyChanged("scannedCountStr"); }
        }


        private string frontImagePath;
        public string FrontImagePath
        {
            get { return frontImagePath; }
            set { frontImagePath = value; NotifyPropertyChanged("frontImagePath"); }
        }

        private string backImagePath;
        public string BackImagePath
        {
            get { return backImagePath; }
            set { backImagePath = value; NotifyPropertyChanged("backImagePath"); }
        }

        private UploadStatus status;
        public UploadStatus Status
        {
            get { return status; }
            set
            {
                status = value;
                NotifyPropertyChanged("Status");
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string info)
        {
            // Invoke blocks the caller until the handlers have run on Invoker's thread. If Invoker
            // is null while there are subscribers, this throws.
            if (PropertyChanged != null)
            {
                this.Invoker.Invoke(PropertyChanged, this, new PropertyChangedEventArgs((info)));
            }
        }

        public static CardUploaderModel FromJson(string jsonString)
        {
            // Deserializing runs the property setters, but they raise nothing because a new
            // instance has no PropertyChanged subscribers.
            return JsonConvert.DeserializeObject<CardUploaderModel>(jsonString);

        }
        public string ToJson()
        {
            // Json.NET also writes the unannotated public properties, such as CurrentScannedCount
            // and the display strings, under their C# names. Null values are omitted.
            return JsonConvert.SerializeObject(this, Formatting.None,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
        }
        public void ResetData()
        {
            // ScannedCount is set through its setter so the strings and notifications refresh.
            // DpiScannedCount, ZipPathList and PreDelLocalPaths are left unchanged, so the total
            // still counts earlier dpi failures.
            this.ScannedCount = 0;
            this.FrontImagePath = string.Empty;
            this.BackImagePath = string.Empty;

            this.CurrentScannedCount = 0;
            this.CurrentPathList = new List<string>();
            this.LocalPathList = new List<string>();
        }

    }
}
