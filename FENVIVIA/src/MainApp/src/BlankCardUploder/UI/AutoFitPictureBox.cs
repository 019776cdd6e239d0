using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.MainApp.src.BlankCardUploder.UI
{
    /// <summary>
    /// To fit Image to PictureBox size, using total available width
    /// </summary>
    public class AutoFitPictureBox : PictureBox
    {
        public Size ImageSize { get; set; }

        public AutoFitPictureBox()
            : base()
        {
        }

        /// <summary>
        /// prefer PictureBox size to be same as Image size, if Image is too small, then PictureBox will expand, and keep aspect ratio
        /// </summary>
        /// <param name="proposedSize"></param>
        /// <returns></returns>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // With no image size set, the proposed size is used as is; this also avoids dividing
            // by zero below.
            if (ImageSize.Width == 0)
            {
                return proposedSize;
            }

            int newWidth;

            // Width is capped at the image width, and below 500 it is raised to 500 even if wider
            // than the image is not allowed by the first branch.
            if (proposedSize.Width > ImageSize.Width)
            {
                // if newWidth larger than image size, then take imageSize.Width
                newWidth = ImageSize.Width;
            }
            else if (proposedSize.Width < 500)
            {
                // not allow to have smaller width
                newWidth = 500;
            }
            else
            {
                newWidth = proposedSize.Width;
            }

            // Example: a 1000x1400 image at width 500 gives height 700; integer division drops any
            // remainder.
            int newHeight = ImageSize.Height*newWidth/ImageSize.Width; // keep heightWidthRatio
            return new Size(newWidth, newHeight);
        }
    }
}
