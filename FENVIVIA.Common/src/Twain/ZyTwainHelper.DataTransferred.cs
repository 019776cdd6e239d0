using NTwain;

namespace FENVIVIA.Common.Twain
{
    public partial class ZyTwainHelper
    {
        private void On_Twain_DataTransferred(object sender, DataTransferredEventArgs e)
        {
            LogDebug("Twain DataTransferred");
            // happens after user has pressed "scan" and scanner has returned.
            TwainPage.HandOn(e, PageDone);
        }
    }
}
