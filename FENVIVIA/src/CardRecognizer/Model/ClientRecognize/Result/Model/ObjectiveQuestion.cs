/*
 * Wraps a module's status, code, message and list of objective items, and reports whether that
 * list can be accepted.
 */
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    public class ObjectiveQuestion
    {
        public string status { get; set; }
        public string code { get; set; }
        public string msg { get; set; }
        public List<ObjQuestionItem> value { get; set; }

        /**
         * 验证客观题识别结果中是否有异常（是否能回收），true：无异常 ，false：异常
         */
        public  bool Validate()
        {
            // A missing list counts as valid; otherwise the first item flagged abnormal makes the
            // result invalid, and an empty list stays valid.
            if(value==null)
            {
                return true;
            }
            foreach (ObjQuestionItem objQuestionItem in value)
            {
                if (objQuestionItem.abnormal)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
