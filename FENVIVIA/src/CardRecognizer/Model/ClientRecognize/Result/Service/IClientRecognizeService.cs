/*
 * Turns A and B card paths and a recognition result into a RecognizeRecord, starting from a named
 * processor type, and reprocesses abnormal records.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.Common;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
    public interface IClientRecognizeService
    {
        RecognizeRecord Process(string aCardPath, string bCardPath, RecognizeResult recognizeResult,  
            System.Type startProcessorType, bool isAbnormal);
        RecognizeRecord ProcessAbnormalResult(RecognizeRecord record);


    }
}
