/*
 * Shows one image file in a PictureBox, with an ImageAreaDrawArea overlay that holds the cut list
 * of DrawObjects, and sizes the panel to the image's aspect ratio. ReloadNewImage reads the file
 * into memory, rebuilds the child controls and picks the size. It also remembers the path and cut
 * list, which UpsideDownImage uses to rotate the file on disk and reload it in page mode.
 * GetPreferredSize is what a parent zoom panel calls to turn a proposed size into the final one.
 */
using FENVIVIA.TemplateBuilder.UI.Draw;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 图像显示区域
    /// </summary>
    public class ImageArea : Panel
    {
        public PictureBox picBox;
        public ImageAreaDrawArea DrawArea { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ImageArea()
        {
            picBox = new PictureBox();
            DrawArea = new ImageAreaDrawArea();
        }

        /// <summary>
        /// Both are set by ReloadNewImage, so UpsideDownImage must run only after a load.
        /// </summary>
        private string currentPath;
        private List<DrawObject> currentCutList;

        public void UpsideDownImage(int cardShowZoomHeight)
        {
            // All bytes are read first, so the file is closed before Save writes back to the same
            // path; RawFormat keeps the original encoding.
            Image sourceImage = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(currentPath)));
            var format = sourceImage.RawFormat;
            Image newImage = RotateRight(sourceImage);
            newImage.Save(currentPath, format);
            newImage.Dispose();
            this.ReloadNewImage(currentPath, currentCutList, cardShowZoomHeight, true);
        }

        /// <summary>
        /// 根据路径中的图像加载新的图像
        /// </summary>
        /// <param name="path">图像路径</param>
        public void ReloadNewImage(string loadPath, List<DrawObject> loadCutList, int cardShowZoomHeight, bool isPageNo = false)
        {
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            currentPath = loadPath;
            currentCutList = loadCutList == null ? new List<DrawObject>() : loadCutList;

            //图像
            Image show = Image.FromStream(new MemoryStream(File.ReadAllBytes(loadPath)));
            this.Controls.Clear();

            //图片控件
            this.picBox.Dock = DockStyle.Fill;
            this.picBox.Cursor = Cursors.Hand;
            this.picBox.SizeMode = isPageNo ? PictureBoxSizeMode.Zoom : PictureBoxSizeMode.StretchImage;
            this.picBox.Location = new Point(0, 0);
            this.Controls.Add(picBox);

            this.DrawArea.Dock = DockStyle.Fill;
            this.DrawArea.BackColor = Color.Transparent;
            this.DrawArea.ImageSize = show.Size;
            // A non-empty list is given to the draw area as the same instance, so edits there show
            // in the caller's list; otherwise the draw area gets a new list of its own.
            if (loadCutList != null && loadCutList.Count > 0)
            {
                this.DrawArea.GraphicsList.List = loadCutList;
                this.DrawArea.GraphicsList.OnCanvasResize();
            }
            else
            {
                this.DrawArea.GraphicsList.List = new List<DrawObject>();
                this.DrawArea.GraphicsList.OnCanvasResize();
            }
            this.Controls.Add(DrawArea);

            // Setting Parent moves the draw area from this panel into the picture box, so its
            // transparent background shows the image beneath it.
            this.DrawArea.Parent = picBox;

            //加载图像
            this.picBox.Image = show;

            if (!isPageNo)
            {
                this.Size = this.GetPreferredSize(this.Size);
            }
            else
            {
                Size _imgSize = picBox.Image.Size;
                // The width follows the aspect ratio at a fixed height, e.g. a 1000x1400 image at
                // height 700 gives 500x700.
                int _width = _imgSize.Width * cardShowZoomHeight / _imgSize.Height;
                this.Size = new Size(_width, cardShowZoomHeight);
            }
            this.Location = new Point(0, 0);
            this.Refresh();
        }

        /// <summary>
        /// 图片旋转180度
        /// </summary>
        /// <param name="originalImg">图像</param>
        /// <returns>旋转后的图像</returns>
        private Image RotateRight(Image originalImg)
        {
            // Rotates the given instance in place and returns it; null yields null.
            if (originalImg != null)
            {
                originalImg.RotateFlip(RotateFlipType.Rotate180FlipNone);
                return originalImg;
            }
            return null;
        }

        /// <summary>
        /// 重写Panel的GetPreferByProposedSize
        /// </summary>
        /// <param name="proposedSize"></param>
        /// <returns></returns>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // Requires a loaded image. A proposed width above the image width becomes the image
            // width, one below 500 becomes 500, and any other is kept; the height then follows the
            // aspect ratio. For a 1000x1400 image, 1200 gives 1000x1400, 300 gives 500x700 and 800
            // gives 800x1120.
            Size picSize = this.picBox.Image.Size;
            if (picSize.Width == 0)
            {
                return proposedSize;
            }

            int newWidth = 0;
            if (proposedSize.Width > picSize.Width)
            {
                newWidth = picSize.Width;
            }
            else if (proposedSize.Width < 500)
            {
                newWidth = 500;
            }
            else
            {
                newWidth = proposedSize.Width;
            }
            int newHeight = picSize.Height * newWidth / picSize.Width;
            return new Size(newWidth, newHeight);
        }
    }
}
