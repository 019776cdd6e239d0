/*
 * Holds a user id and an org id, mapped to the JSON keys userId and orgId, with helpers to read
 * and write that JSON.
 */
using System;

namespace FENVIVIA.MainApp.BlankCardUploder.Model
{
    using Newtonsoft.Json;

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

        public string ToJson()
        {
            // Null properties are left out, so UserId "u1" with a null OrgId serializes as
            // {"userId":"u1"}.
            return JsonConvert.SerializeObject(this, Formatting.None,
                new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });
        }
    };
}
