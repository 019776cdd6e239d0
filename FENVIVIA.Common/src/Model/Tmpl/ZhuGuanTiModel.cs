using System.Collections.Generic;
using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// paper上的主观题
    /// </summary>
    [System.Serializable]
    public class ZhuGuanTiModel : BaseModel
    {
        /// <summary>
        /// 题号
        /// </summary>
        [JsonProperty("no")]
        public List<string> No { get; set; }
    }
}
