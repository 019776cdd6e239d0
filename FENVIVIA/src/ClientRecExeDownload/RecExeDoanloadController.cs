/*
 * Fetches a JSON offer from the configured URL and compares its Version with the FileVersion of
 * AscClientRecognize.exe in the startup folder. It can then download the offered file over that
 * exe. The two methods share the static offerUrl and offer, so DownloadNewExe needs an earlier
 * DownloadRecExe that parsed an offer.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using NLog;

namespace FENVIVIA.ClientRecExeDownload
{
    /// <summary>
    /// Checks the recognizer offer on the server against the AscClientRecognize.exe in the working
    /// folder and fetches the offered one there.
    /// </summary>
    public class RecExeDoanloadController
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private static string exeName = "AscClientRecognize.exe";
        /// <summary>
        /// Set by DownloadRecExe and reused by DownloadNewExe to locate the file.
        /// </summary>
        private static string offerUrl;
        private static RecExeDoanloadModel offer;

        /// <summary>
        /// 检查是否有新的识别程序发布
        /// </summary>
        public static bool DownloadRecExe()
        {
            offerUrl = ConfigurationManager.AppSettings["RECOGNIZE_EXE_OFFER_URL"];
            using (WebClient wc = new WebClient())
            {
                wc.Encoding = Encoding.UTF8;
                try
                {
                    //加上随机数，绕开缓存机制影响。
                    offer = RecExeDoanloadModel.FromJson(wc.DownloadString(offerUrl + "?time=" + Guid.NewGuid().ToString("N")));
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "RecExe offer error. ");
                    return false;
                }
            }
            string localPath = Path.Combine(System.Windows.Forms.Application.StartupPath, exeName);
            // A missing exe gives null, so any offered version differs and a download is reported
            // as needed.
            string localVersion = File.Exists(localPath) ? FileVersionInfo.GetVersionInfo(localPath).FileVersion : null;
            // Plain string equality: any mismatch, older or newer, returns true.
            return !offer.Version.Equals(localVersion);
        }

        /// <summary>
        /// 下载新的识别程序到工作目录
        /// </summary>
        public static void DownloadNewExe()
        {
            // The file is taken from the offer URL's folder: for an offer at a/b/offer.json and
            // File x.exe, the download is a/b/x.exe.
            int pos = offerUrl.LastIndexOf('/');
            using (WebClient wc = new WebClient())
            {
                try
                {
                    wc.DownloadFile(offerUrl.Substring(0, pos + 1) + offer.File, Path.Combine(System.Windows.Forms.Application.StartupPath, exeName));
                }
                catch (Exception ex)
                {
                    // A failure is only logged; the caller gets no result and the old exe may
                    // remain.
                    logger.Error(ex, "RecExe download error. ");
                }
            }
        }
    }
}
