using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// paper上的条形码
    /// </summary>
    [System.Serializable]
    public class BarcodeModel : BaseModel
    {
    }
}
