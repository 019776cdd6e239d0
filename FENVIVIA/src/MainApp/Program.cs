/*
 * Runs the startup sequence for the desktop client and manages a separate recognizer executable
 * that lives beside it. Main installs the exception handlers and runs the update check, which can
 * end startup. It then runs the recognizer download step and refuses to start if another process
 * with the same name is running. Next it restarts the recognizer and, if the process is elevated,
 * starts the main controller; otherwise it relaunches itself with elevation and exits. The
 * recognizer is killed again on ApplicationExit, and that kill also removes temp folders whose
 * names contain "_MEI".
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Security.Principal;
using System.Windows.Forms;
using NLog;
using System.Configuration;
using MelleRiaAutoUpdater;
using FENVIVIA.ClientRecExeDownload;

namespace FENVIVIA.MainApp
{
    static class Program
    {

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {

            try
            {

                // CatchException sends UI-thread exceptions to Application_ThreadException, and
                // this mode has to be set before any window is created.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                
                var currentVersion = ConfigurationManager.AppSettings["CURRENT_VERSION"];
                String versionUrl = ConfigurationManager.AppSettings["UPDATE_VERSION_FILE_URL"];
                // A true result means startup must stop here, so nothing below runs, including the
                // exit handler and the recognizer launch.
                Boolean closeApp = UpdateChecker.CheckUpdate(currentVersion, versionUrl);
                if (closeApp == true) {
                    return;
                }

                Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // DownloadNewExe runs only when DownloadRecExe reports true.
                if (RecExeDoanloadController.DownloadRecExe())
                {
                    RecExeDoanloadController.DownloadNewExe();
                }

                // Any process with the same name but a different Id counts. For example, with
                // processes 100 and 200 both named the same and this one being 200, process 100
                // sets the flag.
                bool anotherInstanceRunning = false;
                Process currentProcess = Process.GetCurrentProcess();
                Process[] processes = Process.GetProcesses();
                foreach (Process item in processes)
                {
                    if (item.ProcessName == currentProcess.ProcessName && item.Id != currentProcess.Id)
                    {
                        anotherInstanceRunning = true;
                    }
                }
                if (anotherInstanceRunning)
                {
                    MessageBox.Show("检测到本程序的另一实例正在运行, 请退出后再次启动本程序.", "确认");
                    return;
                }


                // The recognizer is started before the elevation check, so it is launched whether
                // or not this instance goes on to start the main controller.
                OpenRecognizeExe();

                WindowsIdentity current = WindowsIdentity.GetCurrent();

                WindowsPrincipal principal2 = new WindowsPrincipal(current);

                // Only an elevated process starts the main controller; otherwise the same
                // executable is started again through the shell with the runas verb, which asks
                // for elevation.
                if (principal2.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    MainController.StartApp();
                }
                else
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.UseShellExecute = true;
                    startInfo.WorkingDirectory = Environment.CurrentDirectory;
                    startInfo.FileName = Application.ExecutablePath;
                    startInfo.Verb = "runas";
                    // If the start throws, for example when the elevation prompt is declined, Main
                    // returns without starting the main controller.
                    try
                    {
                        Process.Start(startInfo);
                    }
                    catch
                    {
                        return;
                    }
                    Application.Exit();
                }
            }
            catch (System.Exception ex)
            {

                string fullErrorMess = "";
                string errorMess = "出现应用程序未处理的异常：" + DateTime.Now.ToString() + "\r\n";

                if (ex != null)
                {
                    // The type, message and stack trace are logged, and the user sees only a
                    // generic dialog.
                    fullErrorMess = string.Format(errorMess + "异常类型：{0}\r\n异常消息：{1}\r\n异常信息：{2}\r\n", ex.GetType().Name, ex.Message, ex.StackTrace);
                }
                else
                {
                    fullErrorMess = string.Format("应用程序线程错误:{0}", ex);
                }

                logger.Error(fullErrorMess);
                MessageBox.Show("发生致命错误，请及时联系作者！", "系统错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }



        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {

            string fullErrorMess = "";
            // ExceptionObject is typed as object, so a thrown non-Exception value gives null here
            // and takes the else branch, which formats the event args instead.
            Exception error = e.ExceptionObject as Exception;
            string errorMess = "出现应用程序未处理的异常：" + DateTime.Now.ToString() + "\r\n";

            if (error != null)
            {
                fullErrorMess = string.Format(errorMess + "Application UnhandledException:{0};\n\r堆栈信息:{1}", error.Message, error.StackTrace);
            }
            else
            {
                fullErrorMess = string.Format("Application UnhandledError:{0}", e);
            }

            logger.Error(fullErrorMess);
            MessageBox.Show("发生致命错误，请停止当前操作并及时联系作者！", "系统错误", MessageBoxButtons.OK, MessageBoxIcon.Error);

        }

        /// <summary>
        /// Receives UI-thread exceptions because of CatchException mode; after it logs and shows
        /// the dialog, the message loop keeps running.
        /// </summary>
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {

            string fullErrorMess = "";
            string errorMess = "出现应用程序未处理的异常：" + DateTime.Now.ToString() + "\r\n";
            Exception error = e.Exception;

            if (error != null)
            {
                fullErrorMess = string.Format(errorMess + "异常类型：{0}\r\n异常消息：{1}\r\n异常信息：{2}\r\n", error.GetType().Name, error.Message, error.StackTrace);
            }
            else
            {
                fullErrorMess = string.Format("应用程序线程错误:{0}", e);
            }

            logger.Error(fullErrorMess);
            MessageBox.Show("发生致命错误，请及时联系作者！", "系统错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }


        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            KillRecognizeExe();
        }

        /// <summary>
        /// Any running recognizer is killed first, so only the copy started here remains. It is
        /// started hidden from the startup folder.
        /// </summary>
        private static void OpenRecognizeExe()
        {

            KillRecognizeExe();

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.WorkingDirectory = Application.StartupPath;
            // Resolved from the executable's folder, so the working folder at launch does not
            // matter.
            startInfo.FileName = startInfo.WorkingDirectory + "\\" + "AscClientRecognize.exe";
            startInfo.UseShellExecute = false; // 不使用操作系统外壳程序启动进程.
            startInfo.RedirectStandardInput = false; // 不从流中读取输入
            startInfo.RedirectStandardOutput = false; // 不写入流
            startInfo.RedirectStandardError = false; // 不写入异常错误流
            startInfo.CreateNoWindow = true; // 不创建窗口
            startInfo.Verb = "runas";
            // A failed start, such as a missing file, is ignored, so startup continues without a
            // recognizer.
            try
            {
                Process.Start(startInfo);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Processes are matched by trimmed, lowercase name. The attempt to close the main window
        /// comes first, and Kill follows when CloseMainWindow returns false. The temp-folder
        /// cleanup then runs once for each matching process.
        /// </summary>
        private static void KillRecognizeExe()
        {

            // 要先杀死相关进程.
            Process[] processes = Process.GetProcesses();
            foreach (Process theProcess in processes)
            {
                // Any exception, such as access denied or a temp folder still in use, skips the
                // rest of the work for this process, but the loop moves on to the next one.
                try
                {
                    string tmpLowerName2 = theProcess.ProcessName.ToLower().Trim();
                    if (tmpLowerName2 == "ascclientrecognize")
                    {
                        if (!theProcess.CloseMainWindow())
                        {
                            theProcess.Kill();
                        }

                        string tmpTempPath = Path.GetTempPath();
                        DirectoryInfo tmpDirectoryInfo = new DirectoryInfo(tmpTempPath);
                        DirectoryInfo[] tmpFileInfoList = tmpDirectoryInfo.GetDirectories();
                        foreach (DirectoryInfo info in tmpFileInfoList)
                        {
                            if (info.Name.Contains("_MEI"))
                            {
                                Directory.Delete(info.FullName, true);
                            }
                        }
                    }
                }
                catch
                {
                    // 出错不处理.
                }
            }
        }

        /// <summary>
        /// Shared by Main and both exception handlers to log the formatted error text.
        /// </summary>
        static Logger logger = LogManager.GetCurrentClassLogger();

    }

}
