/*
 * Decides whether a newer release is published and, if so, launches a copy of the updater
 * executable. CheckUpdate stores its inputs on a fresh static instance. NeedUpdate then downloads
 * and parses the version XML and fills newVersion and installerFileUrl. StartUpdateProcess passes
 * those fields as command-line arguments to the copied updater.
 */
namespace MelleRiaAutoUpdater
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml.Serialization;


    public class UpdateChecker
    {
        private static UpdateChecker instance;
        private string currentVersion;
        private string versionFileUrl;
        private string installerFileUrl;
        private string newVersion;
        private string proxyUser;
        private string proxyPwd;

        /// <summary>
        /// 检查是否有新版本发布
        /// </summary>
        public static Boolean CheckUpdate(string currentVersion, string versionFileUrl)
        {
            // Each call replaces the shared instance, so fields from an earlier call don't carry
            // over.
            instance = new UpdateChecker();
            instance.currentVersion = currentVersion;
            instance.versionFileUrl = versionFileUrl;


            Boolean hasUpdate = instance.NeedUpdate();
            // StartUpdateProcess reads newVersion and installerFileUrl, which NeedUpdate has just
            // set.
            if (hasUpdate == true)
            {
                instance.StartUpdateProcess();
            }
            return hasUpdate;
        }

        private Boolean NeedUpdate()
        {
            VersionInfo versionInfo;
            using (WebClient wc = new WebClient())
            {
                wc.Encoding = Encoding.UTF8;
                string xml = null;
                try
                {
                    //加上随机数，绕开缓存机制影响。
                    xml = wc.DownloadString(versionFileUrl + "?time=" + Guid.NewGuid().ToString("N"));
                }
                catch (Exception ex)
                {
                    // A failed download counts as no update, so CheckUpdate returns false and
                    // nothing is launched.
                    return false;
                }
                //前面的空格会导致解析nginx headers时出错。
                xml = xml.TrimStart();

                using (StringReader sr = new StringReader(xml))
                {
                    var serializer = new XmlSerializer(typeof(VersionInfo));
                    //XML调整
                    versionInfo = (VersionInfo)serializer.Deserialize(sr);
                }
            }

            newVersion = versionInfo.Version;

            // The installer is expected beside the version file: the URL is kept up to and
            // including its last slash. For example, a URL ending in "/app/version.xml" with
            // DownloadFile "setup.exe" becomes ".../app/setup.exe".
            int pos = versionFileUrl.LastIndexOf('/');
            installerFileUrl = versionFileUrl.Substring(0, pos + 1) + versionInfo.DownloadFile;

            // This is a plain string comparison, so any difference, including a lower server
            // version, counts as an update.
            if (newVersion.Equals(currentVersion))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 更细版本检查器的工作原理是:
        /// 1.创建一个临时文件夹并将MelleRiaAutoUpdater.exe拷贝进去，执行该程序进行在线版本更新.
        /// 2.关闭当前程序
        /// 3.MelleRiaAutoUpdater.exe从服务器下载最新版本并运行安装程序.
        /// </summary>
        void StartUpdateProcess()
        {
            string autoUpdaterName = "MelleRiaAutoUpdater.exe";
            string autoUpdaterFilePath = Application.StartupPath + "\\" + autoUpdaterName;

            //C:\Users\用户名\AppData\Local\Temp
            string tempDir = Path.GetTempPath();
            var tempUpdateFile = tempDir + autoUpdaterName;

            // Arguments are space-separated in the order Program.Main reads them as args[0],
            // args[1] and args[2].
            string arguments = string.Format("{0} {1} {2}", currentVersion, newVersion, installerFileUrl);

            // Overwrite is true, so a copy left in the temp folder by an earlier run is replaced.
            File.Copy(autoUpdaterFilePath, tempUpdateFile, true);

            Process.Start(tempUpdateFile, arguments);
        }

        void Exit()
        {
            if (Application.MessageLoop)
            {
                Application.Exit();
            }
            else
            {
                Environment.Exit(1);
            }
        }
    }
}
