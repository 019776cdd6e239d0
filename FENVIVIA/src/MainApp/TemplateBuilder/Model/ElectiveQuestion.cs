/*
 * Holds one elective question group: its group id, two type strings, and the big and unit question
 * lists that belong to it.
 */
using System.Collections.Generic;

namespace FENVIVIA.MainApp.TemplateBuilder.Model
{
    //选做题的题号（组）
    public class ElectiveQuestion
    {
        public string ElectiveGroupId { get; set; }
        public string ElectiveType { get; set; }
        public string ElectiveQuestionType { get;set;}
        public List<Question> BigQuestions { get; set; }
        public List<Question> UnitQuestions { get; set; }
    }
}
