/*
 * Holds one card's recognition output, keyed per entry, and answers questions about it for the
 * processor chain. The whole result round-trips through JSON: ToJson writes the dictionary under a
 * RecognizeResults property and omits null fields, FromJson reads that shape back, and
 * FromInnerJson reads a bare dictionary. The IsOK methods check one question kind across every
 * entry so a processor can decide whether to continue. The FindAllAbnormal methods collect flagged
 * items. Subjective lookups take their order from the shared GlobalParams.examPaper question tree.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    public class RecognizeResult
    {
        /// <summary>
        /// Every query method below iterates this dictionary, so it must be set before they are
        /// called; queries that do not sort return items in the dictionary's enumeration order.
        /// </summary>
        public Dictionary<string, SingleRecognizeResult> RecognizeResults { get; set; }

        /// <summary>
        /// JsonConvert uses this parameterless constructor in FromJson before filling
        /// RecognizeResults.
        /// </summary>
        public RecognizeResult() { }

        public RecognizeResult(Dictionary<string, SingleRecognizeResult> recognizeResults)
        {
            this.RecognizeResults = recognizeResults;
        }

        /// <summary>
        /// Expects the object form that ToJson produces, with the dictionary under a
        /// RecognizeResults property; for a bare dictionary use FromInnerJson.
        /// </summary>
        public static RecognizeResult FromJson(string jsonString)
        {
            return JsonConvert.DeserializeObject<RecognizeResult>(jsonString);
        }

        public static RecognizeResult FromInnerJson(string resultJson)
        {
            // Here the JSON is the dictionary itself, so it is wrapped in a new RecognizeResult
            // after deserializing.
            Dictionary<string, SingleRecognizeResult> recognizeResults = JsonConvert.DeserializeObject<Dictionary<string, SingleRecognizeResult>>(resultJson);
            return new RecognizeResult(recognizeResults);
        }

        public string ToJson()
        {
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings();
            // Null members are left out, so a section that was null, such as a page without
            // elective_question, is still absent when the JSON is read back, and the null checks
            // below still apply.
            jsonSerializerSettings.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.SerializeObject(this, Formatting.None, jsonSerializerSettings);
        }

        /// <summary>
        /// 是否所有的选做题都识别成功
        /// </summary>
        /// <returns>返回FALSE说明有选做题识别异常</returns>
        public bool ElectiveQsGroupIsOK()
        {
            // Stops at the first entry whose elective section fails Validate. Entries without an
            // elective section are skipped, so an empty dictionary yields true.
            foreach (var validResult in RecognizeResults)
            {
                RecElectiveQuestion electiveQuestion = validResult.Value.elective_question;
                if (electiveQuestion != null)
                {
                    if (!electiveQuestion.Validate())
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 客观题是否有识别异常，客观题识别异常需要走人工处理
        /// </summary>
        public bool ObjectiveQsIsOK()
        {
            // Same rule as ElectiveQsGroupIsOK, applied to each entry's objective_question.
            foreach (var validResult in RecognizeResults)
            {
                ObjectiveQuestion objQs = validResult.Value.objective_question;
                if (objQs != null)
                {
                    if (!objQs.Validate())
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 主观题是否有识别异常，主观题识别异常需要走人工处理
        /// </summary>
        public bool SubjectiveQsIsOK()
        {
            // Same rule again, applied to subjective_question_score.
            foreach (var validResult in RecognizeResults)
            {
                SubjectiveQuestion objQs = validResult.Value.subjective_question_score;
                if (objQs != null)
                {
                    if (!objQs.Validate())
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gathers every group flagged abnormal across all entries, without sorting; an entry with
        /// no elective section or a null value list adds nothing.
        /// </summary>
        public List<QuestionGroupItem> FindAllAbnormalElectiveQsGroup()
        {
            List<QuestionGroupItem> abnormalList = new List<QuestionGroupItem>();
            foreach (var validResult in RecognizeResults)
            {
                RecElectiveQuestion validQuestionGroup = validResult.Value.elective_question;
                if (validQuestionGroup != null && validQuestionGroup.value != null)
                {
                    foreach (var questionGroupItem in validQuestionGroup.value)
                    {
                        if (questionGroupItem.abnormal)
                        {
                            abnormalList.Add(questionGroupItem);
                        }
                    }
                }
            }
            return abnormalList;
        }

        /// <summary>
        /// 找到客观题中页面识别成功考但客观题异常的题号
        /// </summary>
        public List<ObjQuestionItem> FindAllAbnormalObjQs()
        {
            List<ObjQuestionItem> abnormalList = new List<ObjQuestionItem>();
            foreach (var validResult in RecognizeResults)
            {
                ObjectiveQuestion objQs = validResult.Value.objective_question;
                // 找到客观题中页面识别成功考但客观题异常的题号
                if (objQs != null && objQs.value != null)
                {
                    foreach (var objQsItem in objQs.value)
                    {
                        if (objQsItem.abnormal)
                        {
                            abnormalList.Add(objQsItem);
                        }
                    }
                }
            }
            // Orders by the digits inside q_name, so names "12" and "3" come out as 3, 12 rather
            // than in text order.
            abnormalList.Sort(new SortByNum());
            return abnormalList;
        }

        /// <summary>
        /// 找到主观题中页面识别成功考但主观题异常的题号
        /// </summary>
        public List<SubjectiveQuestionItem> FindAllAbnormalSubjQs()
        {
            List<SubjectiveQuestionItem> abnormalList = new List<SubjectiveQuestionItem>();
            foreach (var validResult in RecognizeResults)
            {
                SubjectiveQuestion objQs = validResult.Value.subjective_question_score;
                // 找到主观题中页面识别成功考但主观题异常的题号
                if (objQs != null && objQs.value != null)
                {
                    // The exam paper's leaf question ids are rebuilt for each entry and give the
                    // output its paper order; an abnormal item whose q_id is not among these leaf
                    // ids is never picked.
                    List<string> ord = new List<string>();
                    addQuestionId(ord, GlobalParams.examPaper.subQuestionList);
                    foreach (string ordId in ord)
                    {
                        // For each id, only the first abnormal item with that q_id in this entry
                        // is taken.
                        SubjectiveQuestionItem abnormalItem = objQs.value.Find(
                            delegate (SubjectiveQuestionItem subjQuestionItem)
                            {
                                return subjQuestionItem.q_id == ordId && subjQuestionItem.abnormal;
                            }
                        );
                        if (abnormalItem != null)
                        {
                            abnormalList.Add(abnormalItem);
                        }
                    }
                    ord = null;
                }
            }
            return abnormalList;
        }

        /// <summary>
        /// Depth-first walk that appends only leaf ids, so a question with children contributes its
        /// children's ids instead of its own. Example: A with children A1 and A2, followed by leaf
        /// B, yields A1, A2, B.
        /// </summary>
        private void addQuestionId(List<string> ord, List<Question> subQuestionList)
        {
            foreach (var item in subQuestionList)
            {
                if (item.subQuestionList != null && item.subQuestionList.Count > 0)
                {
                    addQuestionId(ord, item.subQuestionList);
                }
                else
                {
                    ord.Add(item.testQuestionId);
                }
            }
        }

        /// <summary>
        /// Returns null when the key is missing or the entry has no affine points; otherwise
        /// returns one RectangleF per CusRect, in the same order.
        /// </summary>
        public List<RectangleF> GetAffineRectResult(string key) 
        {
            SingleRecognizeResult result = new SingleRecognizeResult();
            // When the key is absent, TryGetValue sets result to null and replaces the object
            // created above, which is why the null check follows.
            RecognizeResults.TryGetValue(key, out result);
            if (result == null || result.affine_result == null) 
            {
                return null;
            }
            if (result.affine_result.points == null) 
            {
                return null;
            }
            return result.affine_result.points.ConvertAll(new Converter<CusRect, RectangleF>( 
                (item) => item.ToRect()
            ));
        }
    }

    /// <summary>
    /// Compares objective items by the integer formed from the digits in q_name.
    /// </summary>
    class SortByNum : IComparer<ObjQuestionItem>
    {
        public int Compare(ObjQuestionItem x, ObjQuestionItem y)
        {
            int xNum;
            // If TryParse fails, the value stays 0, so names with no digits, or with too many
            // digits for an int, sort as 0. List.Sort is not stable, so items with equal numbers
            // may come out in any order.
            int.TryParse(removeNotNumber(x.q_name), out xNum);
            int yNum;
            int.TryParse(removeNotNumber(y.q_name), out yNum);
            return xNum.CompareTo(yNum);
        }

        public static String removeNotNumber(String key)
        {
            // Deletes every non-digit character, so separate numbers run together: "3(1)" becomes
            // "31".
            return System.Text.RegularExpressions.Regex.Replace(key, @"[^\d]*", "");
        }
    }
}
