/*
 * Wraps the answer-sheet template service's HTTP calls: reading template JSON, blank-card info and
 * image bytes and the paper structure, saving a template with POST or changing it with PUT, and
 * fetching an identification-point check result. The full constructor stores the exam plan, paper,
 * user and org ids and starts the base proxy with the configured domain and cookies. Each method
 * builds its path from those ids and hands it to a base helper. On HttpRequestException each shows
 * an error box and returns null, while other exceptions reach the caller.
 */
using FENVIVIA.Common.Http;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Configuration;

namespace TemplateBuilder.Util
{
    public class ServerProxy : BaseServerProxy
    {
        /// <summary>
        /// Set only by the full constructor and put into request paths without encoding;
        /// string.Format writes a null id as an empty string.
        /// </summary>
        private string examPlanId;
        private string paperId;
        private string userId;
        private string orgId;

        /// <summary>
        /// Leaves every id null and never calls base.Init, so the request methods rely on the base
        /// proxy's state without it.
        /// </summary>
        public ServerProxy()
        {

        }

        public ServerProxy(Dictionary<string, string> cookieInfo, string examPlanId, string paperId,
            string userId, string orgId)
        {
            this.examPlanId = examPlanId;
            this.paperId = paperId;
            this.userId = userId;
            this.orgId = orgId;
            // AppSettings returns null when the SERVER_DOMAIN key is missing, and that null is
            // passed on to base.Init.
            var serverDomain = ConfigurationManager.AppSettings["SERVER_DOMAIN"];
            base.Init(serverDomain, cookieInfo);
        }

        /// <summary>
        /// 获取模板信息
        /// </summary>
        public async Task<string> GetTmpl()
        {
            // Stays null if the request throws HttpRequestException, so callers must treat a null
            // result as a network failure.
            string retVal = null;
            try
            {
                // With examPlanId "1", paperId "2", userId "u" and orgId "o", this gives
                // "/khd-sb/ws/answersheetcloud/template/examPlan/1/paper/2/?userId=u&orgId=o".
                var path = "/khd-sb/ws/answersheetcloud/template" + string.Format("/examPlan/{0}/paper/{1}/", examPlanId, paperId) +
                    string.Format("?userId={0}&orgId={1}", userId, orgId);
                retVal = await GetAndReturnString(path);
            }
            catch (HttpRequestException)
            {
                MessageBox.Show("网络连接出现异常!", "错误");
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// 获取空白卡图片信息
        /// </summary>
        public async Task<string> GetBlankCardInfo()
        {
            string retVal = null;
            try
            {
                // Here the ids go only in the query string, userId and orgId first and then
                // examPlanId and paperId, not in path segments as in GetTmpl.
                var path = "/khd-sb/ws/answersheetcloud/blankcard" + string.Format("?userId={0}&orgId={1}", userId, orgId) + string.Format("&examPlanId={0}&paperId={1}", examPlanId, paperId);
                retVal = await GetAndReturnString(path);
            }
            catch (HttpRequestException)
            {
                MessageBox.Show("网络连接出现异常!", "错误");
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// 获取空白卡图片byte[]
        /// </summary>
        public async Task<byte[]> GetBlankCardImageByteArray(string imgServerPath)
        {
            byte[] retVal = null;
            try
            {
                // imgServerPath is added to the query exactly as given, and the response is read
                // as raw bytes.
                var path = "/khd-sb/ws/answersheetcloud/blankcardFileByte" + string.Format("?userId={0}&orgId={1}", userId, orgId)
                    + string.Format("&imgServerPath={0}", imgServerPath);
                retVal = await GetAndReturnByteArray(path);
            }
            catch (HttpRequestException)
            {
                MessageBox.Show("网络连接出现异常!", "错误");
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// 保存模板信息
        /// </summary>
        /// <param name="json">要保存的json</param>
        public async Task<string> SaveTmpl(string json)
        {
            string retVal = null;
            try
            {
                // Same path as ModifyTmpl; SaveTmpl sends POST and ModifyTmpl sends PUT.
                var path = "/khd-sb/ws/answersheetcloud/template" + string.Format("?userId={0}&orgId={1}", userId, orgId);
                retVal = await PostJsonAndReturnString(path, json);
            }
            catch (HttpRequestException)
            {
                MessageBox.Show("网络连接出现异常!", "错误");
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// 修改模板信息
        /// </summary>
        /// <param name="json">要保存的json</param>
        public async Task<string> ModifyTmpl(string json)
        {
            string retVal = null;
            try
            {
                var path = "/khd-sb/ws/answersheetcloud/template" + string.Format("?userId={0}&orgId={1}", userId, orgId);
                retVal = await PutJsonAndReturnString(path, json);
            }
            catch (HttpRequestException)
            {
                MessageBox.Show("网络连接出现异常!", "错误");
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// 获取试卷模板结构
        /// </summary>
        public async Task<string> GetPaperConstruction()
        {
            string retVal = null;
            try
            {
                // No userId or orgId query is sent, and unlike GetTmpl the path has no trailing
                // slash.
                var path = "/khd-sb/ws/answersheetcloud/paper/examPlan/" + examPlanId + "/paper/" +
                    paperId + "";

                retVal = await GetAndReturnString(path);
            }
            catch (HttpRequestException)
            {
                MessageBox.Show("网络连接出现异常!", "错误");
                return retVal;
            }
            return retVal;
        }

        /// <summary>
        /// 模板验证获取定点坐标模板
        /// </summary>
        public async Task<string> VerifyIdentPoint(string paperId)
        {
            string retVal = null;
            try
            {
                // Uses the SERVER_DOMAIN_SERVERTMPL setting instead of the domain given to Init,
                // and the paperId parameter hides the field of the same name.
                string SERVER_DOMAIN_SERVERTMPL = ConfigurationManager.AppSettings["SERVER_DOMAIN_SERVERTMPL"];
                string path = string.Format(SERVER_DOMAIN_SERVERTMPL + "/aicr/recognition/template/{0}/templateVeryResult", paperId);
                // Writes the built URL to the console before the request.
                Console.WriteLine(path);
                retVal = await GetAndReturnString(path);
            }
            catch (HttpRequestException)
            {
                MessageBox.Show("网络连接出现异常!", "错误");
                return retVal;
            }
            return retVal;
        }
    }
}
