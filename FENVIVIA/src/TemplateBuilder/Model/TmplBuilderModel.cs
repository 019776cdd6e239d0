/*
 * Holds one card page being templated: its image path, bitmap and size, the current drawing
 * action, its template regions and its page number. Newtonsoft.Json helpers read and write the
 * page, leaving out null properties when writing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FENVIVIA.TemplateBuilder.Model
{
    public class TmplBuilderModel
    {
        public string CardPath { get; set; }
        public Bitmap CardImage { get; set; }
        public Size ImageSize { get; set; }

        public string ActionType { get; set; }

        public List<BaseTmpl> TmplList { get; set; }

        public int PageNo { get; set; }

        public TmplBuilderModel()
        {
            TmplList = new List<BaseTmpl>();

            ActionType = "Select";
        }

        public static TmplBuilderModel FromJson(string jsonString)
        {
            return JsonConvert.DeserializeObject<TmplBuilderModel>(jsonString);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.None, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }

        public int GetFuZhuDingWeiCountInPage()
        {
            // Counts the templates whose GetTmplType is FuZhuDingWei, giving 0 for a page without
            // any.
            return TmplList.Count(item => item.GetTmplType().Equals(Constent.TmplType.FuZhuDingWei));
        }

        /// <summary>
        /// 是否是模板_空白页
        /// </summary>
        /// <returns></returns>
        public bool IsBlankPage()
        {
            // A single QueKao template is enough to mark the page as blank.
            return TmplList.Count(item => item.GetTmplType().Equals(Constent.TmplType.QueKao)) > 0;
        }
    }
}
