/*
 * Drives a modal dialog for uploading a blank answer card. It builds the model, the user info and
 * a server proxy from the caller's JSON and cookies, then shows the form. Card images live in
 * Model.LocalImgPaths as front/back pairs, so page i occupies entries 2i and 2i+1, and each page
 * operation maps a tab index onto that pair. Scanned pages and images downloaded from the server
 * are written into a per-session temp folder and announced to the view through events. WantDelete,
 * SaveModel and IsMarkingPageOk query or update the server through the same proxy and report a
 * bool.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BlankCardUploder.UI;
using FENVIVIA.BlankCardUploader.Model;
using FENVIVIA.BlankCardUploader.Util;
using FENVIVIA.Common.Http;
using Newtonsoft.Json.Linq;

namespace FENVIVIA.BlankCardUploader.Controller
{
    public class BlankCardController
    {
        public BlankCardModel Model { get; set; }
        /// <summary>
        /// This default instance is replaced in the constructor by one carrying the cookies and the
        /// exam, paper, user and org ids.
        /// </summary>
        private ServerProxy ServerProxy = new ServerProxy();

        /// <summary>
        /// Counts every page delivered by the scanner for the life of this controller, and its
        /// parity decides front or back.
        /// </summary>
        private int scanCount;

        public FENVIVIA.MainApp.BlankCardUploder.Model.UserInfoModel UserModel { get; set; }

        public BlankCardUploadForm View { get; set; }

        public BlankCardController(string jsonInfo, string userInfo, Dictionary<string, string> cookies)
        {
            Model = BlankCardModel.FromJson(jsonInfo);
            UserModel = FENVIVIA.MainApp.BlankCardUploder.Model.UserInfoModel.FromJson(userInfo);
            this.View = new BlankCardUploadForm(this);
            View.Controllor = this;
            // The proxy is built after the form exists but before ShowDialog, so it is ready while
            // the dialog runs.
            ServerProxy = new ServerProxy(cookies, Model.ExamPlanId, Model.PaperId, UserModel.UserId, UserModel.OrgId);
            // ShowDialog blocks, so the constructor does not return until the dialog is closed.
            View.ShowDialog();
        }


        /// <summary>
        /// Raised once per scanned page, before its path is appended to LocalImgPaths.
        /// </summary>
        public event EventHandler<ImageScannedArgs> ImageScanned;

        public event EventHandler<List<string>> PageDeleted;

        public event EventHandler<List<string>> PageIndexChanged;

        /// <summary>
        /// Carries the LocalImgPaths list instance itself rather than a separate list.
        /// </summary>
        public event EventHandler<List<string>> ImagesLoaded;

        public void FirePageDeleted(int index)
        {
            // Page index maps to the pair (index+1)*2-2 and (index+1)*2-1, that is 2i and 2i+1;
            // for example, index 2 gives entries 4 and 5. An index with no complete pair removes
            // nothing.
            if ((index + 1) * 2 - 1 < Model.LocalImgPaths.Count
                && (index + 1) * 2 - 2 < Model.LocalImgPaths.Count
                && (index + 1) * 2 - 2 >= 0)
            {
                // The back entry is removed first so the front entry's index is still valid for
                // the next RemoveAt.
                Model.LocalImgPaths.RemoveAt((index + 1) * 2 - 1);
                Model.LocalImgPaths.RemoveAt((index + 1) * 2 - 2);
            }
            // The view is told to show the first remaining pair, or nothing when fewer than two
            // paths remain. This block, including hiding the rotate button, runs only when a
            // handler is attached.
            if (PageDeleted != null)
            {
                if (Model.LocalImgPaths.Count == 0)
                {
                    PageDeleted(null, new List<string>());
                    View.HideRotateButton();
                }
                else if (Model.LocalImgPaths.Count >= 2)
                    PageDeleted(null, new List<string>() { Model.LocalImgPaths[0], Model.LocalImgPaths[1] });
                else
                {
                    PageDeleted(null, new List<string>());
                    View.HideRotateButton();
                }
            }
        }

        public void FirePageExchanged(List<int> indexList)
        {
            if (indexList.Count >= 2)
            {
                // The dragged pair is moved to the slot where it was dropped, as the tabs are.
                int draggedIndex = indexList[0];
                int droppedIndex = indexList[1];
                if ((draggedIndex + 1) * 2 - 1 < Model.LocalImgPaths.Count
                && (draggedIndex + 1) * 2 - 2 < Model.LocalImgPaths.Count
                && (draggedIndex + 1) * 2 - 2 >= 0)
                {
                    string firstPage = Model.LocalImgPaths[(draggedIndex + 1) * 2 - 2];
                    string secondPage = Model.LocalImgPaths[(draggedIndex + 1) * 2 - 1];

                    // Removal runs back-to-front for the same reason as in FirePageDeleted.
                    Model.LocalImgPaths.RemoveAt((draggedIndex + 1) * 2 - 1);
                    Model.LocalImgPaths.RemoveAt((draggedIndex + 1) * 2 - 2);
                        
                    // Both inserts use the same index, so the front page inserted second ends up
                    // ahead of the back page. Pairs between them shift by one, so this is a move
                    // rather than a swap.
                    Model.LocalImgPaths.Insert((droppedIndex + 1) * 2 - 2, secondPage);
                    // Example with four pairs (8 paths), dragged 0 and dropped 2: after removal 6
                    // paths remain, both inserts go at index 4, and the moved pair ends at entries
                    // 4 and 5. droppedIndex must map to an index no greater than the shortened
                    // list's count, or Insert throws.
                    Model.LocalImgPaths.Insert((droppedIndex + 1) * 2 - 2, firstPage);

                }

            }
        }

        public void FirePageIndexChanged(int index)
        {
            // An index without a full pair raises nothing.
            if ((index + 1) * 2 - 1 < Model.LocalImgPaths.Count
                && (index + 1) * 2 - 2 < Model.LocalImgPaths.Count
                && (index + 1) * 2 - 2 >= 0)
            {
                List<string> param = new List<string>
                {
                    Model.LocalImgPaths[(index + 1)*2-2],
                    Model.LocalImgPaths[(index + 1)*2-1]
                };
                if (PageIndexChanged != null)
                {
                    PageIndexChanged(null, param);
                }
            }
        }

        /// <summary>
        /// 网络到达后取得数据
        /// </summary>
        public async void LoadModel()
        {
            string JsonString = await ServerProxy.GetBlankCardData();
            // An empty response means there is no stored card: the current Model is kept and only
            // the rotate button is hidden.
            if (string.Empty.Equals(JsonString))
            {
                View.HideRotateButton();
                return;
            }
            // From here Model is the server's copy, whose LocalImgPaths starts empty because that
            // property is ignored by JSON.
            Model = BlankCardModel.FromJson(JsonString);

            List<string> localPaths = new List<string>();
            foreach (string imgPath in Model.ServerPathList)
            {
                byte[] bytes;
                string fileName;
                try
                {
                    bytes = await ServerProxy.GetBlankCardImgByteArray(imgPath);
                }
                catch(Exception e)
                {
                    // On the first failed download the method stops: files already written stay on
                    // disk and the new Model keeps an empty LocalImgPaths.
                    System.Windows.Forms.MessageBox.Show("空白答题卡图片文件不存在,请确认!");
                    return;
                }
                // Files are named from the URL's file name, so two URLs ending in the same name
                // write the same file, and the later one replaces the earlier.
                fileName = GetTempFileByName(FENVIVIA.Common.Http.HttpContentExtensions.GetFileNameFromUrl(imgPath));
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Close();
                }
                
                localPaths.Add(fileName);
            }

            // Clearing the field makes the next TempDir read create a fresh folder, so later scans
            // do not land beside the downloaded files.
            tempDir = null;

            Model.LocalImgPaths.Clear();
            Model.LocalImgPaths.AddRange(localPaths);

            // ImagesLoaded is raised only when at least one image was downloaded.
            if ( localPaths.Count >0 && ImagesLoaded != null)
            {
                ImagesLoaded(null, Model.LocalImgPaths);
            }
        }


        /// <summary>
        /// Returns true only when the server answers with JSON carrying a non-empty blankCardId. An
        /// empty reply, a reply without an id, or any exception gives false.
        /// </summary>
        public async Task<bool> SaveModel()
        {
            try
            {
                string result = await ServerProxy.UploadFile(Model);
                if (!string.IsNullOrEmpty(result))
                {
                   BlankCardModel uploadResult = BlankCardModel.FromJson(result);
                    if (uploadResult == null || string.IsNullOrEmpty(uploadResult.BlankCardId))
                        return false;
                    // LocalImgPaths is not serialized, so the paths are copied first and put back
                    // on the model rebuilt from the response.
                    var temp = new List<string>();
                    temp.AddRange(Model.LocalImgPaths);
                    Model = BlankCardModel.FromJson(result);
                    Model.LocalImgPaths = temp;
                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true when the server reports no template, or when it reports one and the user
        /// confirms with OK. Cancel, or any failure of the check, gives false.
        /// </summary>
        public async Task<bool> WantDelete()
        {
            try
            {
                bool hasTmpl = await ServerProxy.GetTmpl();
                if (hasTmpl)
                {
                    System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show("重新保存空白页会删除已有的模板,是否确定保存?", "确认框", System.Windows.Forms.MessageBoxButtons.OKCancel);
                    if (result == System.Windows.Forms.DialogResult.Cancel)
                        return false;
                }
            }
            catch(Exception e)
            {
                System.Windows.Forms.MessageBox.Show("无法判断模板是否存在,保存异常!");
                return false;
            }
            return true;
        }

        #region scanner manager.
        public void ScannerEvent_PageDPIError(object sender, Image img)
        {
            System.Windows.Forms.MessageBox.Show("DPI不是300，请确认扫描参数重新扫描!");
        }

        public void ScannerEvent_PageDone(object sender, Image e)
        {
            // Odd counts are fronts and even counts are backs. For example, the third page makes
            // scanCount 3 and is appended at entry 2, the front of pair 1.
            scanCount++;
            string filePath = SaveStreamToFile(e);
            if (scanCount % 2 != 0)
            {
                if (ImageScanned != null)
                    ImageScanned(null, new ImageScannedArgs(true, filePath));
            }
            else
            {
                if (ImageScanned != null)
                    ImageScanned(null, new ImageScannedArgs(false, filePath));
            }
            // 双面扫描
            Model.LocalImgPaths.Add(filePath);
            View.ShowRotateButton();
            
        }
        #endregion

        #region temp file operation.
        private string tempDir;
        public string TempDir
        {
            get
            {
                // On first read a randomly named folder under the system temp path and a
                // FENVIVIABlankCard subfolder is created, and it is reused until the field is
                // reset.
                if (tempDir == null)
                {
                    tempDir = Path.Combine(Path.GetTempPath(), "FENVIVIABlankCard", Path.GetRandomFileName());
                    Directory.CreateDirectory(tempDir);
                }
                return tempDir;
            }
            set
            {
                tempDir = value;
            }
        }

        public string GetTempFileByName(string fileName)
        {
            return Path.Combine(TempDir, fileName);
        }

        private string GetTempFile(string ext)
        {
            return System.IO.Path.Combine(TempDir, System.IO.Path.GetRandomFileName() + "." + ext);
        }

        private string SaveStreamToFile(Image img)
        {
            // Each scan gets a random file name with a .tif extension, so repeated scans do not
            // overwrite each other.
            string tmpFile = GetTempFile("tif");
            System.Drawing.Imaging.EncoderParameters eps = new EncoderParameters(1);
            // CCITT Group 4 compression applies to bilevel (black-and-white) images.
            eps.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)System.Drawing.Imaging.EncoderValue.CompressionCCITT4);
            System.Drawing.Imaging.ImageCodecInfo ici = null;
            foreach (System.Drawing.Imaging.ImageCodecInfo codec in System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders())
            {
                if (codec.MimeType == "image/tiff")
                {
                    ici = codec;
                    break;
                }
            }
            img.Save(tmpFile, ici, eps);
            // The image is disposed here, so the caller must not use it after this call.
            img.Dispose();
            return tmpFile;
        }
        #endregion

        /// <summary>
        /// Walks the subject list for entries whose paperId matches the model's. An entry in either
        /// of the two listed states returns true at once. Otherwise it returns true when no
        /// standard cards are uploaded, or when the local image count equals the server's image
        /// count, and it moves on to the next match if the counts differ. No deciding match gives
        /// false.
        /// </summary>
        public async Task<bool> IsMarkingPageOk()
        {
            try
            {
                string jsonString = await ServerProxy.GetSubjectList();
                JArray array = JArray.Parse(jsonString);
                foreach (JToken token in array)
                {
                    // SelectToken yields null for a missing key, so the ToString call then throws
                    // and the catch returns false.
                    string paperId = token.SelectToken("paperId").ToString();
                    if (!string.Equals(paperId, Model.PaperId))
                    {
                        continue;
                    }
                    string jSubjectExamStateName = token.SelectToken("subjectExamStateName").ToString();
                    bool judgecondition = !string.Equals(jSubjectExamStateName, "已出卷") && !string.Equals(jSubjectExamStateName, "已设定阅卷方式");
                    Console.WriteLine(" jSubjectExamStateName " + jSubjectExamStateName + " isMarking "+ judgecondition);
                    if (judgecondition)
                    {
                        string jsonString_tmp = await ServerProxy.GetBlankCardData();
                        FENVIVIA.BlankCardUploader.Model.BlankCardModel model = FENVIVIA.BlankCardUploader.Model.BlankCardModel.FromJson(jsonString_tmp);
                       
                        // std count
                        var jsonString_std = await ServerProxy.GetStdCardUploadCount();
                        FENVIVIA.BlankCardUploader.Model.StdCardUploadModel std = FENVIVIA.BlankCardUploader.Model.StdCardUploadModel.FromJson(jsonString_std);

                        if (std.Count == 0)
                        {
                            return true;
                        }
                        if (model==null||model.ServerPathList == null || Model.LocalImgPaths.Count != model.ServerPathList.Count)
                        {
                            continue;
                        } else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            } catch(Exception e)
            {
                Console.WriteLine(" Exception ");
                return false;
            }
            return false;
            

        }

    }
}
