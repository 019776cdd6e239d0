/*
 * Result entry for the absent mark: status, code and message strings with one string value, unlike
 * the list-valued marks; the class comment lists the code and message pairs it may hold.
 */
using System;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    /// <summary>
    /// 异常返回时弹出异常提示框的响应的值：
    /// ABSENT、需要标记缺考：code="E_5001",msg="ABSENT"
    /// AB_PAPER、需要标记AB卷：code="E_4011", msg="AB_PAPER_ABSENT"
    /// FILL_EXAM_NO、准考证号异常需要展示客户端填涂准考证框：code="E_1011", msg="AFFINE_RESULT_LOCATION"
    /// NON_ELECTIVE、选修题题组未按要求填涂异常：code="E_9015",msg="SELECTED_NUMBER_LARGE_LIMIT"
    /// OBJECTIVE、客观题未按要求填涂需要展示客户端目录树结构提示：code="E_9013/E_9014/E_9016",msg="ABS_OPTION_EXCESSIVE/ABS_OPTION_PAUCITY/ABS_OPTION_EX"
    /// OBJECTIVE_QS_NUMBER、客观题未按要求填涂需要展示客户端目录树结构提示 ：code="E_6001",msg="OBJECTIVE_ABNORMAL"
    /// SUBJECTIVE、主观题未打分异常需要展示分数输入框异常处理：code="E_9010",msg="SHOULDBE_HAS_MARK"
    /// NO_SUBJECT、考试科目栏异常需要展示客户端目录树结构：code="E_8001",msg="SUBJECT_ABNORMAL_ERROR"
    /// 
    /// </summary>
    public class AbsentMark
    {
        public String status { get; set; }
        public String code { get; set; }
        public String msg { get; set; }
        public String value { get; set; }
    }
}
