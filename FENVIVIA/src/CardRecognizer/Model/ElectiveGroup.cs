/*
 * Describes an elective question group with its unit and big questions, and turns its type text
 * into the number of questions to choose.
 */
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.Model
{
    public class ElectiveGroup
    {
        public string electiveGroupId { get; set; }
        public string electiveQuestionType { get; set; }
        public List<Question> unitQuestions { get; set; }
        public List<Question> bigQuestions { get; set; }

        /// <summary>
        /// 选选题中的小组    “electiveQuestionType": "ONE"  1.0.0.18
        /// </summary>
        /// <returns></returns>
        public int GetNeedSelectCount()
        {
            //常量
            switch (this.electiveQuestionType)
            {
                // Maps ONE to FIVE onto 1 to 5; any other text, including null or lower case,
                // gives 0.
                case "ONE":
                    return 1;
                case "TWO":
                    return 2;
                case "THREE":
                    return 3;
                case "FOUR":
                    return 4;
                case "FIVE":
                    return 5;
                default:
                    return 0;
            }
        }
    }
}
