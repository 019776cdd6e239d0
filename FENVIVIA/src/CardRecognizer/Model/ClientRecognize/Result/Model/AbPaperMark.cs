/*
 * Result entry with status, code and message strings plus a list of string values.
 */
using System;
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    public class AbPaperMark
    {
        public String status { get; set; }
        public String code { get; set; }
        public String msg { get; set; }
        public List<String> value { get; set; }
    }
}
