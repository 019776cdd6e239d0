/*
 * Sends two session keep-alive GET requests and returns each response body as text through the
 * base class's GetAndReturnString. The dictionary constructor reads the SERVER_DOMAIN app setting
 * and passes it, with the cookie values, to the base Init before any request is built.
 */
using FENVIVIA.Common.Http;
using FENVIVIA.Common.Model;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;

namespace FENVIVIA.Login.Util
{
    public class ServerProxy : BaseServerProxy
    {
        private InputParamInfo cookieInfo = null;
        public ServerProxy()
        {
        }

        public ServerProxy(Dictionary<string, string> cookieInfo)
        {
            var tmpDomain = ConfigurationManager.AppSettings["SERVER_DOMAIN"];
            base.Init(tmpDomain, cookieInfo);
        }

        public async Task<string> KeepSession(string timeStamp)
        {
            var uri = "/khd-sb/ws/answersheetcloud/keepSession?timestep=" + timeStamp;
            var result = await GetAndReturnString(uri);
            return result;
        }

        public async Task<string> KeepSessionFor1X(string timeStamp)
        {
            // Unlike KeepSession, the timestamp is placed in the path as a segment rather than in
            // a query string.
            var uri = "/ws/orguser/" + timeStamp + "/adminlist";
            var result = await GetAndReturnString(uri);
            return result;
        }

    }
}
