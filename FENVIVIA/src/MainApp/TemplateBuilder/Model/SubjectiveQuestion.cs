/*
 * Plain data holder for one subjective question's id, name and score, all kept as strings.
 */
namespace FENVIVIA.MainApp.TemplateBuilder.Model
{
    public class SubjectiveQuestion
    {
        public string QuestionId { get; set; }
        public string QuestionName { get; set; }
        public string Score { get; set; }
    }
}
