/*
 * Shared string values that the result processors compare against recognizer output: option
 * judgments, subjective mark kinds, affine result names, and status codes paired with their
 * messages. Status codes are grouped by thousands per card area, as their messages show: 1xxx page
 * number, 2xxx exam number, 3xxx objective, 4xxx elective, 5xxx absent mark, 6xxx AB paper, 7xxx
 * subjective score, 8xxx subject mark. The processors compare with Equals, so only the text of
 * each value matters.
 */
namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
   public class Constant
    {
        public static string SUCCESS = "SUCCESS";

        /// <summary>
        /// Judgment values for a single option. ExamElectiveProcessor counts the items judged
        /// OPTION_SELECTED against the required count, and it fills any group it creates with
        /// OPTION_NON_SELECTED.
        /// </summary>
        public static string OPTION_SELECTED = "Y";
        public static string OPTION_NON_SELECTED = "N";
        public static string OPTION_EXCEPTION = "U";
        public static string OPTION_EXCEPTION_E = "_E";

        /// <summary>
        /// Kinds of mark that can be recognized in a subjective score area.
        /// </summary>
        public static string SUBJECTIVE_LINE = "line";
        public static string SUBJECTIVE_CROSS = "cross";
        public static string SUBJECTIVE_TICK = "tick";
        public static string SUBJECTIVE_FILLED = "filled";
        public static string SUBJECTIVE_EMPTY = "empty";
        public static string SUBJECTIVE_UNKNOWN = "unknown";

        #region 状态码定义

        public static string AFFINE_RESULT_LOCATION = "location_point_affine";
        public static string AFFINE_RESULT_OBJ = "objective_question_affine";
        public static string AFFINE_RESULT_OPT = "optional_features_affine";

        /// <summary>
        /// Going by the messages, codes ending in 000 mean the area was recognized. S_ codes ending
        /// in 001 mean the card has no such area, so nothing is recognized there; S_1001 instead
        /// means a blank card. E_ codes mean recognition failed.
        /// </summary>
        public static string S_1000_MSG = "页号正常识别。";
        public static string S_1001_MSG = "页号正常识别，识别为空白卡";
        public static string E_1001_MSG = "页号识别异常，无法通过定位点判定页号。";

        public static string S_1000 = "S_1000";
        /// <summary>
        /// ExamElectiveProcessor skips every entry whose paper_number code is S_1001.
        /// </summary>
        public static string S_1001 = "S_1001";
        public static string E_1001 = "E_1001";

        public static string S_2000_MSG = "考号正常识别。";
        public static string S_2001_MSG = "没有考号区域，不用识别。";
        public static string E_2001_MSG = "考号识别异常，二维码信息未识别出来。";
        public static string E_2002_MSG = "考号识别异常，二维码值校验失败。";

        public static string S_2000 = "S_2000";
        public static string S_2001 = "S_2001";
        public static string E_2001 = "E_2001";
        public static string E_2002 = "E_2002";

        public static string S_3000_MSG = "客观题正常识别。";
        public static string S_3001_MSG = "没有客观题区域，不用识别。";

        public static string S_3000 = "S_3000";
        public static string S_3001 = "S_3001";

        public static string S_4000_MSG = "选考题正常识别。";
        public static string S_4001_MSG = "没有选考题区域，不用识别。";

        public static string S_4000 = "S_4000";
        /// <summary>
        /// ExamElectiveProcessor skips an elective_question that carries S_4001.
        /// </summary>
        public static string S_4001 = "S_4001";

        public static string S_5000_MSG = "缺考标识正常识别。";
        public static string S_5001_MSG = "没有缺考标识区域，不用识别。";

        public static string S_5000 = "S_5000";
        public static string S_5001 = "S_5001";
        public static string E_5001 = "E_5001";

        public static string S_6000_MSG = "AB卷标识正常识别。";
        public static string S_6001_MSG = "没有AB卷标识区域，不用识别。";

        public static string S_6000 = "S_6000";
        public static string S_6001 = "S_6001";
        public static string E_6001 = "E_6001";

        public static string S_7000_MSG = "主观题分数正常识别。";
        public static string S_7001_MSG = "没有主观题分数区域，不用识别。";

        public static string S_7000 = "S_7000";
        public static string S_7001 = "S_7001";

        public static string S_8000_MSG = "学科标识正常识别。";
        public static string S_8001_MSG = "没有学科标识区域，不用识别。";

        public static string S_8000 = "S_8000";
        public static string S_8001 = "S_8001";
        public static string E_8001 = "E_8001";

        public static string S_9999 = "S_9999";
        #endregion
    }
}
