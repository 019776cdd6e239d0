/*
 * Exam-number result: status, code and message strings, the recognized number as text, and its
 * float bounding rectangle.
 */
using System;
using System.Drawing;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    public class ExamNumber
    {
        //后台处理状态：用于证明后台是否对图像进行了处理：1—》未处理|2—》已处理|3--》直接处理

        public String status { get; set; }
        //获取异常产生的业务属性：code,准考证号异常时：1010 异常
        public String code { get; set; }
        //返回值的异常编码：msg,皮面的异常属性：BACK_EXAM_NO
        public String msg { get; set; }
        //准考证号识别值
        public String value { get; set; }

        public RectangleF examNumberBorder { get; set; }
    }
}
