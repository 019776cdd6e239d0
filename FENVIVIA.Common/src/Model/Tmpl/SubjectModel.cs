using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// paper上的考号
    /// </summary>
    [System.Serializable]
    public class SubjectModel : BaseModel
    {
    }
}
