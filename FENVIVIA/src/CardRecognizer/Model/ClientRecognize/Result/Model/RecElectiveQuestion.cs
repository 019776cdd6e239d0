/*
 * Wraps a module's status, code, message and list of elective question groups.
 */
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    public class RecElectiveQuestion
    {
        public string status { get; set; }
        public string code { get; set; }
        public string msg { get; set; }
        public List<QuestionGroupItem> value { get; set; }

        /// <summary>
        /// A null or empty list passes; the first group flagged abnormal makes it fail.
        /// </summary>
        public bool Validate()
        {
            if(value==null)
            {
                return true;
            }
            foreach (QuestionGroupItem groupItem in value)
            {
                if (groupItem.abnormal)
                { 
                    return false;
                }
            }
            return true;
        }
    }
}
