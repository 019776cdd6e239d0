/*
 * Shows the update notice, then runs a progress window that downloads the installer to the temp
 * folder and starts it. Update appends a cache-busting query, and StartDownload derives the temp
 * file path before running the message loop. Both the form's Load event and the download button
 * call DownloadFile. WebClient's ProgressChanged and Completed events update the form. Completed
 * either starts the installer and exits, or re-enables the download button and turns the cancel
 * button into a close button.
 */
namespace MelleRiaAutoUpdater
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Windows.Forms;

    public class Updater
    {
        /// <summary>
        /// Measures the time since the download started, for the speed display; Completed resets it
        /// so a retry starts from zero.
        /// </summary>
        Stopwatch sw = new Stopwatch();
        private WebClient webClient;
        
        private UpdateForm updateForm;


        /// <summary>
        /// 开始升级
        /// </summary>
        public void Update(string currentVersion, string newVersion, string installerFileUrl)
        {
            string message = string.Format("答题卡智能云识别客户端程序有新版本发布：[{0}]-->[{1}],{2}您需要更新版本才能继续使用.",
            currentVersion, newVersion, Environment.NewLine);

            MessageBox.Show(message, @"程序更新");
            
            //加上随机数，绕开缓存机制影响。
            StartDownload(installerFileUrl + "?time=" + Guid.NewGuid().ToString("N"));
            
        }




        private void StartDownload(string installerFileUrl)
        {
            // Uri.Segments excludes the query string, so the appended time parameter does not end
            // up in the file name.
            string[] segments = new Uri(installerFileUrl).Segments;
            string installerFileName = segments[segments.Length - 1];
            //C:\Users\用户名\AppData\Local\Temp
            string tempDir = Path.GetTempPath();
            string tempFilePath = tempDir + installerFileName;
            updateForm = new UpdateForm();
            // Load starts the first download automatically; the button lets the user retry after a
            // cancel or an error.
            updateForm.Load += (param0, param1) => DownloadFile(installerFileUrl, tempFilePath);
            updateForm.downloadBtn.Click += (param0, param1) => DownloadFile(installerFileUrl, tempFilePath);

            // Blocks until Application.Exit is called from Completed or CloseForm.
            Application.Run(updateForm);
        } 

        public void DownloadFile(string urlAddress, string location)
        {
            //1.下载第一阶段
            updateForm.downloadBtn.Enabled = false;
            updateForm.cancelBtn.Enabled = true;
            updateForm.cancelBtn.Text = @"取消";
            // Removing before adding keeps a single CancelDownload subscription when DownloadFile
            // runs again on retry.
            updateForm.cancelBtn.Click -= CancelDownload;
            updateForm.cancelBtn.Click += CancelDownload;

            using (webClient = new WebClient())
            {
                webClient.DownloadFileCompleted += Completed;
                webClient.DownloadProgressChanged += ProgressChanged;

                var URL = urlAddress.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || urlAddress.StartsWith("https://", StringComparison.OrdinalIgnoreCase) ? new Uri(urlAddress) : new Uri("http://" + urlAddress);
                sw.Start();

                try
                {
                    // location is also passed as the user state, which Completed reads back to
                    // find the installer path.
                    webClient.DownloadFileAsync(URL, location, location);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void CancelDownload(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show(@"您确定要停止下载吗？", @"确认", MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                //停止下载
                webClient.CancelAsync();
            }
        }

        private void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Speed is the average since the start, for example 2,097,152 bytes after 4 seconds
            // gives 2048 KB / 4 = 512.00 kb/s.
            updateForm.labelSpeed.Text = string.Format("{0} kb/s", (e.BytesReceived / 1024d / sw.Elapsed.TotalSeconds).ToString(@"0.00"));
            updateForm.progressBar.Value = e.ProgressPercentage; //进度百分比
            updateForm.labelPerc.Text = e.ProgressPercentage.ToString() + @"%";
            updateForm.labelDownloaded.Text =
                //NOTE：1 mb's = 1024 × 1024 bytes = 1 048 576 bytes 
                string.Format("{0} MB's / {1} MB's",
                  (e.BytesReceived / 1024d / 1024d).ToString(@"0.00"),
                  (e.TotalBytesToReceive / 1024d / 1024d).ToString(@"0.00"));
        }

        private void Completed(object sender, AsyncCompletedEventArgs e)
        {
            sw.Reset();

            // On cancel or failure the user can download again or close; CloseForm is removed
            // before being added so it stays subscribed once.
            if (e.Cancelled || e.Error != null)
            {
                updateForm.downloadBtn.Enabled = true;
                updateForm.cancelBtn.Text = @"关闭";
                updateForm.cancelBtn.Click -= CancelDownload;
                updateForm.cancelBtn.Click -= CloseForm;
                updateForm.cancelBtn.Click += CloseForm;
                return;
            }
            string tempFilePath = e.UserState as string;
            //3.下载第二阶段
            RunInstaller(tempFilePath);
            // The installer is started first, then the updater's message loop ends.
            Application.Exit();
        }

        void CloseForm(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void RunInstaller(string installerFilePath)
        {
            Process.Start(installerFilePath, "");
        }


    }
}
