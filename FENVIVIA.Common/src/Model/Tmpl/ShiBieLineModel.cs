using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// paper上的定位线
    /// </summary>
    [System.Serializable]
    public class ShiBieLineModel : BaseModel
    {
    }
}
