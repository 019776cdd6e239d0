using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// paper上的缺考标记
    /// </summary>
    [System.Serializable]
    public class QueKaoModel : BaseModel
    {
        /// <summary>
        /// 特征点
        /// </summary>
        [JsonProperty("feature")]
        public RectModel Feature;

        /// <summary>
        /// 空白卷
        /// </summary>
        [JsonProperty("blankFlag")]
        public string BlankFlag;
    }
}
