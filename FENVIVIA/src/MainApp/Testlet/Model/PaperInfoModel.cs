/*
 * Carries the exam plan, subject and paper identifiers under camelCase JSON keys, with FromJson
 * and ToJson converting in each direction.
 */
using Newtonsoft.Json;

namespace FENVIVIA.MainApp.Testlet.Model
{
    public class PaperInfoModel
    {
        /// <summary>
        /// 考试计划ID.
        /// </summary>
        [JsonProperty("examPlanId")]
        public string ExamPlanId { get; set; }

        [JsonProperty("examPlanName")]
        public string ExamPlanName { get; set; }

        [JsonProperty("subjectName")]
        public string SubjectName { get; set; }

        [JsonProperty("paperId")]
        public string PaperId { get; set; }

        public static PaperInfoModel FromJson(string jsonString) {
            return JsonConvert.DeserializeObject<PaperInfoModel>(jsonString);
        }

        /// <summary>
        /// Null properties are left out of the output, so a key missing on input through FromJson
        /// stays missing when written back.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None,
                   new JsonSerializerSettings
                   {
                       NullValueHandling = NullValueHandling.Ignore
                   });
        }

    }
}
