/*
 * The two paper variants, A and B, with NONE as 0.
 */
namespace FENVIVIA.CardRecognizer.Model
{
    public enum AbPaperType
    {
        NONE = 0,
        A,
        B
    }
}
