using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// paper上的替考标记
    /// </summary>
    [System.Serializable]
    public class AbsentModel : BaseModel
    {
        /// <summary>
        /// 卡号范围
        /// </summary>
        [JsonProperty("options")]
        public List<RectModel> Options { get; set; }

        /// <summary>
        /// 大题的标题
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// 科目组的标志
        /// </summary> 
        [JsonProperty("feature")]
        public RectModel Feature { get; set; }

        /// <summary>
        /// Toce the rect list.
        /// </summary>
        /// <returns>The rect list.</returns>
        public List<RectangleF> OptionsToRectList()
        {
            // Options must be non-null or this throws NullReferenceException. Order is preserved,
            // and an empty Options gives an empty list.
            List<RectangleF> list = new List<RectangleF>(Options.Count);
            foreach (var item in Options)
            {
                list.Add(item.ToRect());
            }

            return list;
        }
    }
}
