/*
 * One link in an IProcessor chain that checks the exam-subject mark of every page. If any page
 * reports E_8001, the chain ends with an Abnormal record of type ExamSubjectUnrecognized.
 * Otherwise the same arguments go to the next processor or, as the last link, a Processed or
 * AdvanceData record is built.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using System;
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
    internal class ExamSubjectProcessor : IProcessor
    {
        private IProcessor nextProcessor;

        public RecognizeRecord ProcessResult(string aCardPath, string bCardPath,
            RecognizeResult recognizeResult,bool isAbnormal)
        {
            bool needProcess = true;
            foreach (KeyValuePair<String, SingleRecognizeResult> item in recognizeResult.RecognizeResults)
            {
                // S_1001 pages are skipped, as in AffineProcessor; paper_number and its code must
                // be non-null.
                if (item.Value.paper_number.code.Equals(Constant.S_1001))
                {
                    continue;
                }
                else
                {
                    SubjectMark subject = item.Value.subject_mark;//考试科目
                    // A page without a subject mark passes; when the mark is present its code must
                    // be non-null.
                    if (subject!=null && !subject.code.Equals(Constant.S_8001))//非没有读取到考试科目栏
                    {
                        // Unlike AffineProcessor, the first failing page stops the loop at once.
                        if (subject.code.Equals(Constant.E_8001))//考试科目栏识别异常
                        { 
                            needProcess = false;
                            break;
                        }
                    }
                }
            }

            if (needProcess)
            {
                if (null != GetNextProcessor())
                {
                    return nextProcessor.ProcessResult(aCardPath, bCardPath, recognizeResult, isAbnormal);
                }
                else
                {
                    // isAbnormal picks AdvanceData over Processed when this link ends the chain.
                    return new RecognizeRecord(aCardPath, aCardPath, bCardPath,
                        recognizeResult.ToJson(), isAbnormal? RecognizeStatus.AdvanceData: RecognizeStatus.Processed,
                        AbnormalType.None);
                }
            }
            else
            {
                return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(),
                    RecognizeStatus.Abnormal, AbnormalType.ExamSubjectUnrecognized);
            }

        }

        /// <summary>
        /// A null next processor makes this link the last one.
        /// </summary>
        public void SetNextProcessor(IProcessor processor)
        {
            this.nextProcessor = processor;
        }

        public IProcessor GetNextProcessor()
        {
            return this.nextProcessor;
        }
    }
}
