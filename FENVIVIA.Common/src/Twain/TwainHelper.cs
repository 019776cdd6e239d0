/*
 * Drives TWAIN scanning for a WinForms screen through NTwain as a shared singleton. Init stores
 * the host form and the page, finish and DPI-error callbacks. StartScan builds or reopens the
 * session, lets the user pick a source in TwainSourceSelectionForm (the choice is remembered),
 * opens it, sets 200 or 300 DPI and shows the driver UI on the form's thread. Each transferred
 * page becomes an Image, is checked against the target DPI and goes to PageDone; a disabled source
 * is reported through ScanFinished. Clean tears the session down so the next StartScan starts
 * fresh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using NTwain;
using NLog;
using NTwain.Data;
using FENVIVIA.Common.Properties;
using System.Threading;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;

namespace FENVIVIA.Common.Twain
{
    public class TwainHelper
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        #region properties

        /// <summary>
        /// Callbacks are plain public fields set by Init and invoked with a null sender;
        /// CleanupTwain clears PageDone and ScanFinished but keeps PageDPIError.
        /// </summary>
        public EventHandler<Image> PageDone = null;
        public EventHandler<EventArgs> ScanFinished = null;
        public EventHandler<Image> PageDPIError = null;
        /// <summary>
        /// Counts pages rejected for wrong DPI during one scan; InitScan resets it to 0, and every
        /// second rejection raises PageDPIError and stops the scan.
        /// </summary>
        private int scanCnt = 0;

        public Form mainForm;

        /// <summary>
        /// Holds the TIFF encoder by default, or the PNG encoder after
        /// ChangeTiffCodecInfoToClientRec; stays null if no encoder has the matching MIME type.
        /// </summary>
        private ImageCodecInfo tiffCodecInfo;
        public TwainSession twain;

        /// <summary>
        /// Set by StopScan and read in On_Twain_TransferReady, where it cancels the remaining
        /// transfers; InitScan clears it.
        /// </summary>
        private bool stopScan = false;

        private string tempDir;
        private TwainSourceSelectionForm selectionForm;
        private static TwainHelper instance;

        /// <summary>
        /// Selects the target resolution, 200 DPI when true and 300 otherwise; SetDpi and the check
        /// in On_Twain_DataTransferred both read it, and Clean resets it.
        /// </summary>
        public bool is200Dpi = false;

        /// <summary>
        /// Source opened by the last StartScan; GetCurrentxDpi and GetCurrentyDpi query it, so a
        /// scan must have opened it first.
        /// </summary>
        public DataSource ds;

        /// <summary>
        /// Creates one shared instance on first access; the constructor is public too, so further
        /// instances can also be made.
        /// </summary>
        public static TwainHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TwainHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// Created on first read as a random folder under FENVIVIATwain in the system temp path; a
        /// value assigned through the setter is used as is and not created.
        /// </summary>
        public string TempDir
        {
            get
            {
                if (tempDir == null)
                {
                    tempDir = Path.Combine(Path.GetTempPath(), "FENVIVIATwain", System.IO.Path.GetRandomFileName());
                    Directory.CreateDirectory(tempDir);
                }
                return tempDir;
            }
            set
            {
                tempDir = value;
            }
        }

        /// <summary>
        /// Picks the first encoder with MIME type image/tiff; the selection form is built once here
        /// and reused for every scan.
        /// </summary>
        public TwainHelper()
        {
            selectionForm = new TwainSourceSelectionForm();
            ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
            foreach (ImageCodecInfo ici in info)
            {
                if (ici.MimeType == "image/tiff")
                {
                    tiffCodecInfo = ici;
                    break;
                }
            }
        }

        public void ChangeTiffCodecInfoToNormal()
        {
            ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
            foreach (ImageCodecInfo ici in info)
            {
                if (ici.MimeType == "image/tiff")
                {
                    tiffCodecInfo = ici;
                    break;
                }
            }
        }

        public void ChangeTiffCodecInfoToClientRec()
        {
            ImageCodecInfo[] info = ImageCodecInfo.GetImageEncoders();
            foreach (ImageCodecInfo ici in info)
            {
                if (ici.MimeType == "image/png")
                {
                    tiffCodecInfo = ici;
                    break;
                }
            }
        }


        #endregion

        /// <summary>
        /// 初始化Twain
        /// 在Form打开时调用一次即可
        /// </summary>
        public void Init(Form form, EventHandler<Image> onPageDone, EventHandler<EventArgs> onScanFinished, EventHandler<Image> onDpiError)
        {
            // mainForm must be set before StartScan, which invokes the driver UI on it and uses
            // its handle as parent window.
            mainForm = form;
            PageDone = onPageDone;
            PageDPIError = onDpiError;
            ScanFinished = onScanFinished;
        }

        /// <summary>
        /// 清理Twain
        /// 在form关闭时调用一次
        /// </summary>
        public void Clean()
        {
            // Forgetting the selected scanner makes the next StartScan show the dialog again;
            // mainForm is cleared, so Init must run again before scanning.
            is200Dpi = false;
            selectionForm.SelectedScanner = null;
            CleanupTwain();
            mainForm = null;
        }

        private void InitScan()
        {
            // Per-scan state is reset even when the existing session is reused.
            scanCnt = 0;
            stopScan = false;
            // An existing session keeps its event handlers, so it is only reopened when below the
            // source-manager state, not rewired.
            if (twain != null)
            {
                if (twain.State < (int)NTwain.State.DsmOpened)
                    twain.Open();
                return;
            }

            var appId = TWIdentity.CreateFromAssembly(DataGroups.Image, Assembly.GetEntryAssembly());           
            twain = new TwainSession(appId);
            twain.TransferError += On_Twain_DataTransferError;
            twain.DataTransferred += On_Twain_DataTransferred;
            twain.SourceDisabled += On_Twain_SourceDisabled;
            twain.TransferReady += On_Twain_TransferReady;

            LogDebug("Twain Init");
            // NTwain raises its events through this context, which is the UI thread's when
            // StartScan is called from a form.
            twain.SynchronizationContext = SynchronizationContext.Current;
            if (twain.State < 3)
                twain.Open();
        }

        /// <summary>
        /// 在使用TWAIN.Net时，不清理TWAIN.Net的话，再次扫描，就会报错，“序列不正确”或“设备未就绪”
        /// 全局只需清理一次
        /// </summary>
        private void CleanupTwain()
        {
            if (twain == null)
                return;
            // Steps down one state at a time: an open source (4) is closed, then the source
            // manager (3).
            if (twain.State == 4)
            {   // 4 source open
                // close current source
                twain.CurrentSource.Close();
            }

            if (twain.State == 3)
            {   // 3 source manager open
                twain.Close();
            }

            // logically bring dsm to state 2
            // if we were in state 4 and up
            if (twain.State > 2)
            {
                // Anything still above 2, such as an enabled or transferring source, is closed and
                // forced down to state 2.
                twain.Close();
                twain.ForceStepDown(2);
            }
            // unhook event handers
            twain.TransferError -= On_Twain_DataTransferError;
            twain.DataTransferred -= On_Twain_DataTransferred;
            twain.SourceDisabled -= On_Twain_SourceDisabled;
            twain.TransferReady -= On_Twain_TransferReady;
            PageDone = null;
            ScanFinished = null;
            // With the handlers removed and the session dropped, the next InitScan builds a new
            // session and hooks them again.
            twain = null;
        }


        /// <summary>
        /// 开始扫描
        /// 弹出窗口供用户选择扫描仪
        /// 调用完sourceManager.Close()后，再次调用scanner.Open()会出现问题。
        /// </summary>
        public void StartScan()
        {
            InitScan();

            // need to close all the source
            // otherwise open would fail...
            if (twain.CurrentSource != null)
            {
                twain.CurrentSource.Close();
            }

            // Enumerating the session yields the available sources; their names fill the dialog
            // list, which also preselects the remembered scanner.
            List<string> scanners = twain.Select(s => s.Name).ToList();
            selectionForm.ScannerList = scanners;
            

            // The dialog appears only when no scanner was chosen before or the remembered one is
            // no longer listed; otherwise the previous choice is reused without asking.
            if (selectionForm.SelectedScanner == null || scanners.IndexOf(selectionForm.SelectedScanner) == -1)
            {
                selectionForm.ShowDialog(); // 选择扫描仪
            }
            

            String scannerName = selectionForm.SelectedScanner;

            // Cancel, or OK with nothing selected (a null name), ends the scan here and fires
            // ScanFinished.
            if ((selectionForm.DialogResult == DialogResult.Cancel) || string.IsNullOrEmpty(scannerName))
            {
                FireScanFinished();
                return;
            }

            ds = twain.Where(s => string.Equals(s.Name, scannerName)).FirstOrDefault();

            ReturnCode rc = ReturnCode.Busy;
            try
            {
                // DPI is set between Open and Enable, since TWAIN negotiates capabilities while
                // the source is open and not yet enabled.
                rc = ds.Open();

                if (rc == ReturnCode.Success)
                {
                    SetDefaultValue(ds);
                    // BeginInvoke returns at once, so StartScan ends before the driver UI closes;
                    // pages arrive later through the session events.
                    mainForm.BeginInvoke(new Action(() => 
                    {
                        ds.Enable(SourceEnableMode.ShowUI, true, mainForm.Handle);
                    }));
                }
                else
                {
                    // Any code but Success: report, fire ScanFinished and close the source
                    // manager; the session object stays, so InitScan reopens it next time.
                    logger.Info("On_Twain_Start_Scan ReturnCode:" + rc);
                    MessageBox.Show("无法打开指定扫描仪");
                    FireScanFinished();
                    twain.Close();
                    return;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "TwainHelperStartScan error. ");
                MessageBox.Show("无法打开指定扫描仪");
                FireScanFinished();
                twain.Close();
                return;
            }
        }

        /// <summary>
        /// Only sets a flag; pending transfers are cancelled at the next TransferReady.
        /// </summary>
        public void StopScan()
        {
            stopScan = true;
        }
       

        #region twain_event
        private void On_Twain_DataTransferError(object sender, TransferErrorEventArgs e)
        {
            // error during transfer
            logger.Info("On_Twain_DataTransferError" + e.Exception + " ReturnCode : " + e.ReturnCode.ToString() + " SourceStatus : " + e.SourceStatus.ToString());
        }

        private void On_Twain_DataTransferred(object sender, DataTransferredEventArgs e)
        {
            LogDebug("Twain DataTransferred");
            // happens after user has pressed "scan" and scanner has returned.
            Image img = null;
            // Native transfers carry an image stream and get the DPI check; file transfers load
            // from FileDataPath and skip it.
            if (e.NativeData != IntPtr.Zero)
            {
                Stream stream = e.GetNativeImageStream();
                if (null != stream)
                {
                    img = Image.FromStream(stream);
                }
                int desireDpi = is200Dpi ? 200 : 300;
                // Resolution is rounded to the nearest integer, e.g. 299.6 becomes 300 and passes;
                // with no image both values default to the target so the check passes.
                int xDpi = img == null ? desireDpi : (int)(img.HorizontalResolution + 0.5);   // 与HorizontalResolution 和 VerticalResolution清一色后缀为0
                int yDpi = img == null ? desireDpi : (int)(img.VerticalResolution + 0.5);
                // Mismatched pages are dropped and counted; with a 300 target and 200-DPI pages,
                // page 1 is dropped silently, page 2 raises PageDPIError and sets stopScan.
                if (xDpi != desireDpi || yDpi != desireDpi)
                {
                    // 当不是300dpi时，弹提示窗
                    scanCnt += 1;
                    // Both branches fire PageDPIError on the same condition whatever ScanFinished
                    // holds: an even count and a non-null callback.
                    if((ScanFinished != null) && (scanCnt % 2 == 0) && (PageDPIError != null))
                    {
                        PageDPIError(null, img);
                    }
                    else if ((ScanFinished == null) && (scanCnt % 2 == 0) && (PageDPIError != null))
                    {
                        PageDPIError(null, img);
                    }
                    if (scanCnt % 2 == 0)
                    {
                        StopScan();
                    }
                    // Nulling img keeps the rejected page from reaching PageDone.
                    img = null;
                }
                
            }
            else if (!string.IsNullOrEmpty(e.FileDataPath))
            {
                img = new Bitmap(e.FileDataPath);
            }

            // PageDone must finish with the image or copy it before returning, because it is
            // disposed right after the callback.
            if (img != null)
            {
                if (PageDone != null)
                {
                    PageDone(null, img);
                }
                img.Dispose();
            }

        }

        /// <summary>
        /// A source that becomes disabled, e.g. when its driver UI closes, is reported as
        /// ScanFinished.
        /// </summary>
        private void On_Twain_SourceDisabled(object sender, EventArgs e)
        {
            FireScanFinished();
        }

        private void On_Twain_TransferReady(object sender, TransferReadyEventArgs e)
        {
            LogDebug("Twain TransferReady");
            // True here cancels this page and all remaining ones.
            e.CancelAll = stopScan;
        }

        #endregion
        private string GetTempFile(string ext)
        {
            return Path.Combine(TempDir, Path.GetRandomFileName() + "." + ext);
        }

        /// <summary>
        /// Re-encodes the stream with tiffCodecInfo and CCITT Group 4 compression into a new random
        /// .tif in TempDir and returns its path.
        /// </summary>
        private string SaveStreamToFile(Stream stream)
        {
            Image img = Image.FromStream(stream);
            string tempFN = GetTempFile("tif");
            EncoderParameters parms = new EncoderParameters(1);
            parms.Param[0] = new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionCCITT4);
            img.Save(tempFN, tiffCodecInfo, parms);
            img.Dispose();
            return tempFN;
        }

        /// <summary>
        /// 开发过程中控制台输出的简单方法
        /// </summary>
        /// <param name="message"></param>
        private void LogDebug(string message)
        {
            Console.WriteLine("==> " + message + " <==");
        }

        /// <summary>
        /// Invoked with null sender and null args; does nothing when no callback is set.
        /// </summary>
        private void FireScanFinished()
        {
            if (ScanFinished != null)
            {
                ScanFinished(null, null);
            }
        }

        private void SetDefaultValue(DataSource ds)
        {
            SetDpi(ds);
        }

        private void SetDpi(DataSource dst)
        {

            // Both resolutions are set to the target in whole DPI, e.g. 300 when is200Dpi is
            // false, with the fraction left at 0.
            CapVM xDpi = new CapVM(dst, CapabilityId.ICapXResolution);
            CapVM yDpi = new CapVM(dst, CapabilityId.ICapYResolution);
            TWFix32 fix32 = new TWFix32();
            if (is200Dpi)
            {
                fix32.Whole = 200;
            }
            else
            {
                fix32.Whole = 300;
            }
            xDpi.Set(fix32);
            yDpi.Set(fix32);
            // Recording dst as ds lets the GetCurrent methods read the same source.
            ds = dst;
        }

        public object GetCurrentxDpi()
        {
            // Returns the source's current value for the capability as an object, in whatever type
            // the driver reports.
            CapVM xDpi = new CapVM(ds,CapabilityId.ICapXResolution);
            return xDpi.GetCurrent();
        }

        public object GetCurrentyDpi()
        {
            CapVM yDpi = new CapVM(ds, CapabilityId.ICapYResolution);
            return yDpi.GetCurrent();
        }

        private void SetBlackAndWhite(DataSource ds)
        {
            CapVM blackWhite = new CapVM(ds, CapabilityId.ICapPixelType);
            blackWhite.Set(PixelType.BlackWhite);
        }
    }
}
