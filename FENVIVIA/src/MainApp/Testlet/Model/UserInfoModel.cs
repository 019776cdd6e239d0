/*
 * Holds the user and organization ids under the "userId" and "orgId" JSON keys, converting with
 * FromJson and ToJson; a null id is left out when written.
 */
using Newtonsoft.Json;
using System;

namespace FENVIVIA.MainApp.Testlet.Model
{
    [Serializable]
    public class UserInfoModel
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }
        [JsonProperty("orgId")]
        public string OrgId { get; set; }

        public static UserInfoModel FromJson(string jsonString)
        {
            return JsonConvert.DeserializeObject<UserInfoModel>(jsonString);
        }

        public string ToJson() {

            return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None,
                   new JsonSerializerSettings
                   {
                       NullValueHandling = NullValueHandling.Ignore
                   });
        }
    }
}
