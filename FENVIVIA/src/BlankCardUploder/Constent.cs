/*
 * Holds only nested enum types, so the abstract class serves as a namespace for them, as in
 * Constent.ScanType.Multi.
 */
using System;

namespace FENVIVIA.BlankCardUploder
{
    public abstract class Constent
    {
        public enum OpenImgType
        {
            LocalImg,      //本地试卷
            LocalScanImg,  //本地扫描仪
            ServerScanImg,  //web端扫描，没有试卷
            NoChoice  //没有试卷
        }

        /// <summary>
        /// 扫描的试卷类型
        /// </summary>
        public enum ScanType
        {
            /// <summary>
            /// Values are numbered implicitly from zero, so Single is 0 and Multi is 1. Reordering
            /// members in any of these enums changes their numeric values.
            /// </summary>
            Single,
            Multi
        }

        /// <summary>
        /// 模板的类型
        /// </summary>
        public enum TmplType
        {
            ShiBie,
            ShiBieLine,
            KeGuanTi,
            XuanKaoTi,
            AB,
            QueKao,
            Barcode,
            Watermark,
            ZhuGuanTi,
            Default //默认支持的模板
        }



        /// <summary>
        /// 构造函数初始化类型
        /// </summary>
        public enum ConstructerType
        {
            Default,  //无参构造函数
            NotDefault  //有参构造函数
        }

    }
}
