/*
 * Holds a recognition program's version and file name as JSON; FromJson parses with
 * Newtonsoft.Json's defaults, and ToJson writes compact JSON that omits null properties.
 */
using Newtonsoft.Json;
using System;

namespace FENVIVIA.ClientRecExeDownload
{
    [Serializable]
    public class RecExeDoanloadModel
    {
        /// <summary>
        /// 识别程序版本
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// 识别程序文件名
        /// </summary>
        public string File { get; set; }
        public static RecExeDoanloadModel FromJson(string jsonString)
        {
            return JsonConvert.DeserializeObject<RecExeDoanloadModel>(jsonString);
        }
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
