/*
 * Holds one scanned card's record: two image paths, the recognition result as a JSON string, a
 * status and an abnormal type. Each query method parses recognizeResult again with
 * RecognizeResult.FromJson and walks its per-page entries, so the string must hold valid result
 * JSON before FindMinPageNo, IsAbsent or AffineAbnormal are called. IsSequence alone falls back to
 * true on any failure, and GetRealFrontPath and GetRealBackPath use it to decide whether the
 * stored paths are swapped.
 */
using Newtonsoft.Json;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service;
using System.Collections.Generic;
using System.Linq;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize
{
    public class RecognizeRecord
    {
        public string recognizeId { get; set; }
        public string frontPath { get; set; }
        public string backPath { get; set; }
        /// <summary>
        /// Every query method below reparses this string, so any change to it changes their
        /// answers.
        /// </summary>
        public string recognizeResult { get; set; }
        /// <summary>
        /// Only the seven-argument constructor sets this; the other constructors leave it null.
        /// </summary>
        public string oriRecognizeResult { get; set; }
        public RecognizeStatus recognizeStatus { get; set; }
        public AbnormalType abnormalType { get; set; }
        public string abnormalTrace { get; set; }
        public RecognizeRecord()
        {
        }

        public RecognizeRecord(string recognizeId, string frontPath, string backPath, string recognizeResult,
            RecognizeStatus recognizeStatus, AbnormalType abnormalType)
        {
            this.recognizeId = recognizeId;
            this.frontPath = frontPath;
            this.backPath = backPath;
            this.recognizeResult = recognizeResult;
            this.recognizeStatus = recognizeStatus;
            this.abnormalType = abnormalType;
        }

        //1.0.0.19版本包含原始识别结果
        public RecognizeRecord(string recognizeId, string frontPath, string backPath, string recognizeResult,
           RecognizeStatus recognizeStatus, AbnormalType abnormalType,string oriRecognizeResult)
        {
            this.recognizeId = recognizeId;
            this.frontPath = frontPath;
            this.backPath = backPath;
            this.recognizeResult = recognizeResult;
            this.recognizeStatus = recognizeStatus;
            this.abnormalType = abnormalType;
            this.oriRecognizeResult = oriRecognizeResult;
        }

        /// <summary>
        /// Takes the smallest paper_number.value over all page entries; Enumerable.Min throws when
        /// the result map is empty.
        /// </summary>
        public int FindMinPageNo()
        {
            RecognizeResult recResult = RecognizeResult.FromJson(recognizeResult);
            List<KeyValuePair<string, SingleRecognizeResult>> kvs = recResult.RecognizeResults.ToList();
            int minPageNo = kvs.Min(item => item.Value.paper_number.value);
            return minPageNo;
        }

        /**
         * 返回真实的正面路径
         */
        public string GetRealFrontPath()
        {
            // When the order is reversed the stored paths are swapped: a first page number of 1
            // makes IsSequence false, so backPath is returned as the front.
            return IsSequence() ? frontPath : backPath;
        }
        /**
         * 返回真实的反面路径
         */
        public string GetRealBackPath()
        {
            return IsSequence() ? backPath : frontPath;
        }
        /**
         * 是否是正序
         */
        public bool IsSequence()
        {
            // Only the first entry of the result map decides: page number 2 gives true, 3 gives
            // false. Any failure, such as bad JSON, an empty map or a null page number, is caught
            // and treated as true, which keeps the stored paths as they are.
            try
            {
                RecognizeResult recResult = RecognizeResult.FromJson(recognizeResult);
                List<KeyValuePair<string, SingleRecognizeResult>> kvs = recResult.RecognizeResults.ToList();
                //正序，前正，反奇 
                return kvs[0].Value.paper_number.value % 2 == 0;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// 是否涂了缺考-----------新增
        /// </summary>
        /// <returns></returns>
        public bool IsAbsent()
        {
            RecognizeResult recResult = RecognizeResult.FromJson(recognizeResult);

            // List.Find returns default(KeyValuePair) when no page matches, so comparing with that
            // default tells whether any page has its absent mark set to OPTION_SELECTED; pages
            // whose absent_mark is null are skipped.
            var results = recResult.RecognizeResults.ToList().Find(item =>
            {
                return item.Value.absent_mark != null && Constant.OPTION_SELECTED.Equals(item.Value.absent_mark.value);
            });
            return !results.Equals(default(KeyValuePair<string, SingleRecognizeResult>));
        }

        /**
        * 除了姓名框外如果有其它特征点识别异常则是异常卡
        */
        public bool AffineAbnormal()
        {
            RecognizeResult recResult = RecognizeResult.FromJson(recognizeResult);
            // Pages whose page-number code is S_1001 are skipped. A page whose affine_result value
            // contains none of the three location keywords makes the card abnormal unless every
            // module on it reports its empty code (S_8001, S_2001, S_3001, S_4001, S_5001,
            // S_6001); the first such page returns true.
            foreach (KeyValuePair<string, SingleRecognizeResult> keyValuePair in recResult.RecognizeResults)
            {
                if (!keyValuePair.Value.paper_number.code.Equals(Constant.S_1001))
                {
                    bool positioned = keyValuePair.Value.affine_result.value.Contains(Constant.AFFINE_RESULT_LOCATION)
                        || keyValuePair.Value.affine_result.value.Contains(Constant.AFFINE_RESULT_OBJ)
                        || keyValuePair.Value.affine_result.value.Contains(Constant.AFFINE_RESULT_OPT);
                    if (!positioned)//不包含上述关键词取出
                    {
                        bool nothingToRecognize = keyValuePair.Value.subject_mark.code.Equals(Constant.S_8001)
                            && keyValuePair.Value.exam_number.code.Equals(Constant.S_2001)
                            && keyValuePair.Value.objective_question.code.Equals(Constant.S_3001)
                            && keyValuePair.Value.elective_question.code.Equals(Constant.S_4001)
                            && keyValuePair.Value.absent_mark.code.Equals(Constant.S_5001)
                            && keyValuePair.Value.abpaper_mark.code.Equals(Constant.S_6001);
                        if (!nothingToRecognize)
                        {
                            return true;
                        }                        
                    }
                }
            }
            return false;
        }
    }
}
