using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FENVIVIA.CardRecognizer.UI.Abnormal.Model;
using FENVIVIA.Common.Http;
using FENVIVIA.Common.Model;

namespace FENVIVIA.CardRecognizer.Util
{
    /// <summary>
    /// 云识别服务代理
    /// </summary>
    public class ServerProxy : BaseServerProxy
    {
        private InputParamInfo cookies;
        /// <summary>
        /// These ids are set by the parameterised constructor and reused in the request URLs; with
        /// the default constructor they stay null, which String.Format renders as an empty value.
        /// </summary>
        private String userId;
        private String orgId;
        private String examPlanId;
        private String paperId;

        /// <summary>
        /// Neither calls Init nor sets the ids, so every id field stays null.
        /// </summary>
        public ServerProxy() : base()
        {
        }

        public ServerProxy(Dictionary<string, string> param, string userId, string orgId, string examPlanId, string paperId)
            :base()
        {
            //构建Http参数
            string serverDomain = ConfigurationManager.AppSettings["SERVER_DOMAIN"];
            // Init is inherited from BaseServerProxy and receives the SERVER_DOMAIN setting with
            // the caller's parameter dictionary; it runs before the ids are stored.
            Init(serverDomain, param);
            this.userId = userId;
            this.orgId = orgId;
            this.examPlanId = examPlanId;
            this.paperId = paperId;
        }

        public virtual String UploadFile(string taskId, string path, Action<long,long?> processCallBack, CancellationTokenSource cancel)
        {
            //创建上传路径
            string urlPath = String.Format("/khd-sb/ws/answersheetcloud/stuAsZipUploading?userId={0}&orgId={1}&examPlanId={2}&paperId={3}", userId, orgId, examPlanId, paperId);
            // The progress callback, cancellation source and taskId go straight to the inherited
            // helper; this method only adds the path carrying all four ids.
            return PostFileAndReturnString(taskId, urlPath, path, processCallBack, cancel);
        }

        /// <summary>
        /// 保存Zip信息，并返回文件名
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public async Task<String> saveZipInfo(string json)
        {

            // Sends only userId and orgId, unlike UploadFile, which also sends examPlanId and
            // paperId.
            string urlPath = String.Format("/khd-sb/ws/answersheetcloud/stuAsZipInfo?userId={0}&orgId={1}", userId, orgId);
            return await PostJsonAndReturnString(urlPath, json);
        }
        /// <summary>
        /// 保存Zip信息并批量识别，并返回文件名
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public async Task<string> saveZipInfoAndRecognizedResult(string json)
        {
            string SERVER_DOMAIN_XSK_KHDSB = ConfigurationManager.AppSettings["SERVER_DOMAIN_XSK_KHDSB"];
            // Unlike saveZipInfo, this posts to an absolute URL on the SERVER_DOMAIN_XSK_KHDSB
            // host rather than a relative /khd-sb path.
            string URL = SERVER_DOMAIN_XSK_KHDSB + "/xsk-khdsb/clientstudentcards";
            string result = await PostJsonAndReturnString(URL, json);

            return result;
        }

        
        public async Task<String> VerifyIdentPoint(string paperId)
        {
            string SERVER_DOMAIN_SERVERTMPL = ConfigurationManager.AppSettings["SERVER_DOMAIN_SERVERTMPL"];
            // Uses the paperId argument, not the field of the same name.
            String path = string.Format(SERVER_DOMAIN_SERVERTMPL+ "/aicr/recognition/template/{0}/templateVeryResult", paperId);
            // Echoes the full URL to the console before the request is made.
            System.Console.WriteLine(path);
            return await GetAndReturnString(path);
        }

        /// <summary>
        /// 上传模板到本地服务器
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public async Task<String> UploadTemplate(string json)
        {
            string url = "http://127.0.0.1:5000/template";
            // The JSON is posted through the WithoutCookie variant of the base helper, unlike the
            // cloud POSTs in this class.
            return await PostJsonAndReturnStringWithoutCookie(url, json);
        }


