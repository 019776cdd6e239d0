/*
 * Starts the desktop client and hands each browser-page request to the matching uploader, builder,
 * testlet or printer component. StartApp creates the single controller, whose constructor builds
 * MainForm and enters the WinForms message loop. While that loop runs, MainForm's script callbacks
 * call the public methods here, passing the page's parameter strings and the cookie dictionary.
 * Each call builds a fresh controller or form from those values, so nothing is kept between calls.
 * The template and testlet methods show modal dialogs and return only after the dialog closes.
 */
using FENVIVIA.BlankCardUploader.Controller;
using FENVIVIA.CardRecognizer.Controller;
using FENVIVIA.Login.UI;
using FENVIVIA.MainApp.BarCodePrinter.Controller;
using static FENVIVIA.MainApp.Testlet.Constent;
using FENVIVIA.MainApp.Testlet.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FENVIVIA.MainApp
{
    /// <summary>
    /// 上传答题图片控制器
    /// </summary>
    public class MainController
    {
        private static MainController self;
        /// <summary>
        /// Called once at startup; a second call after the window closes finds self already set and
        /// does nothing.
        /// </summary>
        public static void StartApp()
        {
            if (self == null)
            {
                // The constructor blocks inside Application.Run, so self is assigned only after
                // the main window has closed.
                self = new MainController();
            }
        }
        public MainForm MainView { get; set; }
        /// <summary>
        /// The form needs this controller at construction so its script callbacks can forward to
        /// it; the form is built before the message loop starts.
        /// </summary>
        private MainController()
        {

            //构造主窗体
            MainView = new MainForm(this);
            // An exception escaping the message loop is dropped and the application is asked to
            // exit instead of crashing.
            try
            {
                Application.Run(MainView);
            }
            catch (Exception)
            {
                Application.Exit();
            }
        }
        /// <summary>
        /// 显示答题卡上传窗体
        /// </summary>
        /// <param name="cookieInfo">cookie参数</param>
        /// <param name="paramInfo">活动参数信息</param>
        /// <param name="userInfo">用户参数信息</param>
        public void ShowBlankCardUploadForm(string paramInfo, string userInfo, Dictionary<string, string> cookieInfo)
        {
            new BlankCardController(paramInfo, userInfo, cookieInfo);
        }
        /// <summary>
        /// 显示模版录入窗体
        /// </summary>
        /// <param name="cookieInfo">cookie参数</param>
        /// <param name="paramInfo">活动参数信息</param>
        /// <param name="userInfo">用户参数信息</param>
        public void ShowTemplateBuilderForm(string paramInfo, string userInfo, Dictionary<string, string> cookieInfo)
        {
            var t = new global::TemplateBuilder.UI.TemplateBuilderForm(paramInfo, userInfo, cookieInfo);
            // ShowDialog blocks the calling script callback until the builder closes, so the
            // page's return script is queued only afterwards.
            t.ShowDialog();
        }
        /// <summary>
        /// 显示答题卡上传窗体
        /// </summary>
        /// <param name="cookieInfo">cookie参数</param>
        /// <param name="paramInfo">活动参数信息</param>
        /// <param name="userInfo">用户参数信息</param>
        public void ShowCardUploaderForm(string paramInfo, string userInfo, Dictionary<string, string> cookieInfo)
        {
            new CardUploaderController(paramInfo, userInfo, cookieInfo);
        }

        /// <summary>
        /// 显示阅评卡
        /// </summary>
        /// <param name="cookieInfo">cookie参数</param>
        /// <param name="paramInfo">活动参数信息</param>
        public void ShowRclCardUploaderForm(string paramInfo, Dictionary<string, string> cookieInfo)
        {
            new RclCardUploaderController(paramInfo, cookieInfo);
        }

        public void ShowZyCardUploaderForm(string paramInfo, Dictionary<string, string> cookieInfo)
        {
            new ZyCardUploaderController(paramInfo, cookieInfo);
        }

        /// <summary>
        /// 显示小题分窗体
        /// </summary>
        /// <param name="cookies">cookie参数</param>
        /// <param name="examInfo">活动参数信息</param>
        /// <param name="userInfo">用户参数信息</param>
        public CloseSender ShowTestletForm(string examInfo, string userInfo, Dictionary<string, string> cookies, string questionGroups)
        {
            var ms = new TestletMainForm(examInfo, userInfo, cookies, questionGroups);
            // Closing the dialog sets CloseSender, which MainForm reads to choose its script call:
            // NOWOLRD restores the page's cached question groups, and any other value returns to
            // the subject page.
            ms.ShowDialog();
            return ms.CloseSender;
        }

        /// <summary>
        /// MainForm calls the bar-code methods through Invoke, so they run on the UI thread, each
        /// with its own printer controller built from the given cookies.
        /// </summary>
        public void PrintBarCode(Dictionary<string, string> cookies, string path)
        {
            var bcp = new BarCodePrinterController(cookies);
            bcp.DownloadAndPrintBarCode(path);
        }
        public void PrintRclBarCode(Dictionary<string, string> cookies, string path, Int16 printCopies)
        {
            var bcp = new BarCodePrinterController(cookies);
            bcp.DownloadAndPrintRclBarCode(path, printCopies);
        }
        public void PrintZyBarCode(Dictionary<string, string> cookies, string path, Int16 printCopies)
        {
            var bcp = new BarCodePrinterController(cookies);
            bcp.DownloadAndPrintZyBarCode(path, printCopies);
        }
        public void PrintRclPaper(Dictionary<string, string> cookies, string paperId, string fileName)
        {
            // The paper and card printers likewise build a new controller for each call, using the
            // cookies passed in.
            var rp = new RclPrinter.RclPrinterController(cookies);
            rp.DownloadAndPrintRclPaper(paperId, fileName);
        }
        public void PrintRclCard(Dictionary<string, string> cookies, string dlyptId, string fileName)
        {
            var rp = new RclPrinter.RclPrinterController(cookies);
            rp.DownloadAndPrintRclCard(dlyptId, fileName);
        }



    }




}
