/*
 * Holds an integer rectangle from recognition results and SubjectMark, the exam-subject entry
 * whose code ExamSubjectProcessor checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    public class CusRect
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>
        /// Copies each int into the float rectangle, e.g. 10, 100, 300, 50 becomes RectangleF(10,
        /// 100, 300, 50).
        /// </summary>
        public RectangleF ToRect()
        {
            return new RectangleF(X, Y, Width, Height);
        }
    }

    public class SubjectMark
    {
        public String status { get; set; }
        public String code { get; set; }
        public String msg { get; set; }
        public List<String> value { get; set; }
    }
}
