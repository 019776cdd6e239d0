/*
 * Reorders a string dictionary in place by ascending trimmed key, rebuilding it from a sorted
 * copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace FENVIVIA.Common.Util {
    public class Util {

        public void SortDictonaryByKeyAsc(Dictionary<string, string> dic) {
            // Keys are compared after trimming surrounding whitespace.
            var sorted = dic.OrderBy(objDic => {
                return objDic.Key.Trim();
            }).ToList();
            // ToList already copied the pairs, so clearing cannot lose them; keys are re-added
            // untrimmed.
            dic.Clear();
            foreach (var objDic in sorted) dic.Add(objDic.Key, objDic.Value);
        }

    }
}
