/*
 * Describes an objective-question block on the sheet: rows of option rectangles that each carry an
 * answer letter, plus question numbers, names, a feature rectangle and an option count for JSON.
 * KeGuanTiOption converts between nested RectangleF lists and these options. FromRect2DList builds
 * each row by giving the option at index i the letter answers[i]. ToRect2DList strips the letters
 * off again and keeps row and column order.
 */
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// paper上的客观题
    /// </summary>
    [System.Serializable]
    public class KeGuanTiModel : BaseModel
    {
        /// <summary>
        /// 选项
        /// </summary>
        [JsonProperty("options")]
        public List<List<KeGuanTiOption>> Options { get; set; }

        /// <summary>
        /// 题号
        /// </summary>
        [JsonProperty("no")]
        public List<string> No { get; set; }

        /// <summary>
        /// 大题的标题
        /// </summary>
        [JsonProperty("name")]
        public List<string> Name { get; set; }

        /// <summary>
        /// 小题的标志
        /// </summary>
        [JsonProperty("feature")]
        public RectModel Feature { get; set; }

        /// <summary>
        /// 选项数量
        /// </summary>
        [JsonProperty("optionsCount")]
        public int OptionsCount { get; set; }
    }

    /// <summary>
    /// paper上的一个客观题的Options
    /// </summary>
    [System.Serializable]
    public class KeGuanTiOption : RectModel
    {
        /// <summary>
        /// 客观题的答案
        /// </summary>
        [JsonProperty("answer")]
        public string Answer { get; set; }

        /// <summary>
        /// 将RectangleF转换为客观题的点
        /// </summary>
        private static KeGuanTiOption FromRect(RectangleF rect, string answer)
        {
            // Copies the rectangle's position and size into a new option and attaches the given
            // answer letter.
            return new KeGuanTiOption()
            {
                X = rect.X,
                Y = rect.Y,
                Width = rect.Width,
                Height = rect.Height,
                Answer = answer,
            };
        }

        /// <summary>
        /// 将RectangleF集合转换为客观题的点集合
        /// </summary> 
        private static List<KeGuanTiOption> FromRectList(List<RectangleF> rect)
        {
            List<KeGuanTiOption> list = new List<KeGuanTiOption>(rect.Count);

            // The letter depends only on position within the row, so the third rectangle of any
            // row gets "C". A row longer than the 14 letters in answers throws on the lookup.
            for (int i = 0; i < rect.Count; i++)
            {
                RectangleF item = rect[i];
                string answer = answers[i];
                list.Add(FromRect(item, answer));
            }
            return list;
        }

        /// <summary>
        /// 将RectangleF的二层级集合转换为客观题的二层级点集合
        /// </summary> 
        public static List<List<KeGuanTiOption>> FromRect2DList(List<List<RectangleF>> rect)
        {
            // Rows are converted independently, so the row count and each row's length are kept.
            // An empty outer list gives an empty result.
            List<List<KeGuanTiOption>> list = new List<List<KeGuanTiOption>>(rect.Count);
            foreach (var item in rect)
            {
                list.Add(FromRectList(item));
            }
            return list;
        }

        /// <summary>
        /// 将客观题的二层级点集合转换为RectangleF的二层级集合
        /// </summary> 
        public static List<List<RectangleF>> ToRect2DList(List<List<KeGuanTiOption>> options)
        {
            List<List<RectangleF>> list = new List<List<RectangleF>>(options.Count);

            // Answer letters are dropped here and only geometry survives, so FromRect2DList
            // reassigns letters by position when converting back.
            foreach (List<KeGuanTiOption> item in options)
            {
                list.Add(ToRectList(item));
            }

            return list;
        }

        /// <summary>
        /// FromRectList hands these letters out by column index; the array length of 14 caps the
        /// options per row.
        /// </summary>
        private static string[] answers = new string[] {
            "A","B","C","D","E","F","G","H","I","J","K","L","M","N"
        };

        /// <summary>
        /// Tos the rect list.
        /// </summary>
        /// <returns>The rect list.</returns>
        /// <param name="options">Options.</param>
        private static List<RectangleF> ToRectList(List<KeGuanTiOption> options)
        {
            List<RectangleF> list = new List<RectangleF>(options.Count);
            foreach (KeGuanTiOption item in options)
            {
                list.Add(item.ToRect());
            }
            return list;
        }
    }
}
