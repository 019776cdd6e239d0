/*
 * Page-number module result; because value is an int, a value missing from the JSON stays 0.
 */
using Newtonsoft.Json;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    public class PaperNumber
    {
        public string status { get; set; }
        public string code { get; set; }
        public string msg { get; set; }
        public int value { get; set; }
    }
}
