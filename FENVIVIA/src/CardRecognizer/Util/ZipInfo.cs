/*
 * Describes one uploaded zip for UploadSuccess subscribers: its server path and file count. For
 * client recognition it also holds the recognition record and the original zip's server path.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize;

namespace FENVIVIA.CardRecognizer.Util
{
    public class ZipInfo
    {
        public string ServerPath { get; set; }
        public int Count { get; set; }
        /// <summary>
        /// The constructor leaves this null, so it is set only through the property.
        /// </summary>
        public string RecognizeResultJson { get; set; }
        public RecognizeRecord RecognizeRecord { get; set; }
        public string OriServerPath { get; set; }

        public ZipInfo(string serverPath, int count, RecognizeRecord recognizeRecord, string OriServerPath)
        {
            ServerPath = serverPath;
            Count = count;
            RecognizeRecord = recognizeRecord;
            this.OriServerPath = OriServerPath;
        }
    }
}
