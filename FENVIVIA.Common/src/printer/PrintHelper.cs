/*
 * Prints every frame of an image file a chosen number of times on a small custom-size label, with
 * a progress window that can pause or cancel the run. PrintBarCode takes the printer and copy
 * count from a PrintDialog, then awaits one PrintDocument.Print per frame per copy on a worker
 * task, and each call prints a single page. PrintPage draws the current frame and advances
 * CurrentPage, whose change notifications are invoked onto the progress form; BeginPrint blocks
 * while paused, and EndPrint closes the form once CurrentPage reaches PageCount. The form's button
 * pauses printing and asks for confirmation; on yes it sets cancelPrint and deletes this
 * document's spooled jobs through WMI.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Management;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FENVIVIA.Common.printer
{
    public class PrintHelper : INotifyPropertyChanged
    {
        /// <summary>
        /// Loaded from localpath; PrintPage switches its active frame for each page.
        /// </summary>
        private Image m_Image;

        private int m_CurrentPage;

        private int m_PageCount;

        private PrintLodingForm form;

        /// <summary>
        /// Once true it is never cleared here: it stops the print loops, marks pages cancelled and
        /// silences NotifyPropertyChanged.
        /// </summary>
        private bool cancelPrint;

        /// <summary>
        /// Polled every 500 ms by BeginPrint on the printing thread while the confirm box is open.
        /// </summary>
        private bool pausePrint;

        /// <summary>
        /// Captured after the dialog and used by CancelPrintJob to pick out this document's spooled
        /// jobs.
        /// </summary>
        private String printerName;

        private String documentName;

        /// <summary>
        /// Frame index of the next page; reset to 0 at the start of each copy.
        /// </summary>
        private int printPage;

        /// <summary>
        /// Number of frames in the image, which is also the number of Print calls per copy.
        /// </summary>
        private int pringPageCount;

        /// <summary>
        /// Counts drawn pages and is not reset by this class; each set notifies the progress form.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                return m_CurrentPage;
            }
            set
            {
                m_CurrentPage = value;
                NotifyPropertyChanged("CurrentPage");
            }
        }

        public int PageCount
        {
            get
            {
                return m_PageCount;
            }
            set
            {
                m_PageCount = value;
                NotifyPropertyChanged("PageCount");
            }
        }

        /// <summary>
        /// The progress form binds to this instance and routes its button click to form_BtnClick.
        /// </summary>
        public PrintHelper()
        {
            form = new PrintLodingForm();
            form.InitDataBinding(this);
            form.BtnClick += new EventHandler(form_BtnClick);
        }

        // 弹出取消打印的确认框，以及后续处理
        private void form_BtnClick(object sender, EventArgs e)
        {
            PausePrint();
            ConfirmMessageBox confirmBox = new ConfirmMessageBox();
            confirmBox.ShowDialog();

            if (confirmBox.IsOk)
            {
                cancelPrint = true;
                CancelPrintJob();//主动取消    
                form.Close();
                // Reports CurrentPage - 1 printed and PageCount - CurrentPage + 1 cancelled; for
                // PageCount 6 and CurrentPage 4, that is 3 and 3.
                MessageBox.Show("已经打印[" + (CurrentPage - 1) + "]张,取消打印[" + (PageCount - CurrentPage + 1) + "]张.");                
            }
            else
            {
                ResumePrint();
            }
        }

        // 打印前置处理，主要选择打印机，打印数量，启动打印进度条
        public async void PrintBarCode(String localpath, short printCopies)
        {
            PrintDialog dialog = new PrintDialog();
            dialog.PrinterSettings = new PrinterSettings();
            PrintDocument printDoc = new PrintDocument();
            // PaperSize is in hundredths of an inch, so 197 by 118 is 1.97 by 1.18 inches.
            printDoc.DefaultPageSettings.PaperSize = new System.Drawing.Printing.PaperSize("Custom", 197, 118);
            dialog.Document = printDoc;
            // 选择打印机无法带出默认打印张数，需要二次赋值（Document 换掉了对话框的 PrinterSettings）
            dialog.PrinterSettings.Copies = printCopies;

            if (DialogResult.OK == dialog.ShowDialog())
            {
                // The chosen count drives the loop below, and both settings go back to 1 so each
                // Print call spools one copy; 3 copies of a 2-frame file give six jobs.
                short copies = dialog.PrinterSettings.Copies;
                dialog.PrinterSettings.Copies = 1;
                printDoc.PrinterSettings.Copies = 1;
                printerName = printDoc.PrinterSettings.PrinterName;
                documentName = printDoc.DocumentName;
                printDoc.PrintPage += new PrintPageEventHandler(printDoc_PrintPage);
                printDoc.BeginPrint += new PrintEventHandler(printDoc_BeginPrint);
                printDoc.EndPrint += new PrintEventHandler(printDoc_EndPrint);
                // StandardPrintController prints without the default printing status dialog,
                // leaving progress to the custom form.
                printDoc.PrintController = new StandardPrintController();
                printDoc.DefaultPageSettings.PaperSize = new System.Drawing.Printing.PaperSize("Custom", 197, 118);

                try
                {
                    // The first open form serves as the UI-thread target for showing the progress
                    // window.
                    Form owner = Application.OpenForms[0];
                    owner.Invoke(new Action(Show));
                    m_Image = Image.FromFile(localpath);
                    // Frames times copies, e.g. 2 frames and 3 copies give 6, matching the number
                    // of Print calls.
                    PageCount = this.m_Image.GetFrameCount(FrameDimension.Page) * copies;
                    pringPageCount = this.m_Image.GetFrameCount(FrameDimension.Page);
                    for (int i = 0; i < copies; i++)
                    {
                        printPage = 0;
                        for (int j = 0; j < pringPageCount; j++)
                        {
                            // A cancel breaks only the inner loop; each remaining copy then breaks
                            // at its first check.
                            if (cancelPrint)
                            {
                                break;
                            }
                            // Awaiting keeps the UI thread free while Print runs on a worker, and
                            // each page finishes before the next one starts.
                            await AsyncPrint(printDoc);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure while loading or printing closes the progress form, ignoring
                    // errors from the close, and shows the exception message.
                    try
                    {
                        form.Close();
                    }
                    catch (Exception)
                    {
                    }
                    MessageBox.Show(e.Message);
                }
            }
        }

        private async Task AsyncPrint(PrintDocument printDoc)
        {
            // Print runs on a thread-pool task, so BeginPrint, PrintPage and EndPrint run off the
            // UI thread.
            Task t = new Task(() => printDoc.Print());
            t.Start();
            await t;
        }

        private void printDoc_EndPrint(object sender, PrintEventArgs e)
        {
            // 打印完成之后关闭进度条窗口
            if (CurrentPage == PageCount)
            {
                // EndPrint follows every single-page job, so this close happens only after the
                // last page; Invoke moves it to the UI thread.
                Form owner = Application.OpenForms[0];
                owner.Invoke(new Action(() =>
                {
                    form.Close();
                }));
            }
        }

        private void printDoc_BeginPrint(object sender, PrintEventArgs e)
        {
            // Blocks the worker thread, not the UI, so the confirm dialog stays responsive while
            // the next job waits.
            while (pausePrint)
            {
                System.Threading.Thread.Sleep(500);
            }
        }

        private void printDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (cancelPrint)
            {
                e.Cancel = true;
            }
            // Selects frame printPage, which runs from 0 to frames - 1 within each copy.
            this.m_Image.SelectActiveFrame(FrameDimension.Page, printPage);
            // At the image's physical size: page units are hundredths of an inch.
            e.Graphics.DrawImage(this.m_Image, 0, 0, m_Image.Width * 100f / m_Image.HorizontalResolution, m_Image.Height * 100f / m_Image.VerticalResolution);
            // Setting CurrentPage raises a property change for the progress form.
            CurrentPage++;
            printPage++;
            // Each Print call emits exactly one page; PrintBarCode's loops supply the rest.
            e.HasMorePages = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // 通知进度窗口界面，打印历史更新
        public void NotifyPropertyChanged(String info)
        {
            // After a cancel, updates stop so the progress form is no longer invoked.
            Console.WriteLine("before:" + cancelPrint);
            if (cancelPrint)
            {
                return;
            }

            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null) { return; }
            Console.WriteLine("after:" + cancelPrint);
            try
            {
                // Invoke runs the handler on the form's thread because pages are counted on a
                // worker; exceptions such as a disposed form are swallowed.
                form.Invoke(handler, this, new PropertyChangedEventArgs(info));
            }
            catch (Exception)
            {
            }
        }

        // 执行暂停
        private void PausePrint()
        {
            pausePrint = true;
        }

        // 恢复打印
        private void ResumePrint()
        {
            pausePrint = false;
        }

        // 取消打印工作，清理缓存队列
        public void CancelPrintJob()
        {
            try
            {
                // Each Win32_PrintJob Name has the printer name, a comma, then the job id.
                string wmiQuery = "SELECT * FROM Win32_PrintJob";
                var wmiSearcher = new ManagementObjectSearcher(wmiQuery);
                var collection = wmiSearcher.Get();
                // Deletes only this document's jobs: those on the chosen printer under its name.
                foreach (ManagementObject printJob in collection)
                {
                    var job = printJob.Properties["Name"].Value.ToString();
                    // Parses the second comma-separated part as an integer; if it is missing or
                    // not numeric, the exception ends the loop through the catch below.
                    int jobId = Convert.ToInt32(job.Split(Convert.ToChar(','))[1]);
                    if (!job.StartsWith(printerName + ",") || !documentName.Equals(printJob.Properties["Document"].Value))
                    {
                        continue;
                    }
                    printJob.Delete(); // Cancel job                    
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called through owner.Invoke so the non-modal progress form is shown on the UI thread.
        /// </summary>
        private void Show()
        {
            form.Show();
        }
    }
}
