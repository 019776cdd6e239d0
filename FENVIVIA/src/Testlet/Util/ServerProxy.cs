/*
 * Posts testlet and mark-area JSON for one exam plan and paper, and fetches blank answer-sheet
 * info and image bytes, building each URL from app settings and the ids stored at construction.
 * The save and question-group calls build full URLs from the SERVER_DOMAIN_PC setting. The
 * blank-card calls first switch the base proxy to SERVER_DOMAIN with SetDomain and then pass a
 * path with no host. Each method catches only HttpRequestException, shows an error box and returns
 * null, so a null result means the request failed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;
using FENVIVIA.Common.Http;

namespace Testlet.Util
{
    public class ServerProxy : BaseServerProxy
    {
        /// <summary>
        /// These ids stay fixed for the object's lifetime and fill the path and query placeholders
        /// of every request below.
        /// </summary>
        private string examPlanId;
        private string paperId;
        private string userId;
        private string orgId;
        /// <summary>
        /// Leaves all ids null and skips Init, so string.Format writes the ids as empty strings in
        /// any URL this instance builds.
        /// </summary>
        public ServerProxy()
        {

        }
        /// <summary>
        /// Stores the ids, then gives the SERVER_DOMAIN_PC setting and the cookies to the base
        /// proxy's Init.
        /// </summary>
        public ServerProxy(Dictionary<string, string> cookies, string examPlanId, string paperId, string userId, string orgId)
        {
            this.examPlanId = examPlanId;
            this.paperId = paperId;
            this.userId = userId;
            this.orgId = orgId;
            var domain = ConfigurationManager.AppSettings["SERVER_DOMAIN_PC"];
            Init(domain, cookies);
        }

        /// <summary>
        /// 保存小题区域信息
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public async Task<string> SaveTestletInfo(string json)
        {
            string result = null;
            try
            {
                var domainstr = ConfigurationManager.AppSettings["SERVER_DOMAIN_PC"];
                // The last path segment is always 0, so for plan E1 and paper P2 the URL ends in
                // /aicr/E1/P2/0.
                int examStateId1 = 0;
                var url = string.Format(domainstr + "/ws/markPapers/questionGroup/aicr/{0}/{1}/{2}", examPlanId, paperId, examStateId1);
                result = await PostJsonAndReturnString(url,json);
            }
            catch (System.Net.Http.HttpRequestException e)
            {
                // Only HttpRequestException is handled here, so any other exception from the post
                // still faults the returned task.
                System.Windows.Forms.MessageBox.Show("网络连接出现异常!", "错误");
                return null;
            }
            return result;
        }

        /// <summary>
        /// 保存无小题区域信息
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public async Task<string> SaveTestletAreaInfo(string json)
        {
            string result = null;
            try
            {
                var domainstr = ConfigurationManager.AppSettings["SERVER_DOMAIN_PC"];
                // Uses the same plan and paper segments as SaveTestletInfo, but under
                // customizearea and with no trailing 0.
                var url = string.Format(domainstr + "/ws/markPapers/questionGroup/customizearea/{0}/{1}", examPlanId, paperId);
                result = await PostJsonAndReturnString(url, json);
            }
            catch (System.Net.Http.HttpRequestException e)
            {
                System.Windows.Forms.MessageBox.Show("网络连接出现异常!", "错误");
                return null;
            }
            return result;
        }

        /// <summary>
        /// 获取答题卡原图
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetBlankCardInfo()
        {
            try
            {
                var domain = ConfigurationManager.AppSettings["SERVER_DOMAIN"];
                // The path below has no host, so the SERVER_DOMAIN setting is applied through
                // SetDomain on each call.
                SetDomain(domain);
                var path = string.Format("/khd-sb/ws/answersheetcloud/blankcard?userId={0}&orgId={1}&examPlanId={2}&paperId={3}", userId, orgId, examPlanId, paperId);
                return await GetAndReturnString(path);
            }
            catch (System.Net.Http.HttpRequestException e)
            {
                System.Windows.Forms.MessageBox.Show("网络连接出现异常!", "错误");
                return null;
            }
        }

        /// <summary>
        /// 获取答题卡原图
        /// </summary>
        /// <returns></returns>
        public async Task<byte[]> GetBlankCardImageByteArray(string imgServerPath)
        {
            try
            {
                var domain = ConfigurationManager.AppSettings["SERVER_DOMAIN"];
                SetDomain(domain);
                // imgServerPath goes into the query as given, next to the stored user and org ids.
                var path = string.Format("/khd-sb/ws/answersheetcloud/blankcardFileByte?userId={0}&orgId={1}&imgServerPath={2}", userId, orgId, imgServerPath);
                return await GetAndReturnByteArray(path);
            }
            catch (System.Net.Http.HttpRequestException e)
            {
                System.Windows.Forms.MessageBox.Show("网络连接出现异常!", "错误");
                return null;
            }
        }
        /// <summary>
        /// 查询题组
        /// </summary>
        /// <param name="paperId"></param>
        /// <returns></returns>
        public async Task<string> GetQsGroupQsMarkAreaInfo(string paperId)
        {
            try
            {
                var domainstr = ConfigurationManager.AppSettings["SERVER_DOMAIN_PC"];
                // The paperId parameter hides the field of the same name, so this query can name a
                // paper other than the one given at construction.
                var url = string.Format(domainstr + "/ws/markPapers/questionGroup/aicr/qsmarkarea?examPaperId={0}", paperId) ?? "";
                return await GetAndReturnString(url);
            }
            catch (System.Net.Http.HttpRequestException e)
            {
                System.Windows.Forms.MessageBox.Show("网络连接出现异常!", "错误");
                return null;
            }
        }

        /// <summary>
        /// 保存客观
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public async Task<string> SaveQsMarkAreaInfo(string json)
        {

            try
            {
                var domainstr = ConfigurationManager.AppSettings["SERVER_DOMAIN_PC"];
                // Unlike the other saves, this URL holds no plan or paper id, so the posted json
                // is the only data the method supplies.
                var url = domainstr + "/ws/markPapers/questionGroup/aicr/qsmarkarea";
                return await PostJsonAndReturnString(url, json);
            }
            catch (System.Net.Http.HttpRequestException e)
            {
                System.Windows.Forms.MessageBox.Show("网络连接出现异常!", "错误");
                return null;
            }
        }
    }
}
