using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// paper上的选考题识别点
    /// </summary>
    [System.Serializable]
    public class XuanKaoTiModel : BaseModel
    {
        /// <summary>
        /// 卡号范围
        /// </summary>
        [JsonProperty("options")]
        public List<RectModel> Options { get; set; }

        /// <summary>
        /// 题号
        /// </summary>
        [JsonProperty("no")]
        public List<string> No { get; set; }

        /// <summary>
        /// 科目组ID
        /// </summary>
        [JsonProperty("groupId")]
        public string GroupId { get; set; }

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
            // Options must be non-null or this throws NullReferenceException. Only Options are
            // converted, in order. No, GroupId, Title and Feature are not part of the result.
            List<RectangleF> list = new List<RectangleF>(Options.Count);
            foreach (var item in Options)
            {
                list.Add(item.ToRect());
            }

            return list;
        }
    }
}
