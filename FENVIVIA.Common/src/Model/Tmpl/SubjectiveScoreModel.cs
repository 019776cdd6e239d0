/*
 * Describes a subjective-question scoring block: rows of option rectangles each tied to a score
 * string, plus numbers, names, a feature rectangle and an option count for JSON.
 * SubjectiveScoreOption converts between nested RectangleF lists and these options through a
 * caller-supplied scoreList. FromRect2DList reads scores from that list by column index.
 * ToRect2DList writes scores into it by appending, so the list carries the scores alongside the
 * geometry.
 */
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// paper上的主观题打分项
    /// </summary>
    [System.Serializable]
    public class SubjectiveScoreModel : BaseModel
    {
        /// <summary>
        /// 选项
        /// </summary>
        [JsonProperty("options")]
        public List<List<SubjectiveScoreOption>> Options { get; set; }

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
        /// 评分项的选项数量
        /// </summary>
        [JsonProperty("optionsCount")]
        public int OptionsCount { get; set; }
    }

    /// <summary>
    /// paper上的一个主观题的Options
    /// </summary>
    [System.Serializable]
    public class SubjectiveScoreOption : RectModel
    {
        /// <summary>
        /// 主观题打分选择的分数
        /// </summary>
        /// <value>The score.</value>
        [JsonProperty("score")]
        public string Score { get; set; }

        /// <summary>
        /// 将RectangleF转换为主观题的点
        /// </summary> 
        private static SubjectiveScoreOption FromRect(RectangleF rect, string score)
        {
            // Copies position and size from the rectangle and attaches the score string unchanged.
            return new SubjectiveScoreOption()
            {
                X = rect.X,
                Y = rect.Y,
                Width = rect.Width,
                Height = rect.Height,
                Score = score,
            };
        }

        /// <summary>
        /// 将RectangleF集合转换为主观题的点集合
        /// </summary>
        /// <returns>The rect list.</returns>
        /// <param name="rect">Rect.</param>
        private static List<SubjectiveScoreOption> FromRectList(List<RectangleF> rect, List<string> scoreList)
        {
            List<SubjectiveScoreOption> list = new List<SubjectiveScoreOption>(rect.Count);

            // The score is taken by column index, so scoreList needs at least as many entries as
            // this row has rectangles or the lookup throws. With scoreList ["0","1","2"], a
            // three-option row gets scores 0, 1 and 2 in order.
            for (int i = 0; i < rect.Count; i++)
            {
                RectangleF item = rect[i];
                string score = scoreList[i];
                list.Add(FromRect(item, score));
            }
            return list;
        }

        /// <summary>
        ///  将RectangleF的二层级集合转换为主观题的二层级点集合
        /// </summary>
        /// <returns>The rect list.</returns>
        /// <param name="rect">Rect.</param>
        public static List<List<SubjectiveScoreOption>> FromRect2DList(List<List<RectangleF>> rect, List<string> scoreList)
        {
            List<List<SubjectiveScoreOption>> list = new List<List<SubjectiveScoreOption>>(rect.Count);
            foreach (var item in rect)
            {
                // The same scoreList is passed to every row, so the i-th option of every row
                // receives the same score; only the columns vary.
                list.Add(FromRectList(item, scoreList));
            }
            return list;
        }

        /// <summary>
        /// 控件使用:将主观题的二层级点集合转换为RectangleF的二层级集合
        /// </summary> 
        public static List<List<RectangleF>> ToRect2DList(List<List<SubjectiveScoreOption>> options, List<string> scoreList)
        {
            List<List<RectangleF>> list = new List<List<RectangleF>>(options.Count);
            foreach (List<SubjectiveScoreOption> item in options)
            {
                // scoreList must be non-null and is filled as a side effect rather than returned;
                // pass an empty list to get only this call's scores.
                list.Add(ToRectList(item, scoreList));
            }

            return list;
        }

        /// <summary>
        /// 控件使用:将主观题的点集合转换为RectangleF集合
        /// </summary>
        /// <returns>The rect list.</returns>
        /// <param name="options">Options.</param>
        private static List<RectangleF> ToRectList(List<SubjectiveScoreOption> options, List<string> scoreList)
        {
            List<RectangleF> list = new List<RectangleF>(options.Count);
            foreach (SubjectiveScoreOption item in options)
            {
                // Scores are appended, not indexed, so across rows they accumulate in row-major
                // order: two rows of three options add six entries to scoreList, with the second
                // row's after the first's.
                scoreList.Add(item.Score);
                list.Add(item.ToRect());
            }
            return list;
        }
    }
}
