/*
 * Holds UserId and OrgId as a JSON object keyed "userId" and "orgId". ToJson leaves out any null
 * property, and FromJson reads the same shape back.
 */
using Newtonsoft.Json;
using System;

namespace FENVIVIA.MainApp.TemplateBuilder.Model
{
    [Serializable]
    public class UserInfoModel
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("orgId")]
        public string OrgId { get; set; }
        public static UserInfoModel FromJson(string jsonString) => JsonConvert.DeserializeObject<UserInfoModel>(jsonString);

        public string ToJson() => JsonConvert.SerializeObject(this, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

    }
}
