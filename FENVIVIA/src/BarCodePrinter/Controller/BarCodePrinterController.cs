/*
 * A barcode image is downloaded as bytes through ServerProxy, written to a new temporary file, and
 * printed from that file through PrintHelper while a loading form is shown. The three public entry
 * points differ only in the ServerProxy download they pass and the copy count, and the plain
 * barcode always prints one copy. A failure while downloading or writing is logged, closes the
 * form and shows a message, and nothing is printed.
 */
using BarCodePrinter.Util;
using FENVIVIA.Common.printer;
using FENVIVIA.MainApp.BarCodePrinter.UI;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FENVIVIA.MainApp.BarCodePrinter.Controller
{
    /// <summary>
    /// 下载并打印条形码
    /// </summary>
    public class BarCodePrinterController
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private ServerProxy serverProxy;

        public BarCodePrinterController(Dictionary<string, string> cookies)
        {
            serverProxy = new ServerProxy(cookies);
        }

        public void DownloadAndPrintBarCode(string path)
        {
            DownloadAndPrint(serverProxy.GetBarCodeImage, path, 1);
        }

        public void DownloadAndPrintRclBarCode(string path, short printCopies)
        {
            DownloadAndPrint(serverProxy.GetRclBarCodeImage, path, printCopies);
        }

        public void DownloadAndPrintZyBarCode(string path, short printCopies)
        {
            DownloadAndPrint(serverProxy.GetZyCodeImage, path, printCopies);
        }

        /// <summary>
        /// 显示下载窗体，下载条形码图片到临时文件后打印
        /// </summary>
        private async void DownloadAndPrint(Func<string, Task<byte[]>> download, string path, short printCopies)
        {
            // The method is async void, so callers regain control at the first await and never see
            // its outcome.
            var lodingForm = new BarCodeLodingForm();
            lodingForm.Show();
            string localPath;
            try
            {
                var resultdata = await download(path);
                // GetTempFileName creates an empty file under a unique name, and FileMode.Create
                // then overwrites it with the downloaded bytes.
                localPath = Path.GetTempFileName();

                FileStream fl = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.None);
                fl.Write(resultdata, 0, resultdata.Length);
                fl.Close();
            }
            catch (Exception e)
            {
                logger.Error(e, "DownloadBarCode error. ");
                lodingForm.Close();
                MessageBox.Show("下载条形码异常.");
                return;
            }
            lodingForm.Close();
            new PrintHelper().PrintBarCode(localPath, printCopies);
        }
    }
}
