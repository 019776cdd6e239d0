/*
 * One link in the result-processing chain; it handles a card's elective-question groups. It first
 * rewrites each page's elective_question in place, comparing it with the answer-card template
 * (GlobalParams.tmplDto) and the exam paper (GlobalParams.examPaper). Groups the recognizer did
 * not report are added, and groups whose count of marked options differs from the required count
 * are flagged abnormal and given a title and question names. It then asks
 * RecognizeResult.ElectiveQsGroupIsOK whether all groups pass. If they do, it forwards to the next
 * processor or, as the last link, finishes the record; otherwise it stops the chain with an
 * abnormal record.
 */
using System.Collections.Generic;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.Common.Model.Tmpl;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
    class ExamElectiveProcessor : IProcessor
    {
        /// <summary>
        /// Set by the owning service when it wires the chain; null means this processor is the last
        /// link.
        /// </summary>
        private IProcessor nextProcessor;

        public RecognizeRecord ProcessResult(string aCardPath, string bCardPath, RecognizeResult recognizeResult, bool isAbnormal)
        {
            // Every entry must carry a paper_number with a code, because it is read here without a
            // null check.
            foreach (var validResult in recognizeResult.RecognizeResults)
            {
                // Blank cards (S_1001) are left untouched.
                if (!validResult.Value.paper_number.code.Equals(Constant.S_1001))
                {
                    RecElectiveQuestion electiveQuestion = validResult.Value.elective_question;
                    if (electiveQuestion != null)
                    {
                        //跳过没有选做题的页面
                        if (validResult.Value.elective_question.code.Equals(Constant.S_4001))
                        {
                            continue;
                        }
                        // Changes electiveQuestion in place, so the validation and the JSON
                        // written below both see the added or flagged groups.
                        ProcessElectiveResult(validResult.Value.paper_number.value, electiveQuestion);
                    }
                }
            }
            if (recognizeResult.ElectiveQsGroupIsOK())
            {
                if (GetNextProcessor() != null)
                {
                    return nextProcessor.ProcessResult(aCardPath, bCardPath, recognizeResult, isAbnormal);
                }
                else
                {
                    // Last link: when isAbnormal is passed in for a re-run after manual handling,
                    // the success status becomes RecognizedAfterHandle.
                    return new RecognizeRecord(
                    aCardPath, aCardPath, bCardPath,
                    recognizeResult.ToJson(),
                    isAbnormal ? RecognizeStatus.RecognizedAfterHandle : RecognizeStatus.Recognized,
                    AbnormalType.None
                    );
                }
            }
            else
            {
                return new RecognizeRecord(
                aCardPath, aCardPath, bCardPath,
                recognizeResult.ToJson(),
                RecognizeStatus.Abnormal,
                AbnormalType.ElectiveQuestionUnrecognized
                );
            }
        }

        public void SetNextProcessor(IProcessor processor)
        {
            this.nextProcessor = processor;
        }

        public IProcessor GetNextProcessor()
        {
            return nextProcessor;
        }

        /// <summary>
        /// 处理选做题的结果集
        /// </summary>
        /// <param name="pageNo"></param>
        /// <param name="electiveQs"></param>
        private void ProcessElectiveResult(int pageNo, RecElectiveQuestion electiveQs)
        {
            // A page with no template entry for its page number is skipped entirely.
            PageDto tmpPage = GlobalParams.tmplDto.Pages.Find(delegate (PageDto item)
            {
                return item.pageNo == pageNo;
            });
            if (tmpPage == null)
                return;

            foreach (var tmplXkItem in tmpPage.XuanKaoTi)
            {
                // The recognizer's group for this template group, or null if it reported none;
                // electiveQs.value must be non-null here.
                var qsItem = electiveQs.value.Find(
                    delegate (QuestionGroupItem item)
                    {
                        return item.group_id == tmplXkItem.GroupId;
                    }
                );
                // Every template group id must exist among the exam paper's elective groups,
                // because the Find result is used without a null check.
                int needSelectCount = GlobalParams.examPaper.electiveQuetionGroups.Find(delegate (ElectiveGroup item)
                {
                    return item.electiveGroupId == tmplXkItem.GroupId;
                }).GetNeedSelectCount();
                ElectiveGroup examPaperQsGroup = GlobalParams.examPaper.electiveQuetionGroups.Find(delegate (ElectiveGroup item)
                {
                    return item.electiveGroupId == tmplXkItem.GroupId;
                });
                // A group the recognizer did not report is built from the template with nothing
                // selected, then added as abnormal.
                if (qsItem == null)
                {
                    qsItem = CreateQuestionGroupItemByTmplItem(needSelectCount, tmplXkItem, examPaperQsGroup);
                    electiveQs.value.Add(qsItem);
                }
                else
                {
                    // Example: in a group that requires 1 choice, two options judged Y give a
                    // count of 2 and none give 0; both differ from 1, so the group is flagged.
                    // When the count matches, the group is left as it was.
                    int actualSelectCount = qsItem.question_list.FindAll(delegate (ElectiveItem item)
                    {
                        return item.judge.Equals(Constant.OPTION_SELECTED);
                    }).Count;
                    if (actualSelectCount != needSelectCount)
                    {
                        qsItem.title = tmplXkItem.Title;
                        qsItem.abnormal = true;
                        qsItem.needSelectCount = needSelectCount;

                        foreach (ElectiveItem qsItem1 in qsItem.question_list)
                        {
                            // Names come from the flat unitQuestions list when it exists,
                            // otherwise from a search of the bigQuestions tree. Each question_id
                            // must be found, because questionName is read from the match directly.
                            // If neither list exists, the name stays unset.
                            if (examPaperQsGroup.unitQuestions != null)
                            {
                                qsItem1.questionName = examPaperQsGroup.unitQuestions.Find(delegate (Question item)
                                {
                                    return item.testQuestionId.Equals(qsItem1.question_id);
                                }).questionName;
                            }
                            else if (examPaperQsGroup.bigQuestions != null)
                            {
                                qsItem1.questionName = FindQsFromBigQsList(examPaperQsGroup.bigQuestions, qsItem1.question_id).questionName;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each template question id in No becomes an option judged OPTION_NON_SELECTED, so the new
        /// group has zero selections and starts out abnormal.
        /// </summary>
        private QuestionGroupItem CreateQuestionGroupItemByTmplItem(int needSelectCount, XuanKaoTiModel tmplXkItem, ElectiveGroup examPaperQsGroup)
        {
            QuestionGroupItem qsItem = new QuestionGroupItem();
            qsItem.abnormal = true;
            qsItem.group_id = tmplXkItem.GroupId;
            qsItem.title = tmplXkItem.Title;
            qsItem.question_list = new List<ElectiveItem>();
            qsItem.needSelectCount = needSelectCount;
            foreach (var tmplNoItem in tmplXkItem.No)
            {
                ElectiveItem qsItemSub = new ElectiveItem();
                qsItemSub.question_id = tmplNoItem;
                if (examPaperQsGroup.unitQuestions != null)
                {
                    qsItemSub.questionName = examPaperQsGroup.unitQuestions.Find(
                        delegate (Question item)
                        {
                            return item.testQuestionId.Equals(tmplNoItem);
                        }).questionName;
                }
                else if (examPaperQsGroup.bigQuestions != null)
                {
                    qsItemSub.questionName = FindQsFromBigQsList(examPaperQsGroup.bigQuestions, tmplNoItem).questionName;
                }
                qsItemSub.judge = Constant.OPTION_NON_SELECTED;
                qsItem.question_list.Add(qsItemSub);
            }
            return qsItem;
        }

        /// <summary>
        /// Depth-first search that checks each question before its children; returns the first
        /// match, or null if there is none.
        /// </summary>
        private Question FindQsFromBigQsList(List<Question> bigQsList, string qsId)
        {
            foreach (var item in bigQsList)
            {
                if (item.testQuestionId.Equals(qsId))
                {
                    return item;
                }
                else
                {
                    if (item.subQuestionList != null)
                    {
                        Question itemQs = FindQsFromBigQsList(item.subQuestionList, qsId);
                        if (itemQs != null) return itemQs;
                    }
                }
            }
            return null;
        }
    }
}
