namespace FENVIVIA.TemplateBuilder.Model
{
    /// <summary>
    /// 客观题选项的识别方式; passed as the denoise level of KeGuanTiTmpl's non-interactive
    /// constructor, so Rectangle (0) means no denoising, as in the dialog constructor.
    /// </summary>
    public enum OptionIdentType
    {
        Rectangle
    }
}
