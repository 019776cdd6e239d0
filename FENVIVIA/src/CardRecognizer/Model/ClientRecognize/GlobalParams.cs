/*
 * Holds process-wide static settings and shared objects for client-side recognition. Every member
 * is static, so a value set anywhere is seen by all readers; ClientRecognizeService reads IsXphy
 * on every call to choose its service, and AffineProcessor looks up template pages in tmplDto.
 */
using System;
using System.Collections.Generic;
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.CardRecognizer.Util;
using FENVIVIA.CardRecognizer.UI;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize
{
    public class GlobalParams
    {
        /// <summary>
        /// Button响应事件时设置为button命中的时间
        /// </summary>
        public static Int64 LastClickTime;
        /// <summary>
        /// 判断是否是客户端识别
        /// </summary>
        public static bool IsClientRecognize { set; get; }

        /// <summary>
        /// Read on each ClientRecognizeService call; true selects the Xphy exam service.
        /// </summary>
        public static bool IsXphy { set; get; }

        public static bool isProcessExamNo { set; get; }
        /// <summary>
        /// 判断是否需要反馈图片
        /// </summary>
        public static bool IsNotShowImg { set; get; }
        /// <summary>
        /// 判断图像信息
        /// </summary>
        public static bool Is200Dpi { set; get; }

        public static bool HasSelected { set; get; }

        /// <summary>
        /// AffineProcessor searches Pages here by page number without a null check, so it must be
        /// set before recognition results are processed.
        /// </summary>
        public static TmplDto tmplDto { set; get; }

        public static List<String> localBlankCards { set; get; }

        public static ExamPaper examPaper { set; get; }

        public static ServerProxy ServerProxy { set; get; }

        public static bool ClientPasswordIsOK { set; get; }

        public static bool StartGoOnZip { set; get; }

        public static bool IsScannerOpened { get; set; }

        public static AbnormalProcessForm AbnormalProcessForm { set; get; }
    }
}
