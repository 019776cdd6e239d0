/*
 * Reads the server's count of uploaded standard cards from a JSON object with a single count
 * field.
 */
using Newtonsoft.Json;
using System;

namespace FENVIVIA.BlankCardUploader.Model
{
    [Serializable]
    public class StdCardUploadModel
    {
        [JsonProperty("count")]
        public int Count { get; set; }
       
        public StdCardUploadModel()
        {
        }

        public static StdCardUploadModel FromJson(string jsonString)
        {
            // A missing count key leaves Count at zero.
            return JsonConvert.DeserializeObject<StdCardUploadModel>(jsonString);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

    }
}
