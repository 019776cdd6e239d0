/*
 * Runs one scan-and-upload session for answer card images. The constructor builds the model from
 * JSON and creates the form and the server proxy, and preCheck polls the server's template
 * verification before it opens the dialog. Each scanned page arrives through ScannerEvent_PageDone
 * and is saved to a per-session temp folder as TIFF or PNG, depending on
 * GlobalParams.IsClientRecognize. Pages are paired as front and back by count, and each finished
 * pair is queued on UploadFileService. A ten-second timer watches for a batch stuck on a single
 * page, and SaveZips records each zip on the server, setting the model to Failed after three
 * unsuccessful passes. Model.LocalPathList keeps every page in scan order, so card n sits at
 * indexes 2n-2 and 2n-1, and the viewing and deleting methods depend on that layout.
 */
using Newtonsoft.Json.Linq;
using NLog;
using FENVIVIA.CardRecognizer.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service;
using FENVIVIA.CardRecognizer.UI;
using FENVIVIA.CardRecognizer.Util;
using FENVIVIA.Common.Twain;
using FENVIVIA.Common.Util;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.Controller
{
    /// <summary>
    /// 
    /// 提供与卡校验上传相关功能的实现
    /// </summary>
    public class CardUploaderController
    {
        #region 初始化
        /// <summary>
        /// Win32 MessageBox style flags. MB_OK is zero, so passing it alone gives a plain OK box,
        /// while MB_TOPMOST | MB_TASKMODAL keeps the colour-mode warning above the scanning window.
        /// </summary>
        private const int MB_OK = 0x00000000;
        private const int MB_DEFBUTTON2 = 0x00000100;
        private const int MB_TASKMODAL = 0x00002000;
        private const int MB_TOPMOST = 0x00040000;
        /// <summary>
        /// asyncCheckScanCount compares this limit against differences of Environment.TickCount,
        /// which are in milliseconds.
        /// </summary>
        private const int exceptTimeoutMS = 10 * 60 * 1000;//10分钟
        /// <summary>
        /// The constructor fills this from the installed encoders; it stays null if no encoder
        /// reports the TIFF MIME type.
        /// </summary>
        private ImageCodecInfo tiffCodecInfo;
        private string dpiErrorDir;
        /// <summary>
        /// Only asyncGetVeryResult writes this and only preCheck reads it; preCheck opens the
        /// dialog for any value other than 2 or 3.
        /// </summary>
        private int tmplVeryResult;  //0:校错处理中，1:校错通过, 2:校错不通过, or 3.校验超时

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The same instance is also stored in GlobalParams.ServerProxy by the constructor.
        /// </summary>
        public ServerProxy ServerProxy;

        /// <summary>
        /// StartScan sets this; when it is true, each completed front/back pair moves Model.Status
        /// to Uploading unless the status is already Failed.
        /// </summary>
        private bool isSynUpload;

        /// <summary>
        /// Called with IntPtr.Zero as hWnd, so each box has no owner window and blocks the calling
        /// thread until it is dismissed.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "MessageBox", CharSet = CharSet.Unicode)]
        public static extern int MessageBox(IntPtr hWnd, string text, string caption, uint type);

        /// <summary>
        /// 卡上传相关数据模型
        /// </summary>
        public CardUploaderModel Model { get; set; }

        public UserInfoModel UserModel { get; set; }

        public UploadFileService UploadFileService { get; set; }

        /// <summary>
        /// 卡上传对应的界面
        /// </summary>
        public CardUploaderForm View { get; set; }

        /// <summary>
        /// Leaves every property null, so Model, View, ServerProxy and UploadFileService must be
        /// assigned before other members are used, because most of them dereference these without
        /// checks.
        /// </summary>
        public CardUploaderController()
        {
           

        }

        


        /// <summary>
        /// Steps run in order: model, MAC address, encoder, form, proxy, verification and upload
        /// service. The form must exist before the proxy and preCheck, since preCheck eventually
        /// calls View.ShowDialog.
        /// </summary>
        public CardUploaderController(string jsonInfo, string userInfo, Dictionary<string, string> cookies)
        {
            //数据模型初始化
            Model = CardUploaderModel.FromJson(jsonInfo);
            // All three path lists start empty here, replacing whatever the JSON model held.
            Model.LocalPathList = new List<string>();
            Model.PreDelLocalPaths = new List<string>();
            Model.CurrentPathList = new List<string>();
            UserModel = UserInfoModel.FromJson(userInfo);
            Model.UserId = UserModel.UserId;
            // The MAC address is copied into every zip record that SaveZips sends.
            Model.MacAddress = this.GetMACAddress();
            foreach (ImageCodecInfo info in ImageCodecInfo.GetImageEncoders())
            {
                // The first encoder whose MIME type matches wins, and the loop stops there.
                if (info.MimeType == "image/tiff")
                {
                    this.tiffCodecInfo = info;
                    break;
                }
            }
            dpiErrorDir = null;

            this.View = new CardUploaderForm(this);
            Model.Invoker = View;

            //网络代理数据模型
            ServerProxy = new ServerProxy(cookies, UserModel.UserId, UserModel.OrgId, Model.ExamPlanId, Model.PaperId);
            // Publishing the proxy globally lets other code reach the same session cookies and ids
            // without holding this controller.
            GlobalParams.ServerProxy = ServerProxy;

            //上传文件相关服务实现(线程处理、压缩文件等)
            preCheck();
            UploadFileService = new UploadFileService(ServerProxy, View);
            // Upload progress is reported through the same form that shows the scan.
            UploadFileService.UploadFileStatus.Invoker = this.View;

        }

        /// <summary>
        /// 进入卡上传校验界面之前需要进行的出事的校验
        /// </summary>
        public async void preCheck()
        {
            // When this returns, tmplVeryResult holds 1 or 2 from the server reply, or 2 after any
            // exception.
            await asyncGetVeryResult();

            // A failed template check, or one that stays in progress for over a minute, shows only
            // a message box; the upload dialog is never opened.
            if (tmplVeryResult == 2)
            {
                MessageBox(IntPtr.Zero, "模板校验未通过，请到标记模板画面修正后再传卡！", "系统提示", MB_OK);
            }
            else if (tmplVeryResult == 3)
            {
                MessageBox(IntPtr.Zero, "模板校验结果读取请求超时,请重试！", "系统提示", MB_OK);
            }
            else
            {
                //初始化校验环境
                CheckEnvironment();

                //进入卡上传校验界面
                View.ShowDialog();
            }
        }


        /// <summary>
        /// 校验环境，显示校验出错提示界面
        /// </summary>
        private void CheckEnvironment()
        {
            CheckEnvResultForm checkEnvResultForm = new CheckEnvResultForm();
            checkEnvResultForm.ShowDialog();
        }

        #endregion

        #region 扫描相关操作

        /// <summary>
        /// SaveStreamToFile passes the same path as source and destination, so the PNG is rewritten
        /// in place.
        /// </summary>
        [DllImport("png-process.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int convert2bitpng(string a, string b);

        /// <summary>
        /// The folder is created lazily on first read, as a random-named subfolder of the system
        /// temp path under FENVIVIACardUploader, and is reused for every page of this controller.
        /// Assigning a non-null value skips creation, so that directory must already exist.
        /// </summary>
        public string TempDir
        {
            get
            {
                if (tempDir == null)
                {
                    tempDir = Path.Combine(
                        Path.GetTempPath(), "FENVIVIACardUploader",
                        Path.GetRandomFileName());
                    Directory.CreateDirectory(tempDir);
                }
                return tempDir;
            }
            set { tempDir = value; }
        }
        private string tempDir;

        /// <summary>
        /// 扫描出现DPI错误
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="img"></param>
        public void ScannerEvent_PageDPIError(object sender, Image img)
        {
            // The rejected page is neither saved nor added to the path lists. ScannedCount and
            // front/back pairing therefore continue as if the page had never arrived; only
            // DpiScannedCount records it.
            DpiMessageBox box = new DpiMessageBox();
            box.ShowDialog();
            Model.DpiScannedCount++;
        }

        /// <summary>
        /// 每扫描好一张，就保存磁盘，通知前台
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ScannerEvent_PageDone(object sender, Image e)
        {
            // ScannedCount counts pages across the session. An odd count is a front side and an
            // even count a back side, so 5 gives (5+1)/2 = "3A" and 6 gives 6/2 = "3B". Both files
            // share the guid_timestamp prefix set by StartScan.
            Model.CurrentScannedCount += 1;
            Model.ScannedCount = Model.ScannedCount + 1;
            string fileName = string.Format("{0}_{1}_{2}", guid, timeStap,
                Model.ScannedCount % 2 != 0 ? (Model.ScannedCount + 1) / 2 + "A" : Model.ScannedCount / 2 + "B");
            string path;
            // SaveStreamToFile already disposes the image after writing it.
            path = SaveStreamToFile(e, fileName, EncoderValue.CompressionLZW);
            e.Dispose();

            //正反面图片值
            if ((Model.ScannedCount + 1) % 2 == 0)
            {
                // With GlobalParams.IsNotShowImg set, the preview paths stay unchanged, but the
                // file is still recorded in all three lists below.
                if (!GlobalParams.IsNotShowImg)
                {
                    Model.FrontImagePath = path;
                }
            }
            else
            {
                if (!GlobalParams.IsNotShowImg)
                {
                    Model.BackImagePath = path;
                }

                TreeNode node = new TreeNode("第" + (Model.ScannedCount + 1) / 2 + "张");
                this.View.treeView.Nodes.Insert(0, node);
                this.View.treeView.ExpandAll();

            }

            // CurrentPathList holds pages not yet queued, LocalPathList holds every page for
            // preview and deletion, and PreDelLocalPaths is only ever appended to in this class.
            Model.CurrentPathList.Add(path);
            Model.LocalPathList.Add(path);
            Model.PreDelLocalPaths.Add(path);

            //校验上传图片是否为黑白图像模式
            if (!GlobalParams.IsClientRecognize && !GlobalParams.IsXphy && Model.ScannedCount <= 2)
            {
                Image imgVeryGray = Image.FromFile(path);
                int pixel = Image.GetPixelFormatSize(imgVeryGray.PixelFormat);
                if (pixel != 1)
                {
                    TwainHelper.Instance.StopScan();
                    this.ResetModel();
                    MessageBox(IntPtr.Zero, "请选择黑白图像模式扫描！", "系统提示", MB_TOPMOST | MB_TASKMODAL);
                    imgVeryGray.Dispose();
                    return;
                }
                bool isGray = OpencvThresholdUtil.CheckIsGray(path);
                if (isGray)
                {
                    TwainHelper.Instance.StopScan();
                    this.ResetModel();
                    MessageBox(IntPtr.Zero, "请选择黑白图像模式扫描！", "系统提示", MB_TOPMOST | MB_TASKMODAL);
                    imgVeryGray.Dispose();
                    return;
                }
                imgVeryGray.Dispose();
            }
            

            // Each accepted page refreshes this timestamp, and the ten-second timer measures the
            // ten-minute idle limit from it.
            scanTimeMS = Environment.TickCount;

            //若是偶数则开始上传
            if (Model.ScannedCount % 2 == 0)
            {
                while (Model.CurrentPathList.Count > 0)
                {
                    UploadFileService.EnterQueue(Model.CurrentPathList[0]);
                    Model.CurrentPathList.RemoveAt(0);
                }
                //如果是点击批量上传按钮过来的，则自动开始上传
                if (this.isSynUpload&&this.Model.Status != UploadStatus.Failed)
                {
                    this.Model.Status = UploadStatus.Uploading;
                }
            }

        }

        /// <summary>
        /// 服务器端校验和Zip包保存件异步请求
        /// </summary>
        /// <returns></returns>
        public async Task asyncGetVeryResult()
        {
            // Polls VerifyIdentPoint in a loop with no wait between requests. Six areas
            // (Objective, PageNo, Elective, Absent, ABPaper, SubjectiveScore) each need a
            // resultCode and a reason. timeSpan0 marks the start in milliseconds since the Unix
            // epoch, for the one-minute limit.
            try
            {
                var timeSpan0 = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                do
                {
                    Task<string> getTask = ServerProxy.VerifyIdentPoint(Model.PaperId);
                    string verJson = await getTask;
                    JToken token = JToken.Parse(verJson);
                    JToken areaResults = token.SelectToken("veryResultMap");

                    // If any area or field is missing, SelectToken returns null and the following
                    // ToString throws, which lands in the catch and counts as a failure.
                    JToken objResult = areaResults.SelectToken("Objective");
                    string objResultCode = objResult.SelectToken("resultCode").ToString();
                    String objReason = objResult.SelectToken("reason").ToString();
                    JToken pageNoResult = areaResults.SelectToken("PageNo");
                    string pageNoResultCode = pageNoResult.SelectToken("resultCode").ToString();
                    String pageNoReason = pageNoResult.SelectToken("reason").ToString();
                    JToken electiveResult = areaResults.SelectToken("Elective");
                    string electiveResultCode = electiveResult.SelectToken("resultCode").ToString();
                    String electiveReason = electiveResult.SelectToken("reason").ToString();
                    JToken absentResult = areaResults.SelectToken("Absent");
                    string absentResultCode = absentResult.SelectToken("resultCode").ToString();
                    String absentReason = absentResult.SelectToken("reason").ToString();
                    JToken ABPaperResult = areaResults.SelectToken("ABPaper");
                    string ABPaperResultCode = ABPaperResult.SelectToken("resultCode").ToString();
                    String ABPaperReason = ABPaperResult.SelectToken("reason").ToString();
                    JToken subjectScoreResult = areaResults.SelectToken("SubjectiveScore");
                    string subjectScoreResultCode = subjectScoreResult.SelectToken("resultCode").ToString();
                    String subjectScoreReason = subjectScoreResult.SelectToken("reason").ToString();

                    //0:校错中，1:校错通过，2:校错不通过
                    if (String.Equals(objResultCode, "0") || String.Equals(pageNoResultCode, "0") || String.Equals(electiveResultCode, "0")
                            || String.Equals(absentResultCode, "0") || String.Equals(ABPaperResultCode, "0") || String.Equals(subjectScoreResultCode, "0"))
                    {
                        //检查点是否大于1分钟
                        var timeSpan1 = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                        // More than 60,000 ms spent with some area still at "0" ends the loop as
                        // not passed.
                        if (timeSpan1.TotalMilliseconds - timeSpan0.TotalMilliseconds > 1 * 60 * 1000)
                        {
                            tmplVeryResult = 2;
                            break;
                        }
                    }
                    else if (String.Equals(objResultCode, "1") && String.Equals(pageNoResultCode, "1") && String.Equals(electiveResultCode, "1")
                            && String.Equals(absentResultCode, "1") && String.Equals(ABPaperResultCode, "1") && String.Equals(subjectScoreResultCode, "1"))
                    {
                        //校错通过
                        tmplVeryResult = 1;
                        break;
                    }
                    else if (String.Equals(objResultCode, "2") || String.Equals(pageNoResultCode, "2") || String.Equals(electiveResultCode, "2")
                            || String.Equals(absentResultCode, "2") || String.Equals(ABPaperResultCode, "2") || String.Equals(subjectScoreResultCode, "2"))
                    {
                        //校错不通过
                        tmplVeryResult = 2;
                        break;
                    }
                }
                while (true);
            }
            catch (Exception)
            {
                //校错不通过
                tmplVeryResult = 2;
            }
        }

        /// <summary>
        /// 开始扫描
        /// </summary>
        public void StartScan(bool isSynUpload)
        {
            // Each scan run gets a fresh guid and timestamp prefix for its file names.
            // ScannedCount is not reset here, so the A/B numbering carries on from earlier runs
            // until ResetModel clears it.
            Model.DpiScannedCount = 0;
            this.isSynUpload=isSynUpload;
            // The hash of a new GUID can be negative, and Math.Abs keeps the file name prefix free
            // of a minus sign.
            guid = Math.Abs(this.GetGuidHashCode());
            timeStap = GetTimeStamp();

            // The previous timer is closed first, so only one timer drives asyncCheckScanCount at
            // a time.
            if (checkScanCountTimer != null)
            {
                checkScanCountTimer.Enabled = false;
                checkScanCountTimer.Close();
            }
            checkScanCountTimer = new System.Timers.Timer(10 * 1000); //10秒钟一个检查点
            checkScanCountTimer.Elapsed += new ElapsedEventHandler(asyncCheckScanCount);
            // With the form as SynchronizingObject, Elapsed runs on the form's thread, so the
            // handler can show a message box and change the model there.
            checkScanCountTimer.SynchronizingObject = View;
            checkScanCountTimer.AutoReset = true;
            checkScanCountTimer.Enabled = true;
            // A zero timestamp keeps the idle check off until ScannerEvent_PageDone records the
            // first page.
            scanTimeMS = 0;

            // The encoder setting on the scanner helper follows the same IsClientRecognize switch
            // that SaveStreamToFile uses to choose PNG or TIFF.
            if (GlobalParams.IsClientRecognize)
            {
                TwainHelper.Instance.ChangeTiffCodecInfoToClientRec();
            }
            else
            {
                TwainHelper.Instance.ChangeTiffCodecInfoToNormal();
            }
            TwainHelper.Instance.is200Dpi = GlobalParams.Is200Dpi;
            TwainHelper.Instance.StartScan();
        }

        private System.Timers.Timer checkScanCountTimer;
        private long scanTimeMS;//扫描开始时间
        private int guid;//创建GUID字符串作为文件名
        private string timeStap;//当前时间戳
        /// <summary>
        /// 检测扫描线程是否死
        /// </summary>
        public void asyncCheckScanCount(object source, ElapsedEventArgs e)
        {
            // This fires on the window's thread every 10 seconds. It triggers only when the batch has
            // an odd page count, meaning a front without its back, and no page has arrived for 10
            // minutes (600000 ms).
            if (scanTimeMS > 0 && (Environment.TickCount - scanTimeMS >= exceptTimeoutMS) && Model.ScannedCount % 2 == 1) //计数10分钟，有一张没扫上则认为扫描出错
            {
                // Only the path lists and counters are cleared. PreDelLocalPaths, the tree nodes
                // and any pages already handed to the upload queue stay as they are.
                this.Model.LocalPathList.Clear();
                this.Model.CurrentPathList.Clear();
                this.Model.ScannedCount = 0;
                this.Model.CurrentScannedCount = 0;
                TwainHelper.Instance.StopScan();
                MessageBox(IntPtr.Zero, "此次扫描出现异常,超出10分钟,有单页出现,请您重新扫描上传这批卡！", "系统提示", MB_OK);
            }

        }

        /// <summary>
        /// Closing only disables the timer; the field keeps the closed instance until StartScan
        /// replaces it.
        /// </summary>
        public void closeCheckScanCountTimer()
        {
            if (checkScanCountTimer != null)
            {
                checkScanCountTimer.Enabled = false;
                checkScanCountTimer.Close();
            }
        }

        /// <summary>
        /// 切换图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ImageTreeNodeSelected(int pageNum)
        {
            // pageNum is a 1-based card number, and 0 clears the preview. Card 3 uses indexes 4
            // and 5. A card with only its front scanned fails the bounds check, leaving the
            // preview as it was.
            if (0 == pageNum)
            {
                Model.FrontImagePath = string.Empty;
                Model.BackImagePath = string.Empty;
            }
            else
            {
                if ((pageNum * 2 - 2) < Model.LocalPathList.Count && (pageNum * 2 - 1) < Model.LocalPathList.Count)
                {
                    Model.FrontImagePath = Model.LocalPathList[pageNum * 2 - 2];
                    Model.BackImagePath = Model.LocalPathList[pageNum * 2 - 1];
                }
            }
        }

        /// <summary>
        /// 初始显示张数
        /// </summary>
        public void InitImageTreeNodeSelected()
        {
            // Shows the first card only when both of its sides exist; otherwise the preview is
            // blank.
            if (Model.LocalPathList.Count < 2)
            {
                Model.FrontImagePath = string.Empty;
                Model.BackImagePath = string.Empty;
            }
            else
            {
                Model.FrontImagePath = Model.LocalPathList[0];
                Model.BackImagePath = Model.LocalPathList[1];
            }
        }

        /// <summary>
        /// 删除列表中的一张卡的
        /// </summary>
        public void DeleteOneOfLocalPathList(int index, bool isAbnormal)
        {
            /**
             * 删除可能存在三种状态:
             * 1|未打包
             * 2|已打包待开始上传
             * 3|已打包已上传
             */
            if (index * 2 - 1 < Model.LocalPathList.Count && index * 2 - 2 < Model.LocalPathList.Count)
            {
                string pathB = Model.LocalPathList[index * 2 - 1];
                string pathA = Model.LocalPathList[index * 2 - 2];
                int countBefore = Model.CurrentPathList.Count;

                Model.CurrentPathList.Remove(pathB);
                Model.CurrentPathList.Remove(pathA);

                if (!GlobalParams.IsClientRecognize)
                {
                    if (Model.CurrentPathList.Count == countBefore)
                    {
                        //说明存在打包成功已上传的卡已删除
                        UploadFileService.UploadFileStatus.UploadSuccessTotal -= 2;
                        UploadFileService.ReduceOne();
                    }
                }
                else
                {
                    // UploadFileService.zipStep must actually be a ZipStep; otherwise the cast
                    // throws.
                    if (!isAbnormal && !((ZipStep)UploadFileService.zipStep).ExistedInCache(pathA))
                    {
                        //说明存在打包成功已上传的卡已删除
                        UploadFileService.UploadFileStatus.UploadSuccessTotal -= 2;
                        UploadFileService.ReduceOne();
                    }
                }

                // The back (higher index) is removed first so that index * 2 - 2 still points at
                // the front.
                Model.LocalPathList.RemoveAt(index * 2 - 1);
                Model.LocalPathList.RemoveAt(index * 2 - 2);
            }
        }

        /// <summary>
        /// 删掉图片列表的最后一张卡
        /// </summary>
        public void RemoveTheLastImgPath()
        {
            // Both lists must be non-empty, or RemoveAt throws. The preview then moves to card
            // Count / 2; for example, 5 pages become 4, so card 2 at indexes 2 and 3 is shown.
            // Count 0 clears the preview.
            Model.LocalPathList.RemoveAt(Model.LocalPathList.Count - 1);
            Model.CurrentPathList.RemoveAt(Model.CurrentPathList.Count - 1);
            ImageTreeNodeSelected(Model.LocalPathList.Count > 0 ? Model.LocalPathList.Count / 2 : 0);
            Model.ScannedCount -= 1;
            Model.CurrentScannedCount -= 1;
        }

        /// <summary>
        /// 调用上传以及压缩的方法
        /// </summary>
        public void Upload()
        {
            if (this.Model.Status != UploadStatus.Failed) //如果掉压缩那边失败了，则不再去改状态，要不然客户点击【停止并重试】的时候，重试的方法里面会进去上传
            {
                this.Model.Status = UploadStatus.Uploading;
            }

            GlobalParams.StartGoOnZip = true;
        }

       
        /// <summary>
        /// 保存Zip数据库记录数据
        /// </summary>
        /// <param name="zips"></param>
        public async void SaveZips(ZipInfo[] zips)
        {
            // Up to three passes are made, and each pass resends every zip, including ones saved
            // in an earlier pass. Success requires one pass that saves all of them; for example, 2
            // of 3 saved triggers a full retry. An empty array succeeds at once because 0 equals
            // zips.Length.
            bool successFlg = false;
            for (int i = 0; i < 3; i++)
            {
                int rSize = 0;
                foreach (ZipInfo z in zips)
                {
                    try
                    {
                        if (GlobalParams.IsClientRecognize)
                        {
                            // In client-recognition mode each zip also carries its recognition
                            // result; parse errors such as a non-numeric exam number throw and
                            // count that zip as unsaved.
                            ClientStudentCard card = ParseClientStudentCard(Model, z);
                            await ServerProxy.saveZipInfoAndRecognizedResult(card.ToJson());
                        }
                        else
                        {
                            CardUploaderModel tempModel = new CardUploaderModel()
                            {
                                ExamPlanId = this.Model.ExamPlanId,
                                PaperId = this.Model.PaperId,
                                UserId = this.Model.UserId,
                                MacAddress = this.Model.MacAddress,
                                SubjectName = this.Model.SubjectName,
                                ZipPathList = new List<string>()
                            };
                            tempModel.ZipPathList.Add(z.ServerPath);
                            logger.Info("********保存数据到DB:" + z.ServerPath);
                            // The card count is half the zip's page count, with integer division,
                            // so 10 pages give 5 cards and an odd 11 also gives 5.
                            tempModel.CardCount = z.Count / 2;
                            await ServerProxy.saveZipInfo(tempModel.ToJson());
                        }
                        rSize++;
                    }
                    catch (Exception)
                    {
                        Console.WriteLine(">>>>试卷ID为：" + this.Model.PaperId + "的试卷zip包保存失败！");
                        continue;
                    }
                }
                if (rSize == zips.Length)
                {
                    successFlg = true;
                    break;
                }
            }
            if (!successFlg)
            {
                // With the status at Failed, Upload no longer switches it back to Uploading.
                this.Model.Status = UploadStatus.Failed;
            }
        }

        #endregion


        /// <summary>
        /// 界面重置
        /// </summary>
        public void ResetModel()
        {
            // This also runs from ScannerEvent_PageDone when the colour-mode check fails, so it
            // must leave the controller able to start a fresh scan.
            if (checkScanCountTimer != null)
            {
                checkScanCountTimer.Enabled = false;
                checkScanCountTimer.Close();
            }

            UploadFileService.Reset();
            Model.ResetData();
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public void Destroy()
        {
            // Stops the idle timer before tearing down the upload service.
            if (checkScanCountTimer != null)
            {
                checkScanCountTimer.Enabled = false;
                checkScanCountTimer.Close();
            }
            UploadFileService.Destroy();
        }


        #region 私有函数

        /// <summary>
        /// 获取GUID
        /// </summary>
        /// <returns></returns>
        private int GetGuidHashCode()
        {
            // Any int is possible, including negatives; StartScan applies Math.Abs to the result.
            return Guid.NewGuid().GetHashCode();
        }

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        private string GetTimeStamp()
        {
            // Local time to the second, as a 14-digit string, which becomes the second part of
            // every page file name in a scan run.
            return DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// 流保存为文件
        /// </summary>
        /// <param name="img"></param>
        /// <param name="fileName"></param>
        /// <param name="encoderValue"></param>
        /// <returns></returns>
        private string SaveStreamToFile(Image img, string fileName, EncoderValue encoderValue)
        {
            // Client-recognition pages are saved as PNG with the default encoder settings, and the
            // time taken is written to the console.
            if (GlobalParams.IsClientRecognize)
            {
                string filePath = Path.Combine(TempDir, fileName + ".png");
                ImageCodecInfo chCodecInfo = null;
                foreach (ImageCodecInfo info in ImageCodecInfo.GetImageEncoders())
                {
                    if (info.MimeType == "image/png")
                    {
                        chCodecInfo = info;
                        break;
                    }
                }

                var stopWatch = new System.Diagnostics.Stopwatch();
                stopWatch.Start();

                img.Save(filePath, chCodecInfo, null);

                //拷贝原始文件，添加对号识别需要
                if (GlobalParams.IsXphy)
                {
                    var oriPath = Path.Combine(TempDir, fileName + "_ori.png");
                    try
                    {
                        //bitmap转单色色必须经过阀值分割
                        if (NeedConvertPng(filePath))
                        {
                            convert2bitpng(filePath, filePath);
                            // File.Copy throws if the "_ori" file already exists; the catch above
                            // absorbs that.
                            File.Copy(filePath, oriPath);
                        }
                        else
                        {
                            img.Save(oriPath, chCodecInfo, null);
                        }
                    }
                    catch (Exception e)
                    { }
                }

                stopWatch.Stop();
                Console.WriteLine("*********存盘耗时:" + stopWatch.ElapsedMilliseconds + "ms");

                // The image is disposed here, so callers must not use it after this method
                // returns.
                img.Dispose();
                return filePath;
            }
            else
            {
                // Plain mode writes a TIFF using the compression the caller passes;
                // ScannerEvent_PageDone passes LZW.
                string filePath = Path.Combine(TempDir, fileName + ".tif");
                EncoderParameters encoderParams = new EncoderParameters(1);
                encoderParams.Param[0] = new EncoderParameter(Encoder.Compression, (long)encoderValue);
                ImageCodecInfo tiffCodecInfo = null;
                foreach (ImageCodecInfo info in ImageCodecInfo.GetImageEncoders())
                {
                    if (info.MimeType == "image/tiff")
                    {
                        tiffCodecInfo = info;
                        break;
                    }
                }
                img.Save(filePath, tiffCodecInfo, encoderParams);
                img.Dispose();
                return filePath;
            }
        }

        /// <summary>
        /// 获取Mac地址
        /// </summary>
        /// <returns></returns>
        public string GetMACAddress()
        {
            // Interfaces are taken in enumeration order, and an interface whose physical address
            // string is empty is skipped because strMac stays empty. The result is the first
            // non-empty address, or an empty string if there is none.
            NetworkInterface[] NetCards = NetworkInterface.GetAllNetworkInterfaces();
            string strMac = string.Empty;
            foreach (NetworkInterface netCard in NetCards)
            {
                if (strMac == string.Empty)
                {
                    netCard.GetIPProperties();//获取IP地址
                    strMac = netCard.GetPhysicalAddress().ToString();//获取网卡mac地址
                }
            }
            return strMac;
        }

        #endregion

        #region 识别相关方法

        /// <summary>
        /// Parse
        /// </summary>
        /// <param name="cardModel"></param>
        /// <param name="zip"></param>
        /// <returns></returns>
        private ClientStudentCard ParseClientStudentCard(CardUploaderModel cardModel, ZipInfo zip)
        {
            ClientStudentCard card = new ClientStudentCard();
            card.examPlanId = this.Model.ExamPlanId;
            card.paperId = this.Model.PaperId;
            card.userId = this.Model.UserId;
            card.macAddress = this.Model.MacAddress;
            card.zipPathList = new List<string>();
            card.zipPathList.Add(zip.ServerPath);
            card.oriZipPathList = new List<string>();
            card.oriZipPathList.Add(zip.OriServerPath);

            RecognizeRecord recognizeRecord = zip.RecognizeRecord;
            // The flag is true unless the trace equals that exact string, so a null trace also
            // counts as abnormal.
            card.abnormalFlag = !",None".Equals(recognizeRecord.abnormalTrace);
            card.abnormalTrace = recognizeRecord.abnormalTrace;
            card.oriRecognizeResult = recognizeRecord.oriRecognizeResult;
            RecognizeResult recognizeResults = RecognizeResult.FromJson(recognizeRecord.recognizeResult);
            // Each entry is one page of the card. The entry enumerated first becomes the front
            // result, and every other entry overwrites backRecognizedResult, so with more than two
            // entries the last one wins.
            foreach (KeyValuePair<string, SingleRecognizeResult> item in recognizeResults.RecognizeResults)
            {
                SingleRecognizeResult single = item.Value;

                //单赋值
                AnswerCardRecognitionResult sigleCardResult = new AnswerCardRecognitionResult();
                sigleCardResult.paperNumber = single.paper_number.value;
                if (single.exam_number != null && single.exam_number.value != null)
                {
                    sigleCardResult.examNo = new UpExamNo();
                    // long.Parse throws on a non-numeric exam number; SaveZips catches that and
                    // treats the zip as unsaved. studentId ends up holding the last page that had
                    // an exam number.
                    sigleCardResult.examNo.examNo = long.Parse(single.exam_number.value);
                    RectangleF examNumberBorder = single.exam_number.examNumberBorder;
                    sigleCardResult.examNo.examNoBorder = new UpExamNoBorder(
                        examNumberBorder.X, examNumberBorder.Y,
                        examNumberBorder.Width, examNumberBorder.Height);
                    card.studentId = long.Parse(single.exam_number.value);
                }

                //objectiveQuestions
                if (single.objective_question != null && single.objective_question.value != null)
                {
                    sigleCardResult.objectiveQuestions = new List<UpObjectiveQuestion>();
                    foreach (ObjQuestionItem obj in single.objective_question.value)
                    {
                        UpObjectiveQuestion questionObj = new UpObjectiveQuestion();
                        questionObj.questionId = obj.q_id;
                        questionObj.questionName = obj.q_name;
                        questionObj.questionOptions = obj.q_options.Keys.ToArray<string>();
                        // Options whose mark equals Constant.OPTION_SELECTED become the selected
                        // options. For example, with A unmarked and B marked, questionOptions is
                        // [A, B] and selectedOptions is [B].
                        List<KeyValuePair<string, string>> selectedOption = obj.q_options.ToList<KeyValuePair<string, string>>()
                            .FindAll(subItem => subItem.Value.Equals(Constant.OPTION_SELECTED));
                        if (selectedOption == null)
                        {
                            questionObj.selectedOptions = new List<string>().ToArray();
                        }
                        else
                        {
                            questionObj.selectedOptions = selectedOption.Select(subItem => subItem.Key).ToArray<string>();
                        }
                        sigleCardResult.objectiveQuestions.Add(questionObj);
                    }
                }

                if (single.absent_mark != null && single.absent_mark.value != null)
                {
                    sigleCardResult.absentFlag = single.absent_mark.value.Equals(Constant.OPTION_SELECTED);
                }
                if (single.abpaper_mark != null && single.abpaper_mark.value != null)
                {
                    // The position of the first selected mark decides the paper type: 0 gives A, 1
                    // gives B, and no selection or any later position gives NONE.
                    int abIndex = single.abpaper_mark.value.FindIndex(subItem => subItem.Equals(Constant.OPTION_SELECTED));
                    sigleCardResult.abPaperType = abIndex == 1 ? AbPaperType.B : (abIndex == 0 ? AbPaperType.A : AbPaperType.NONE);
                }
                else
                {
                    sigleCardResult.abPaperType = AbPaperType.NONE;
                }

                //subjectiveQuestionScore
                if (single.subjective_question_score != null && single.subjective_question_score.value != null)
                {
                    sigleCardResult.subjectiveQuestionScore = new List<UpSubjectiveQuestionScore>();
                    foreach (SubjectiveQuestionItem obj in single.subjective_question_score.value)
                    {
                        UpSubjectiveQuestionScore questionSbj = new UpSubjectiveQuestionScore();
                        questionSbj.questionId = obj.q_id;
                        questionSbj.questionName = obj.q_name;
                        List<KeyValuePair<string, string>> selectedScores = obj.q_options.ToList<KeyValuePair<string, string>>()
                            .FindAll(subItem => subItem.Value.Equals(Constant.OPTION_SELECTED));
                        if (selectedScores == null)
                        {
                            questionSbj.selectedScores = new List<double>();
                        }
                        else
                        {
                            // Score option keys are parsed as doubles with the current culture, so
                            // a key of "2.5" becomes 2.5; a non-numeric key throws.
                            questionSbj.selectedScores = selectedScores.Select(subItem => double.Parse(subItem.Key)).ToList();
                        }
                        sigleCardResult.subjectiveQuestionScore.Add(questionSbj);
                    }
                }

                //electiveQuestions
                if (single.elective_question != null && single.elective_question.value != null)
                {
                    sigleCardResult.electiveQuestions = new List<UpElectiveQuestion>();
                    foreach (QuestionGroupItem obj in single.elective_question.value)
                    {
                        UpElectiveQuestion questionObj = new UpElectiveQuestion();
                        questionObj.groupId = obj.group_id;
                        // questionIds lists every question in the group, and selectedQsIds keeps
                        // only those whose judge equals Constant.OPTION_SELECTED.
                        questionObj.questionIds = obj.question_list.Select(subItem => subItem.question_id).ToArray<string>();
                        List<ElectiveItem> selectedOption = obj.question_list
                            .FindAll(subItem => subItem.judge.Equals(Constant.OPTION_SELECTED));
                        questionObj.selectedQsIds = selectedOption.Select(subItem => subItem.question_id).ToArray<string>();
                        sigleCardResult.electiveQuestions.Add(questionObj);
                    }
                }

                if (item.Key.Equals(recognizeResults.RecognizeResults.First().Key))
                {
                    card.frontRecognizedResult = sigleCardResult;
                }
                else
                {
                    card.backRecognizedResult = sigleCardResult;
                }
            }

            return card;
        }

        /// <summary>
        /// Loads the saved image in colour, converts it to grey and lets Otsu choose the threshold
        /// (the 0 passed in is ignored in that mode). Cv2.Threshold returns the chosen value, and a
        /// result below 200 means the page should be reduced to one bit. All three Mats are
        /// disposed before returning.
        /// </summary>
        public bool NeedConvertPng(string imagePath)
        {
            var imgSource = new Mat(imagePath, ImreadModes.Color);
            var imgTarget = new Mat();
            Mat imgTargetGray = new Mat();
            Cv2.CvtColor(imgSource, imgTargetGray, ColorConversionCodes.BGRA2GRAY);
            double thresholdValue = Cv2.Threshold(imgTargetGray, imgTarget, 0, 255, ThresholdTypes.Otsu);
            imgSource.Dispose();
            imgTarget.Dispose();
            imgTargetGray.Dispose();

            return thresholdValue < 200;
        }
        #endregion

    }
}
