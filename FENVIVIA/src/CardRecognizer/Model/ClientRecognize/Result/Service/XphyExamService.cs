/*
 * Same chain and resume logic as the standard service, with ExamSubjectiveProcessor added after
 * the elective step as a ninth link. Because the elective step is no longer last, a card whose
 * elective groups pass goes on to subjective processing. A record flagged
 * ElectiveQuestionUnrecognized resumes at the subjective step after manual handling, instead of
 * being finished as it stands. Each service instance owns its own processors and links.
 */
using System;
using System.Collections.Generic;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
    public class XphyExamService : IClientRecognizeService
    {
        /// <summary>
        /// Maps each concrete processor type to its single instance in this chain; Process throws
        /// KeyNotFoundException for a type that is not registered.
        /// </summary>
        Dictionary<Type, IProcessor> processorTypeDic = new Dictionary<Type, IProcessor>();

        public XphyExamService()
        {
            IProcessor examPagetProcessor = new ExamPageProcessor();
            IProcessor affineProcessor = new AffineProcessor();
            IProcessor examSubjectProcessor = new ExamSubjectProcessor();
            IProcessor examNumberProcessor = new ExamNumberProcessor();
            IProcessor examAbsentProcessor = new ExamAbsentProcessor();
            IProcessor examAbProcessor = new ExamAbProcessor();
            IProcessor examObjectiveProcessor = new ExamObjectiveProcessor();
            IProcessor examElectiveProcessor = new ExamElectiveProcessor();
            IProcessor examSubjectiveProcessor = new ExamSubjectiveProcessor();

            processorTypeDic.Add(examPagetProcessor.GetType(), examPagetProcessor);
            processorTypeDic.Add(affineProcessor.GetType(), affineProcessor);
            processorTypeDic.Add(examSubjectProcessor.GetType(), examSubjectProcessor);
            processorTypeDic.Add(examNumberProcessor.GetType(), examNumberProcessor);
            processorTypeDic.Add(examAbsentProcessor.GetType(), examAbsentProcessor);
            processorTypeDic.Add(examAbProcessor.GetType(), examAbProcessor);
            processorTypeDic.Add(examObjectiveProcessor.GetType(), examObjectiveProcessor);
            processorTypeDic.Add(examElectiveProcessor.GetType(), examElectiveProcessor);
            processorTypeDic.Add(examSubjectiveProcessor.GetType(), examSubjectiveProcessor);

            examPagetProcessor.SetNextProcessor(affineProcessor);

            affineProcessor.SetNextProcessor(examSubjectProcessor);
            examSubjectProcessor.SetNextProcessor(examNumberProcessor);
            examNumberProcessor.SetNextProcessor(examAbsentProcessor);
            examAbsentProcessor.SetNextProcessor(examAbProcessor);
            examAbProcessor.SetNextProcessor(examObjectiveProcessor);
            examObjectiveProcessor.SetNextProcessor(examElectiveProcessor);

            // Links the extra subjective step after the elective one; this constructor gives
            // ExamSubjectiveProcessor no successor.
            examElectiveProcessor.SetNextProcessor(examSubjectiveProcessor);
        }

        public RecognizeRecord Process(string aCardPath, string bCardPath, RecognizeResult recognizeResult, Type startProcessorType, bool isAbnormal)
        {
            IProcessor processor = processorTypeDic[startProcessorType];
            return processor.ProcessResult(aCardPath, bCardPath, recognizeResult, isAbnormal);
        }

        /// <summary>
        /// Same mapping as the standard service plus one case: elective failures resume at
        /// ExamSubjectiveProcessor. Any abnormal type without a case finishes the record unchanged.
        /// </summary>
        public RecognizeRecord ProcessAbnormalResult(RecognizeRecord record)
        {
            Type processorType = null;
            switch (record.abnormalType)
            {
                case AbnormalType.AffineUnrecognized: //仿射识别失败
                    processorType = typeof(AffineProcessor);
                    break;
                case AbnormalType.ExamSubjectUnrecognized:
                    processorType = typeof(ExamNumberProcessor);
                    break;
                case AbnormalType.ExamNoUnrecognized:
                    processorType = typeof(ExamAbsentProcessor);
                    break;
                case AbnormalType.AbsentUnrecognized:
                    // The record of an absent student ends here with no further steps.
                    processorType = record.IsAbsent() ? null : typeof(ExamAbProcessor);
                    break;
                case AbnormalType.ABPaperUnrecognized:
                    processorType = typeof(ExamObjectiveProcessor);
                    break;
                case AbnormalType.ObjectiveQuestionUnrecognized:
                    processorType = typeof(ExamElectiveProcessor);
                    break;
                // The standard service has no such case; there this type finishes the record
                // directly.
                case AbnormalType.ElectiveQuestionUnrecognized:
                    processorType = typeof(ExamSubjectiveProcessor);
                    break;
            }
            if (processorType == null) //无异常
            {
                return new RecognizeRecord(
                    record.frontPath,
                    record.frontPath,
                    record.backPath,
                    record.recognizeResult,
                    RecognizeStatus.RecognizedAfterHandle,
                    AbnormalType.None
                );
            }
            // Re-runs with isAbnormal set to true, so a success at the end of the chain is
            // reported as RecognizedAfterHandle; the stored JSON must have the form FromJson
            // expects.
            return Process(
                record.frontPath,
                record.backPath,
                RecognizeResult.FromJson(record.recognizeResult),
                processorType,
                true

            );
        }
    }
}
