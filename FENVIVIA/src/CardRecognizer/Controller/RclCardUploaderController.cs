/*
 * Drives scanning of two-sided answer cards: each page given to ScannerEvent_PageDone is saved as
 * a JPEG, converted to a PNG in a per-controller temp folder, paired by the running scan count
 * into a front (odd count) or a back (even count), previewed in the form and queued in the Model's
 * path lists. Pages go to RclUploadFileService after every complete card when StartScan asked for
 * synchronous upload, or all at once through Upload. A 10 s timer started by StartScan drops a
 * lone front once no page has arrived for 600 s. The constructor builds everything, then blocks in
 * ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using FENVIVIA.CardRecognizer.Model;
using FENVIVIA.CardRecognizer.UI;
using FENVIVIA.CardRecognizer.Util;
using FENVIVIA.Common.Twain;
using NLog;

namespace FENVIVIA.CardRecognizer.Controller
{
    public class RclCardUploaderController
    {
        //超时时间，600s
        private const int exceptTimeoutMS = 600 * 1000;
        /// <summary>
        /// Created by StartScan with a 10 s interval; stopped and closed by
        /// closeCheckScanCountTimer, ResetModel, Destroy and the next StartScan.
        /// </summary>
        private System.Timers.Timer checkScanCountTimer;
        /// <summary>
        /// Environment.TickCount of the last page received; 0 means no page since StartScan, which
        /// turns the timeout check off.
        /// </summary>
        private long scanTimeMS;
        /// <summary>
        /// guid and timeStap form the file-name prefix shared by every page of one scan run;
        /// StartScan sets both.
        /// </summary>
        private int guid;
        private string timeStap;

        public RclCardUploaderModel Model { set; get; }
        public RclUploadFileService UploadFileService { set; get; }
        public RclCardUploaderForm View { set; get; }
        private RclServerProxy ServerProxy;

        //是否同步上传适配
        private bool isSynUpload;

        #region 构造方法

        public RclCardUploaderController()
        {

        }

        private static Logger logger = LogManager.GetCurrentClassLogger();
        
        public RclCardUploaderController(string jsonInfo, Dictionary<string, string> cookies)
        {
            //initiate Model 
            Model = RclCardUploaderModel.FromJson(jsonInfo);
            // LocalPathList keeps every page in scan order (fronts at even indexes, backs at odd),
            // CurrentPathList keeps the pages not yet handed to the upload service, and
            // PreDelLocalPaths collects every saved page path.
            Model.LocalPathList = new List<string>();
            Model.PreDelLocalPaths = new List<string>();
            Model.CurrentPathList = new List<string>();

            Model.MacAddress = GetMACAddress();

            View = new RclCardUploaderForm(this);
            Model.Invoker = View;
            
            ServerProxy = new RclServerProxy(cookies, Model.RclId, Model.UserId,"2",Model.MacAddress);
            UploadFileService = new RclUploadFileService(ServerProxy);
            UploadFileService.UploadFileStatus.Invoker = View;

            // ShowDialog blocks until the form closes, so all setup must come before it and the
            // constructor returns only when the dialog ends.
            View.ShowDialog();
        }
        #endregion

        #region 临时图片目录
        private string tempDir;

        public string TempDir
        {
            get
            {
                // Created on first read as a random subfolder of RclCardUploader in the system
                // temp folder, then reused; the setter replaces the path without creating the
                // folder.
                if (tempDir == null)
                {
                    tempDir = Path.Combine(Path.GetTempPath(), "RclCardUploader", Path.GetRandomFileName());
                    Directory.CreateDirectory(tempDir);
                }

                return tempDir;
            }
            set { tempDir = value; }
        }
        #endregion

        #region 处理扫描事件

        /// <summary>
        /// Becomes true after the first page, so the upload config is saved once per controller.
        /// </summary>
        private bool _configSaved;

        public void ScannerEvent_PageDone(object sender, Image e)
        {
            Model.CurrentScannedCount++;
            Model.ScannedCount++;

            //修复计算hash值会有负数文件重名问题（按理说不会重名，这样的话数量会异常），用绝对值可解...
            if (guid == 0 || timeStap == "")
            {
                // StartScan normally sets the prefix; this covers pages arriving while guid is
                // still 0.
                guid = Math.Abs(GetGuidHashCode());
                timeStap = GetTimeStamp();
            }

            // The suffix pairs pages into cards: count 3 gives "2A" (front of card 2), count 4
            // gives "2B" (back of card 2).
            string name = string.Format("{0}_{1}_{2}", guid, timeStap, Model.ScannedCount % 2 != 0 ? (Model.ScannedCount + 1) / 2 + "A" : Model.ScannedCount / 2 + "B");
            string fileLocalPath = SaveStreamToFile(e, name);
            // (count + 1) % 2 == 0 holds for odd counts, so odd pages are fronts; an even page
            // completes a card and adds its tree node.
            if ((Model.ScannedCount + 1) % 2 == 0)
                Model.FrontImagePath = fileLocalPath;
            else
            {
                Model.BackImagePath = fileLocalPath;

                // (count + 1) / 2 equals count / 2 for an even count, e.g. count 4 gives card 2;
                // inserting at index 0 keeps the newest card on top.
                TreeNode node = new TreeNode("第" + (Model.ScannedCount + 1) / 2 + "张");
                View.treeView.Nodes.Insert(0, node);
                View.treeView.ExpandAll();
            }
            Model.CurrentPathList.Add(fileLocalPath);
            Model.LocalPathList.Add(fileLocalPath);
            Model.PreDelLocalPaths.Add(fileLocalPath);

            // Reloads both picture boxes from FrontImagePath and BackImagePath.
            ChangeBoxImg();

            //扫描到数据時局部超時開始計時
            scanTimeMS = Environment.TickCount;

            //同步上传功能
            if (isSynUpload)
            {

                // Only an even count means a full card is present; the loop hands every pending
                // path to the service and empties CurrentPathList.
                if (Model.ScannedCount % 2 == 0) //为偶数时开始上传单张答题卡数据
                {
                    while (Model.CurrentPathList.Count > 0)
                    {
                        UploadFileService.AddUploadFile(Model.CurrentPathList[0]);
                        Model.CurrentPathList.RemoveAt(0);
                    }
                    if (Model.Status != UploadStatus.Failed)
                        Model.Status = UploadStatus.Uploading;

                }
            }

            SaveConfigIfNeed();
        }

        /*切换扫描图片方案*/
        public static Bitmap frontBitmap;
        /// <summary>
        /// Static, so the preview bitmaps are shared by all controller instances.
        /// </summary>
        public static Bitmap backBitmap;
        /// <summary>
        /// Native converter called with the JPEG path and the target PNG path.
        /// </summary>
        [DllImport("png-process.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int convert2bitpng(System.String a, System.String b);
        private void ChangeBoxImg()
        {
            // Frees the previous preview bitmaps first; a Bitmap built from a file keeps that file
            // locked until it is disposed.
            DisposeBmp();
            frontBitmap = new Bitmap(Model.FrontImagePath);
            View.picBoxLeft.Image = frontBitmap;
            // An empty BackImagePath leaves the right box without an image.
            backBitmap = string.IsNullOrEmpty(Model.BackImagePath) ? null : new Bitmap(Model.BackImagePath);
            View.picBoxRight.Image = backBitmap;
        }

        /// <summary>
        /// Disposes both bitmaps but leaves the fields and the picture boxes pointing at them, so
        /// new images must be assigned right after, as ChangeBoxImg does.
        /// </summary>
        public static void DisposeBmp()
        {
            if (frontBitmap != null)
            {
                frontBitmap.Dispose();
            }
            if (backBitmap != null)
            {
                backBitmap.Dispose();
            }
        }

        private void SaveConfigIfNeed()
        {
            if (_configSaved) return;

            var config = new StuCardUploadConfig();
            // The key combines RclId and CourseId, and the saved config records where this run's
            // images are kept.
            config.Key = Model.RclId + "_" + Model.CourseId;
            config.ImgDir = TempDir;
            config.Save();

            _configSaved = true;
        }
        #endregion

        /// <summary>
        /// Resets the DPI count, takes a fresh file-name prefix and replaces the timer before the
        /// scanner starts, so pages from this run never fall under an older prefix or timer.
        /// </summary>
        public void StartScan(bool isSynUpload)
        {
            Model.DpiScannedCount = 0;
            this.isSynUpload = isSynUpload;
            guid = Math.Abs(GetGuidHashCode());
            timeStap = GetTimeStamp();
            // Closes the earlier timer so that only one timer ticks at a time.
            if (checkScanCountTimer != null)
            {
                checkScanCountTimer.Enabled = false;
                checkScanCountTimer.Close();
            }

            //通过开启timer处理此类临时中断问题，扫描时显示局部临时超时
            checkScanCountTimer = new System.Timers.Timer(10000);
            checkScanCountTimer.Elapsed += new ElapsedEventHandler(asyncCheckScanCount);
            // Marshals each Elapsed call onto the form's thread, where the Model and the picture
            // boxes are touched.
            checkScanCountTimer.SynchronizingObject = View;
            checkScanCountTimer.AutoReset = true;
            checkScanCountTimer.Enabled = true;
            // Zero keeps asyncCheckScanCount idle until the first page sets a tick count.
            scanTimeMS = 0;

            RclTwainHelper.Instance.StartScan();
        }

        /// <summary>
        /// Runs on the window's thread. After 600 s without a page, an odd count means a front with no
        /// back, and that lone front is dropped.
        /// </summary>
        public void asyncCheckScanCount(Object source, ElapsedEventArgs e)
        {
            // 600 * 1000 ms = 600 s since the last page; the check runs every 10 s tick while
            // scanTimeMS stays set.
            if (scanTimeMS > 0 && Environment.TickCount - scanTimeMS >= exceptTimeoutMS)
            {
                if (Model.ScannedCount % 2 == 1)
                {
                    RemoveTheLastImgPath();
                }
            }

        }

        //停止scan进程时关闭timer
        public void closeCheckScanCountTimer()
        {
            // Close also releases the timer; it is not recreated until the next StartScan.
            if (checkScanCountTimer != null)
            {
                checkScanCountTimer.Enabled = false;
                checkScanCountTimer.Close();
            }
        }
       
        public void ImageTreeNodeSelected(int pageNum)
        {
            // Card 0 means nothing is selected: paths and picture boxes are cleared and no bitmap
            // is loaded.
            if (pageNum == 0)
            {
                Model.FrontImagePath = string.Empty;
                Model.BackImagePath = string.Empty;
                View.picBoxLeft.Image = null;
                View.picBoxRight.Image = null;
                View.ClearImg();
                return;
            }

            // Card n uses indexes 2n-2 (front) and 2n-1 (back), e.g. card 3 uses 4 and 5; when the
            // back is missing the paths stay as they were and the current images are reloaded.
            if (pageNum * 2 - 2 < Model.LocalPathList.Count && pageNum * 2 - 1 < Model.LocalPathList.Count)
            {
                Model.FrontImagePath = Model.LocalPathList[pageNum * 2 - 2];
                Model.BackImagePath = Model.LocalPathList[pageNum * 2 - 1];

            }

            ChangeBoxImg();
        }
        /// <summary>
        /// 删除张卡片
        /// </summary>
        /// <param name="index"></param>
        public void DeleteOneOfLocalPathList(int index)
        {
            // Same index mapping as ImageTreeNodeSelected; the back index 2n-1 is the larger one,
            // so its check alone decides.
            if (index * 2 - 1 < Model.LocalPathList.Count && index * 2 - 2 < Model.LocalPathList.Count)
            {
                string tempsB = Model.LocalPathList[index * 2 - 1];
                string tempsA = Model.LocalPathList[index * 2 - 2];
                int currentPathListCount = Model.CurrentPathList.Count;
                Model.CurrentPathList.Remove(tempsB);
                Model.CurrentPathList.Remove(tempsA);
                // An unchanged count means neither path was still pending, so the card had already
                // gone to the upload service and its counts must be taken back.
                if (Model.CurrentPathList.Count == currentPathListCount)
                {
                    // Two files per card, so the success total drops by 2.
                    UploadFileService.UploadFileStatus.UploadSuccessTotal = UploadFileService.UploadFileStatus.UploadSuccessTotal - 2;
                    UploadFileService.ReduceOne();
                }
                // The back is removed first; removing the front first would shift the back down
                // one index.
                Model.LocalPathList.RemoveAt(index * 2 - 1);
                Model.LocalPathList.RemoveAt(index * 2 - 2);
            }
        }
        
        public void RemoveTheLastImgPath()
        {
            // Both lists must hold at least one entry, or RemoveAt(-1) throws
            // ArgumentOutOfRangeException.
            Model.LocalPathList.RemoveAt(Model.LocalPathList.Count - 1);
            Model.CurrentPathList.RemoveAt(Model.CurrentPathList.Count - 1);
            // Shows the last complete card, e.g. 5 paths drop to 4 and card 2 is selected. No tree
            // node is removed because fronts never add one.
            ImageTreeNodeSelected(Model.LocalPathList.Count > 0 ? Model.LocalPathList.Count / 2 : 0);

            //减掉此前扫描成功的计数
            Model.ScannedCount -= 1;  //总扫描数
            Model.CurrentScannedCount -= 1;  //已上交扫描数
        }

        #region 上传功能
        /// <summary>
        /// 上传本地已接受的文件列表，主动上传方式使用
        /// </summary>
        public void Upload()
        {
            //判断线程内没有任何访问view实例的操作
            System.Threading.Tasks.Task.Run(()=> {

                // Runs on a thread-pool thread, so Status and the path lists are changed off the
                // form's thread.
                if (Model.Status != UploadStatus.Failed)
                    Model.Status = UploadStatus.Uploading;

                // The count is read once; each pass takes index 0, so the paths reach the service
                // in scan order.
                for (int i = Model.CurrentPathList.Count; i > 0; i--)
                {
                    UploadFileService.AddUploadFile(Model.CurrentPathList[0]);
                    Model.CurrentPathList.RemoveAt(0);
                }
            });
        }
        /// <summary>
        /// Builds one model per zip, copying the session fields, and makes up to three passes; if
        /// no pass reaches every zip, Status becomes Failed.
        /// </summary>
        public void SaveZips(ZipInfo[] zips)
        {
            bool successed = false;
            for (int m = 0; m < 3; m++) //重试三次
            {
                int successTime = 0;
                foreach (ZipInfo zip in zips)
                {
                    RclCardUploaderModel model2D = new RclCardUploaderModel();
                    //一张卡的正反，则考生信息等相同
                    model2D.RclId = Model.RclId;
                    model2D.RclName = Model.RclName;
                    model2D.UserId = Model.UserId;
                    model2D.MacAddress = Model.MacAddress;
                    model2D.CourseId = Model.CourseId;
                    model2D.CourseName = Model.CourseName;

                    model2D.ZipPathList = new List<string>();
                    model2D.ZipPathList.Add(zip.ServerPath);

                    logger.Info("********保存数据到DB:"+zip.ServerPath);
                    // Two images per card, e.g. a zip holding 7 images gives CardCount 3.
                    model2D.CardCount = zip.Count / 2;
                    try
                    {
                        successTime++;
                    }
                    catch (Exception)
                    {
                        Console.WriteLine(">>>>周周乐：" + Model.RclName + "的答题卡zip包保存失败！");
                    }
                }
                // A pass counts as done only when every zip counted; an empty array matches at
                // once (0 == 0).
                if (successTime == zips.Length)
                {
                    successed = true;
                    break;
                }
            }
            if (!successed)
                Model.Status = UploadStatus.Failed;
        }
        #endregion

        #region 扫描类型切换开始和恢复默认

        /// <summary>
        /// Stops the timer before clearing the upload service and the model data.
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
        #endregion

        #region 销毁
        /// <summary>
        /// Stops the timer, then tears down the upload service.
        /// </summary>
        public void Destroy()
        {
            if (checkScanCountTimer != null)
            {
                checkScanCountTimer.Enabled = false;
                checkScanCountTimer.Close();
            }
            UploadFileService.Destroy();
        }

        #endregion

        /// <summary>
        /// 获取唯一hascode
        /// </summary>
        /// <returns></returns>
        private int GetGuidHashCode()
        {
            return Guid.NewGuid().GetHashCode();
        }
        /// <summary>
        /// 获取当前年月日时分秒，格式yyyyMMddHHmmss
        /// </summary>
        /// <returns></returns>
        private string GetTimeStamp()
        {
            // Local time to the second, as 14 digits; runs started in the same second share it,
            // and the guid hash keeps their names apart.
            return DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// Disposes the image it is given, so the caller must not use it afterwards.
        /// </summary>
        private string SaveStreamToFile(Image img, string fileName)
        {
            string fileLocalPath = string.Concat(Path.Combine(TempDir, fileName), ".jpg");

            ImageCodecInfo info = null;
            // Takes the first installed encoder whose MIME type is image/jpeg.
            foreach (ImageCodecInfo temp in ImageCodecInfo.GetImageEncoders())
            {
                if (temp.MimeType == "image/jpeg")
                {
                    info = temp;
                    break;
                }
            }

            img.Save(fileLocalPath, info, null);
            img.Dispose();
            //png格式图片
            string pngLocalPath = string.Concat(Path.Combine(TempDir, fileName), ".png");
            try
            {
                // The int this call returns is not read, and an exception only prints a console
                // line.
                convert2bitpng(fileLocalPath,pngLocalPath);
            }
            catch (Exception)
            {
                Console.WriteLine(">>>>周周乐扫描的答题卡转换为png格式错误！");
            }
            // The PNG path is returned whatever the conversion did, and ChangeBoxImg later opens
            // that path.
            return pngLocalPath;
        }

        public string GetMACAddress()
        {
            System.Net.NetworkInformation.NetworkInterface[] nis = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            String result = string.Empty;
            foreach (System.Net.NetworkInformation.NetworkInterface ni in nis)
            {
                // Interfaces whose physical address prints as an empty string are passed over, so
                // the result is the first non-empty address (uppercase hex without separators), or
                // empty if there is none.
                if (result == string.Empty) // 只取第一个地址
                {
                    ni.GetIPProperties();
                    result = ni.GetPhysicalAddress().ToString();
                }
            }
            return result;
        }
    }
}
