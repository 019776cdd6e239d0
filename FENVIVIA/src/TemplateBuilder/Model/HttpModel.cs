/*
 * JSON payload for a template exchanged over HTTP, with camelCase wire names mapped onto string
 * properties and Newtonsoft helpers to read and write it.
 */
using System;
using Newtonsoft.Json;

namespace FENVIVIA.TemplateBuilder.Model
{
    public class HttpModel
    {
        [JsonProperty("subjectMarkMode")]
        public string SubjectMarkMode { get; set; }
        [JsonProperty("templateId")]
        public string TemplateId { get; set; }
        [JsonProperty("examPlanId")]
        public string ExamPlanId { get; set; }
        [JsonProperty("examPlanName")]
        public string ExamPlanName { get; set; }
        [JsonProperty("subjectName")]
        public string SubjectName { get; set; }
        [JsonProperty("paperId")]
        public string PaperId { get; set; }
        [JsonProperty("paperUpdateDate")]
        public string PaperUpdateDate { get; set; }
        [JsonProperty("tmplContent")]
        public string TmplContent { get; set; }
        [JsonProperty("version")]
        public string Version { get; set; }

        public static HttpModel FromJson(string jsonString)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<HttpModel>(jsonString);
        }

        public string ToJson()
        {
            // Writes compact JSON with null properties left out, so the output has missing keys
            // rather than null values; FromJson leaves any absent key as null.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this, Formatting.None,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });
        }
    }
}
