using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using FENVIVIA.Common.Http;
using FENVIVIA.Common.Util;
using NLog;

namespace RclPrinter
{
    using FENVIVIA.Common;
    using FENVIVIA.Common.Model;
    using System.ComponentModel;

    /// <summary>
    /// Shows a local PDF in an embedded browser window. Only the constructor that takes a path
    /// builds the layout and the browser; the parameterless one leaves the form empty.
    /// </summary>
    public class PdfPrintForm : Form
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private EO.WebBrowser.WinForm.WebControl webControl;
        private System.ComponentModel.IContainer components;

        public PdfPrintForm()
        {
        }

        public PdfPrintForm(string pdfPath)
        {
            // Runs before the browser setup so that the license and the default browser options
            // are in place when the WebView is created.
            this.InitializeComponent();
            this.InitBrowserLicense();
            this.InitWebBrowserUrl(pdfPath);
        }

        /// <summary>
        /// Failures here are only logged and the form still opens, unlike the failures in
        /// InitWebBrowserUrl.
        /// </summary>
        private void InitBrowserLicense()
        {
            try
            {
                EO.WebBrowser.Runtime.AddLicense("YOUR_EO_WEBBROWSER_LICENSE_KEY");

                var op = new EO.WebEngine.BrowserOptions()
                {
                    AllowJavaScriptCloseWindow = true,
                    EnableWebSecurity = true
                };
                // These options are set as engine-wide defaults, so they apply to every WebView
                // created afterwards, not just this one.
                EO.WebEngine.EngineOptions.Default.SetDefaultBrowserOptions(op);

#if DEBUG
                EO.WebBrowser.Runtime.RemoteDebugPort = 1235;
#endif
            }
            catch (Exception e)
            {
                logger.Error(e, "StaticInitBrowser error. ");
            }
        }

