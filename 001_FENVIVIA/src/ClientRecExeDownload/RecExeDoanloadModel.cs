using Newtonsoft.Json;
using System;

namespace FENVIVIA.ClientRecExeDownload
{
    /// <summary>
    /// A plain JSON model with helpers to read it from and write it to a string.
    /// </summary>
    [Serializable]
    public class RecExeDoanloadModel
    {
        public static RecExeDoanloadModel FromJson(string jsonString)
        {
            return JsonConvert.DeserializeObject<RecExeDoanloadModel>(jsonString);
        }
        public string ToJson()
        {
            // Null properties are left out of the output.
            return JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
