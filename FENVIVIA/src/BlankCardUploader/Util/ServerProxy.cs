/*
 * Wraps the answer-sheet cloud web endpoints for the blank-card uploader. The constructor stores
 * the exam plan, paper, user and org ids and initialises the inherited client with the configured
 * domain. Each method then builds a path and query from those ids and calls an inherited GET or
 * multipart POST helper. Results come back as raw strings, bytes or a bool. Only GetTmpl and
 * GetSubjectList catch errors; the other calls let exceptions reach the caller.
 */
using FENVIVIA.Common.Http;
using FENVIVIA.BlankCardUploader.Model;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FENVIVIA.BlankCardUploader.Util
{
    public class ServerProxy : BaseServerProxy
    {
        /// <summary>
        /// These ids are set once by the parameterized constructor and placed into each request's
        /// path or query; the parameterless constructor leaves them null and does not call Init.
        /// </summary>
        private string examPlanId;
        private string paperId;
        private string userId;
        private string orgId;

        public ServerProxy()
        {
        }

        public ServerProxy(Dictionary<string, string> param, string examPlanId, string paperId, string userId, string orgId)
        {
            // The base domain comes from the SERVER_DOMAIN app setting; GetSubjectList reads a
            // separate setting instead.
            var domain = ConfigurationManager.AppSettings["SERVER_DOMAIN"];
            this.examPlanId = examPlanId;
            this.paperId = paperId;
            this.userId = userId;
            this.orgId = orgId;
            this.Init(domain, param);
        }

        /// <summary>
        /// 获取空白卡配置数据
        /// </summary>
        public async Task<string> GetBlankCardData()
        {
            var path = string.Format("/khd-sb/ws/answersheetcloud/blankcard?userId={0}&orgId={1}&examPlanId={2}&paperId={3}",
                this.userId, this.orgId, this.examPlanId, this.paperId);

            return await this.GetAndReturnString(path);
        }

        /// <summary>
        /// 根据服务器上的图片位置返回图片byte数组
        /// </summary>
        /// <param name="imgPath"></param>
        /// <returns></returns>
        public async Task<byte[]> GetBlankCardImgByteArray(string imgPath)
        {
            // imgPath goes into the query as given, and this request carries no exam plan or paper
            // id.
            string pathAndQuery = string.Format("/khd-sb/ws/answersheetcloud/blankcardFileByte?userId={0}&orgId={1}&imgServerPath={2}", this.userId, this.orgId, imgPath);

            return await this.GetAndReturnByteArray(pathAndQuery);
        }

        /// <summary>
        /// 获取当前学生答题卡上传计数
        /// </summary>
        public async Task<string> GetStdCardUploadCount()
        {
            // Unlike the other calls, this query carries the exam plan and paper ids but no user
            // or org id.
            string pathAndQuery = string.Format("/khd-sb/ws/answersheetcloud/stuAsCount?examPlanId={0}&paperId={1}",this.examPlanId,this.paperId);
            return await this.GetAndReturnString(pathAndQuery);
        }

        /// <summary>
        /// 传输文件
        /// </summary>
        /// <param name="inputModel">考试基本信息数据</param>
        /// <returns></returns>
        public async Task<string> UploadFile(BlankCardModel inputModel)
        {
            var apiPath = "/khd-sb/ws/answersheetcloud/blankcard" + string.Format("?userId={0}&orgId={1}", this.userId, this.orgId);
            var dataName = "examInfo";
            //不需要再给服务器发送考试方案名称和科目名称，因为这两个是下拉菜单，只需要传给服务器ID即可，
            //省的再给服务器发一遍名字信息，防止因编码问题产生乱码
            inputModel.ExamPlanName = null;
            // The caller's model is changed in place, so it no longer holds these names after the
            // call.
            inputModel.SubjectName = null;
            var json = inputModel.ToJson();
            // The serialized model is sent under the form field name examInfo together with the
            // files at LocalImgPaths, and the server's reply string is returned unchanged.
            var result = await PostFilesAndReturnString(apiPath, dataName, json, inputModel.LocalImgPaths);
            return result;
        }

        /// <summary>
        /// 获取考试方案和试卷的模板，判断模板是否存在
        /// </summary>
        /// <returns></returns>
        public async Task<bool> GetTmpl()
        {
            // path is reused to hold the response, so the final check tests whether the template
            // request returned any text.
            string path = null;
            try
            {
                //登场模板
                path = "/khd-sb/ws/answersheetcloud/template" +
                    string.Format("/examPlan/{0}/paper/{1}/", this.examPlanId, this.paperId) +
                    string.Format("?userId={0}&orgId={1}", this.userId, this.orgId);
                path = await GetAndReturnString(path);
            }
            catch (HttpRequestException)
            {
                // Only HttpRequestException is shown to the user and turned into false; any other
                // exception propagates to the caller.
                MessageBox.Show("网络连接出现异常!", "错误");
                return false;
            }
            // For example, a null or empty response gives false, and any non-empty text gives
            // true.
            return !string.IsNullOrEmpty(path);
        }

        /// <summary>
        /// 获取按方案和场次聚类科目下的所有科目
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetSubjectList()
        {
            try
            {
                string result = string.Empty;
                var domain = ConfigurationManager.AppSettings["SERVER_DOMAIN_PC"];
                // Here the domain is joined into the path itself, giving a full address whose only
                // query value is examPlanId.
                var path = string.Format(domain + "/ws/examplan/subjectClassificationExamList?examId={0}", this.examPlanId);
                result = await GetAndReturnString(path);
                return result;
            }
            catch (Exception)
            {
                // Any exception from the request yields an empty string, so callers must treat an
                // empty result as no data.
                return string.Empty;
            }
        }
    }
}
