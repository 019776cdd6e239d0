/*
 * Normalizes the objective-question results of every page against the card template and the exam
 * paper, then passes the card down the IProcessor chain or ends it as
 * ObjectiveQuestionUnrecognized. ProcessResult first runs CheckUResult across all pages, which may
 * tag the options of lightly filled items with OPTION_EXCEPTION_E. Only then does
 * ProcessObjectiveResult read those tags page by page. Both steps change the ObjQuestionItem
 * objects held by recognizeResult in place, and ObjectiveQsIsOK() gives the verdict afterwards.
 * Template and paper data come from the shared GlobalParams.tmplDto and GlobalParams.examPaper.
 */
using System.Collections.Generic;
using System.Linq;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.Common.Model.Tmpl;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{

    class ExamObjectiveProcessor : IProcessor
    {
        private IProcessor nextProcessor;
        /// <summary>
        /// Option keys for placeholder items, indexed by position; a question with more than eleven
        /// answer choices would run past the end of the array.
        /// </summary>
        private string[] optionNames = new string[] { "A","B","C","D","E","F","G","H","I","J","K"};

        public RecognizeRecord ProcessResult(string aCardPath, string bCardPath, RecognizeResult recognizeResult, bool isAbnormal)
        {
            // Must come before the per-page pass, because the E tags it may add are what
            // ProcessObjectiveResult treats as shadow options.
            CheckUResult(recognizeResult);

            foreach (KeyValuePair<string, SingleRecognizeResult> kvp in recognizeResult.RecognizeResults)
            {
                if (!kvp.Value.paper_number.code.Equals(Constant.S_1001))
                {
                    ObjectiveQuestion objQs = kvp.Value.objective_question;
                    if (objQs != null && !objQs.code.Equals(Constant.S_3001))
                    {
                        ProcessObjectiveResult(kvp.Value.paper_number.value, objQs);
                    }
                }
            }

            // ObjectiveQsIsOK judges the already normalized items, so the abnormal flags set above
            // decide whether the chain continues.
            if (recognizeResult.ObjectiveQsIsOK())
            {
                if (GetNextProcessor() != null)
                    return nextProcessor.ProcessResult(aCardPath, bCardPath, recognizeResult, isAbnormal);

                return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(), isAbnormal ? RecognizeStatus.Corrected : RecognizeStatus.Recognized, AbnormalType.None);
            }
            return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(), RecognizeStatus.Abnormal, AbnormalType.ObjectiveQuestionUnrecognized);
        }


        /// <summary>
        /// 第一次筛查出所有 “ 只检测出有浅填（浅填置为abormal） 而没有其他的异常信卡” 情况下调用
        /// 检查 只检测出有浅填的答题卡比例是否超过1/3 
        /// </summary>
        /// <param name="recognizeResult"></param>
        private void CheckUResult(RecognizeResult recognizeResult) {
            List<ObjQuestionItem> items = new List<ObjQuestionItem>();
            foreach (KeyValuePair<string, SingleRecognizeResult> kvp in recognizeResult.RecognizeResults)
            {
                if (!kvp.Value.paper_number.code.Equals(Constant.S_1001))
                {
                    ObjectiveQuestion objQs = kvp.Value.objective_question;
                    if (objQs != null && !objQs.code.Equals(Constant.S_3001))
                    {
                        items.AddRange(objQs.value);
                    }
                }
            }

            // The ratio is taken over the items of all pages together, not per page. Example: 3
            // flagged out of 9 items gives 0.3333, which is above 0.333, so every flagged item is
            // tagged; 1 of 4 gives 0.25 and nothing changes. With no items at all the double
            // division yields NaN, the comparison is false and nothing is tagged.
            int eTotalCount = items.FindAll((item) => item.ExistedUResult()).Count();
            if ((double)eTotalCount / items.Count > 0.333)
            {
                //如果超过给定比例将所有E改成定义的特殊情况E
                foreach (KeyValuePair<string, SingleRecognizeResult> kvp in recognizeResult.RecognizeResults)
                {
                    if (!kvp.Value.paper_number.code.Equals(Constant.S_1001))
                    {
                        ObjectiveQuestion objQs = kvp.Value.objective_question;
                        if (objQs != null && !objQs.code.Equals(Constant.S_3001))
                        {
                            foreach (ObjQuestionItem item in objQs.value)
                            {
                                if (!item.ExistedUResult())
                                    continue;
                                // The tagged values go into a new dictionary that replaces
                                // q_options once it is complete, so the dictionary being
                                // enumerated is never written to.
                                Dictionary<string, string> tmpOptions = new Dictionary<string, string>();

                                foreach (var pair in item.q_options)
                                {
                                    // The E marker is appended to every option value of a lightly
                                    // filled item.
                                    tmpOptions.Add(pair.Key, pair.Value + Constant.OPTION_EXCEPTION_E);
                                }
                                item.q_options = tmpOptions;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 第一次筛查出较多的 非选择答题卡（题数 > 总题书的50% 认为单次检出非选择结果较多） 再次进行筛查
        /// </summary>
        /// <param name="recognizeResult"></param>
        private void CheckAgain(RecognizeResult recognizeResult)
        {
            List<ObjQuestionItem> items = new List<ObjQuestionItem>();
            foreach (KeyValuePair<string, SingleRecognizeResult> kvp in recognizeResult.RecognizeResults)
            {
                if (!kvp.Value.paper_number.code.Equals(Constant.S_1001))
                {
                    ObjectiveQuestion objQs = kvp.Value.objective_question;
                    if (objQs != null && !objQs.code.Equals(Constant.S_3001))
                    {
                        items.AddRange(objQs.value);
                    }
                }
            }

            // Same gathering as CheckUResult, but the trigger is items whose nonSelectOption() is
            // true making up more than half of all items. Each such item on every counted page
            // then gets abnormal set through MakeNonOptionsToAbnormal.
            int nonSelectedCount = items.FindAll((item) => item.nonSelectOption()).Count();
            if ((double)nonSelectedCount / items.Count > 0.5)
            {
                foreach (KeyValuePair<string, SingleRecognizeResult> kvp in recognizeResult.RecognizeResults)
                {
                    if (!kvp.Value.paper_number.code.Equals(Constant.S_1001))
                    {
                        ObjectiveQuestion objQs = kvp.Value.objective_question;
                        if (objQs != null && !objQs.code.Equals(Constant.S_3001))
                        {
                            MakeNonOptionsToAbnormal(objQs);
                        }
                    }
                }
            }
        }

        private void MakeNonOptionsToAbnormal(ObjectiveQuestion objQs)
        {
            foreach (ObjQuestionItem item in objQs.value)
            {
                // Only sets the flag; an item that is already abnormal stays so, and options are
                // left unchanged.
                if (item.nonSelectOption())
                    item.abnormal = true;
            }
        }

        public void SetNextProcessor(IProcessor processor)
        {
            nextProcessor = processor;
        }

        public IProcessor GetNextProcessor()
        {
            return nextProcessor;
        }

        private void ProcessObjectiveResult(int pageNo, ObjectiveQuestion objQs)
        {
            // Pages are matched to the template by page number; a page missing from the template
            // is left exactly as recognized.
            PageDto pageDto = GlobalParams.tmplDto.Pages.Find(item => item.pageNo.Equals(pageNo));
            if (pageDto == null)
                return;

            foreach (var tmplKgGroup in pageDto.KeGuanTi)
            {
                for (int i = 0; i < tmplKgGroup.No.Count; i++)
                {
                    ObjQuestionItem objItem = objQs.value.Find(item => item.q_id == tmplKgGroup.No[i]);
                    // Assumes FindQsByQsId returns a question for every template id, since its
                    // fields are read without a null check on the next line.
                    Question examPaperObjQs = GlobalParams.examPaper.FindQsByQsId(GlobalParams.examPaper.subQuestionList, tmplKgGroup.No[i]);
                    int needSelectCount = examPaperObjQs.objectiveQuestionAnswerCount;
                    if (objItem == null)
                    {
                        // A template question with no recognized item gets an abnormal placeholder
                        // with all options unselected.
                        objItem = CreateObjQuestionItemByTmplItem(needSelectCount, examPaperObjQs);
                        objQs.value.Add(objItem);
                    }
                    else
                    {
                        // Shadow means an option is OPTION_EXCEPTION or carries the E tag added by
                        // CheckUResult.
                        bool shadowOption = objItem.q_options.ToList().FindAll(
                            (item) => item.Value.Equals(Constant.OPTION_EXCEPTION)
                            || item.Value.Contains(Constant.OPTION_EXCEPTION_E)
                            ).Count > 0;
                        //判定单选题异常
                        if (examPaperObjQs.objectiveQuestionAnswerCount == 1)
                        {
                            int selectedCount = objItem.q_options.ToList().FindAll(
                                (item) => item.Value.Equals(Constant.OPTION_SELECTED)
                            ).Count;
                            // For single-answer questions, two or more selected options also count
                            // as shadow, e.g. A and C both OPTION_SELECTED.
                            if (selectedCount > 1)
                            {
                                shadowOption = true;
                            }
                            
                        }
                        //替换needSelectCount,通过卷子读取的需要选择数目替代课模板里面的
                        objItem.needSelectCount = examPaperObjQs.objectiveQuestionAnswerCount;
                        if (shadowOption)
                        {
                            objItem.abnormal = true;
                            objItem.q_id = examPaperObjQs.testQuestionId;
                            objItem.q_name = examPaperObjQs.questionName;
                            // Options are copied first and q_options is rebuilt from the copy, so
                            // values can be rewritten without changing the dictionary while it is
                            // enumerated.
                            var tmpOpt = new Dictionary<string, string>();

                            foreach (var pair in objItem.q_options)
                            {
                                tmpOpt.Add(pair.Key, pair.Value);
                            }

                            objItem.q_options = new Dictionary<string, string>();

                            foreach (var pair in tmpOpt)
                            {
                                // The E tag is stripped here. An exception, or an unselected value
                                // with E, becomes OPTION_NON_SELECTED; any other tagged value,
                                // such as OPTION_SELECTED plus E, becomes OPTION_SELECTED;
                                // untagged values are kept, and the item stays abnormal.
                                if (pair.Value.Equals(Constant.OPTION_EXCEPTION) || pair.Value.Equals((Constant.OPTION_NON_SELECTED + Constant.OPTION_EXCEPTION_E)))
                                {
                                    objItem.q_options.Add(pair.Key, Constant.OPTION_NON_SELECTED);
                                }
                                else if (pair.Value.Contains(Constant.OPTION_EXCEPTION_E))
                                {
                                    objItem.q_options.Add(pair.Key, Constant.OPTION_SELECTED);
                                }
                                else
                                {
                                    objItem.q_options.Add(pair.Key, pair.Value);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Placeholder keys run A, B, C and on for selectAnswerNums options, all unselected; the
        /// caller passes the paper's objectiveQuestionAnswerCount as needSelectCount.
        /// </summary>
        private ObjQuestionItem CreateObjQuestionItemByTmplItem(int needSelectCount, Question examPaperObjQs)
        {
            ObjQuestionItem objItem = new ObjQuestionItem();
            objItem.abnormal = true;
            objItem.needSelectCount = needSelectCount;
            objItem.q_id = examPaperObjQs.testQuestionId;
            objItem.q_name = examPaperObjQs.questionName;
            objItem.q_options = new Dictionary<string, string>();
            for (int i = 0; i < examPaperObjQs.selectAnswerNums; i++) {
                objItem.q_options.Add(optionNames[i], Constant.OPTION_NON_SELECTED);
            }
            return objItem;
        }
    }
}
