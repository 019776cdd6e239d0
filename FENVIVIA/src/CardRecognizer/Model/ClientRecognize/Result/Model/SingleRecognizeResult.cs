/*
 * One page's recognition output, holding one object per recognition module, with Newtonsoft.Json
 * conversion in both directions.
 */
using Newtonsoft.Json;

namespace FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model
{
    public class SingleRecognizeResult
    {
        public PaperNumber paper_number { get; set; }
        public AffineResult affine_result { get; set; }
        public SubjectMark subject_mark { get; set; }
        public ExamNumber exam_number { get; set; }
        public ObjectiveQuestion objective_question { get; set; }
        public RecElectiveQuestion elective_question { get; set; }
        public AbsentMark absent_mark { get; set; }
        public AbPaperMark abpaper_mark { get; set; }
        public FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model.SubjectiveQuestion subjective_question_score { get; set; }

        public static SingleRecognizeResult FromJson(string jsonString)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<SingleRecognizeResult>(jsonString);
        }

        public string ToJson()
        {
            // Writes compact JSON and leaves out null properties, so a module set to null, such as
            // a cleared paper_number, is dropped from the output instead of being written as null.
            return Newtonsoft.Json.JsonConvert.SerializeObject(this,Formatting.None,new JsonSerializerSettings(){NullValueHandling = NullValueHandling.Ignore});
        }
    }
}
