using System.Collections.Generic;
using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// Template单页模型
    /// </summary>
    [System.Serializable]
    public class PageDto
    {
        /// <summary>
        /// 边界检测参数模型（为了得到考试带边界的图片对所有的试卷需要做边界检测）
        /// </summary>
        [JsonProperty("pageBorder")]
        public RectModel PageBorder;

        /// <summary>
        /// 卡片的URL
        /// </summary>
        [JsonProperty("cardUrl")]
        public string CardUrl { get; set; }

        /// <summary>
        /// 正反面A、B
        /// </summary>
        [JsonProperty("side")]
        public string Side { get; set; }

        /// <summary>
        /// 试卷的定位点
        /// </summary>
        [JsonProperty("dingWei")]
        public List<ShiBieModel> DingWei { get; set; }

        /// <summary>
        /// 试卷的辅助定位点
        /// </summary>
        [JsonProperty("fuZhuDingWei")]
        public List<FuZhuDingWeiModel> FuZhuDingWei { get; set; }

        /// <summary>
        /// 考号的填空识别点
        /// </summary>
        [JsonProperty("subject")]
        public SubjectModel Subject { get; set; }

        /// <summary>
        /// 试卷的定位线，
        /// </summary>
        [JsonProperty("dingWeiLine")]
        public List<ShiBieLineModel> DingWeiLine { get; set; }

        /// <summary>
        /// 条形码
        /// </summary>
        [JsonProperty("barcode")]
        public BarcodeModel Barcode { get; set; }

        /// <summary>
        /// 水印
        /// </summary>
        [JsonProperty("watermark")]
        public List<WatermarkModel> Watermark { get; set; }

        /// <summary>
        /// AB卷
        /// </summary>
        [JsonProperty("ab")]
        public List<ABModel> AB { get; set; }

        /// <summary>
        /// 缺考
        /// </summary>
        [JsonProperty("blankFlag")]
        public QueKaoModel QueKao { get; set; }

        /// <summary>
        /// 客观题
        /// </summary>
        [JsonProperty("keGuanTi")]
        public List<KeGuanTiModel> KeGuanTi { get; set; }

        /// <summary>
        /// 主观题打分项
        /// </summary>
        [JsonProperty("subjectiveScore")]
        public List<SubjectiveScoreModel> SubjectiveScore { get; set; }

        /// <summary>
        /// 主观题
        /// </summary>
        [JsonProperty("zhuGuanTi")]
        public List<ZhuGuanTiModel> ZhuGuanTi { get; set; }

        /// <summary>
        /// 选考题
        /// </summary>
        [JsonProperty("xuanKaoTi")]
        public List<XuanKaoTiModel> XuanKaoTi { get; set; }

        /// <summary>
        /// 替考的模型
        /// </summary>
        [JsonProperty("absent")]
        public AbsentModel Absent { get; set; }

        /// <summary>
        /// 竖向与横向AB卷的模型
        /// </summary>
        [JsonProperty("abpaper")]
        public ABPaperModel ABPaper { get; set; }

        /// <summary>
        /// 是否是空白页
        /// </summary>
        [JsonProperty("blankPage")]
        public int BlankPage { get; set; }

        /// <summary>
        /// 图片的页码
        /// </summary>
        [JsonProperty("pageNo")]
        public int pageNo { get; set; }
    }

    /// <summary>
    /// Template模型
    /// </summary>
    [System.Serializable]
    public class TmplDto
    {
        /// <summary>
        /// 试卷编号
        /// </summary>
        [JsonProperty("paperId")]
        public string PaperId { get; set; }

        /// <summary>
        /// 多页的信息
        /// </summary>
        [JsonProperty("pages")]
        public List<PageDto> Pages { get; set; }

        /// <summary>
        /// Template的名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Pages starts empty so a new template can add pages at once. JSON that omits "pages"
        /// keeps this empty list, but an explicit JSON null replaces it with null.
        /// </summary>
        public TmplDto()
        {
            Pages = new List<PageDto>();
        }

        /// <summary>
        /// 从json转换
        /// </summary>
        public static TmplDto FromJson(string jsonString)
        {
            // Malformed JSON throws a Newtonsoft JsonException. Members missing from the JSON keep
            // their defaults, so most page sections come back null.
            return JsonConvert.DeserializeObject<TmplDto>(jsonString);
        }

        /// <summary>
        /// 转换为json
        /// </summary>
        public string ToJson()
        {
            // Name has no JsonProperty, so it is written and read under the key "Name".
            var setting = new JsonSerializerSettings();

            // Null members are left out, so an empty section produces no key. For example, a page
            // without QueKao has no "blankFlag". BlankPage and pageNo are ints and are always
            // written, even when 0.
            setting.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.SerializeObject(this, Formatting.None, setting);
        }
    }
}
