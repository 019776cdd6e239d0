/*
 * Fetches barcode image bytes from backend services over HTTP. The constructor that takes a cookie
 * dictionary reads the service domain from app settings and passes it, with the cookies, to the
 * base class's Init. Each image method builds a request URL, hands it to the inherited
 * GetAndReturnByteArray and returns its result.
 */
using FENVIVIA.Common.Http;
using System.Configuration;
using System.Collections.Generic;
using System.Net.Http;
using System;
using System.Threading.Tasks;
using FENVIVIA.Common.Model;
using System.Net.Http.Headers;
using FENVIVIA.BlankCardUploder;
using FENVIVIA.Common.Util;

namespace BarCodePrinter.Util
{
    /// <summary>
    /// 服务代理类,与后台服务通信
    /// </summary>
    public class ServerProxy : BaseServerProxy
    {
        private InputParamInfo cookieInfo;

        public ServerProxy()
        {

        }

        public ServerProxy(Dictionary<string, string> cookieInfo)
        {
            // If SERVER_DOMAIN is missing from app settings, ConfigurationManager returns null,
            // and that null is what Init receives.
            string domain = ConfigurationManager.AppSettings["SERVER_DOMAIN"]; //获取到后台服务域名

            //向父类的config对象中添加属性
            Init(domain, cookieInfo);
        }
       


        /// <summary>
        /// 根据图片服务器上对应的文件路径,向服务器请求该文件的字节流
        /// </summary>
        /// <param name="imgPath"></param>
        /// <returns></returns>
        public async Task<byte[]> GetBarCodeImage(string imgPath)
        {
            // The URL is a relative path with no host. userId and orgId are sent empty and imgPath
            // is inserted as given, so a path of a/b.png ends the query with
            // &imgServerPath=a/b.png.
            string url = string.Format(
                    "/khd-sb/ws/answersheetcloud/blankcardFileByte?userId={0}&orgId={1}&imgServerPath={2}", 
                    string.Empty,
                    string.Empty,
                    imgPath);

            return await GetAndReturnByteArray(url);


        }

        /// <summary>
        /// 根据图片服务器上对应的文件路径,向服务器请求该文件的字节流
        /// </summary>
        /// <param name="imgPath"></param>
        /// <returns></returns>
        public async Task<byte[]> GetRclBarCodeImage(string imgPath)
        {
            // This builds the same URL as GetBarCodeImage, so for the same imgPath both methods
            // send an identical request.
            string url = string.Format(
                    "/khd-sb/ws/answersheetcloud/blankcardFileByte?userId={0}&orgId={1}&imgServerPath={2}", 
                    string.Empty,
                    string.Empty,
                    imgPath);

            return await GetAndReturnByteArray(url);


        }

        /// <summary>
        /// 根据图片序列号服务器上对应的文件路径,向服务器请求该文件的字节流
        /// </summary>
        /// <param name="imgPath"></param>
        /// <returns></returns>
        public async Task<byte[]> GetZyCodeImage(string imgPath)
        {
            // Unlike the other two methods, this URL is absolute and uses the SERVER_DOMAIN_ZY_LC
            // setting rather than the domain given to Init.
            string rclDomain = ConfigurationManager.AppSettings["SERVER_DOMAIN_ZY_LC"];
            // If the setting is missing, the null concatenates as empty, leaving only the relative
            // path.
            var url = string.Format(rclDomain + "/examineebarcodefile/file?fileName={0}", 
                imgPath);

            return await GetAndReturnByteArray(url);
        }

    }
}
