using FENVIVIA.CardRecognizer.Controller;
using FENVIVIA.Login.Util;
using FENVIVIA.MainApp;
using FENVIVIA.MainApp.BarCodePrinter.Controller;
using FENVIVIA.MainApp.BarCodePrinter.UI;
using static FENVIVIA.MainApp.Testlet.Constent;
using FENVIVIA.MainApp.Testlet.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace FENVIVIA.Login.UI
{
    public class MainForm : Form
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        public MainController Controller { get; set; }
        public MainForm(MainController controller)
        {
            InitializeComponent();
            //初始化浏览器许可证
            InitBrowserLicense();
            //设置这两个时，要同时修改config和js，注意有安全问题
            string url = System.Configuration.ConfigurationManager.AppSettings["SERVER_DOMAIN_SRS"];

            InitWebBrowserUrl(url);
            this.Controller = controller;
        }
        /// <summary>
        /// 初始化浏览器许可证 
        /// </summary>
        private void InitBrowserLicense()
        {
            try
            {
                EO.WebBrowser.Runtime.AddLicense(
                    "YOUR_EO_WEBBROWSER_LICENSE_KEY"
                    );
                EO.WebEngine.BrowserOptions options = new EO.WebEngine.BrowserOptions();
                options.AllowJavaScriptCloseWindow = true;
                options.EnableWebSecurity = true;
                EO.WebEngine.EngineOptions.Default.SetDefaultBrowserOptions(options);

#if DEBUG
                EO.WebBrowser.Runtime.RemoteDebugPort = 1234;
#endif
            }
            catch (Exception e)
            {
                logger.Error(e, "StaticInitBrowser error. ");
            }
        }
        /// <summary>
        /// 初始化WebBrowser
        /// </summary>
        private void InitWebBrowserUrl(string url)
        {
            try
            {
                webControl = new EO.WebBrowser.WinForm.WebControl();
                webControl.Dock = DockStyle.Fill;
                this.Controls.Add(webControl);

                //注册JS回调事件
                webControl.WebView = new EO.WebBrowser.WebView();
                webControl.WebView.RegisterJSExtensionFunction(
                    "_showBlankCardForm",
                    new EO.WebBrowser.JSExtInvokeHandler(this.ShowBlankCardUploaderForm));
                webControl.WebView.RegisterJSExtensionFunction(
                   "_showTemplateBuilderForm",
                   new EO.WebBrowser.JSExtInvokeHandler(this.ShowTemplateBuilderForm));
                webControl.WebView.RegisterJSExtensionFunction(
                    "_showCardUploaderForm",
                    new EO.WebBrowser.JSExtInvokeHandler(this.ShowCardUploaderForm));
                webControl.WebView.RegisterJSExtensionFunction(
                    "_showTestletForm",
                    new EO.WebBrowser.JSExtInvokeHandler(this.ShowTestletForm));
                webControl.WebView.RegisterJSExtensionFunction(
                    "_printBarCode",
                    new EO.WebBrowser.JSExtInvokeHandler(this.PrintBarCode));
                webControl.WebView.RegisterJSExtensionFunction(
                    "_startSessionTimer",
                    new EO.WebBrowser.JSExtInvokeHandler(this.StartSessionTimer));
                webControl.WebView.RegisterJSExtensionFunction(
                    "_switchArea",
                    new EO.WebBrowser.JSExtInvokeHandler(this.SwitchArea));

                webControl.WebView.RegisterJSExtensionFunction(
                    "_printRclBarCode",
                    new EO.WebBrowser.JSExtInvokeHandler(this.PrintRclBarCode));
                webControl.WebView.RegisterJSExtensionFunction(
                    "_printRclPaper",
                    new EO.WebBrowser.JSExtInvokeHandler(this.PrintRclPaper));
                webControl.WebView.RegisterJSExtensionFunction(
                    "_printRclCard",
                    new EO.WebBrowser.JSExtInvokeHandler(this.PrintRclCard));

                webControl.WebView.RegisterJSExtensionFunction(
                    "_showRclCardUploaderForm",
                    new EO.WebBrowser.JSExtInvokeHandler(this.ShowRclCardUploaderForm));

                webControl.WebView.RegisterJSExtensionFunction(
                   "_printZyBarCode",
                   new EO.WebBrowser.JSExtInvokeHandler(this.PrintZyBarCode));
                webControl.WebView.RegisterJSExtensionFunction(
                    "_showZyCardUploaderForm",
                    new EO.WebBrowser.JSExtInvokeHandler(this.ShowZyCardUploaderForm));

                webControl.WebView.MouseClick += WebView_MouseClick;

                //加载默认页面 
                webControl.WebView.Url = url;

                webControl.WebView.BeforeContextMenu += WebView_BeforeContextMenu;
                webControl.WebView.BeforeSendHeaders += WebView_BeforeSendHeaders;
            }
            catch (Exception e)
            {
                logger.Error(e, "StaticInitBrowser error. ");
                Application.Exit();
            }
        }

        private void WebView_BeforeSendHeaders(object sender, EO.WebBrowser.RequestEventArgs e)
        {
            //当请求登录地址时，清空cookies
            Console.WriteLine("**************WebView_BeforeSendHeaders e.Request.Url :" + e.Request.Url);
            if (e.Request.Url.Contains("rz-pt/login"))
            {
                FENVIVIA.Common.Http.BaseServerProxy.authToken = "";
                FENVIVIA.Common.Http.BaseServerProxy.CookiesDic = new Dictionary<string, System.Net.CookieContainer>();
                Console.WriteLine("**************WebView_BeforeSendHeaders CookiesDic :" + FENVIVIA.Common.Http.BaseServerProxy.CookiesDic);
            }

            var cookieDomain = System.Configuration.ConfigurationManager.AppSettings["COOKIE_DOMAIN"];
            var cookieDomainPc = System.Configuration.ConfigurationManager.AppSettings["COOKIE_DOMAIN_PC"];
            var cookieDomainTmpl = System.Configuration.ConfigurationManager.AppSettings["COOKIE_DOMAIN_TMPL"];
            var serverDomain = System.Configuration.ConfigurationManager.AppSettings["SERVER_DOMAIN"];
            var serverDomainPc = System.Configuration.ConfigurationManager.AppSettings["SERVER_DOMAIN_PC"];
            var serverDomainTmpl = System.Configuration.ConfigurationManager.AppSettings["SERVER_DOMAIN_SERVERTMPL"];
            if (e.Request.Url.Contains(serverDomain) && !FENVIVIA.Common.Http.BaseServerProxy.isCookie(cookieDomain))
            {
                var cookies = new Dictionary<string, string>();
                foreach (string key in e.Request.Cookies.AllKeys)
                {
                    cookies.Add(key, e.Request.Cookies.Get(key).Value);
                    Console.WriteLine("cookieDomain***************WebView_BeforeSendHeaders:key:" + key);
                }
                FENVIVIA.Common.Http.BaseServerProxy.InitCookiesMultiDomain(cookieDomain, cookies);
            }


            if (e.Request.Url.Contains(serverDomainPc) && !FENVIVIA.Common.Http.BaseServerProxy.isCookie(cookieDomainPc))
            {
                var cookiesPC = new Dictionary<string, string>();
                foreach (string key in e.Request.Cookies.AllKeys)
                {
                    cookiesPC.Add(key, e.Request.Cookies.Get(key).Value);
                    Console.WriteLine("COOKIE_DOMAIN_PC***************WebView_BeforeSendHeaders:key:" + key);
                }
                FENVIVIA.Common.Http.BaseServerProxy.InitCookiesMultiDomain(cookieDomainPc, cookiesPC);
            }
            if (e.Request.Url.Contains(serverDomainTmpl) && !FENVIVIA.Common.Http.BaseServerProxy.isCookie(cookieDomainTmpl))
            { 
                var cookieDomainTmplDic = new Dictionary<string, string>();
                foreach (string key in e.Request.Cookies.AllKeys)
                {
                    cookieDomainTmplDic.Add(key, e.Request.Cookies.Get(key).Value);
                    Console.WriteLine("cookieDomainTmpl***************WebView_BeforeSendHeaders:key:" + key);
                }
                FENVIVIA.Common.Http.BaseServerProxy.InitCookiesMultiDomain(cookieDomainTmpl, cookieDomainTmplDic);
            }
        }

        private FENVIVIA.MainApp.Main.UI.RefreshPageForm form;
        private void WebView_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (form != null)
                {
                    form.Close();
                }
                form = new MainApp.Main.UI.RefreshPageForm();
                form.Location = e.Location;
                form.BtnClick += form_BtnClick;
                form.Show();
            }
            else
            {
                if (form != null)
                {
                    form.Close();
                    form.Dispose();
                    form = null;
                }
            }
        }
        private void form_BtnClick(object sender, EventArgs e)
        {
            webControl.WebView.Reload();
            form.Close();
        }

        private void WebView_BeforeContextMenu(object sender, EO.WebBrowser.BeforeContextMenuEventArgs e)
        {
            e.Menu.Items.Clear();
        }

        private Dictionary<string, string> cookiesDic;
        /// <summary>
        /// 显示答题卡上传窗体
        /// </summary>
        private void ShowBlankCardUploaderForm(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            var arg = e.Arguments;
            var paramInfo = arg[0].ToString();
            var userInfo = arg[1].ToString();

            Controller.ShowBlankCardUploadForm(paramInfo, userInfo, cookiesDic);
            webControl.WebView.QueueScriptCall("NativeCallBack.returnSubjectPageFromBlank()");
        }
        /// <summary>
        /// 显示模版录入窗体
        /// </summary>
        private void ShowTemplateBuilderForm(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            var arg = e.Arguments;
            var paramInfo = arg[0].ToString();
            var userInfo = arg[1].ToString();

            Controller.ShowTemplateBuilderForm(paramInfo, userInfo, cookiesDic);
            webControl.WebView.QueueScriptCall("NativeCallBack.returnSubjectPageFromTemplate()");
        }
        /// <summary>
        /// 显示答题卡上传窗体
        /// </summary>
        private void ShowCardUploaderForm(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            var arg = e.Arguments;
            var paramInfo = arg[0].ToString();
            var userInfo = arg[1].ToString();
            //选座 人脸 secondline
            var btn = arg[3].ToString();
            FENVIVIA.CardRecognizer.Model.ClientRecognize.GlobalParams.IsXphy = btn == ("offline") ? true : false;

            FENVIVIA.CardRecognizer.Model.ClientRecognize.GlobalParams.IsClientRecognize = false;
            Controller.ShowCardUploaderForm(paramInfo, userInfo, cookiesDic);
            webControl.WebView.QueueScriptCall("NativeCallBack.returnSubjectPageFromCards()");
        }

        /// <summary>
        /// 显示阅评卡模版上传窗体
        /// </summary>
        private void ShowRclCardUploaderForm(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            var arg = e.Arguments;
            var paramInfo = arg[0].ToString();
            Controller.ShowRclCardUploaderForm(paramInfo, cookiesDic);
        }

        private void ShowZyCardUploaderForm(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            var arg = e.Arguments;
            var paramInfo = arg[0].ToString();
            Controller.ShowZyCardUploaderForm(paramInfo, cookiesDic);
        }

        /// <summary>
        /// 显示小题分窗体
        /// </summary>
        private void ShowTestletForm(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            var arg = e.Arguments;
            var paramInfo = arg[0].ToString();
            var userInfo = arg[1].ToString();
            var questionGroups = arg[3].ToString();

            CloseSender sender1 = Controller.ShowTestletForm(paramInfo, userInfo, cookiesDic, questionGroups);
            if (sender1 == CloseSender.NOWOLRD)
            {
                //小题分的时候 当用户直接关闭窗体时 调用setGroupsToTestlet，重新设置js中的缓存
                webControl.WebView.QueueScriptCall("NativeCallBack.setGroupsToTestlet()");
            }
            else {
                webControl.WebView.QueueScriptCall("NativeCallBack.returnSubjectPage()");
            }
        }
        /// <summary>
        /// 打印条形码
        /// </summary>
        private void PrintBarCode(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            if (Application.OpenForms.Count == 2)
            {
                if (Application.OpenForms[1].Name == new BarCodeLodingForm().Name ||
                    Application.OpenForms[1].Name == new FENVIVIA.Common.printer.PrintLodingForm().Name) { return; }
            }
            Invoke((Action)(() =>
            {
                //弹窗
                var arg = e.Arguments;
                var path = arg[0].ToString();
                Controller.PrintBarCode(cookiesDic, path);
            }));
        }

        private void PrintRclBarCode(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            if (Application.OpenForms.Count == 2)
            {
                if (Application.OpenForms[1].Name == new BarCodeLodingForm().Name ||
                    Application.OpenForms[1].Name == new FENVIVIA.Common.printer.PrintLodingForm().Name) { return; }
            }
            Invoke((Action)(() =>
            {
                var arg = e.Arguments;
                var path = arg[0].ToString();
                var printCopies = Int16.Parse(arg[1].ToString());
                Controller.PrintRclBarCode(cookiesDic, path, printCopies);
            }));
        }
        private void PrintZyBarCode(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            if (Application.OpenForms.Count == 2)
            {
                if (Application.OpenForms[1].Name == new BarCodeLodingForm().Name ||
                    Application.OpenForms[1].Name == new FENVIVIA.Common.printer.PrintLodingForm().Name) { return; }
            }
            Invoke((Action)(() =>
            {
                var arg = e.Arguments;
                var path = arg[0].ToString();
                var printCopies = Int16.Parse(arg[1].ToString());
                Controller.PrintZyBarCode(cookiesDic, path, printCopies);
            }));
        }
        private void PrintRclPaper(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            var arg = e.Arguments;
            var paperId = arg[0].ToString();
            var fileName = arg[1].ToString();
            Controller.PrintRclPaper(cookiesDic, paperId, fileName);
        }
        private void PrintRclCard(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            var arg = e.Arguments;
            var dlyptId = arg[0].ToString();
            var fileName = arg[1].ToString();

            Controller.PrintRclCard(cookiesDic, dlyptId, fileName);

        }


        private System.Threading.Timer timer;
        /// <summary>
        /// 开始维持会话
        /// </summary>
        private void StartSessionTimer(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            if (null != timer)
                return;

            serverProxy = new ServerProxy(cookiesDic);
            this.timer = new System.Threading.Timer(sessionTimer_Tick, null, 10000, 60000);
        }
        private ServerProxy serverProxy;
        /// <summary>
        /// 询问服务器的计时器，每1分钟定时调用保持会话
        /// </summary>
        private async void sessionTimer_Tick(object obj)
        {
            try
            {
                var timestamp = this.GetTimeStamp();
                var domain = System.Configuration.ConfigurationManager.AppSettings["SERVER_DOMAIN"];
                this.serverProxy.SetDomain(domain);
                //保持会话
                await this.serverProxy.KeepSession(timestamp);

                domain = System.Configuration.ConfigurationManager.AppSettings["SERVER_DOMAIN_PC"];
                this.serverProxy.SetDomain(domain);
                //保持会话
                await this.serverProxy.KeepSessionFor1X(timestamp);
            }
            catch (Exception e)
            {
                logger.Error(e, "SessionErro. ");
            }
        }
        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        private string GetTimeStamp()
        {
            var timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            return timestamp;
        }




        /// <summary>
        /// 切换区域
        /// </summary>
        private void SwitchArea(object sender, EO.WebBrowser.JSExtInvokeArgs e)
        {
            var arg = e.Arguments;
            var domain = arg[0].ToString();
            ChangeConfiguration(domain);
        }

        private void ChangeConfiguration(string domain)
        {
            System.Reflection.Assembly apps2 = System.Reflection.Assembly.GetEntryAssembly();

            string path2 = apps2.Location;

            string domains = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

            System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);

            System.Configuration.AppSettingsSection appSection = (System.Configuration.AppSettingsSection)config.GetSection("appSettings");

            var appConfigKeys = new[] { "COOKIE_DOMAIN", "SERVER_DOMAIN_SRS", "SERVER_DOMAIN", "SERVER_DOMAIN_PC", "UPDATE_VERSION_FILE_URL" };

            foreach (var key in appConfigKeys)
            {
                appSection.Settings.Remove(key);
                appSection.Settings.Add(GetUpdatedAppConfig(key, domain));
            }
            /* 保存对config文件所作的更改*/
            config.Save();
            /* 强制重新载入配置文件的appSettings节,请注意不是appSection*/
            System.Configuration.ConfigurationManager.RefreshSection("appSettings");
        }

        private System.Configuration.KeyValueConfigurationElement GetUpdatedAppConfig(string key, string domain)
        {
            var value = System.Configuration.ConfigurationManager.AppSettings[key];
            /*拼装实际环境下的url 找到com域之前的域名*/
            var comDomainIndex = value.Split(new char[] { '.', '/' }).ToList().LastIndexOf("com");
            /* 得到要替换的老域名*/
            var oldValue = value.Split(new char[] { '.', '/' })[comDomainIndex - 1];
            /*替换为最新的域名配置信息值(需要审视是否要做urlencode)*/
            var newValue = value.Replace("." + oldValue + ".com", domain);
            var result = new System.Configuration.KeyValueConfigurationElement(key, newValue);
            return result;
        }


        private EO.WebBrowser.WinForm.WebControl webControl;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.SuspendLayout();
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1244, 745);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "答题卡智能云识别客户端";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
        private IContainer components;

        #endregion
    }
}
