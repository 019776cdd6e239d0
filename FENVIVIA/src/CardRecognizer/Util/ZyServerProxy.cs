/*
 * Posts homework answer-sheet files for one homework assignment. The constructor sets up the base
 * proxy from the SERVER_DOMAIN setting and stores the assignment, user, count and MAC strings.
 * UploadFile builds an "answersheets" URL under the SERVER_DOMAIN_ZY_LC setting and sends the file
 * through the base class's RclPostFileAndReturnString. ZyUploadTask uses the string it returns as
 * the uploaded file's server path.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;
using FENVIVIA.Common.Http;

namespace FENVIVIA.CardRecognizer.Util
{
    public class ZyServerProxy : BaseServerProxy
    {
        private readonly FENVIVIA.Common.Model.InputParamInfo cookies;
        private string zyId;
        private String homeworkId;
        private string userId;
        private string count;
        private string macAddress;

        /// <summary>
        /// Protected, so only derived types can call it. Init is never called, so the base setup
        /// and every field stay unset.
        /// </summary>
        protected ZyServerProxy()
        {
        }

        public ZyServerProxy(Dictionary<string, string> param, string zyId, string homeworkId, string userId, string count, string macAddress)
        {
            string serverDomain = ConfigurationManager.AppSettings["SERVER_DOMAIN"];
            Init(serverDomain, param);
            this.zyId = zyId;
            this.homeworkId = homeworkId;
            this.userId = userId;
            this.count = count;
            this.macAddress = macAddress;
        }

        public virtual String UploadFile(string taskId, string path, Action<long, long?> processCallBack,
            CancellationTokenSource cancel)
        {
            var path_2 = ConfigurationManager.AppSettings["SERVER_DOMAIN_ZY_LC"];
            // Note the mapping: homeworkId is sent as hwId and zyId as classHwId, in that order of
            // the format arguments.
            var url = String.Format(path_2 + "answersheets?hwId={0}&classHwId={1}&userId={2}&count={3}&macAddress={4}",
                homeworkId, zyId, userId, count, macAddress);
            return RclPostFileAndReturnString(taskId, url, path, processCallBack, cancel);
        }

    }
}
