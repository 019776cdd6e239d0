/*
 * Validates the question groups of an answer sheet and serializes them. Each check reports the
 * first problem as a formatted message and returns an empty string when everything passes.
 * Mark-area validation reads the areas held by TestletController.QsMarkAreasModel, so those must
 * be loaded before it runs.
 */
using Newtonsoft.Json;
using FENVIVIA.TemplateBuilder.CV.Utils;
using OpenCvSharp;
using System;
using System.Collections.Generic;

namespace FENVIVIA.MainApp.Testlet.Model
{
    public class TestletModel
    {
        public List<QuestionGroup> GroupList { get; set; }

        /// <summary>
        /// Passes only when every group has at least one drawn answer-card area; otherwise
        /// ERROR_MESSAGE_1 is formatted with the first failing group's id.
        /// </summary>
        public string IsValidated()
        {
            foreach (var q in this.GroupList)
            {
                if (q.AnswerCardInfos == null || q.AnswerCardInfos.Count == 0)
                {
                    return string.Format(Constent.ERROR_MESSAGE_1, q.QuestionGroupId);
                }
            }


            return string.Empty;
        }

        /// <summary>
        /// Two separate passes keep an order: the first makes sure every listed question has a mark
        /// area, so the second never gets null from GetQsMarkAreaByQsId before
        /// QsMarkAreaIsInGroupArea dereferences it.
        /// </summary>
        public string IsMarkAreaValidated() {
            foreach (var group in this.GroupList) {
                foreach (var qs in group.MarkPapersQuestionList) {
                    if (Controller.TestletController.QsMarkAreasModel.NonExistedQs(qs.testQuestionId))
                    {
                        return String.Format(Constent.ERROR_MESSAGE_7, group.QuestionGroupId, qs.questionName);
                    }

                    
                }

            }
            // Each question's mark area must lie within one of its own group's drawn areas; the
            // first that does not yields ERROR_MESSAGE_8 with the group id and question name.
            foreach (var group in this.GroupList)
            {
                foreach (var qs in group.MarkPapersQuestionList)
                {
                    QsMarkArea markArea = Controller.TestletController.QsMarkAreasModel.GetQsMarkAreaByQsId(qs.testQuestionId);
                    if (!this.QsMarkAreaIsInGroupArea(markArea, group.AnswerCardInfos))
                    {
                        return string.Format(Constent.ERROR_MESSAGE_8, group.QuestionGroupId, qs.questionName);
                    }
                }

            }
            return string.Empty;
        }


        /// <summary>
        /// Only group areas on the same answer-sheet page as the mark area are compared. Float
        /// coordinates are truncated to int for OpenCvSharp.Rect, so (10.9, 5.2) becomes (10, 5).
        /// Returns true on the first pair RectProsessor.RectInRect accepts, and false for an empty
        /// list or no match.
        /// </summary>
        private bool QsMarkAreaIsInGroupArea(QsMarkArea markArea, List<CoordObject> list)
        {
           
            RectProsessor prossor = new RectProsessor();
            foreach (var groupArea in list)
            {
                if (markArea.MarkArea.AnswerSheetPageOrder == groupArea.AnswerSheetPageOrder)
                {
                    if (prossor.RectInRect(new OpenCvSharp.Rect((int)markArea.MarkArea.X, (int)markArea.MarkArea.Y, (int)markArea.MarkArea.Width, (int)markArea.MarkArea.Height),
                        new OpenCvSharp.Rect((int)groupArea.Rectangle.X, (int)groupArea.Rectangle.Y, (int)groupArea.Rectangle.Width, (int)groupArea.Rectangle.Height)))
                    {
                        return true;
                    }
                }

            }
            return false;
        }

        public string ToJson()
        {


            return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None,
                   new JsonSerializerSettings
                   {
                       NullValueHandling = NullValueHandling.Ignore
                   });
        }

        /// <summary>
        /// Sorts the values and walks upward from the smallest, so the set passes only if it is a
        /// run of consecutive integers: {5,3,4} passes, while {3,5} fails when 4 is compared with
        /// 5.
        /// </summary>
        private bool IsNumSeries(HashSet<int> intSet)
        {
            int[] intArray = new int[intSet.Count];
            intSet.CopyTo(intArray);
            Array.Sort(intArray);
            int j = 0;
            for (int i = intArray[0]; i < intArray[0] + intArray.Length; i++)
            {
                if (i != intArray[j])
                {
                    return false;
                }
                j++;
            }
            return true;
        }
    }
}
