/*
 * Defines the states a recognized sheet moves through and the kinds of recognition failure, with
 * display text for each kind in a Description attribute.
 */
using System.ComponentModel;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize
{
    public enum RecognizeStatus
    {
        Created,
        Abnormal,
        Recognized,
        RecognizedAfterHandle,
        // What the processors return for a sheet that passed after a fix: the same state as RecognizedAfterHandle.
        Corrected = RecognizedAfterHandle,
        AdvanceData,
        Processed,
    }

    public enum AbnormalType
    {
        [Description("不异常")]
        None = 101,
        [Description("啥也没识别出来")]
        NothingRecognized = 102,
        /// <summary>
        /// PageNoUnrecognized restarts numbering at 0, so the per-field kinds run from 0 up to
        /// NoneAbnormal at 9, apart from None at 101 and NothingRecognized at 102.
        /// </summary>
        [Description("页号异常")]
        PageNoUnrecognized = 0,
        [Description("纠偏异常")]
        AffineUnrecognized,
        [Description("学科异常")]
        ExamSubjectUnrecognized,
        [Description("考号异常")]
        ExamNoUnrecognized,
        [Description("缺考异常")]
        AbsentUnrecognized,
        [Description("AB卷异常")]
        ABPaperUnrecognized,
        [Description("客观异常")]
        ObjectiveQuestionUnrecognized,
        [Description("选考异常")]
        ElectiveQuestionUnrecognized,
        [Description("主观异常")]
        SubjectiveScoreUnrecognized,
        [Description("无异常")]
        NoneAbnormal,

    }
}
