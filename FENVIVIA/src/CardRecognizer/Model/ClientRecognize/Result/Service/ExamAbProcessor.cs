/*
 * Checks the AB paper mark of every recognized page as one link in a chain of IProcessor objects.
 * ProcessResult scans all counted pages. Only when every checked page passes does it hand the same
 * arguments to the processor set through SetNextProcessor; with no next link it builds the final
 * record itself. A failed scan ends the chain with an Abnormal record of type ABPaperUnrecognized.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.Common.Model.Tmpl;
using System;
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
    class ExamAbProcessor : IProcessor
    {
        private IProcessor nextProcessor;
        public RecognizeRecord ProcessResult(string aCardPath, string bCardPath, RecognizeResult recognizeResult, bool isAbnormal)
        {
            bool isOk = true;
            foreach (KeyValuePair<string, SingleRecognizeResult> kvp in recognizeResult.RecognizeResults)
            {
                if (!kvp.Value.paper_number.code.Equals(Constant.S_1001))
                {
                    AbPaperMark abpaper = kvp.Value.abpaper_mark;
                    if (abpaper != null && !abpaper.code.Equals(Constant.S_6001))
                    {
                        if (abpaper.code.Equals(Constant.E_6001))
                        {
                            isOk = false;
                            break;
                        }
                        // A page passes only when at least one value is OPTION_SELECTED and the
                        // selected count is not 2. No selected value, or exactly two, falls
                        // through and clears isOk, while the loop goes on over the remaining
                        // pages.
                        if (abpaper.value.Find(s => string.Equals(s, Constant.OPTION_SELECTED)) != null)
                        {
                            if (abpaper.value.FindAll(s => string.Equals(s, Constant.OPTION_SELECTED)).Count != 2)
                            {
                                continue;
                            }
                        }
                        isOk = false;
                    }
                }
            }
            if (isOk)
            {
                if (GetNextProcessor() != null)
                    return nextProcessor.ProcessResult(aCardPath, bCardPath, recognizeResult, isAbnormal);

                // Both first arguments are aCardPath; isAbnormal only chooses Corrected over
                // Recognized.
                return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(), isAbnormal ? RecognizeStatus.Corrected : RecognizeStatus.Recognized, AbnormalType.None);
            }
            return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(), RecognizeStatus.Abnormal, AbnormalType.ABPaperUnrecognized);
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
