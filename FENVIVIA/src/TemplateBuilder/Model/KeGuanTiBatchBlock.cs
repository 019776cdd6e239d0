using System.Collections.Generic;

namespace FENVIVIA.TemplateBuilder.Model
{
    /// <summary>
    /// 客观题批次单区块
    /// </summary>
    public class KeGuanTiBatchBlock
    {
        /// <summary>
        /// 题号集合
        /// </summary>
        public List<string> QuestionNos { get; set; }

        /// <summary>
        /// Parallel to QuestionNos, with the same count and order.
        /// </summary>
        public List<string> QuestionNames { get; set; }
    
        /// <summary>
        /// 区快
        /// </summary>
        public OpenCvSharp.Rect BlockRect { get; set; }

        /// <summary>
        /// 该区块的可答题数
        /// </summary>
        public int QsCount { get; set; }

    }
}