        /// <summary>
        /// 通过API的方式识别图片（多份带分割线的图片）
        /// </summary>
        /// <param name="aLocalPath"></param>
        /// <param name="bLocalPath"></param>
        /// <param name="type">type,默认 0缺考切分，角度校正，比例校正都开启,1为角度矫正开启，缺考切分关闭，比例校正关闭,2为角度矫正和缺考切分都不开启，比例缩放开启,3为角度，缺考和比例校正都不开启</param>
        /// <returns></returns>
        public string RecognizeStudentCard(string aLocalPath, string bLocalPath, int type)
        {
            string url = "http://127.0.0.1:5000/recognition";
            // Only A's directory is sent, so both images must sit in the same folder. Example:
            // C:\scan\a.jpg and C:\scan\b.jpg give cardpath=C:\scan/ and cardpapers=a.jpg,b.jpg.
            string imagesDirectoryStr = Path.GetDirectoryName(aLocalPath) + @"/";
            string aImageFileName = Path.GetFileName(aLocalPath);
            string bImageFileName = Path.GetFileName(bLocalPath);

            url = url + "?cardpath=" + imagesDirectoryStr;
           
            string requestUrl = url + "&cardpapers=" + aImageFileName + "," + bImageFileName;
            requestUrl = requestUrl + "&type=" + type;
            // All parameters travel in the query string, so the posted body is empty; the call is
            // synchronous and returns the reply text.
            return PostJsonAndReturnStringAtOnece(requestUrl, "");
        }

        /// <summary>
        /// 调整版面
        /// </summary>
        /// <param name="aLocalPath"></param>
        /// <param name="bLocalPath"></param>
        /// <param name="type"></param>
        /// <param name="firstPageNo"></param>
        /// <param name="secondPageNo"></param>
        /// <returns></returns>
        public string RecognizeStudentCardAfterPageNoProcessed(string aLocalPath, string bLocalPath, int type, int firstPageNo, int secondPageNo)
        {
            string url = "http://127.0.0.1:5000/recognition";
            string imagesDirectoryStr = Path.GetDirectoryName(aLocalPath) + @"/";
            string aImageFileName = Path.GetFileName(aLocalPath);
            string bImageFileName = Path.GetFileName(bLocalPath);
            url = url + "?cardpath=" + imagesDirectoryStr;
            string requestUrl = url + "&cardpapers=" + aImageFileName + "," + bImageFileName;
            // Adds the page indexes after cardpapers; firstPageNo 1 and secondPageNo 0 give
            // &indexs=1,0. Otherwise the URL matches RecognizeStudentCard.
            requestUrl = requestUrl + "&indexs=" + firstPageNo + "," + secondPageNo;
            requestUrl = requestUrl + "&type=" + type;
            return PostJsonAndReturnStringAtOnece(requestUrl, "");
        }
        /// <summary>
        /// 人工干预后，通过API的方式识别图片（多份带分割线的图片）
        /// </summary>
        /// <param name="aLocalPath"></param>
        /// <param name="bLocalPath"></param>
        /// <param name="type"></param>
        /// <param name="firstPageNo"></param>
        /// <param name="secondPageNo"></param>
        /// <param name="customeAffinModel">干预模型</param>
        /// <returns></returns>
        public string RecognizeStudentCardAfterAffineProcessed(string aLocalPath, string bLocalPath, int type, int firstPageNo, int secondPageNo,CustomAffineModel customeAffinModel)
        {
            string url = "http://127.0.0.1:5000/recognition";
            string imagesDirectoryStr = Path.GetDirectoryName(aLocalPath) + @"/";
            string aImageFileName = Path.GetFileName(aLocalPath);
            string bImageFileName = Path.GetFileName(bLocalPath);
            url = url + "?cardpath=" + imagesDirectoryStr;
            string requestUrl = url + "&cardpapers=" + aImageFileName + "," + bImageFileName;
            requestUrl = requestUrl + "&indexs=" + firstPageNo + "," + secondPageNo;
            requestUrl = requestUrl + "&type=" + type;
            // The URL is built the same way as in RecognizeStudentCardAfterPageNoProcessed; only
            // the body differs, carrying the serialised intervention model, so customeAffinModel
            // must not be null.
            return PostJsonAndReturnStringAtOnece(requestUrl, customeAffinModel.ToJson());
        }
        /// <summary>
        /// 检查aicrpython.exe是否运行
        /// </summary>
        /// <returns></returns>
        public bool CheckRecognizeExe()
        {
            string link = "http://127.0.0.1:5000";
            // Probes the local service root; the bool comes from the base helper's check of the
            // response code.
            return GetAndReturnCodeOkAtOnece(link);
        }

