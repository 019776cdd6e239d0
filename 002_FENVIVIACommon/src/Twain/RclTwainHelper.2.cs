using System.Drawing;
using System.IO;
using NTwain;

namespace FENVIVIA.Common.Twain
{
    public partial class RclTwainHelper
    {
        private void On_Twain_DataTransferred(object sender, DataTransferredEventArgs e)
        {
            LogDebug("Twain DataTransferred");
            // happens after user has pressed "scan" and scanner has returned.
            Image img = null;
            if (e.NativeData != System.IntPtr.Zero)
            {
                Stream stream = e.GetNativeImageStream();
                if (null != stream)
                {
                    img = Image.FromStream(stream);
                }
            }
            else if (!string.IsNullOrEmpty(e.FileDataPath))
            {
                img = new Bitmap(e.FileDataPath);
            }

            if (img != null)
            {
                // The handler saves the page itself, so it gets the image, not a file path.
                if (PageDone != null)
                {
                    PageDone(null, img);
                }
                img.Dispose();
            }
        }
    }
}