        private void InitWebBrowserUrl(string pdfPath)
        {
            try
            {
                this.webControl = new EO.WebBrowser.WinForm.WebControl();
                this.webControl.Dock = System.Windows.Forms.DockStyle.Fill;
                this.Controls.Add(this.webControl);
                this.webControl.WebView = new EO.WebBrowser.WebView();
                this.webControl.WebView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.WebView_MouseClick);
                // A local file path is loaded directly as the URL, so the PDF is shown by the
                // browser's own viewer.
                this.webControl.WebView.Url = pdfPath;
                webControl.WebView.BeforeContextMenu += new EO.WebBrowser.BeforeContextMenuHandler(WebView_BeforeContextMenu);
            }
            catch (Exception e)
            {
                // Without a working browser the window is useless, so the whole application is
                // closed.
                logger.Error(e, "StaticInitBrowser error. ");
                Application.Exit();
            }
        }
        private void WebView_MouseClick(object sender, MouseEventArgs e)
        {
        }
        private void WebView_BeforeContextMenu(object sender, EO.WebBrowser.BeforeContextMenuEventArgs e)
        {
            // Removes every entry, so right-clicking shows no usable context menu.
            e.Menu.Items.Clear();
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FENVIVIA.Login.UI.MainForm));

            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1244, 745);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PdfPrintForm";
            this.Text = "打印";
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        #endregion


    }


    public class RclPrinterController
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private ServerProxy serverProxy;

        public RclPrinterController(Dictionary<string, string> cookies)
        {
            serverProxy = new ServerProxy(cookies);
        }

        /// <summary>
        /// Async void, so callers cannot await it or catch its errors. An empty result means the
        /// download failed and a message was already shown.
        /// </summary>
        public async void DownloadAndPrintRclPaper(string paperId, string fileName)
        {
            try
            {
                var result = await DownloadRclPaper(paperId, fileName);
                if (!string.IsNullOrEmpty(result)) OpenWordPdf(result);
            }
            catch (Exception e)
            {
                logger.Error(e, "DownloadAndPrintRclPaper error. ");
            }
        }

        public async void DownloadAndPrintRclCard(string dlyptId, string fileName)
        {
            try
            {
                var result = await DownloadRclCard(dlyptId, fileName);
                if (!string.IsNullOrEmpty(result)) OpenPdf(result);
            }
            catch (Exception e)
            {
                logger.Error(e, "DownloadAndPrintRclCard error. ");
            }
        }

        private async Task<string> DownloadRclPaper(string paperId, string fileName)
        {
            try
            {
                // The local name comes from paperId, for example "42.doc". The fileName argument
                // is only sent to the server.
                var path = Path.Combine(GetRclTempDirector(), (paperId + ".doc").GetFileNameFromUrl());
                var resultdata = await serverProxy.GetRclPaper(paperId, fileName);

                // FileMode.Create truncates any existing file, and FileShare.None blocks other
                // readers until Close.
                FileStream fl = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                fl.Write(resultdata, 0, resultdata.Length);
                fl.Close();

                return path;
            }
            catch (Exception)
            {
                MessageBox.Show("下载周周乐试卷异常.");
                return string.Empty;
            }
        }

        private async Task<string> DownloadRclCard(string dlyptId, string fileName)
        {
            try
            {
                // The caller's fileName is replaced, so the saved file and the server query always
                // use this fixed name.
                fileName = "答题卡.pdf";
                var path = Path.Combine(GetRclTempDirector(), fileName.GetFileNameFromUrl());
                var resultdata = await serverProxy.GetRclCard(dlyptId, fileName);

                FileStream fl = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
                fl.Write(resultdata, 0, resultdata.Length);
                fl.Close();
                return path;
            }
            catch (Exception)
            {
                MessageBox.Show("下载周周乐答题卡异常.");
                return string.Empty;
            }
        }

        private string GetRclTempDirector()
        {
            // Every call gets a new random subfolder, so fixed file names from repeated downloads
            // never collide.
            string tempFile = Path.Combine(Path.GetTempPath(), "RCLPaperAndCard", Path.GetRandomFileName());
            Directory.CreateDirectory(tempFile);
            return tempFile;
        }

        private void OpenPdf(string filePath)
        {
            ShowSaveFileDialog(filePath);
        }

        private void ShowSaveFileDialog(string path)
        {
            SaveFileDialog SaveFileDialog1 = new SaveFileDialog();

            SaveFileDialog1.FilterIndex = 1;
            SaveFileDialog1.RestoreDirectory = true;

            // The default name is the text after the last backslash or slash.
            var defalutFileName = path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            SaveFileDialog1.FileName = defalutFileName;

            //点了保存按钮进入 
            if (SaveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                string localFilePath = SaveFileDialog1.FileName.ToString();
                //获得文件路径 

                File.Copy(path, localFilePath, true);
            }
        }


        /// <summary>
        /// Loads a "_read" copy rather than docPath. The PDF goes into a fresh folder, for example
        /// "42.doc" gives "42.doc_pdf\试卷.pdf".
        /// </summary>
        private string ConvertDocToPdf(string docPath)
        {
            var temp_File = GetReadOnlyFile(docPath);
            File.Copy(docPath, temp_File, true);

            Aspose.Words.Document doc = new Aspose.Words.Document(temp_File);
            string source= docPath + "_pdf";
            // The folder is cleared first so a conversion never leaves behind files from an
            // earlier one.
            if (Directory.Exists(source))
            {
                Directory.Delete(source, true);
            }
            Directory.CreateDirectory(source);
            var target = source + @"\试卷.pdf";
            doc.Save(target, Aspose.Words.SaveFormat.Pdf);
            return target;
        }

        private string GetReadOnlyFile(string file)
        {
            // For example, "C:\t\42.doc" becomes "C:\t\42_read.doc" in the same folder.
            string temp_File = Path.GetDirectoryName(file) + @"\" + Path.GetFileNameWithoutExtension(file)
                                    + "_read"+Path.GetExtension(file);
            return temp_File;
        }

        private void OpenWordPdf(string filePath)
        {
            var pdfPath = ConvertDocToPdf(filePath);
            OpenPdf(pdfPath);
        }
    }

    public class ServerProxy : BaseServerProxy
    {
        private InputParamInfo cookieInfo;

        public ServerProxy()
        {
        }

        public ServerProxy(Dictionary<string, string> cookieInfo)
        {
            var host = ConfigurationManager.AppSettings["SERVER_DOMAIN"];
             Init(host, cookieInfo);
        }

        public async Task<byte[]> GetRclPaper(string paperId, string fileName)
        {
            var host = ConfigurationManager.AppSettings["SERVER_DOMAIN_SERVERT_RCL_SJ"];
            // The host setting is prepended as it is, so it must end with "/" for the path to join
            // correctly.
            string url = string.Format(host
                + @"papers/{0}/paperfile?fileName={1}", paperId, fileName);

            return await GetAndReturnByteArray(url);
        }

        public async Task<byte[]> GetRclCard(string dlyptId, string fileName)
        {
            var host = ConfigurationManager.AppSettings["SERVER_DOMAIN_SERVERT_RCL_DTK"];

            string url = string.Format(host
                + @"answercards/file?dlyptId={0}&fileName={1}", dlyptId, fileName);

            return await GetAndReturnByteArray(url);
        }
    }


}
