namespace FENVIVIA.Common.Model
{
    /// <summary>
    /// 活动参数信息
    /// </summary>
    public class InputParamInfo
    {
    }
}
