/*
 * Lazily created singleton and the single entry point for handling client-side recognition
 * results. It owns two IClientRecognizeService implementations, a normal one and an Xphy one,
 * built once, and forwards each call to one of them according to GlobalParams.IsXphy read at that
 * moment.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using System;


namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
    public class ClientRecognizeService : IClientRecognizeService
    {
        private static ClientRecognizeService instance;
        public static ClientRecognizeService Instance
        {
            get
            {
                // Built on first access; the private constructor creates both services once for
                // the life of the process.
                if (instance == null)
                {
                    instance = new ClientRecognizeService();
                }
                return instance;
            }
        }

        private ClientRecognizeService()
        {
            normalExamService = new NormalExamService();
            xphyExamService = new XphyExamService();
        }

        private IClientRecognizeService normalExamService;
        private IClientRecognizeService xphyExamService;

        /// <summary>
        /// The flag is read per call, so changing it switches the service for the next record; all
        /// arguments pass through unchanged.
        /// </summary>
        public RecognizeRecord Process(string aCardPath, string bCardPath,RecognizeResult recognizeResult, Type startProcessorType,bool isAbnormal)
        {
            if (false == GlobalParams.IsXphy)
            {
                return normalExamService.Process(aCardPath, bCardPath, recognizeResult, startProcessorType,isAbnormal);
            }
            else
            {
                return xphyExamService.Process(aCardPath, bCardPath, recognizeResult, startProcessorType, isAbnormal);
            }
        }
        
        /**
      * 对【识别结果中缺失必要信息的数据】处理，作为异常数据处理，处理过程为：
      * 1）试图【识别图片】以识别缺失的所有必要信息
      * 2）如果无需参考ui的信息，则直接处理数据（如保存数据至数据库）
      * */
        public RecognizeRecord ProcessAbnormalResult(RecognizeRecord record)
        {
            // Same switch as Process: a record goes to whichever service matches the flag now, not
            // when it was first processed.
            if (false == GlobalParams.IsXphy)
            {
                return normalExamService.ProcessAbnormalResult(record);
            }
            else
            {
                return xphyExamService.ProcessAbnormalResult(record);
            }
        }
    }
}
