/*
 * First check in a result chain. If any page lacks a successful page number, every page's
 * paper_number is cleared and the card is returned as Abnormal with PageNoUnrecognized. Otherwise
 * the result is serialized into a Recognized record and passed on, parsed back from that JSON, to
 * the next processor. When there is no next processor, it is returned with a status that follows
 * isAbnormal. CheckAffineResult and ProcessNormalToAbnormal downgrade the module codes of pages
 * whose affine result lacks the location keywords.
 */
using System.Collections.Generic;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.Common.Model.Tmpl;
using System;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
    class ExamPageProcessor : IProcessor
    {
        private IProcessor nextProcessor;
        public RecognizeRecord ProcessResult(string aCardPath, string bCardPath, RecognizeResult recognizeResult, bool isAbnormal)
        {
            // 先判断页码识别情况  有空页码信息标记为异常卡,直接异常返回。但会将页码为null的移除
             foreach (KeyValuePair<string, SingleRecognizeResult> keyValuePair in recognizeResult.RecognizeResults)
            {
                PaperNumber paperNumItem = keyValuePair.Value.paper_number;
                // One failing page is enough: the loop returns before any later page is examined.
                if (paperNumItem==null || paperNumItem.status !=Constant.SUCCESS)
                {
                    // Clears paper_number on every page, not only the failing one, before the
                    // result is serialized into the abnormal record.
                    RemovePageNoValue(recognizeResult);//重新修改后，再保存
                    return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(), RecognizeStatus.Abnormal, AbnormalType.PageNoUnrecognized);
                }
            }

            string jsonHandledRes = recognizeResult.ToJson();
            // This record serves only as a JSON carrier: the next processor receives
            // RecognizeResult.FromJson of its string, not the original object.
            RecognizeRecord record = new RecognizeRecord(aCardPath, aCardPath, bCardPath, jsonHandledRes, RecognizeStatus.Recognized, AbnormalType.None);//recognized

            if (GetNextProcessor() != null)
            {
                return nextProcessor.ProcessResult(aCardPath, bCardPath, RecognizeResult.FromJson(record.recognizeResult), isAbnormal);
            }
            else
            {
                // Without a next processor the Recognized record built above is not used, and the
                // status follows isAbnormal.
                return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(),
                    (isAbnormal ? RecognizeStatus.Abnormal : RecognizeStatus.Recognized), AbnormalType.None);
            }
        }

        private void RemovePageNoValue(RecognizeResult recognizeResult)
        {
            foreach (KeyValuePair<string, SingleRecognizeResult> keyValuePair in recognizeResult.RecognizeResults)
            {
                keyValuePair.Value.paper_number = null;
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

        /// <summary>
        /// Parses the record's JSON, downgrades each page that has a recognized page number and an
        /// affine value containing none of the three location keywords, then writes the changed
        /// JSON back into the same record and returns it.
        /// </summary>
        private RecognizeRecord CheckAffineResult(RecognizeRecord record)
        {
            RecognizeResult recognizeResult = RecognizeResult.FromJson(record.recognizeResult);
            foreach (KeyValuePair<string, SingleRecognizeResult> keyValuePair in recognizeResult.RecognizeResults)
            {
                if (!keyValuePair.Value.paper_number.code.Equals(Constant.S_1001))
                {
                    bool positioned = keyValuePair.Value.affine_result.value.Contains(Constant.AFFINE_RESULT_LOCATION)
                        || keyValuePair.Value.affine_result.value.Contains(Constant.AFFINE_RESULT_OBJ)
                        || keyValuePair.Value.affine_result.value.Contains(Constant.AFFINE_RESULT_OPT);
                    if (!positioned)//不包含上述关键词取出
                    {
                        ProcessNormalToAbnormal(keyValuePair.Value);
                    }
                }
            }

            record.recognizeResult = recognizeResult.ToJson();
            return record;
        }

        /// <summary>
        /// 对于需要确认不存在的识别结果信息页码需要显示
        /// </summary>
        /// <param name="itemValue"></param>
        private void ProcessNormalToAbnormal(SingleRecognizeResult itemValue)
        {
            // Success codes become error codes for the subject, absent and abpaper marks (S_8000
            // to E_8001, S_5000 to E_5001, S_6000 to E_6001). Objective and elective lists with
            // success codes are emptied instead, and subjective scores only when
            // GlobalParams.IsXphy is set. Null modules are left unchanged.
            if (itemValue.subject_mark != null && itemValue.subject_mark.code.Equals(Constant.S_8000))
            {
                itemValue.subject_mark.code = Constant.E_8001;
            }
            if (itemValue.absent_mark != null && itemValue.absent_mark.code.Equals(Constant.S_5000))
            {
                itemValue.absent_mark.code = Constant.E_5001;
            }
            if (itemValue.abpaper_mark != null && itemValue.abpaper_mark.code.Equals(Constant.S_6000))
            {
                itemValue.abpaper_mark.code = Constant.E_6001;
            }
            if (itemValue.objective_question != null && itemValue.objective_question.code.Equals(Constant.S_3000))
            {
                itemValue.objective_question.value = new List<ObjQuestionItem>();
            }
            if (itemValue.elective_question != null && itemValue.elective_question.code.Equals(Constant.S_4000))
            {
                itemValue.elective_question.value = new List<QuestionGroupItem>();
            }
            if (GlobalParams.IsXphy && itemValue.subjective_question_score != null && itemValue.subjective_question_score.code.Equals(Constant.S_7000))
            {
                itemValue.subjective_question_score.value = new List<FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model.SubjectiveQuestionItem>();
            }
        }
    }
}
