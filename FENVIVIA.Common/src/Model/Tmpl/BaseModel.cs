using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// Base模型
    /// </summary>
    [System.Serializable]
    public class BaseModel
    {
        /// <summary>
        /// model的边界
        /// </summary>
        [JsonProperty("border")]
        public RectModel Border;
    }
}
