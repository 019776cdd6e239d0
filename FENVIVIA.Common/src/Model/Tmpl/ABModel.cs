using Newtonsoft.Json;
using System;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// paper上的AB卷识别点
    /// </summary>
    [System.Serializable]
    public class ABModel : BaseModel
    {
        /// <summary>
        /// A卷标记
        /// </summary>
        [JsonProperty("a")]
        public RectModel A;

        /// <summary>
        /// B卷标记
        /// </summary>
        [JsonProperty("b")]
        public RectModel B;
    }
}
