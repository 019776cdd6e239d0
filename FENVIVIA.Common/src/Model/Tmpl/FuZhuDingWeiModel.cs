using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// paper上的辅助定位点
    /// </summary>
    [System.Serializable]
    public class FuZhuDingWeiModel : BaseModel
    {
        /// <summary>
        /// 特征点
        /// </summary>
        [JsonProperty("feature")]
        public RectModel Feature;
    }
}
