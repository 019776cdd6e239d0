/*
 * Logs each HttpClient request that gets a response as one NLog Info line with status code, HTTP
 * method and URL, after the inner handler returns, then passes the response back unchanged; it
 * sits in front of innerHandler in a handler chain.
 */
using NLog;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace FENVIVIA.Common.Http
{
    public class HttpClientLoggingHandler : DelegatingHandler
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public HttpClientLoggingHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
        }

        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
            logger.Info("HttpClient Request - StatusCode:" + response.StatusCode + " Method:" + request.Method + " URL:" + request.RequestUri);
            return response;
        }
    }
}
