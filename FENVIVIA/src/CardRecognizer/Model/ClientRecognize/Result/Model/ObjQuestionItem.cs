/*
 * Holds one objective item's option marks and answers two questions about them by checking
 * q_options values against the selected and exception markers.
 */
using System.Collections.Generic;
using System.Linq;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service;


namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    public class ObjQuestionItem
    {
        public string q_id { get; set; }
        public string q_name { get; set; }
        public Dictionary<string, string> q_options { get; set; }
        public bool abnormal { get; set; }//当前大题是否要回收，true，回收，false，不回收；用于正反面判断
        public int needSelectCount { get; set; }
        /**
        * 检查是否有未涂选的选项（全白）
        */
        public bool nonSelectOption()
        {
            // True when no option value equals OPTION_SELECTED, which includes an empty q_options.
            return !q_options.ToList().Exists((item) => item.Value.Equals(Constant.OPTION_SELECTED));
        }

        /**
         * 检查当前小题是否存在u结果
         */
        public bool ExistedUResult()
        {
            // True as soon as any option value equals OPTION_EXCEPTION; an empty map gives false.
            return q_options.ToList().Exists((item) => item.Value.Equals(Constant.OPTION_EXCEPTION));
        }
    }
}
