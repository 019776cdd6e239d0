using System;
using System.Drawing;
using System.IO;
using NTwain;

namespace FENVIVIA.Common.Twain
{
    /// <summary>
    /// The page a scanner returned, as RclTwainHelper and ZyTwainHelper hand it on.
    /// </summary>
    internal static class TwainPage
    {
        /// <summary>
        /// Makes the image from the transfer's native data or its file and hands it to pageDone, which
        /// saves the page itself; the image is disposed when pageDone returns.
        /// </summary>
        internal static void HandOn(DataTransferredEventArgs e, EventHandler<Image> pageDone)
        {
            Image img = null;
            if (e.NativeData != IntPtr.Zero)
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
                if (pageDone != null)
                {
                    pageDone(null, img);
                }
                img.Dispose();
            }
        }
    }
}
