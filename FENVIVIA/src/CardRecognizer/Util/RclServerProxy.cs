/*
 * Posts answer-sheet files for one daily-practice session. The constructor sets up the base proxy
 * from the SERVER_DOMAIN setting and stores the session, user, count and MAC strings. UploadFile
 * then builds an "answersheets" URL from those strings and sends the file through the base class's
 * RclPostFileAndReturnString.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading;
using FENVIVIA.Common.Http;
using FENVIVIA.Common.Model;

namespace FENVIVIA.CardRecognizer.Util
{
    public class RclServerProxy : BaseServerProxy
    {
        private readonly InputParamInfo cookies;
        private string dailyPractiseId;
        private string userId;
        private string count;
        private string macAddress;

        /// <summary>
        /// Protected, so only derived types can call it. Init is never called here, so the base
        /// setup and every field stay unset.
        /// </summary>
        protected RclServerProxy()
        {
        }

        public RclServerProxy(Dictionary<string, string> param, string dailyPractiseId, string userId, string count, string macAddress)
        {
            string serverDomain = ConfigurationManager.AppSettings["SERVER_DOMAIN"];
            Init(serverDomain, param);
            this.dailyPractiseId = dailyPractiseId;
            this.userId = userId;
            this.count = count;
            this.macAddress = macAddress;
        }

        public virtual String UploadFile(string taskId, string path, Action<long, long?> processCallBack,
            CancellationTokenSource cancel)
        {
            var path_2 = ConfigurationManager.AppSettings["SERVER_DOMAIN_SERVERT_RCL_DTKSC"];
            // "answersheets" is appended straight onto the setting value, so that value must
            // already end with its own path separator.
            var url = String.Format(path_2 + "answersheets?dailyPractiseId={0}&userId={1}&count={2}&macAddress={3}", dailyPractiseId, userId,
                count, macAddress);
            return RclPostFileAndReturnString(taskId, url, path, processCallBack, cancel);
        }

    }
}
