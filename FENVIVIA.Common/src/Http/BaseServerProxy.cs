/*
 * Sends HTTP GET, POST and PUT requests and hands back response bodies, bytes, streams or saved
 * files, choosing for each request which cookie container to attach. The cookie state is static
 * and shared by every instance. InitCookiesMultiDomain stores one container per cookie domain in
 * CookiesDic and captures the first AUTHTOKEN value it sees. getCookie maps a request URL to a
 * configured server and returns that domain's stored container, or creates and caches one holding
 * only AUTHTOKEN. Each request method builds its own handler chain and HttpClient, disposes them
 * when it ends, and uses this.domain from Init or SetDomain as the base for relative URLs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using NLog;
using System.Net;
using System.Net.Http.Handlers;
using System.Threading;
using System.Configuration;

namespace FENVIVIA.Common.Http
{
    /// <summary>
    /// Only the static cookie state, authToken and this.domain carry over from one request to the
    /// next, because each method creates and disposes its own HttpClientHandler and HttpClient.
    /// </summary>
    public class BaseServerProxy
    {
        /// <summary>
        /// The logger is shared by all instances, and the single-file upload methods write their
        /// status and result lines through it, keyed by taskId.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// InitCookies fills this container and replaces the whole container on each call, so
        /// cookies from an earlier call are dropped.
        /// </summary>
        public static CookieContainer Cookies;
        private CookieContainer cookies = new CookieContainer();
        /// <summary>
        /// This is the base address for relative request URLs and stays null until Init or
        /// SetDomain runs. With a null base, HttpClient throws InvalidOperationException for a
        /// relative URL.
        /// </summary>
        private Uri domain;

        /// <summary>
        /// InitCookiesMultiDomain sets this value, and getCookie copies it into each default
        /// container it creates. A container created before the token is captured keeps the value
        /// it had at creation.
        /// </summary>
        public static string authToken = "";

        /// <summary>
        /// The keys are cookie domains, meaning the values of COOKIE_DOMAIN* settings. Entries are
        /// only added in this class, never replaced or removed, so the first container stored for a
        /// domain is the one every later request to it uses.
        /// </summary>
        public static Dictionary<String, CookieContainer> CookiesDic =new Dictionary<string, CookieContainer>();

        public void Init(string domainString, IEnumerable<KeyValuePair<string, string>> cookiePairs)
        {
            // The Uri constructor throws UriFormatException for a malformed or relative
            // domainString, so an absolute address with a scheme and host is required.
            this.domain = new Uri(domainString);
        }

        public static void InitCookies(Dictionary<String,String> cookiesDic)
        {
            Cookies = new CookieContainer();
            foreach (var item in cookiesDic)
            {
                Cookie cookie = new Cookie(item.Key, item.Value);
                // Every cookie gets the domain from the COOKIE_DOMAIN setting, so all cookies in
                // this container are scoped to that one domain.
                cookie.Domain = ConfigurationManager.AppSettings["COOKIE_DOMAIN"];
                Cookies.Add(cookie);
            }
        }

        public static void InitCookiesMultiDomain(String cookieDomain,Dictionary<String, String> cookiesDic)
        {
            // Dictionary.Add throws ArgumentException if cookieDomain is already a key. That
            // includes the case where getCookie has already created a default container for it, so
            // this must run once per domain and before the first request to that domain.
            CookieContainer cookie = new CookieContainer();
            foreach (var item in cookiesDic)
            {
                // authToken only takes the first AUTHTOKEN seen across all calls. If domain A
                // arrives with AUTHTOKEN=a and domain B later with AUTHTOKEN=b, each container
                // keeps its own cookie, but authToken stays a for defaults created later.
                if (item.Key == "AUTHTOKEN" && authToken == "")
                {
                    authToken = item.Value;
                }
                Cookie cookie1 = new Cookie(item.Key, item.Value);
                cookie1.Domain = cookieDomain;
                cookie.Add(cookie1);
            }

            CookiesDic.Add(cookieDomain, cookie);
        }


        public void SetDomain(string domainString)
        {
            // This changes the base address only for later requests on this instance. getCookie
            // does not read it and resolves relative URLs against SERVER_DOMAIN instead.
            this.domain = new Uri(domainString);
        }

        //Get提交,并返回字符串
        public async Task<string> GetAndReturnString(string url)
        {
            // The cookies are chosen by matching the URL against the configured servers, while a
            // relative URL is sent to this.domain, so both must refer to the same server. The body
            // is returned whatever the status code.
            using (var httpClientHandler = new HttpClientHandler() { CookieContainer = getCookie(url) })
            using (var loggingHandler = new HttpClientLoggingHandler(httpClientHandler))
            using (HttpClient client = new HttpClient(loggingHandler) { BaseAddress = this.domain })
            {
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    String result = await response.Content.ReadAsStringAsync();
                    return result;
                }
            }
        }


        public static  bool isCookie(String cookieDomain)
        {
            // A null dictionary is replaced with an empty one and reported as absent. This keeps
            // later ContainsKey and Add calls in getCookie and InitCookiesMultiDomain from hitting
            // a null reference.
            if (CookiesDic ==null)
            {
                CookiesDic = new Dictionary<string, CookieContainer>();
                return false;

            }
            return CookiesDic.ContainsKey(cookieDomain);
        }

        public static CookieContainer getCookie(String url)
        {
            // The settings are reread from configuration on every call. The URL is tested against
            // the SERVER_DOMAIN* values in a fixed order, and the first one it contains selects
            // the paired COOKIE_DOMAIN* key.
            String COOKIE_DOMAIN = ConfigurationManager.AppSettings["COOKIE_DOMAIN"];
            String COOKIE_DOMAIN_PC = ConfigurationManager.AppSettings["COOKIE_DOMAIN_PC"];
            String COOKIE_DOMAIN_TMPL = ConfigurationManager.AppSettings["COOKIE_DOMAIN_TMPL"];
            String COOKIE_DOMAIN_RCL_DTKSC = ConfigurationManager.AppSettings["COOKIE_DOMAIN_RCL_DTKSC"];
            String COOKIE_DOMAIN_RCL_DTK = ConfigurationManager.AppSettings["COOKIE_DOMAIN_RCL_DTK"];
            String COOKIE_DOMAIN_RCL_SJ = ConfigurationManager.AppSettings["COOKIE_DOMAIN_RCL_SJ"];
            String COOKIE_DOMAIN_ZY_LC = ConfigurationManager.AppSettings["COOKIE_DOMAIN_ZY_LC"];
            String COOKIE_DOMAIN_SYCK_SB = ConfigurationManager.AppSettings["COOKIE_DOMAIN_SYCK_SB"];
            String COOKIE_DOMAIN_KSSJ_KW = ConfigurationManager.AppSettings["COOKIE_DOMAIN_KSSJ_KW"];
            String COOKIE_DOMAIN_XSK_KHDSB = ConfigurationManager.AppSettings["COOKIE_DOMAIN_XSK_KHDSB"];
            String COOKIE_DOMAIN_GK_ZNY = ConfigurationManager.AppSettings["COOKIE_DOMAIN_GK_ZNY"];

            String SERVER_DOMAIN = ConfigurationManager.AppSettings["SERVER_DOMAIN"];
            String SERVER_DOMAIN_PC = ConfigurationManager.AppSettings["SERVER_DOMAIN_PC"];
            String SERVER_DOMAIN_SERVERTMPL = ConfigurationManager.AppSettings["SERVER_DOMAIN_SERVERTMPL"];
            String SERVER_DOMAIN_SERVERT_RCL_DTKSC = ConfigurationManager.AppSettings["SERVER_DOMAIN_SERVERT_RCL_DTKSC"];
            String SERVER_DOMAIN_SERVERT_RCL_DTK = ConfigurationManager.AppSettings["SERVER_DOMAIN_SERVERT_RCL_DTK"];
            String SERVER_DOMAIN_SERVERT_RCL_SJ = ConfigurationManager.AppSettings["SERVER_DOMAIN_SERVERT_RCL_SJ"];
            String SERVER_DOMAIN_ZY_LC = ConfigurationManager.AppSettings["SERVER_DOMAIN_ZY_LC"];

            String SERVER_DOMAIN_SYCK_SB = ConfigurationManager.AppSettings["SERVER_DOMAIN_SYCK_SB"];
            String SERVER_DOMAIN_KSSJ_KW = ConfigurationManager.AppSettings["SERVER_DOMAIN_KSSJ_KW"];
            String SERVER_DOMAIN_XSK_KHDSB = ConfigurationManager.AppSettings["SERVER_DOMAIN_XSK_KHDSB"];
            String SERVER_DOMAIN_GK_ZNY = ConfigurationManager.AppSettings["SERVER_DOMAIN_GK_ZNY"];

            // A URL without "http:" is treated as relative and prefixed with SERVER_DOMAIN. For
            // example, "/api/list" becomes SERVER_DOMAIN + "/api/list", so when that setting is
            // present it always lands in the first branch, whatever this.domain holds.
            if (url.Contains("http:") == false) url = SERVER_DOMAIN + url;

            Console.WriteLine("getCookie  " + url + " ");


            // Matching is by substring and stops at the first hit, so the order of branches
            // matters. If SERVER_DOMAIN were a prefix of SERVER_DOMAIN_PC (same host plus a port
            // or path), a PC URL would contain both and take this branch. String.Contains throws
            // ArgumentNullException on a null argument, so every SERVER_DOMAIN* key tested before
            // the matching one must be configured.
            if (url.Contains(SERVER_DOMAIN))
            {
                if (CookiesDic.ContainsKey(COOKIE_DOMAIN))
                {
                    return CookiesDic[COOKIE_DOMAIN];
                }
                else
                {
                    // This handles a first request to a domain with nothing stored yet. The new
                    // container is cached, so a later InitCookiesMultiDomain call for the same
                    // domain throws, and the AUTHTOKEN value in it is fixed at this moment.
                    CookieContainer cookies = new CookieContainer();
                    Cookie cookie = new Cookie("AUTHTOKEN", authToken);
                    cookie.Domain = COOKIE_DOMAIN;
                    cookies.Add(cookie);
                    CookiesDic.Add(COOKIE_DOMAIN, cookies);
                    return cookies;
                }
            }
            else if (url.Contains(SERVER_DOMAIN_PC))
            {
                // Each remaining branch repeats the same lookup-or-create step with its own server
                // and cookie-domain pair.
                if (CookiesDic.ContainsKey(COOKIE_DOMAIN_PC))
                {
                    return CookiesDic[COOKIE_DOMAIN_PC];
                }
                else
                {
                    CookieContainer cookies = new CookieContainer();
                    Cookie cookie = new Cookie("AUTHTOKEN", authToken);
                    cookie.Domain = COOKIE_DOMAIN_PC;
                    cookies.Add(cookie);
                    CookiesDic.Add(COOKIE_DOMAIN_PC, cookies);
                    return cookies;
                }
            }
            //SERVER_DOMAIN_SERVERTMPL
            else if (url.Contains(SERVER_DOMAIN_SERVERTMPL))
            {
                if (CookiesDic.ContainsKey(COOKIE_DOMAIN_TMPL))
                {
                    return CookiesDic[COOKIE_DOMAIN_TMPL];
                }
                else
                {
                    CookieContainer cookies = new CookieContainer();
                    Cookie cookie = new Cookie("AUTHTOKEN", authToken);
                    cookie.Domain = COOKIE_DOMAIN_TMPL;
                    cookies.Add(cookie);
                    CookiesDic.Add(COOKIE_DOMAIN_TMPL, cookies);
                    return cookies;
                }
            }
            //SERVER_DOMAIN_SERVERT_RCL_DTKSC
            else if (url.Contains(SERVER_DOMAIN_SERVERT_RCL_DTKSC))
            {
                if (CookiesDic.ContainsKey(COOKIE_DOMAIN_RCL_DTKSC))
                {
                    return CookiesDic[COOKIE_DOMAIN_RCL_DTKSC];
                }
                else
                {
                    CookieContainer cookies = new CookieContainer();
                    Cookie cookie = new Cookie("AUTHTOKEN", authToken);
                    cookie.Domain = COOKIE_DOMAIN_RCL_DTKSC;
                    cookies.Add(cookie);
                    CookiesDic.Add(COOKIE_DOMAIN_RCL_DTKSC, cookies);
                    return cookies;
                }
            }
            //SERVER_DOMAIN_SERVERT_RCL_DTK
            else if (url.Contains(SERVER_DOMAIN_SERVERT_RCL_DTK))
            {
                if (CookiesDic.ContainsKey(COOKIE_DOMAIN_RCL_DTK))
                {
                    return CookiesDic[COOKIE_DOMAIN_RCL_DTK];
                }
                else
                {
                    CookieContainer cookies = new CookieContainer();
                    Cookie cookie = new Cookie("AUTHTOKEN", authToken);
                    cookie.Domain = COOKIE_DOMAIN_RCL_DTK;
                    cookies.Add(cookie);
                    CookiesDic.Add(COOKIE_DOMAIN_RCL_DTK, cookies);
                    return cookies;
                }
            }
            //SERVER_DOMAIN_SERVERT_RCL_SJ
            else if (url.Contains(SERVER_DOMAIN_SERVERT_RCL_SJ))
            {
                if (CookiesDic.ContainsKey(COOKIE_DOMAIN_RCL_SJ))
                {
                    return CookiesDic[COOKIE_DOMAIN_RCL_SJ];
                }
                else
                {
                    CookieContainer cookies = new CookieContainer();
                    Cookie cookie = new Cookie("AUTHTOKEN", authToken);
                    cookie.Domain = COOKIE_DOMAIN_RCL_SJ;
                    cookies.Add(cookie);
                    CookiesDic.Add(COOKIE_DOMAIN_RCL_SJ, cookies);
                    return cookies;
                }
            }
            //SERVER_DOMAIN_ZY_LC
            else if (url.Contains(SERVER_DOMAIN_ZY_LC))
            {
                if (CookiesDic.ContainsKey(COOKIE_DOMAIN_ZY_LC))
                {
                    return CookiesDic[COOKIE_DOMAIN_ZY_LC];
                }
                else
                {
                    CookieContainer cookies = new CookieContainer();
                    Cookie cookie = new Cookie("AUTHTOKEN", authToken);
                    cookie.Domain = COOKIE_DOMAIN_ZY_LC;
                    cookies.Add(cookie);
                    CookiesDic.Add(COOKIE_DOMAIN_ZY_LC, cookies);
                    return cookies;
                }
            }
            else if (url.Contains(SERVER_DOMAIN_SYCK_SB))
            {
                if (CookiesDic.ContainsKey(COOKIE_DOMAIN_SYCK_SB))
                {
                    return CookiesDic[COOKIE_DOMAIN_SYCK_SB];
                }
                else
                {
                    CookieContainer cookies = new CookieContainer();
                    Cookie cookie = new Cookie("AUTHTOKEN", authToken);
                    cookie.Domain = COOKIE_DOMAIN_SYCK_SB;
                    cookies.Add(cookie);
                    CookiesDic.Add(COOKIE_DOMAIN_SYCK_SB, cookies);
                    return cookies;
                }
            }
            else if (url.Contains(SERVER_DOMAIN_KSSJ_KW))
            {
                if (CookiesDic.ContainsKey(COOKIE_DOMAIN_KSSJ_KW))
                {
                    return CookiesDic[COOKIE_DOMAIN_KSSJ_KW];
                }
                else
                {
                    CookieContainer cookies = new CookieContainer();
                    Cookie cookie = new Cookie("AUTHTOKEN", authToken);
                    cookie.Domain = COOKIE_DOMAIN_KSSJ_KW;
                    cookies.Add(cookie);
                    CookiesDic.Add(COOKIE_DOMAIN_KSSJ_KW, cookies);
                    return cookies;
                }
            }
            else if (url.Contains(SERVER_DOMAIN_XSK_KHDSB))
            {
                if (CookiesDic.ContainsKey(COOKIE_DOMAIN_XSK_KHDSB))
                {
                    return CookiesDic[COOKIE_DOMAIN_XSK_KHDSB];
                }
                else
                {
                    CookieContainer cookies = new CookieContainer();
                    Cookie cookie = new Cookie("AUTHTOKEN", authToken);
                    cookie.Domain = COOKIE_DOMAIN_XSK_KHDSB;
                    cookies.Add(cookie);
                    CookiesDic.Add(COOKIE_DOMAIN_XSK_KHDSB, cookies);
                    return cookies;
                }
            }
            else if (url.Contains(SERVER_DOMAIN_GK_ZNY))
            {
                if (CookiesDic.ContainsKey(COOKIE_DOMAIN_GK_ZNY))
                {
                    return CookiesDic[COOKIE_DOMAIN_GK_ZNY];
                }
                else
                {
                    CookieContainer cookies = new CookieContainer();
                    Cookie cookie = new Cookie("AUTHTOKEN", authToken);
                    cookie.Domain = COOKIE_DOMAIN_GK_ZNY;
                    cookies.Add(cookie);
                    CookiesDic.Add(COOKIE_DOMAIN_GK_ZNY, cookies);
                    return cookies;
                }
            }
            else
            {
                // No configured server matched, so callers receive an empty container.
                Console.WriteLine("getCookie  dont find" + url + " ");
                return new CookieContainer();
            }
        }

        //Get提交,并返回字符串
        public string GetAndReturnStringAtOnece(string url)
        {
            // The calling thread blocks on .Result. With no BaseAddress the URL must be absolute,
            // and none of the stored cookie containers is attached. Only 200 and 201 return the
            // body, so a 204 or 404 gives string.Empty, the same as an empty 200 body.
            using (var httpClientHandler = new HttpClientHandler())

            using (var loggingHandler = new HttpClientLoggingHandler(httpClientHandler))
            using (HttpClient client = new HttpClient(loggingHandler))
            {
                using (HttpResponseMessage response = client.GetAsync(url).Result)
                {
                    if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
                    {
                        String result = response.Content.ReadAsStringAsync().Result;
                        return result;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
        }

        //Get提交,并返回字符串
        public string GetAndReturnStringAtOnece2(string url)
        {
            // This uses the same 200/201 rule as GetAndReturnStringAtOnece, but attaches the
            // container chosen by getCookie and uses this.domain as the base, so relative URLs
            // work here.
            using (var httpClientHandler = new HttpClientHandler() { CookieContainer = getCookie(url) })
            using (var loggingHandler = new HttpClientLoggingHandler(httpClientHandler))
            using (HttpClient client = new HttpClient(loggingHandler) { BaseAddress = this.domain })
            {
                using (HttpResponseMessage response = client.GetAsync(url).Result)
                {
                    if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
                    {
                        String result = response.Content.ReadAsStringAsync().Result;
                        return result;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
            }
        }



        //Get提交,并返回OkNg
        public bool GetAndReturnCodeOkAtOnece(string url)
        {
            // Only 200 counts as success, so a 201 or 204 returns false. Any exception is caught
            // and also yields false, including the AggregateException that .Result wraps around a
            // connection failure.
            using (var httpClientHandler = new HttpClientHandler())

            using (var loggingHandler = new HttpClientLoggingHandler(httpClientHandler))
            using (HttpClient httpClient = new HttpClient(loggingHandler))
            {
                try
                {
                    using (var response = httpClient.GetAsync(url).Result)
                    {
                        return response.StatusCode == HttpStatusCode.OK;
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
            }

        }



        //Get提交,并返回指定文件夹下任意文件的路径
        public async Task<string> GetAndReturnFile(string url, string parentDir)
        {
            // The response content goes to the ReadAsFileAsync extension together with the request
            // URL and parentDir, and its string result is returned. The status code is not checked
            // in this method.
            using (var httpClientHandler = new HttpClientHandler() { CookieContainer = getCookie(url) })
            using (var loggingHandler = new HttpClientLoggingHandler(httpClientHandler))
            using (HttpClient client = new HttpClient(loggingHandler) { BaseAddress = this.domain })
            {
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    return await response.Content.ReadAsFileAsync(url, parentDir, true);
                }
            }
        }


        //Post提交,并返回字符串
        public async Task<string> PostAndReturnString(string url, string contentString)
        {
            // StringContent built without an encoding or media type is sent as text/plain with a
            // UTF-8 charset. The response body is returned for any status.
            var content = new StringContent(contentString);
            using (var httpClientHandler = new HttpClientHandler() { CookieContainer = getCookie(url) })
            using (var loggingHandler = new HttpClientLoggingHandler(httpClientHandler))
            using (HttpClient httpClient = new HttpClient(loggingHandler) { BaseAddress = this.domain })
            using (var response = await httpClient.PostAsync(url, content))
            {
                String result = await response.Content.ReadAsStringAsync();
                return result;
            }
        }


        //Post提交,并返回字符串
        public async Task<string> PostJsonAndReturnString(string url, string contentString)
        {
            // contentString is sent as UTF-8 application/json with the cookies getCookie picks.
            // The body is returned whatever the status, so callers must read it to tell an error
            // from success.
            using (var httpClientHandler = new HttpClientHandler() { CookieContainer = getCookie(url) })
            using (var loggingHandler = new HttpClientLoggingHandler(httpClientHandler))
            using (HttpClient httpClient = new HttpClient(loggingHandler) { BaseAddress = this.domain })
            using (var content = new StringContent(contentString, Encoding.UTF8, "application/json"))
            using (var response = await httpClient.PostAsync(url, content))
            {
                String result = await response.Content.ReadAsStringAsync();
                return result;
            }
        }


        //Post提交,并返回字符串
        public async Task<string> PostJsonAndReturnStringWithoutCookie(string url, string contentString)
        {
            // Neither the stored containers nor this.domain are used, so the URL must be absolute
            // and no AUTHTOKEN cookie from this class goes out with the request.
            using (var httpClientHandler = new HttpClientHandler())
            using (var loggingHandler = new HttpClientLoggingHandler(httpClientHandler))
            using (HttpClient httpClient = new HttpClient(loggingHandler))
            using (var content = new StringContent(contentString, Encoding.UTF8, "application/json"))
            using (var response = await httpClient.PostAsync(url, content))
            {
                String result = await response.Content.ReadAsStringAsync();
                return result;
            }
        }

        // Post提交(json)，并返回字符串
        public string PostJsonAndReturnStringAtOnece(string url, string contentString)
        {
            // This blocking JSON POST waits on .Result and returns the body only for 200 or 201,
            // otherwise string.Empty. It uses no stored cookies and no base address, so the URL
            // must be absolute.
            using (var httpClientHandler = new HttpClientHandler())

            using (var loggingHandler = new HttpClientLoggingHandler(httpClientHandler))
            using (HttpClient httpClient = new HttpClient(loggingHandler))
            using (var content = new StringContent(contentString, Encoding.UTF8, "application/json"))
            using (var response = httpClient.PostAsync(url, content).Result)
            {
                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
                {
                    String result = response.Content.ReadAsStringAsync().Result;
                    return result;
                }
                else
                {
                    return string.Empty;
                }
            }

        }


        //Put提交,并返回字符串
        public async Task<string> PutJsonAndReturnString(string url, string contentString)
        {
            // This is the PUT counterpart of PostJsonAndReturnString: a UTF-8 JSON body, cookies
            // from getCookie, and the response body returned for any status.
            using (var httpClientHandler = new HttpClientHandler() { CookieContainer = getCookie(url) })
            using (var loggingHandler = new HttpClientLoggingHandler(httpClientHandler))
            using (HttpClient httpClient = new HttpClient(loggingHandler) { BaseAddress = this.domain })
            using (var content = new StringContent(contentString, Encoding.UTF8, "application/json"))
            using (var response = await httpClient.PutAsync(url, content))
            {
                String result = await response.Content.ReadAsStringAsync();
                return result;
            }
        }


        //Put提交,并返回字符串
        public async Task<string> PutAndReturnString(string url, string contentString)
        {
            // The content goes out as text/plain in UTF-8 because no media type is given, matching
            // PostAndReturnString. The body is returned whatever the status.
            var content = new StringContent(contentString);
            using (var httpClientHandler = new HttpClientHandler() { CookieContainer = getCookie(url) })
            using (var loggingHandler = new HttpClientLoggingHandler(httpClientHandler))
            using (HttpClient httpClient = new HttpClient(loggingHandler) { BaseAddress = this.domain })
            using (var response = await httpClient.PutAsync(url, content))
            {
                String result = await response.Content.ReadAsStringAsync();
                return result;
            }
        }


        //Get获取二进制文件
        public async Task<byte[]> GetAndReturnByteArray(string url)
        {
            // Unlike the string methods, GetByteArrayAsync throws HttpRequestException on a
            // non-success status instead of returning the error body.
            using (var httpClientHandler = new HttpClientHandler() { CookieContainer = getCookie(url) })
            using (var loggingHandler = new HttpClientLoggingHandler(httpClientHandler))
            using (HttpClient httpClient = new HttpClient(loggingHandler) { BaseAddress = this.domain })
            {
                return await httpClient.GetByteArrayAsync(url);
            }
        }

        //Get获取Stream
        public async Task<Stream> GetAndReturnStream(string url)
        {
            // GetStreamAsync throws HttpRequestException on a non-success status. Otherwise the
            // response is copied in full into memory, because the network stream, client and
            // handlers are all disposed when the using blocks end. The caller owns the returned
            // MemoryStream and should dispose it.
            using (var httpClientHandler = new HttpClientHandler() { CookieContainer = getCookie(url) })
            using (var loggingHandler = new HttpClientLoggingHandler(httpClientHandler))
            using (HttpClient httpClient = new HttpClient(loggingHandler) { BaseAddress = this.domain })
            {
                using (var stream = await httpClient.GetStreamAsync(url))
                {
                    var memory = new MemoryStream();
                    await stream.CopyToAsync(memory);
                    // CopyToAsync leaves Position at the end of the copied data. Rewinding to 0
                    // lets the caller read from the first byte; without it, a read would return
                    // nothing.
                    memory.Position = 0;
                    return memory;
                }
            }
        }


        //Post文件,并返回字符串
        public string PostFileAndReturnString(String taskId, string url, String fileName, Action<long, long?> processCallBack,CancellationTokenSource cancel)
        {
            // One file is uploaded as multipart form data under the field name fileUpload, with
            // progress reporting and cancellation. processCallBack and cancel must be non-null:
            // the progress event invokes the callback directly, and cancel.Token is read before
            // sending.
            using (var httpClientHandler = new HttpClientHandler() { CookieContainer = getCookie(url) })
            using (var progressMessageHandler = new ProgressMessageHandler(httpClientHandler))
            using (HttpClient httpClient = new HttpClient(progressMessageHandler) { BaseAddress = this.domain })
            using (MultipartFormDataContent httpContent = new MultipartFormDataContent())
            {
                // The handler is attached before PostAsync starts so every send-progress event
                // reaches processCallBack. TotalBytes is nullable, so the callback must accept an
                // unknown total.
                progressMessageHandler.HttpSendProgress += (obj, e) => {
                    processCallBack.Invoke(e.BytesTransferred, e.TotalBytes);
                };

                // With this constructor the file is opened for reading and writing, so a missing,
                // read-only or locked file makes it throw before any request is sent. The
                // FileStream belongs to the StreamContent and is released when httpContent is
                // disposed.
                httpContent.Add(new StreamContent(new FileStream(fileName, FileMode.Open)), "fileUpload", Path.GetFileName(fileName));

                // Cancelling the token makes PostAsync fail, and .Result rethrows that as an
                // AggregateException rather than returning string.Empty.
                using (var response = httpClient.PostAsync(url, httpContent, cancel.Token).Result)
                {
                    // The status is logged before the body is read, so a failed upload still leaves
                    // a line under its taskId.
                    logger.Info("****taskId "+ taskId + " 上传zip后台返回状态码 : " + response.StatusCode);
                    // A 201 is handled like a 200, and whatever text the server returns is both
                    // logged and returned as the result.
                    if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
                    {
                        string result = response.Content.ReadAsStringAsync().Result;
                        logger.Info("****taskId " + taskId + " 上传zip后台返回状态码Ok,返回的result<zipPath> : " + result);

                        return result;

                    }
                    else
                    {
                        logger.Info("****taskId " + taskId + " 上传zip后台返回状态码NG");
                        return string.Empty;
                    }
                }
            }
        }


        //Post文件,并返回字符串
        public string RclPostFileAndReturnString(String taskId, string url, String fileName, Action<long, long?> processCallBack, CancellationTokenSource cancel)
        {
            // This behaves exactly like PostFileAndReturnString, except that the file part is
            // named file instead of fileUpload, which the receiving server must expect.
            using (var httpClientHandler = new HttpClientHandler() { CookieContainer = getCookie(url) })
            using (var progressMessageHandler = new ProgressMessageHandler(httpClientHandler))
            using (HttpClient httpClient = new HttpClient(progressMessageHandler) { BaseAddress = this.domain })
            using (MultipartFormDataContent httpContent = new MultipartFormDataContent())
            {
                progressMessageHandler.HttpSendProgress += (obj, e) =>
                {
                    processCallBack.Invoke(e.BytesTransferred, e.TotalBytes);
                };

                // The same open rules apply here: the file is opened for read and write, and its
                // stream is disposed together with httpContent.
                httpContent.Add(new StreamContent(new FileStream(fileName, FileMode.Open)), "file", Path.GetFileName(fileName));

                using (var response = httpClient.PostAsync(url, httpContent, cancel.Token).Result)
                {
                    logger.Info("****taskId " + taskId + " 上传zip后台返回状态码 : " + response.StatusCode);
                    if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
                    {
                        string result = response.Content.ReadAsStringAsync().Result;
                        logger.Info("****taskId " + taskId + " 上传zip后台返回状态码Ok,返回的result<zipPath> : " + result);

                        return result;

                    }
                    else
                    {
                        logger.Info("****taskId " + taskId + " 上传zip后台返回状态码NG");
                        return string.Empty;
                    }
                }
            }
        }


        //Post文件,并返回字符串
        public async Task<string> PostFilesAndReturnString(string url, string key, string strContent,List<String> fileNames)
        {
            // Every file in fileNames is sent under the shared field name fileUpload, then
            // strContent follows as a text part named key. An empty list sends only the text part,
            // and a null list throws in the foreach. No progress callback is attached, and the
            // body is returned for any status.
            using (var httpClientHandler = new HttpClientHandler() { CookieContainer = getCookie(url) })
            using (var progressMessageHandler = new ProgressMessageHandler(httpClientHandler))
            using (HttpClient httpClient = new HttpClient(progressMessageHandler) { BaseAddress = this.domain })
            using (MultipartFormDataContent httpContent = new MultipartFormDataContent())
            {
                foreach (var fileName in fileNames)
                {
                    // Each FileStream opened here belongs to its StreamContent. If a later file
                    // fails to open, the streams already added are still disposed with httpContent
                    // when the using block exits.
                    httpContent.Add(new StreamContent(new FileStream(fileName, FileMode.Open)), "fileUpload", Path.GetFileName(fileName));
                }

                // Order matters for the wire format: the text part comes after all file parts in
                // the multipart body.
                httpContent.Add(new StringContent(strContent), key);

                using (var response = await httpClient.PostAsync(url, httpContent))
                {
                    String result = await response.Content.ReadAsStringAsync();
                    return result;
                }
            }
        }

    }
}
