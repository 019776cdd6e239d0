/*
 * One link in a processor chain: it turns card paths and a result into a RecognizeRecord and holds
 * the next link.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
    interface IProcessor
    {
        RecognizeRecord ProcessResult(string aCardPath, string bCardPath, RecognizeResult recognizeResult, bool isAbnormal);
        void SetNextProcessor(IProcessor processor);
        IProcessor GetNextProcessor();
    }
}
