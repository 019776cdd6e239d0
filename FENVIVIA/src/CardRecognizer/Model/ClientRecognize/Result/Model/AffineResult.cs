using System;
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    /// <summary>
    /// 对应异常点定位失败：code="E_1010",msg="AFFINE_RESULT_LOCATION"
    /// 选修题组在定位点缺失异常：code="E_9032",msg="AFFINE_RESULT_OBJ"
    /// 客观题在定位点缺失异常：code="E_9031",msg="AFFINE_RESULT_OPT"
    /// 主观题的分数框缺失异常：code="E_9033",msg="AFFINE_RESULT_SUBJ"
    /// 考试科目定位点异常：code="E_9034",msg="AFFINE_RESULT_SUBJECT"
    /// </summary>
    public class AffineResult
    {
        public String status { get; set; }
        /// <summary>
        /// AffineProcessor null-checks code but calls Contains on value directly, so value must be
        /// non-null for every page it inspects.
        /// </summary>
        public String code { get; set; }

        //notic:the set:AFFINE_RESULT_LOCATION ,AFFINE_RESULT_OBJ,AFFINE_RESULT_OPT
        public String msg { get; set; }

        //notic:the set:LTPOINT_LOSER,LBPOINT_LOSER,RTPOINT_LOSER,RBPOINT_LOSER 
        public List<String> value { get; set; }

        //notice:the point could be get only under cod = "E_1010",such as x=10,y=100,w=300,h=50;
        public List<CusRect> points { get; set; }
    }
}
