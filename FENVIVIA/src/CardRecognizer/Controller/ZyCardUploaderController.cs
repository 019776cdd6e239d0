/*
 * Turns scanner pages into front/back image pairs and queues them for upload. The constructor
 * builds the model, view, server proxy and upload service, then shows the view modally, so it
 * returns only when that dialog closes. Each page from ScannerEvent_PageDone is saved as JPEG,
 * converted to PNG, recorded in the model's path lists and shown. Odd pages are fronts and even
 * pages are backs, so pair n of LocalPathList sits at indices 2n-2 and 2n-1. Pending paths move
 * from CurrentPathList into UploadFileService after every back page or when Upload is called, and
 * a timer drops a lone front page left unpaired too long.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using FENVIVIA.MainApp.Properties;
using FENVIVIA.CardRecognizer.Model;
using System.Threading.Tasks;
using FENVIVIA.CardRecognizer.Util;
using System.Runtime.InteropServices;
using FENVIVIA.Common.Twain;
using System.Timers;
using FENVIVIA.CardRecognizer.UI;

namespace FENVIVIA.CardRecognizer.Controller
{
    public class ZyCardUploaderController
    {
        #region properties and variable declaration

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();  //日志服务

        public ZyCardUploaderModel Model { get; set; }

        public ZyUploadFileService UploadFileService { get; set; }

        public ZyCardUploaderForm View { get; set; }

        private const int exceptTimeoutMS = 600000; //10分钟
        /// <summary>
        /// Recreated by each StartScan; its SynchronizingObject is the view, so the check runs on
        /// the UI thread.
        /// </summary>
        private System.Timers.Timer checkScanCountTimer;

        /// <summary>
        /// Zero means no page has arrived since StartScan, which keeps the timeout check idle.
        /// </summary>
        private long scanTimeMS = 0;  //记录上次扫描的时间

        /// <summary>
        /// guid and timeStap form the file-name prefix shared by every page of one StartScan
        /// session, not just one pair.
        /// </summary>
        private int guid;  //唯一码，前后两张图片同一个
        private string timeStap; //时间戳，前后两张图片同一个

        private ZyServerProxy ServerProxy;
        /// <summary>
        /// Set by StartScan; when true, each completed pair is queued as soon as its back page
        /// arrives.
        /// </summary>
        private Boolean isSynUpload;

        private string tempDir;      //文件临时目录
        /// <summary>
        /// Created on first read as a randomly named folder under the system temp path; a value
        /// assigned through the setter is returned as is, without being created.
        /// </summary>
        public string TempDir        //临时文件目录
        {
            get
            {
                if (tempDir == null)
                {
                    tempDir = Path.Combine(Path.GetTempPath(), "ZyCardUploader", Path.GetRandomFileName());
                    Directory.CreateDirectory(tempDir);
                }
                return tempDir;
            }
            set
            {
                tempDir = value;
            }
        }

        #endregion

        #region Constructors
        public ZyCardUploaderController()
        { } 
        /// <summary>
        /// Order matters: the path lists exist before any scan event, and the view is built with
        /// this controller and becomes the Invoker of both the model and the upload status.
        /// ShowDialog comes last because it blocks until the form closes.
        /// </summary>
        public ZyCardUploaderController(string jsonInfo, Dictionary<string, string> cookies)
        {
            Model = ZyCardUploaderModel.FromJson(jsonInfo);
            Model.LocalPathList = new List<string>();
            Model.PreDelLocalPaths = new List<string>();
            Model.CurrentPathList = new List<string>();
            Model.MacAddress = GetMACAddress();
            View = new ZyCardUploaderForm(this);
            Model.Invoker = View;
            ServerProxy = new ZyServerProxy(cookies, Model.ZyId, Model.HomeworkId, Model.UserId, "10", Model.MacAddress);
            UploadFileService = new ZyUploadFileService(ServerProxy);
            UploadFileService.UploadFileStatus.Invoker = View;

            View.ShowDialog();  //显示
        }

        #endregion

        /// <summary>
        /// Naming trace after the increment: ScannedCount 1 gives 1A, 2 gives 1B and 3 gives 2A.
        /// The stored path is the PNG returned by SaveStreamToFile. A front only sets
        /// FrontImagePath, while a back also inserts the pair's node at the top of the tree.
        /// </summary>
        public void ScannerEvent_PageDone(object sender, System.Drawing.Image e)  //扫描后的结果
        {
            Model.CurrentScannedCount++;
            Model.ScannedCount += 1;

            // Fills the prefix only if StartScan has not set it.
            if (guid == 0 || timeStap == "")
            {
                guid = Math.Abs(GetGuidHashCode());
                timeStap = GetTimeStamp();
            }
            //GUID+时间戳+序号A/B（不含路径，不含扩展名）
            string fileName = string.Format("{0}_{1}_{2}", guid, timeStap, Model.ScannedCount % 2 != 0 ?
                 ((Model.ScannedCount + 1) / 2) + "A" : (Model.ScannedCount / 2) + "B");

            string localFileName = SaveStreamToFile(e, fileName);   //返回本地图片路径
            if ((Model.ScannedCount + 1) % 2 == 0)
                Model.FrontImagePath = localFileName;
            else
            {
                Model.BackImagePath = localFileName;
                TreeNode mytree = new TreeNode("第" + ((Model.ScannedCount + 1) / 2) + "张");  //左边树状显示的节点名称
                View.treeView.Nodes.Insert(0, mytree);   //将新节点加到图像列表最上面
                View.treeView.ExpandAll();
            }

            Model.CurrentPathList.Add(localFileName);  //记录当前用户扫描的图片路径
            Model.LocalPathList.Add(localFileName);   //记录历史以来的所有图片路径
            Model.PreDelLocalPaths.Add(localFileName);   //缓存记录历史以来的所有图片路径
            ChangeBoxImg();

            scanTimeMS = Environment.TickCount;  //当前系统运行时间

            // In synchronous mode, each back page moves all pending paths, oldest first, into the
            // upload queue; a Failed status is kept rather than overwritten.
            if (isSynUpload && (Model.ScannedCount % 2 == 0))  //同步上传模式  开始上传
            {
                int tmpCount = Model.CurrentPathList.Count;
                for (int i = tmpCount; i > 0; i--)
                {
                    UploadFileService.AddUploadFile(Model.CurrentPathList[0]);
                    Model.CurrentPathList.RemoveAt(0);
                }
                if (Model.Status != UploadStatus.Failed)
                    Model.Status = UploadStatus.Uploading;
            }

            SaveConfigIfNeed();
        }

        /// <summary>
        /// Earlier bitmaps are disposed before loading, since a Bitmap opened from a file holds
        /// that file until disposed. FrontImagePath must name a readable file; an empty
        /// BackImagePath leaves the right box blank.
        /// </summary>
        private void ChangeBoxImg()  //更新界面显示的图片
        {
            DisposeBmp();
            frontBitmap = new Bitmap(Model.FrontImagePath);
            View.picBoxLeft.Image = frontBitmap;

            backBitmap = string.IsNullOrEmpty(Model.BackImagePath) ? null : new Bitmap(Model.BackImagePath);
            View.picBoxRight.Image = backBitmap;
        }
        /// <summary>
        /// Static, so it acts on the bitmaps shared by every controller instance. It does not clear
        /// the fields, and callers replace both images right after.
        /// </summary>
        public static void DisposeBmp()//释放内存
        {
            if (frontBitmap != null)
                frontBitmap.Dispose();
            if (backBitmap != null)
                backBitmap.Dispose();
        }

        /// <summary>
        /// Static: one displayed pair per process, however many controllers exist.
        /// </summary>
        public static Bitmap frontBitmap = null;
        public static Bitmap backBitmap = null;

        //如果是第一次保存，则保存一下Dir配置
        private Boolean _configSaved = false;  //标志是否已经保存Dir配置
        /// <summary>
        /// Runs once per instance, guarded by _configSaved. The first saved page records TempDir
        /// under the key ZyId_CourseId, which also forces TempDir's creation.
        /// </summary>
        private void SaveConfigIfNeed()
        {
            if (!_configSaved)
            {
                StuCardUploadConfig c = new StuCardUploadConfig();
                c.Key = Model.ZyId + "_" + Model.CourseId;
                c.ImgDir = TempDir;
                c.Save();

                _configSaved = true;
            }
        }

        /// <summary>
        /// Each call starts a new naming prefix and replaces any previous timer with a fresh one
        /// firing every 10 seconds. scanTimeMS is zeroed so the timeout check waits for this
        /// session's first page before the scanner helper is started.
        /// </summary>
        public void StartScan(Boolean isSynUpload)  //开始扫描  isSynUpload：是否扫描一张上传一张
        {
            Model.DpiScannedCount = 0;
            this.isSynUpload = isSynUpload;

            guid = Math.Abs(GetGuidHashCode());//GUID的hash（不含负数符号）
            timeStap = GetTimeStamp();        //时间戳（年月日时分秒）
            if (checkScanCountTimer != null)
            {
                checkScanCountTimer.Enabled = false;
                checkScanCountTimer.Close();
            }

            checkScanCountTimer = new System.Timers.Timer(10000);
            checkScanCountTimer.Elapsed += new ElapsedEventHandler(asyncCheckScanCount);
            checkScanCountTimer.SynchronizingObject = View;
            checkScanCountTimer.AutoReset = true;
            checkScanCountTimer.Enabled = true;

            scanTimeMS = 0;  //上次扫描的时间为0

            ZyTwainHelper.Instance.StartScan();
        }

        //如果距上次扫描超过10分钟且只扫描了单面，则删除最后一张图片
        public void asyncCheckScanCount(object source, ElapsedEventArgs e)
        {
            // Tick counts are in milliseconds. Example: if page 5, a front, arrived at tick T, the
            // first check at or after T+600000 removes it and leaves 4 pages. ScannedCount is then
            // even, so later checks do nothing until another page comes.
            if (scanTimeMS > 0 && Environment.TickCount - scanTimeMS >= exceptTimeoutMS && Model.ScannedCount % 2 == 1)
            {
                RemoveTheLastImgPath();
            }
        }

        public void closeCheckScanCountTimer()
        {
            if (checkScanCountTimer != null)
            {
                checkScanCountTimer.Enabled = false;
                checkScanCountTimer.Close();
            }
        }

        #region ==图片列表相关方法

        /// <summary>
        /// pageNum is 1-based: page 3 shows LocalPathList[4] and [5]. If either index is out of
        /// range the paths stay as they were, but ChangeBoxImg still reloads them.
        /// </summary>
        public void ImageTreeNodeSelected(int pageNum)
        {   //页码从1开始
            if (pageNum == 0)
            {   //表明不存在页码时，将当前显示的图片清空
                Model.FrontImagePath = string.Empty;
                Model.BackImagePath = string.Empty;
                View.picBoxLeft.Image = null;
                View.picBoxRight.Image = null;
                View.ClearImg();
                return;
            }
            if ((pageNum * 2 - 2) < Model.LocalPathList.Count && (pageNum * 2 - 1) < Model.LocalPathList.Count)
            {
                Model.FrontImagePath = Model.LocalPathList[pageNum * 2 - 2];
                Model.BackImagePath = Model.LocalPathList[pageNum * 2 - 1];
            }
            ChangeBoxImg();
        }

        /// <summary>
        /// Example: index 2 removes entries 3 and then 2, the higher first so the lower index still
        /// points at the right entry. If neither path was still pending in CurrentPathList, the
        /// pair's upload counts are reduced; if only one was pending, no count changes.
        /// </summary>
        public void DeleteOneOfLocalPathList(int index)
        { //index索引从1开始
            if (((index) * 2 - 1) < Model.LocalPathList.Count && ((index) * 2 - 2) < Model.LocalPathList.Count)
            {
                string imgR = Model.LocalPathList[(index) * 2 - 1];
                string imgL = Model.LocalPathList[(index) * 2 - 2];
                int countBefore = Model.CurrentPathList.Count;
                Model.CurrentPathList.Remove(imgR);
                Model.CurrentPathList.Remove(imgL);
                if (Model.CurrentPathList.Count == countBefore) //若执行上述操作后列表的个数没变则表明删除的图片已上传，需要减掉
                {
                    UploadFileService.UploadFileStatus.UploadSuccessTotal -= 2;
                    UploadFileService.ReduceOne();
                }
                Model.LocalPathList.RemoveAt((index) * 2 - 1);
                Model.LocalPathList.RemoveAt((index) * 2 - 2);
            }
        }

        /// <summary>
        /// Expects both lists to be non-empty, or RemoveAt throws. It then shows the last complete
        /// pair: 5 paths become 4, and 4 / 2 selects page 2, while 1 path becomes 0 and clears the
        /// display.
        /// </summary>
        public void RemoveTheLastImgPath()
        {
            Model.LocalPathList.RemoveAt(Model.LocalPathList.Count - 1);
            Model.CurrentPathList.RemoveAt(Model.CurrentPathList.Count - 1);
            ImageTreeNodeSelected(Model.LocalPathList.Count > 0 ? (Model.LocalPathList.Count / 2) : 0);
            Model.ScannedCount -= 1;
            Model.CurrentScannedCount -= 1;
        }

        #endregion

        /// <summary>
        /// Returns at once; the queueing runs on a thread-pool thread and moves each pending path,
        /// oldest first.
        /// </summary>
        public void Upload()
        {
            Task.Run(() =>
            {
                if (Model.Status != UploadStatus.Failed)
                    Model.Status = UploadStatus.Uploading;  //开始上传
                int count = Model.CurrentPathList.Count;
                for (int i = count; i > 0; i--)
                {
                    UploadFileService.AddUploadFile(Model.CurrentPathList[0]);
                    Model.CurrentPathList.RemoveAt(0);
                }
            });
        }

        /// <summary>
        /// Builds one model per zip that carries the session identity, with CardCount set to half
        /// the zip's image count (7 images give 3). A pass counts as saved when cnt reaches
        /// zips.Length, which an empty array satisfies at once. If none of the three passes does,
        /// Status becomes Failed.
        /// </summary>
        public void SaveZips(ZipInfo[] zips)
        {
            bool isSaveSuccess = false;
            //添加失败重试机制,最多试三次
            for (int i = 0; i < 3; i++)
            {
                int cnt = 0;
                foreach (var zip in zips)
                {
                    ZyCardUploaderModel scanData = new ZyCardUploaderModel();
                    scanData.ZyId = Model.ZyId;
                    scanData.ZyName = Model.ZyName;
                    scanData.HomeworkId = Model.HomeworkId;
                    scanData.UserId = Model.UserId;
                    scanData.MacAddress = Model.MacAddress;
                    scanData.CourseId = Model.CourseId;
                    scanData.CourseName = Model.CourseName;

                    scanData.ZipPathList = new List<string>();
                    scanData.ZipPathList.Add(zip.ServerPath);

                    logger.Info("********保存数据到DB:" + zip.ServerPath);

                    scanData.CardCount = zip.Count / 2;

                    try
                    {
                        cnt++;
                    }
                    catch (Exception)
                    {
                        Console.WriteLine(">>>>作业：" + Model.ZyName + "的答题卡zip包保存失败！");
                    }
                }
                if (cnt == zips.Length)
                {
                    isSaveSuccess = true;
                    break;
                }
            }
            if (!isSaveSuccess)
            {
                Model.Status = UploadStatus.Failed;
            }
        }

        /// <summary>
        /// Stops the timer, then clears the upload service and model data; StartScan creates a new
        /// timer for the next session.
        /// </summary>
        public void ResetModel()
        {
            if (checkScanCountTimer != null)
            {
                checkScanCountTimer.Enabled = false;
                checkScanCountTimer.Close();
            }

            UploadFileService.Reset();
            Model.ResetData();
        }

        /// <summary>
        /// Unlike ResetModel, this leaves the model data in place and tears down the upload
        /// service.
        /// </summary>
        public void Destroy()
        {
            //停止计时
            if (checkScanCountTimer != null)
            {
                checkScanCountTimer.Enabled = false;
                checkScanCountTimer.Close();
            }
            UploadFileService.Destroy();
        }

        /// <summary>
        /// Native conversion from the JPEG at srcFile to a PNG at destFile; SaveStreamToFile does
        /// not use its return value.
        /// </summary>
        [DllImport("png-process.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int convert2bitpng(string srcFile, string destFile);

        #region ==工具方法

        /// <summary>
        /// Hash codes can be negative, so callers take Math.Abs.
        /// </summary>
        private int GetGuidHashCode()
        {
            return Guid.NewGuid().GetHashCode();
        }

        /// <summary>
        /// Local time as 14 digits, year through second; two sessions started in the same second
        /// share a stamp and differ only by guid.
        /// </summary>
        private string GetTimeStamp()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// Saves the page as JPEG with the system JPEG encoder and then disposes the image, so the
        /// scanner's Image must not be used afterwards. Returns the PNG path even if the conversion
        /// threw, which is only written to the console.
        /// </summary>
        private string SaveStreamToFile(Image img, string fileName)
        {
            string filePath = Path.Combine(TempDir, fileName + ".jpg");

            ImageCodecInfo jpgInfo = null;
            foreach (ImageCodecInfo info in ImageCodecInfo.GetImageEncoders())
            {
                if (info.MimeType == "image/jpeg") { jpgInfo = info; break; }
            }
            img.Save(filePath, jpgInfo, null);
            img.Dispose();

            //再存一份Png，后面上传Png
            string pngPath = Path.Combine(TempDir, fileName + ".png");
            try
            {
                //1bit 
                convert2bitpng(filePath, pngPath);
            }
            catch (System.Exception)
            {
                Console.WriteLine(">>>>作业扫描的答题卡转换为png格式错误！");
            }           
            return pngPath;
        }

        /// <summary>
        /// Keeps the first interface whose physical address is non-empty, as hex digits without
        /// separators, and ignores the interfaces after it. If no interface has an address, the
        /// result is an empty string.
        /// </summary>
        public string GetMACAddress()
        {
            NetworkInterface[] netCards = NetworkInterface.GetAllNetworkInterfaces();
            string macAddress = string.Empty;
            foreach (NetworkInterface netCard in netCards)
            {
                if (macAddress == string.Empty)
                {
                    netCard.GetIPProperties();
                    macAddress = netCard.GetPhysicalAddress().ToString();
                }
            }
            return macAddress;
        }
        #endregion
    }
}
