/*
 * One link in an IProcessor chain that turns a RecognizeResult into a RecognizeRecord. It scans
 * the affine result of every page, and unless a page fails the template check it passes the same
 * arguments to the next processor or, as the last link, builds a Processed or AdvanceData record.
 * Otherwise it ends the chain with an Abnormal record of type AffineUnrecognized. The chain order
 * comes from SetNextProcessor calls, and GlobalParams.tmplDto must be set before it runs.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.CardRecognizer.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
    internal class AffineProcessor : IProcessor
    {
        private IProcessor nextProcessor;

        public RecognizeRecord ProcessResult(string aCardPath, string bCardPath,
            RecognizeResult recognizeResult, bool isAbnormal)
        {
            bool needProcess = true;

            foreach (KeyValuePair<String, SingleRecognizeResult> item in recognizeResult.RecognizeResults)
            {
                // Pages whose paper_number code is S_1001 are skipped; paper_number and its code
                // must be non-null here.
                if (item.Value.paper_number.code.Equals(Constant.S_1001))
                {
                    continue;
                }
                // The affine code may be null, so it is checked before Equals; S_9999 skips the
                // page.
                if ((null != item.Value.affine_result.code) && item.Value.affine_result.code.Equals(Constant.S_9999))
                {
                    continue;
                }

                // The value list must be non-null; it is searched for any of three markers.
                bool positioned = item.Value.affine_result.value.Contains(Constant.AFFINE_RESULT_LOCATION) //定位失败
                    || item.Value.affine_result.value.Contains(Constant.AFFINE_RESULT_OBJ)
                    || item.Value.affine_result.value.Contains(Constant.AFFINE_RESULT_OPT);
                // A page that reports no positioning and whose template page has FuZhuDingWei
                // entries ends the chain as Abnormal/AffineUnrecognized. The loop does not break,
                // and later pages cannot undo this.
                if (!positioned)
                {
                    // Matches the template page whose pageNo equals this page's paper_number
                    // value; no match leaves needProcess unchanged.
                    var t = GlobalParams.tmplDto.Pages.Find(pageItem => pageItem.pageNo == item.Value.paper_number.value);
                    if (t != null && t.FuZhuDingWei != null && t.FuZhuDingWei.Count != 0)
                    {
                        needProcess = false;
                    }
                }
            }
            if (needProcess)
            {
                if (null != GetNextProcessor())
                {
                    return nextProcessor.ProcessResult(aCardPath, bCardPath, recognizeResult, isAbnormal);
                }
                else
                {
                    // isAbnormal picks AdvanceData instead of Processed for the final record.
                    return new RecognizeRecord(aCardPath, aCardPath, bCardPath,
                        recognizeResult.ToJson(), isAbnormal ? RecognizeStatus.AdvanceData : RecognizeStatus.Processed,
                       AbnormalType.None);
                }
            }
            else
            {
                return new RecognizeRecord(aCardPath, aCardPath, bCardPath, recognizeResult.ToJson(),
                    RecognizeStatus.Abnormal, AbnormalType.AffineUnrecognized);
            }
        }
        /// <summary>
        /// A null next processor makes this link the last one.
        /// </summary>
        public void SetNextProcessor(IProcessor processor)
        {
            this.nextProcessor = processor;
        }
        public IProcessor GetNextProcessor()
        {
            return this.nextProcessor;
        }
    }
}
