/*
 * Holds the template builder's enums as nested types of an abstract class, so they are always
 * reached by type name and never through an instance.
 */
namespace FENVIVIA.TemplateBuilder
{
    public abstract class Constent
    {
        #region 枚举

        public enum ScanType
        {
            Single, Multi
        }

        public enum OpenImgType
        {
            LocalImg, LocalScanImg, ServerScanImg, NoChoice
        }

        public enum ConstructerType
        {
            Default, NotDefault, NoReaction
        }

        /// <summary>
        /// Values follow declaration order from 0, so Default is 14; inserting a member shifts
        /// every later value.
        /// </summary>
        public enum TmplType
        {
            ShiBie, // 单一的条码和没有答案的型号识别，用于扫描批次的处理
            FuZhuDingWei, // 辅助定位
            ShiBieLine, // 生成条码
            KeGuanTi, // 客观题
            XuanKaoTi, // 选考题
            AB, // AB卷
            QueKao, // 缺考
            Barcode, // 条码
            Watermark, // 图片水印
            ZhuGuanTi, // 主观题
            Absent, // 缺考
            ABPaper, // ab卷
            SubjectiveScore, // 主观题评分
            Subject, // 主观题评分
            Default, // 未知类型
        }

               
        #endregion
    }
}
