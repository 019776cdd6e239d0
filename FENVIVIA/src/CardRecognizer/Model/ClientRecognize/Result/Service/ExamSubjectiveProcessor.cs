/*
 * Turns the shape marks recognized in subjective score boxes into selected, unselected or
 * exception options and checks the chosen scores against each question's total. It then passes the
 * card on, or ends the IProcessor chain as SubjectiveScoreUnrecognized. ProcessResult resets each
 * counted page's code to S_7000 and hands its item list to ProcessSubjectiveResult, which walks
 * the template groups and the paper questions from GlobalParams. ReplaceShapeToOption rebuilds
 * each recognized item and CheckSubjectiveQuestionItemAndFill validates it. Items that are missing
 * or fail validation become abnormal placeholders built from the template options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.Common.Model.Tmpl;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
    class ExamSubjectiveProcessor : IProcessor
    {
        private IProcessor nextProcessor;

        public RecognizeRecord ProcessResult(string aCardPath, string bCardPath, RecognizeResult recognizeResult, bool isAbnormal)
        {
            foreach (KeyValuePair<string, SingleRecognizeResult> kvp in recognizeResult.RecognizeResults)
            {
                if (!kvp.Value.paper_number.code.Equals(Constant.S_1001))
                {
                    SubjectiveQuestion subjQs = kvp.Value.subjective_question_score;
                    if (subjQs != null && !subjQs.code.Equals(Constant.S_7001))
                    {
                        // The code is overwritten before the items are processed, and a null list
                        // is replaced so that missing items can be appended as placeholders.
                        subjQs.code = Constant.S_7000;
                        subjQs.value = subjQs.value == null ? new List<SubjectiveQuestionItem>() : subjQs.value;
                        ProcessSubjectiveResult(kvp.Value.paper_number.value, subjQs);
                    }
                }
            }
            // SubjectiveQsIsOK runs after every page has been rewritten, so placeholders and reset
            // items count toward its verdict.
            if (recognizeResult.SubjectiveQsIsOK())
            {
                if (GetNextProcessor() != null)
                    return nextProcessor.ProcessResult(aCardPath, bCardPath, recognizeResult, isAbnormal);

                return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(), isAbnormal ? RecognizeStatus.Corrected : RecognizeStatus.Recognized, AbnormalType.None);
            }
            return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(), RecognizeStatus.Abnormal, AbnormalType.SubjectiveScoreUnrecognized);

        }

        public void SetNextProcessor(IProcessor processor)
        {
            nextProcessor = processor;
        }

        public IProcessor GetNextProcessor()
        {
            return nextProcessor;
        }

        private void ProcessSubjectiveResult(int pageNo, SubjectiveQuestion subjQs)
        {
            // A page absent from the template is skipped, and its items keep their recognized
            // shape values.
            PageDto pageDto = GlobalParams.tmplDto.Pages.Find(item => item.pageNo.Equals(pageNo));
            if (pageDto == null)
                return;
            foreach (var tmplZgGroup in pageDto.SubjectiveScore)
            {
                for (int i = 0; i < tmplZgGroup.No.Count; i++)
                {
                    SubjectiveQuestionItem subItem = subjQs.value.Find(item => item.q_id == tmplZgGroup.No[i]);
                    Question examPaperQs = GlobalParams.examPaper.FindQsByQsId(GlobalParams.examPaper.subQuestionList, tmplZgGroup.No[i]);
                    if (subItem == null)
                    {
                        subItem = CreateSubjQuestionItemByTmplItem(examPaperQs, tmplZgGroup, i);
                        subjQs.value.Add(subItem);
                    }
                    else
                    {
                        // The rebuilt item replaces the recognized one by remove and add, which
                        // moves it to the end of the list.
                        SubjectiveQuestionItem newSubItem = ReplaceShapeToOption(subItem);
                        subjQs.value.Remove(subItem);
                        subjQs.value.Add(newSubItem);
                        // On failure the item is reset in place to the same placeholder shape that
                        // CreateSubjQuestionItemByTmplItem builds, discarding the recognized
                        // options.
                        if (!CheckSubjectiveQuestionItemAndFill(newSubItem, examPaperQs.totalScore))
                        {
                            newSubItem.abnormal = true;
                            newSubItem.q_id = tmplZgGroup.No[i];
                            newSubItem.q_name = tmplZgGroup.Name[i];
                            newSubItem.qsScore = examPaperQs.totalScore;
                            newSubItem.q_options = new Dictionary<string, string>();
                            // A template slot with one score option gets an extra "0" key first; a
                            // single option whose Score is itself "0" would collide with it, and
                            // Add would throw.
                            if (tmplZgGroup.Options[i].Count == 1)
                            {
                                newSubItem.q_options.Add("0", Constant.OPTION_NON_SELECTED);
                            }
                            foreach (var pair in tmplZgGroup.Options[i])
                            {
                                newSubItem.q_options.Add(pair.Score, Constant.OPTION_NON_SELECTED);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Placeholder for a template slot with no recognized item: abnormal, named from the
        /// template, scored from the paper question, with every option unselected.
        /// </summary>
        private SubjectiveQuestionItem CreateSubjQuestionItemByTmplItem(Question examPaperQs, SubjectiveScoreModel subjectiveScoreModel, int index)
        {
            SubjectiveQuestionItem subItem = new SubjectiveQuestionItem();
            subItem.abnormal = true;
            subItem.q_id = subjectiveScoreModel.No[index];
            subItem.q_name = subjectiveScoreModel.Name[index];
            subItem.qsScore = examPaperQs.totalScore;
            subItem.q_options = new Dictionary<string, string>();
            if (subjectiveScoreModel.Options[index].Count == 1)
            {
                subItem.q_options.Add("0", Constant.OPTION_NON_SELECTED);
            }
            foreach (var pair in subjectiveScoreModel.Options[index])
            {
                subItem.q_options.Add(pair.Score, Constant.OPTION_NON_SELECTED);
            }
            return subItem;
        }

        private SubjectiveQuestionItem ReplaceShapeToOption(SubjectiveQuestionItem subItem)
        {
            // Copies the identifying fields into a new item; the original item is not changed.
            SubjectiveQuestionItem newSubItem = new SubjectiveQuestionItem();
            newSubItem.q_id = subItem.q_id;
            newSubItem.q_name = subItem.q_name;
            newSubItem.qsScore = subItem.qsScore;
            newSubItem.title = subItem.title;
            newSubItem.abnormal = subItem.abnormal;
            newSubItem.q_options = new Dictionary<string, string>();
            // A lone box: LINE or FILLED means selected, CROSS or EMPTY means unselected, and
            // anything else is an exception. With several boxes, FILLED counts as unselected
            // instead.
            if (subItem.q_options.Count == 1)
            {
                var pair = subItem.q_options.First();
                if (string.Equals(pair.Value, Constant.SUBJECTIVE_LINE) || string.Equals(pair.Value, Constant.SUBJECTIVE_FILLED))
                {
                    newSubItem.q_options.Add(pair.Key, Constant.OPTION_SELECTED);
                }
                else if (string.Equals(pair.Value, Constant.SUBJECTIVE_CROSS) || string.Equals(pair.Value, Constant.SUBJECTIVE_EMPTY))
                {
                    newSubItem.q_options.Add(pair.Key, Constant.OPTION_NON_SELECTED);
                }
                else
                {
                    newSubItem.q_options.Add(pair.Key, Constant.OPTION_EXCEPTION);
                }
            }
            else
            {
                // If no box carries LINE or an unknown value, so that every value is EMPTY, CROSS
                // or FILLED, the whole item becomes exception. Example: {"5": EMPTY, "10": CROSS}
                // makes both exception, while {"5": LINE, "10": EMPTY} makes 5 selected and 10
                // unselected.
                int exceptionOption = subItem.q_options.Values.ToList().FindAll(item => string.Equals(item, Constant.SUBJECTIVE_EMPTY) || string.Equals(item, Constant.SUBJECTIVE_CROSS) || string.Equals(item, Constant.SUBJECTIVE_FILLED)).Count;
                if (exceptionOption == subItem.q_options.Count)
                {
                    foreach (var pair in subItem.q_options)
                    {
                        newSubItem.q_options.Add(pair.Key, Constant.OPTION_EXCEPTION);
                    }
                }
                else
                {
                    foreach (var pair in subItem.q_options)
                    {
                        if (string.Equals(pair.Value, Constant.SUBJECTIVE_LINE))
                        {
                            newSubItem.q_options.Add(pair.Key, Constant.OPTION_SELECTED);
                        }
                        else if (string.Equals(pair.Value, Constant.SUBJECTIVE_CROSS) || string.Equals(pair.Value, Constant.SUBJECTIVE_FILLED) || string.Equals(pair.Value, Constant.SUBJECTIVE_EMPTY))
                        {
                            newSubItem.q_options.Add(pair.Key, Constant.OPTION_NON_SELECTED);
                        }
                        else
                        {
                            newSubItem.q_options.Add(pair.Key, Constant.OPTION_EXCEPTION);
                        }
                    }

                }
            }
            return newSubItem;
        }

        private bool CheckSubjectiveQuestionItemAndFill(SubjectiveQuestionItem subItem, double totleScore)
        {
            List<string> resultList = new List<string>();
            foreach (var pair in subItem.q_options)
            {
                // Any exception option fails the item at once.
                if (string.Equals(pair.Value, Constant.OPTION_EXCEPTION))
                {
                    return false;
                }
                if (string.Equals(pair.Value, Constant.OPTION_SELECTED))
                {
                    resultList.Add(pair.Key);
                }
            }
            // Keys are score values stored as strings and must parse as float. At most one
            // selected key may lie in [1, 10) and at most one at 10 or above; keys below 1 are not
            // counted. Example: selected 10 and 5 with a total of 15 pass (sum 15), while selected
            // 5 and 3 fail (two ones). Nothing selected sums to 0 and passes whenever the total is
            // not negative.
            List<float> list = resultList.Select(item => float.Parse(item)).ToList();
            int onesCount = list.FindAll(item => item >= 1 && item < 10).Count;
            int tensCount = list.FindAll(item => item >= 10).Count;
            if (onesCount <= 1 && tensCount <= 1)
            {
                return list.Sum() <= totleScore;
            }
            return false;
        }


    }
}