        /// <summary>
        /// 获取模板信息
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetTmpl()
        {
            string textResult = null;
            try
            {
                // Ids go into both the path and the query: examPlanId E1 and paperId P1 give
                // /khd-sb/ws/answersheetcloud/template/examPlan/E1/paper/P1/?userId=...&orgId=...
                string urlPath = "/khd-sb/ws/answersheetcloud/template"
                     + String.Format("/examPlan/{0}/paper/{1}/", examPlanId, paperId)
                     + String.Format("?userId={0}&orgId={1}", userId, orgId);
                textResult = await GetAndReturnString(urlPath);
            }
            catch (HttpRequestException)
            {
                // Only HttpRequestException is caught here; the dialog is shown and null returned,
                // while any other exception reaches the caller.
                MessageBox.Show(@"网络连接出现异常!", @"错误");
                return null;
            }
            return textResult;
        }

        /// <summary>
        /// 同步获取模板信息
        /// </summary>
        /// <returns></returns>
        public string GetTmplAtOnece()
        {
            string textResult = null;
            try
            {
                string urlPath = "/khd-sb/ws/answersheetcloud/template"
                     + String.Format("/examPlan/{0}/paper/{1}/", examPlanId, paperId)
                     + String.Format("?userId={0}&orgId={1}", userId, orgId);
                // The URL is the same as in GetTmpl, but the fetch is synchronous and blocks the
                // calling thread until the reply arrives.
                textResult = GetAndReturnStringAtOnece2(urlPath);
            }
            catch (HttpRequestException)
            {
                MessageBox.Show(@"网络连接出现异常!", @"错误");
                return null;
            }
            return textResult;
        }

        #region 获取blankCard模板的相关信息

        /// <summary>
        /// 获取blankCard模板图片类型不壶的信息
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetBlankCardInfo()
        {
            try
            {
                // Uses the same four ids as GetTmpl, but all are sent as query parameters here.
                string urlPath = "/khd-sb/ws/answersheetcloud/blankcard"
                     + String.Format("?userId={0}&orgId={1}", userId, orgId)
                     + String.Format("&examPlanId={0}&paperId={1}", examPlanId, paperId);
                return await GetAndReturnString(urlPath);
            }
            catch (HttpRequestException httpRequestError)
            {
                MessageBox.Show(@"网络连接出现异常!", @"错误");
                return null;
            }
        }


        public async Task<byte[]> GetBlankCardImageByteArray(string imgServerPath)
        {
            try
            {
                // imgServerPath is placed into the query string exactly as given, and the reply is
                // returned as raw bytes.
                string urlPath = String.Format("/khd-sb/ws/answersheetcloud/blankcardFileByte?userId={0}&orgId={1}&imgServerPath={2}", userId, orgId, imgServerPath);
                return await GetAndReturnByteArray(urlPath);
            }
            catch (HttpRequestException httpRequestError)
            {
                MessageBox.Show(@"网络连接出现异常!", @"错误");
                return null;
            }
        }
        #endregion


        /// <summary>
        /// 通过学生姓名,查询指定考试计划下的学生信息
        /// </summary>
        /// <param name="studentName">学生姓名</param>
        /// <returns>json</returns>
        public async Task<string> GetStudentByStudentName(string studentName)
        {
            try
            {
                string SERVER_DOMAIN_SYCK_SB = ConfigurationManager.AppSettings["SERVER_DOMAIN_SYCK_SB"];
                // No slash is added before syck-sb, so the SERVER_DOMAIN_SYCK_SB value must end
                // with one; the ids go in the path and the name in the query.
                string urlPath = String.Format(SERVER_DOMAIN_SYCK_SB+"syck-sb/aicr/abmansht/student/{0}/{1}?studentName={2}", examPlanId, paperId, studentName) ?? "";
                return await GetAndReturnString(urlPath);
            }
            catch (HttpRequestException httpRequestError)
            {
                MessageBox.Show(@"网络连接出现异常!", @"错误");
                return null;
            }
        }


