/*
 * Card display modes, numbered from None at 0 to Affine at 3.
 */
namespace FENVIVIA.CardRecognizer.UI.CardShowControl
{
    public enum CardShowState
    {
        None = 0,
        Single,
        Double,
        Affine
    }
}
