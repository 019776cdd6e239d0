using Newtonsoft.Json;

namespace FENVIVIA.Common.Model.Tmpl
{
    /// <summary>
    /// paper上的水印区域
    /// </summary>
    [System.Serializable]
    public class WatermarkModel : BaseModel
    {

    }
}