        /// <summary>
        /// 检查学号是否重复
        /// </summary>
        /// <param name="studentNumber"></param>
        /// <returns></returns>
        public async Task<string> StudentNumberExisted(string studentNumber)
        {
            try
            {
                string SERVER_DOMAIN_SYCK_SB = ConfigurationManager.AppSettings["SERVER_DOMAIN_SYCK_SB"];
                // Shares the student route with GetStudentByStudentName but adds the number as a
                // third path segment; the raw reply string is returned for the caller to
                // interpret.
                string urlPath = String.Format(SERVER_DOMAIN_SYCK_SB + "syck-sb/aicr/abmansht/student/{0}/{1}/{2}", examPlanId, paperId, studentNumber) ?? "";
                return await GetAndReturnString(urlPath);
            }
            catch (HttpRequestException httpRequestError)
            {
                MessageBox.Show(@"网络连接出现异常!", @"错误");
                return null;
            }
        }


        public string CheckStudentId(string studentId)
        {
            try
            {
                string SERVER_DOMAIN_PC = ConfigurationManager.AppSettings["SERVER_DOMAIN_PC"];
                // examPlanId is sent as examId; as with the SYCK key, SERVER_DOMAIN_PC must supply
                // its own trailing slash before ws/.
                string urlPath = String.Format(SERVER_DOMAIN_PC + "ws/examroom/studentIdExist?studentId={0}&examId={1}", studentId, examPlanId) ?? "";
                return GetAndReturnStringAtOnece2(urlPath);
            }
            catch (HttpRequestException httpRequestError)
            {
                MessageBox.Show(@"网络连接出现异常!", @"错误");
                return null;
            }
        }


        /// <summary>
        /// 获取试卷相关信息
        /// </summary>
        /// <param name="paperId"></param>
        /// <returns></returns>
        public async Task<string> GetPaperByPaperId(string paperId)
        {
            try
            {
                string SERVER_DOMAIN_KSSJ_KW = ConfigurationManager.AppSettings["SERVER_DOMAIN_KSSJ_KW"];
                // This route starts with a slash, so SERVER_DOMAIN_KSSJ_KW is joined without one
                // of its own; the paperId argument is used rather than the field.
                string urlPath = String.Format(SERVER_DOMAIN_KSSJ_KW+ "/kssj-kw/ws/paper/{0}", paperId) ?? "";
                return await GetAndReturnString(urlPath);
            }
            catch (HttpRequestException httpRequestError)
            {
                MessageBox.Show(@"网络连接出现异常!", @"错误");
                return null;
            }
        }

        /// <summary>
        /// 获取方案和试卷别扫描操作配置限制
        /// </summary>
        /// <param name="subjectTypeId"></param>
        /// <returns></returns>
        public string CheckScanControl(int subjectId,int subjectTypeId)
        {
            try
            {
                string SERVER_DOMAIN_GK_ZNY = ConfigurationManager.AppSettings["SERVER_DOMAIN_GK_ZNY"];
                // examPlanId is sent as examId and orgId as schoolId, alongside the two subject
                // arguments; the request is synchronous.
                string urlPath = string.Format(SERVER_DOMAIN_GK_ZNY + "/gk-zny/aicrcscancontrol?examId={0}&schoolId={1}&subjectId={2}&subjectTypeId={3}", examPlanId, orgId,subjectId, subjectTypeId) ?? "";
                return GetAndReturnStringAtOnece2(urlPath);
            }
            catch (HttpRequestException httpRequestError)
            {
                MessageBox.Show(@"网络连接出现异常!", @"错误");
                return null;
            }
        }
    }

    
}
