/*
 * Maps the blank answer card JSON exchanged with the server through Newtonsoft attributes. It also
 * holds local image paths that never leave the machine, and FromJson and ToJson convert in each
 * direction.
 */
using FENVIVIA.MainApp.BlankCardUploder.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FENVIVIA.BlankCardUploader.Model
{
    [Serializable]
    public class BlankCardModel
    {
        [JsonProperty("blankCardId")]
        public String BlankCardId { get; set; }

        [JsonProperty("examPlanId")]
        public String ExamPlanId { get; set; }

        [JsonProperty("examPlanName")]
        public String ExamPlanName { get; set; }

        [JsonProperty("subjectName")]
        public String SubjectName { get; set; }

        [JsonProperty("paperId")]
        public String PaperId { get; set; }

        [JsonProperty("paperUpdateDate")]
        public String PaperUpdateDate { get; set; }

        /// <summary>
        /// It is skipped by JSON in both directions, so a deserialized model gets the empty list
        /// made in the constructor.
        /// </summary>
        [JsonIgnore]
        public List<string> LocalImgPaths { get; set; }

        [JsonProperty("serverPathList")]
        public List<string> ServerPathList { get; set; }

        [JsonProperty("templateJsonContent")]
        public String TemplateJsonContent { get; set; }


        [JsonProperty("version")]
        public String Version { get; set; }
       
        public BlankCardModel()
        {
            LocalImgPaths = new List<string>();
        }

        public static BlankCardModel FromJson(string jsonString)
        {
            return JsonConvert.DeserializeObject<BlankCardModel>(jsonString);
        }

        /// <summary>
        /// Produces compact JSON and leaves out null properties, so unset fields do not appear at
        /// all.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

    }
}
