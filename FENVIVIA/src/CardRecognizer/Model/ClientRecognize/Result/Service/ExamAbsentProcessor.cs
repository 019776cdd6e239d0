/*
 * Decides from the absent marks of the recognized pages whether a card ends the IProcessor chain
 * or is passed on. A mark with code E_5001 or value OPTION_EXCEPTION stops the scan and yields an
 * Abnormal record of type AbsentUnrecognized, even when an earlier page was already marked
 * selected. A page whose absent mark is OPTION_SELECTED makes the card count as absent, so it is
 * recorded directly without calling the next processor. Otherwise the next link, if set, takes
 * over.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.Common.Model.Tmpl;
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
    class ExamAbsentProcessor : IProcessor
    {
        private IProcessor nextProcessor;
        public RecognizeRecord ProcessResult(string aCardPath, string bCardPath, RecognizeResult recognizeResult, bool isAbnormal)
        {
            bool noAbsent = true;
            bool isAbsent = false;
            foreach (KeyValuePair<string, SingleRecognizeResult> kvp in recognizeResult.RecognizeResults)
            {
                if (!kvp.Value.paper_number.code.Equals(Constant.S_1001))
                {
                    AbsentMark absent = kvp.Value.absent_mark;
                    if (absent != null && !absent.code.Equals(Constant.S_5001))
                    {
                        if (absent.code.Equals(Constant.E_5001))
                        {
                            noAbsent = false;
                            break;
                        }
                        if(Constant.OPTION_EXCEPTION.Equals(absent.value))
                        {
                            noAbsent = false;
                            break;
                        }
                        if (Constant.OPTION_SELECTED.Equals(absent.value))
                        {
                            // Not a break: later pages are still checked, so an exception on a
                            // following page still turns the card abnormal.
                            isAbsent = true;
                        }
                    }
                }
            }

            if (noAbsent)
            {
                // Example: page one selected and page two empty give a finished Recognized or
                // Corrected record here, skipping every later check in the chain.
                if (isAbsent)
                {
                    return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(), isAbnormal ? RecognizeStatus.Corrected : RecognizeStatus.Recognized, AbnormalType.None);

                }
                if (GetNextProcessor() != null)
                    return nextProcessor.ProcessResult(aCardPath, bCardPath, recognizeResult, isAbnormal);

                return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(), isAbnormal ? RecognizeStatus.Corrected : RecognizeStatus.Recognized, AbnormalType.None);
            }
            return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(), RecognizeStatus.Abnormal, AbnormalType.AbsentUnrecognized);

        }

        public void SetNextProcessor(IProcessor processor)
        {
            nextProcessor = processor;
        }

        public IProcessor GetNextProcessor()
        {
            return nextProcessor;
        }
    }
}
