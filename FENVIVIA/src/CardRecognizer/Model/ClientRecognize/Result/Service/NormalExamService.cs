/*
 * Builds and runs the standard eight-step chain that turns a recognition result into a
 * RecognizeRecord. The constructor creates one instance of each processor, registers each under
 * its runtime type, and links them in a fixed order: page, affine, subject, exam number, absent,
 * AB paper, objective, elective. Process enters the chain at any registered type.
 * ProcessAbnormalResult uses this to resume a flagged record after manual handling.
 */
using System;
using System.Collections.Generic;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service
{
    public class NormalExamService : IClientRecognizeService
    {
        /// <summary>
        /// Maps each processor's concrete type to the single instance used in this service's chain.
        /// Process looks up starting points here, so an unregistered type throws
        /// KeyNotFoundException.
        /// </summary>
        Dictionary<Type, IProcessor> processorTypeDic = new Dictionary<Type, IProcessor>();

        public NormalExamService()
        {
            IProcessor examPagetProcessor = new ExamPageProcessor();
            IProcessor affineProcessor = new AffineProcessor();
            IProcessor examSubjectProcessor = new ExamSubjectProcessor();
            IProcessor examNumberProcessor = new ExamNumberProcessor();
            IProcessor examAbsentProcessor = new ExamAbsentProcessor();
            IProcessor examAbProcessor = new ExamAbProcessor();
            IProcessor examObjectiveProcessor = new ExamObjectiveProcessor();
            IProcessor examElectiveProcessor = new ExamElectiveProcessor();


            processorTypeDic.Add(examPagetProcessor.GetType(), examPagetProcessor);
            processorTypeDic.Add(affineProcessor.GetType(), affineProcessor);
            processorTypeDic.Add(examSubjectProcessor.GetType(), examSubjectProcessor);
            processorTypeDic.Add(examNumberProcessor.GetType(), examNumberProcessor);
            processorTypeDic.Add(examAbsentProcessor.GetType(), examAbsentProcessor);
            processorTypeDic.Add(examAbProcessor.GetType(), examAbProcessor);
            processorTypeDic.Add(examObjectiveProcessor.GetType(), examObjectiveProcessor);
            processorTypeDic.Add(examElectiveProcessor.GetType(), examElectiveProcessor);


            examPagetProcessor.SetNextProcessor(affineProcessor);

            affineProcessor.SetNextProcessor(examSubjectProcessor);
            examSubjectProcessor.SetNextProcessor(examNumberProcessor);
            examNumberProcessor.SetNextProcessor(examAbsentProcessor);
            examAbsentProcessor.SetNextProcessor(examAbProcessor);
            examAbProcessor.SetNextProcessor(examObjectiveProcessor);
            // The elective processor gets no successor, so it ends the chain and builds the final
            // record itself.
            examObjectiveProcessor.SetNextProcessor(examElectiveProcessor);

        }

        public RecognizeRecord Process(string aCardPath, string bCardPath, RecognizeResult recognizeResult, Type startProcessorType, bool isAbnormal)
        {
            IProcessor processor = processorTypeDic[startProcessorType];
            return processor.ProcessResult(aCardPath, bCardPath, recognizeResult, isAbnormal);
        }

        /// <summary>
        /// Picks the processor where the chain resumes for a handled record. An affine failure
        /// reruns AffineProcessor itself. Each other case starts at the step placed after the one
        /// its type names, so ExamSubjectUnrecognized resumes at ExamNumberProcessor.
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
                    // The record of an absent student gets no further steps and is finished
                    // directly.
                    processorType = record.IsAbsent() ? null : typeof(ExamAbProcessor);
                    break;
                case AbnormalType.ABPaperUnrecognized:
                    processorType = typeof(ExamObjectiveProcessor);
                    break;
                case AbnormalType.ObjectiveQuestionUnrecognized:
                    processorType = typeof(ExamElectiveProcessor);
                    break;
            }
            // This branch is also reached for any type without a case, including
            // ElectiveQuestionUnrecognized here: the stored result is kept unchanged and marked
            // RecognizedAfterHandle.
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
            // Runs with isAbnormal set to true, so a success at the end of the chain is reported
            // as RecognizedAfterHandle. The stored result is parsed with FromJson and must have
            // the object form it expects.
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
