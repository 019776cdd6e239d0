/*
 * Drives a TWAIN scan for a WinForms host through one shared helper. Init stores the owner form
 * and the per-page and finished callbacks. Each StartScan then opens or reuses an NTwain session,
 * lets the user pick a source by name, sets 300 dpi and enables the source with its own UI.
 * Session events come back into the helper: TransferReady checks the flag set by StopScan, and
 * SourceDisabled and every failure path raise ScanFinished through FireScanFinished. Clean steps
 * the session back down and clears the callbacks, so Init must run again before the next scan.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using NTwain;
using NTwain.Data;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace FENVIVIA.Common.Twain
{
    public partial class RclTwainHelper
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Backing field for Instance, created on first access and kept afterwards.
        /// </summary>
        private static RclTwainHelper instance;

        /// <summary>
        /// Caller callbacks set by Init; CleanupTwain sets both to null, so a scan after Clean
        /// reports nothing until Init is called again.
        /// </summary>
        public EventHandler<Image> PageDone;
        public EventHandler<EventArgs> ScanFinished;

        /// <summary>
        /// Reset to 0 by InitScan at the start of every scan.
        /// </summary>
        private int scanCnt = 0;

        public Form mainForm;

        /// <summary>
        /// Holds the first installed encoder whose MIME type is image/jpeg, or null if none
        /// matches.
        /// </summary>
        private ImageCodecInfo tiffCodecInfo;

        /// <summary>
        /// Null until the first InitScan and again after CleanupTwain; InitScan builds a new
        /// session whenever it is null.
        /// </summary>
        public TwainSession twain;

        /// <summary>
        /// Set by StopScan and read on each TransferReady; InitScan clears it so a stop from one
        /// scan does not cancel the next.
        /// </summary>
        private bool stopScan = false;

        private string tempDir;

        /// <summary>
        /// Created once and reused by each StartScan; its ScannerList is refilled before every
        /// ShowDialog.
        /// </summary>
        private TwainSourceSelectionForm selectionForm;

        #region Init

        public static RclTwainHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RclTwainHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// Walks the installed GDI+ encoders in order and stops at the first JPEG match.
        /// </summary>
        public RclTwainHelper()
        {
            selectionForm = new TwainSourceSelectionForm();

            var encoders = ImageCodecInfo.GetImageEncoders();
            foreach (var encoder in encoders)
            {
                if (encoder.MimeType == "image/jpeg")
                {
                    tiffCodecInfo = encoder;
                    break;
                }
            }
        }

        /// <summary>
        /// Must run before StartScan: mainForm is needed to marshal Enable onto the UI thread, and
        /// the callbacks are the only way results reach the caller.
        /// </summary>
        public void Init(Form form, EventHandler<Image> onPageDone, EventHandler<EventArgs> onScanFinished)
        {
            mainForm = form;
            PageDone = onPageDone;
            ScanFinished = onScanFinished;
        }

        /// <summary>
        /// After CleanupTwain, only mainForm is cleared; the selection form and encoder stay on the
        /// shared instance.
        /// </summary>
        public void Clean()
        {
            CleanupTwain();
            mainForm = null;
        }

        /// <summary>
        /// For an existing session, this only reopens the source manager if it has dropped below
        /// DsmOpened, keeping its event subscriptions. For a new session, it identifies the
        /// application from the entry assembly and subscribes the handlers before opening.
        /// </summary>
        private void InitScan()
        {
            scanCnt = 0;
            stopScan = false;

            if (twain != null)
            {
                if (twain.State < Convert.ToInt32(State.DsmOpened))
                {
                    twain.Open();
                }
                return;
            }

            #region Twain Startup
            var appId = TWIdentity.CreateFromAssembly(DataGroups.Image, Assembly.GetEntryAssembly());
            twain = new TwainSession(appId);
            twain.DataTransferred += On_Twain_DataTransferred;
            twain.SourceDisabled += On_Twain_SourceDisabled;
            twain.TransferReady += On_Twain_TransferReady;
            LogDebug("Twain Init");
            // Gives the session the caller's SynchronizationContext; when StartScan runs on the
            // WinForms UI thread this is the form's context.
            twain.SynchronizationContext = SynchronizationContext.Current;
            if (twain.State < Convert.ToInt32(State.DsmOpened))
            {
                twain.Open();
            }
            #endregion
        }

        /// <summary>
        /// Walks the TWAIN state machine down. A source at SourceOpened (4) is closed first,
        /// leaving DsmOpened (3), which the next check closes. Anything still above DsmLoaded (2),
        /// such as a source left enabled at state 5, gets Close plus ForceStepDown.
        /// </summary>
        private void CleanupTwain()
        {
            if (twain == null)
            {
                return;
            }
            // close down any open sources
            if (twain.State == Convert.ToInt32(State.SourceOpened))
            {
                twain.CurrentSource.Close();
            }
            // close down twain
            if (twain.State == Convert.ToInt32(State.DsmOpened))
            {
                twain.Close();
            }
            // if source manager is open still
            if (twain.State > Convert.ToInt32(State.DsmLoaded))
            {
                twain.Close();
                twain.ForceStepDown(Convert.ToInt32(State.DsmLoaded));
            }

            // Handlers are detached before twain is cleared, so the dropped session cannot call
            // back into this helper.
            twain.DataTransferred -= On_Twain_DataTransferred;
            twain.SourceDisabled -= On_Twain_SourceDisabled;
            twain.TransferReady -= On_Twain_TransferReady;
            PageDone = null;
            ScanFinished = null;
            twain = null;
        }
        #endregion Init

        #region Start RclTwain

        /// <summary>
        /// Any source left open by an earlier scan is closed first so the chosen one can be opened.
        /// </summary>
        public void StartScan()
        {
            this.InitScan();
            // 选择新的扫描仪前，先关闭已经打开的扫描仪
            if (this.twain.CurrentSource != null)
            {
                this.twain.CurrentSource.Close();
            }

            // 弹出选择框
            selectionForm.ScannerList = this.twain.Select(obj => obj.Name).ToList();
            selectionForm.ShowDialog();
            string selectedScanner = selectionForm.SelectedScanner;
            // Cancel or an empty selection still raises ScanFinished so the caller can leave its
            // scanning state.
            if (selectionForm.DialogResult == DialogResult.Cancel || string.IsNullOrEmpty(selectedScanner))
            {
                FireScanFinished();
                return;
            }

            // Matches the name exactly with an ordinal comparison; if nothing matches, ds is null
            // and the Open call below throws into the catch.
            var ds = twain.FirstOrDefault(s => string.Equals(s.Name, selectedScanner));
            // Busy is only a starting value; Open overwrites it before it is tested.
            ReturnCode rc = ReturnCode.Busy;
            try
            {
                rc = ds.Open();
                if (rc == ReturnCode.Success)
                {
                    SetDefaultValue(ds);
                    // BeginInvoke queues Enable on the form's message loop, so it runs after
                    // StartScan returns; ShowUI with modal true opens the driver's own dialog
                    // owned by mainForm.
                    mainForm.BeginInvoke(new Action(() =>
                    {
                        ds.Enable(SourceEnableMode.ShowUI, true, mainForm.Handle);
                    }));
                }
                else
                {
                    // Failure path: logs the return code, tells the user, raises ScanFinished and
                    // closes the source manager; the next InitScan reopens it because State is
                    // then below DsmOpened.
                    logger.Info("On_RclTwain_Start_Scan ReturnCode:" + rc);
                    MessageBox.Show("无法打开指定扫描仪");
                    FireScanFinished();
                    twain.Close();
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "RclTwainHelperStartScan error. ");
                MessageBox.Show("无法打开指定扫描仪");
                FireScanFinished();
                twain.Close();
            }
        }
        #endregion

        #region RclTwain Events
        // 中断扫描
        public void StopScan()
        {
            stopScan = true;
        }

        private void On_Twain_SourceDisabled(object sender, EventArgs e)
        {
            FireScanFinished();
        }

        private void On_Twain_TransferReady(object sender, TransferReadyEventArgs e)
        {
            LogDebug("Twain TransferReady");
            // True cancels every remaining transfer of this scan; StopScan only takes effect at
            // the next TransferReady.
            e.CancelAll = stopScan;
        }
        #endregion

        #region 辅助方法
        private void LogDebug(string message)
        {
            Console.WriteLine("==> " + message + " <==");
        }

        private void FireScanFinished()
        {
            if (ScanFinished != null)
            {
                // Sender and args are both passed as null, so handlers must not rely on them.
                ScanFinished.Invoke(null, null);
            }
        }

        /**
         * 设置默认值
         */
        private void SetDefaultValue(DataSource ds)
        {
            Set300Dpi(ds);
        }

        /**
         * 设置扫描DPI
         */
        private void Set300Dpi(DataSource ds)
        {
            CapVM capX = new CapVM(ds, CapabilityId.ICapXResolution);
            CapVM capY = new CapVM(ds, CapabilityId.ICapYResolution);
            // Whole set to 300 with Fraction left at 0 gives 300.0 dpi, applied to both X and Y
            // resolution.
            TWFix32 dpi = new TWFix32();
            dpi.Whole = 300;
            capX.Set(dpi);
            capY.Set(dpi);
        }

        private void SetRgb(DataSource ds)
        {
            // Requests the RGB pixel type through the ICapPixelType capability.
            CapVM vm = new CapVM(ds, CapabilityId.ICapPixelType);
            vm.Set(PixelType.RGB);
        }
        #endregion
    }

}
