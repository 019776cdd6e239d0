/*
 * Holds the data for one batch of scanned cards in two near-identical shapes, one keyed by zyId
 * and homeworkId and one by rclId, plus a small user record, and converts each to and from JSON
 * with Newtonsoft.Json. Members with JsonProperty map to lowercase keys. Other public properties
 * have no attribute and are still written under their own names, while ToJson drops null values.
 * The UI region keeps raw counts that are halved for display, and its setters raise
 * PropertyChanged through the Invoker control's Invoke, so handlers run on that control's thread.
 * ResetData clears per-batch progress, and Clone gives a shallow copy.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.Model
{
    /// <summary>
    /// 作业识别
    /// </summary>
    [Serializable]
    public class ZyCardUploaderModel : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// NotifyPropertyChanged calls Invoke on this control whenever a handler exists, so it must
        /// be set before anything subscribes, or every UI setter throws NullReferenceException;
        /// JsonIgnore keeps it out of both ToJson and FromJson.
        /// </summary>
        [JsonIgnore]
        public Control Invoker { get; set; }
        /// <summary>
        /// 作业套别id
        /// </summary>
        [JsonProperty("zyId")]
        public string ZyId { get; set; }


        /// <summary>
        /// 作业套别id,框架部署识别必传
        /// </summary>
        [JsonProperty("homeworkId")]
        public string HomeworkId { get; set; }

        /// <summary>
        /// 作业套别名称
        /// </summary>
        [JsonProperty("zyName")]
        public string ZyName { get; set; }
        /// <summary>
        /// 客户端扫描仪物理地址
        /// </summary>
        [JsonProperty("macAddress")]
        public string MacAddress { get; set; }
        /// <summary>
        /// 课程id
        /// </summary>
        [JsonProperty("courseId")]
        public string CourseId { get; set; }
        /// <summary>
        /// 课程名称
        /// </summary>
        [JsonProperty("courseName")]
        public string CourseName { get; set; }
        /// <summary>
        /// 教师id
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; }
        /// <summary>
        /// 教师姓名
        /// </summary>
        [JsonProperty("userName")]
        public string UserName { get; set; }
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
        /// 接口版本
        /// </summary>
        [JsonProperty("version")]
        public int Version { get; set; }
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
        /// <summary>
        /// Raw backing count of images rejected for wrong DPI, kept apart from scannedCount so the
        /// total text can add both before halving.
        /// </summary>
        private int dpiScannedCount { get; set; }
        /// <summary>
        /// Setting the raw DPI-failure count rebuilds the total and failure texts with integer
        /// halving: with scannedCount 8 and value 5, the total shows (8+5)/2 = 6 and failures show
        /// 5/2 = 2.
        /// </summary>
        public int DpiScannedCount
        {
            get { return dpiScannedCount; }
            set
            {
                this.dpiScannedCount = value;
                this.ScannedAllCount = "共扫描: " + (this.scannedCount + dpiScannedCount) / 2 + "张";
                this.ScannedDpiCount = "扫描失败数：" + (dpiScannedCount / 2) + "张（原因：扫描仪dpi不是300）";
            }
        }
        public string ScannedAllCount
        {
            get { return scannedAllCount; }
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

        /// <summary>
        /// Raw count of accepted images; callers set only this value, and the setter derives
        /// ScannedCountStr, ScannedHalfCount and the total text from it.
        /// </summary>
        public int ScannedCount
        {
            get { return scannedCount; }
            set
            {
                scannedCount = value;
                this.ScannedCountStr = "已扫描张数: " + (scannedCount / 2);
                this.ScannedHalfCount = scannedCount / 2;
                NotifyPropertyChanged("scannedCount");
                // Writes the backing field instead of the ScannedAllCount setter, so only the next
                // line raises a notification for the total. For example, value 7 with
                // dpiScannedCount 3 gives a half count of 3 and a total of (7+3)/2 = 5.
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

        /// <summary>
        /// Raw status value; its setter notifies under the name "Status", unlike the string members
        /// above, which pass their field names.
        /// </summary>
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
        /// <summary>
        /// Raises nothing when there are no subscribers; otherwise Invoker.Invoke runs the handlers
        /// on the control's thread and waits for them to finish.
        /// </summary>
        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                this.Invoker.Invoke(PropertyChanged, this, new PropertyChangedEventArgs((info)));
            }
        }

        /// <summary>
        /// Deserializing runs property setters for any keys present, including ScannedCount and
        /// DpiScannedCount, which rebuild the display strings. A fresh instance has no subscribers,
        /// so no Invoker is needed here.
        /// </summary>
        public static ZyCardUploaderModel FromJson(string jsonString)
        {
            return JsonConvert.DeserializeObject<ZyCardUploaderModel>(jsonString);

        }
        /// <summary>
        /// Produces compact JSON without null members, so unset strings and lists vanish. Int
        /// members such as CardCount, Version, CurrentScannedCount and the raw counts are written
        /// even when zero.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.None,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
        }
        /// <summary>
        /// Clears only scan progress. ScannedCount goes through its setter, so its strings refresh
        /// and notify. dpiScannedCount, ScannedDpiCount, PreDelLocalPaths, ZipPathList, Status and
        /// the identity fields keep their values, so the total text still counts earlier DPI
        /// failures.
        /// </summary>
        public void ResetData()
        {
            this.ScannedCount = 0;
            this.FrontImagePath = string.Empty;
            this.BackImagePath = string.Empty;

            this.CurrentScannedCount = 0;
            this.CurrentPathList = new List<string>();
            this.LocalPathList = new List<string>();
        }

        /// <summary>
        /// Shallow copy: the lists, Invoker and current PropertyChanged subscribers are shared with
        /// the original. Adding to CurrentPathList on either changes both, and the copy's setters
        /// notify the same handlers.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }



    /// <summary>
    /// 合场排序识别
    /// </summary>
    [Serializable]
    public class RclCardUploaderModel : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// As in ZyCardUploaderModel, this must be set before any subscription, because
        /// NotifyPropertyChanged calls Invoke on it whenever a handler exists.
        /// </summary>
        [JsonIgnore]
        public Control Invoker { get; set; }


        /// <summary>
        /// rcl套别id
        /// </summary>
        [JsonProperty("rclId")]
        public string RclId { get; set; }

        /// <summary>
        /// 套别名称
        /// </summary>
        [JsonProperty("rclName")]
        public string RclName { get; set; }
        /// <summary>
        /// 客户端扫描仪物理地址
        /// </summary>
        [JsonProperty("macAddress")]
        public string MacAddress { get; set; }
        /// <summary>
        /// 课程id
        /// </summary>
        [JsonProperty("courseId")]
        public string CourseId { get; set; }
        /// <summary>
        /// 课程名称
        /// </summary>
        [JsonProperty("courseName")]
        public string CourseName { get; set; }

        /// <summary>
        /// 教师id
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; }
        /// <summary>
        /// 教师姓名
        /// </summary>
        [JsonProperty("userName")]
        public string UserName { get; set; }
       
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
        /// 接口版本
        /// </summary>
        [JsonProperty("version")]
        public int Version { get; set; }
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
        /// <summary>
        /// Raw DPI-failure count behind DpiScannedCount, added to scannedCount only when the total
        /// text is built.
        /// </summary>
        private int dpiScannedCount { get; set; }
        /// <summary>
        /// Same derivation as in ZyCardUploaderModel: 3 raw failures show as 3/2 = 1 in the failure
        /// text.
        /// </summary>
        public int DpiScannedCount
        {
            get { return dpiScannedCount; }
            set
            {
                this.dpiScannedCount = value;
                this.ScannedAllCount = "共扫描: " + (this.scannedCount + dpiScannedCount) / 2 + "张";
                this.ScannedDpiCount = "扫描失败数：" + (dpiScannedCount / 2) + "张（原因：扫描仪dpi不是300）";
            }
        }
        public string ScannedAllCount
        {
            get { return scannedAllCount; }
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

        /// <summary>
        /// A value of 1 still shows 0 scanned, because of integer halving; the shown count reaches
        /// 1 only at a raw value of 2.
        /// </summary>
        public int ScannedCount
        {
            get { return scannedCount; }
            set
            {
                scannedCount = value;
                this.ScannedCountStr = "已扫描张数: " + (scannedCount / 2);
                this.ScannedHalfCount = scannedCount / 2;
                NotifyPropertyChanged("scannedCount");
                // Bypasses the ScannedAllCount setter, so the following line raises the single
                // notification for the total.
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
        /// <summary>
        /// Handlers run through Invoker.Invoke, so a caller on another thread blocks until the UI
        /// thread has processed them.
        /// </summary>
        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                this.Invoker.Invoke(PropertyChanged, this, new PropertyChangedEventArgs((info)));
            }
        }

        /// <summary>
        /// Setters run during deserialization without subscribers, so Invoker may still be null
        /// here.
        /// </summary>
        public static RclCardUploaderModel FromJson(string jsonString)
        {
            return JsonConvert.DeserializeObject<RclCardUploaderModel>(jsonString);

        }
        /// <summary>
        /// Null members are left out, so RclId, ZipPathList and the other strings and lists appear
        /// only once they are set.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.None,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
        }
        /// <summary>
        /// Resets counts, image paths and per-batch lists. RclId, course and user fields,
        /// PreDelLocalPaths and the DPI failure count are left as they are.
        /// </summary>
        public void ResetData()
        {
            this.ScannedCount = 0;
            this.FrontImagePath = string.Empty;
            this.BackImagePath = string.Empty;

            this.CurrentScannedCount = 0;
            this.CurrentPathList = new List<string>();
            this.LocalPathList = new List<string>();
        }

        /// <summary>
        /// Shallow copy, so the lists and the Invoker are shared with the original instance.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
   

    /// <summary>
    /// Minimal record of userId and orgId, with no UI members or change notifications.
    /// </summary>
    [Serializable]
    public class UserInfoModel
    {
        /// <summary>
        /// 操作人id
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; }
        /// <summary>
        /// 学校id
        /// </summary>
        [JsonProperty("orgId")]
        public string OrgId { get; set; }
        

        public static UserInfoModel FromJson(string jsonString)
        {
            return JsonConvert.DeserializeObject<UserInfoModel>(jsonString);

        }
        /// <summary>
        /// Null members are omitted, so a missing OrgId yields JSON that holds only userId.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.None,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                });
        }
    }
}
