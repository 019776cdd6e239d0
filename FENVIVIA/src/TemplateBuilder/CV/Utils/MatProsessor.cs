/*
 * Wraps the OpenCV steps used to find answer-sheet boxes. A bitmap is cropped to a Mat, inverted
 * and thresholded, and blurred. Contours are then turned into bounding rects, and morphological
 * gradients turn content into full-width or full-height bands. Each method writes into a new Mat
 * or list rather than its input, except that the ToMat result shares pixels with the Mat converted
 * from the bitmap. The rect-drawing debug overloads paint onto a blank white single-channel image,
 * and callers feed that returned image into later band finding.
 */
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System.Collections.Generic;
using System.Drawing;


namespace FENVIVIA.TemplateBuilder.CV.Utils
{
    //为什么方法都用mat来处理?
    //因为找到轮廓框的时候要用到binary ? 并且binary的mat进行去除阴影处理
    public class MatProsessor : IMatProsessor
    {
        public Mat ToMat(Bitmap bitmap, Rect rect)
        {
            OpenCvSharp.Mat bitMat = OpenCvSharp.Extensions.BitmapConverter.ToMat(bitmap);
            // The Mat(Mat, Rect) constructor gives a view into bitMat, so no pixels are copied;
            // rect must lie inside the bitmap or OpenCV throws.
            OpenCvSharp.Mat targetMat = new Mat(bitMat, rect);
            return targetMat;
        }

        public List<Rect> FindContours(Mat mat)
        {
            OpenCvSharp.Point[][] contours;
            OpenCvSharp.HierarchyIndex[] hierarchyIndices;
            List<Rect> rectList = new List<Rect>();
            // List mode returns every contour, nested ones included, with the hierarchy ignored;
            // each contour becomes its upright bounding rect, so an image with no foreground gives
            // an empty list.
            Cv2.FindContours(mat, out contours, out hierarchyIndices, RetrievalModes.List, ContourApproximationModes.ApproxSimple);
            if (contours.Length == 0)
                return rectList;
            foreach (var item in contours)
            {
                rectList.Add(Cv2.BoundingRect(item));
            }
            return rectList;
        }

        //实现阴影的去除
        public Mat TowValues(Mat sourceMat)
        {
            OpenCvSharp.Mat targetMat = new Mat();
            if (sourceMat.Channels() > 1)
            {
                OpenCvSharp.Mat grayWithSlineMat = new OpenCvSharp.Mat();
                // BGRA2GRAY expects four-channel input; after conversion the inversion makes dark
                // ink bright, and the threshold turns pixels above 50 (originally darker than 205)
                // into 255 and the rest into 0.
                OpenCvSharp.Cv2.CvtColor(sourceMat, grayWithSlineMat, OpenCvSharp.ColorConversionCodes.BGRA2GRAY);
                Cv2.BitwiseNot(grayWithSlineMat, grayWithSlineMat);

                Cv2.Threshold(grayWithSlineMat, targetMat, 50, 255, ThresholdTypes.Binary);
            }
            else
            {
                // Single-channel input is only inverted, not thresholded, so its gray levels pass
                // through reversed.
                Cv2.BitwiseNot(sourceMat, targetMat);
            }

            return targetMat;
        }

        /// <summary>
        /// 对mat进行中值滤波和均值滤波降噪
        /// </summary>
        /// <param name="mat"></param>
        /// <param name="denoisedLevel"></param>
        /// <returns></returns>
        public Mat DenoisedMat(Mat mat, int denoisedLevel)
        {
            OpenCvSharp.Mat targetMat = new Mat();
            // MedianBlur needs an odd kernel size above 1; the caller passes 4, giving a 3x3
            // median, and then a 5x5 box blur smooths that result in place.
            Cv2.MedianBlur(mat, targetMat, denoisedLevel - 1);
            Cv2.Blur(targetMat, targetMat, new OpenCvSharp.Size(5, 5));
            return targetMat;
        }


        /// <summary>
        /// 将原mat转换为横线的方格
        /// </summary>
        /// <param name="sourceMat"></param>
        /// <returns></returns>
        public Mat ToHorizontalMat(Mat sourceMat)
        {
            // The kernel is as wide as the image and 3 pixels tall, so dilation and erosion each
            // take the extreme over a whole row window; their difference is bright across the full
            // width wherever that window mixes light and dark pixels.
            Mat morphMat = Cv2.GetStructuringElement(MorphShapes.Rect, new OpenCvSharp.Size(sourceMat.Width, 3));
            OpenCvSharp.Mat towMat = new Mat();
            Cv2.MorphologyEx(sourceMat, towMat, MorphTypes.Gradient, morphMat);
            return towMat;
        }

        public Mat ToVerticalMat(Mat sourceMat)
        {
            // Same as ToHorizontalMat but with a kernel 3 wide and as tall as the image, giving
            // full-height column bands.
            Mat morphMat = Cv2.GetStructuringElement(MorphShapes.Rect, new OpenCvSharp.Size(3, sourceMat.Height));
            OpenCvSharp.Mat towMat = new Mat();
            Cv2.MorphologyEx(sourceMat, towMat, MorphTypes.Gradient, morphMat);
            return towMat;
        }

        /// <summary>
        /// Empty body; the arguments are accepted but the call does nothing.
        /// </summary>
        public void DebugShowMat(Mat mat, string matName, bool show = true)
        {
        }

        public Mat DebugShowMat(Mat towVluesMat, List<Rect> rectList, string matName, bool show = true)
        {
            // Scalar.Red has 0 as its first component, so on this one-channel white image every
            // outline is drawn black; matName and show are not read.
            var template = new Mat(towVluesMat.Rows, towVluesMat.Cols, MatType.CV_8UC1, Scalar.White);
            for (int i = 0; i < rectList.Count; i++)
            {
                template.Rectangle(rectList[i], Scalar.Red);
            }
            return template;
        }
        public void DebugShowMatAndSequence(Mat towVluesMat, List<Rect> rectList, string matName)
        {
            // Labels each rect 1-based at its top-left corner; the drawn image stays local and is
            // not returned.
            var template = new Mat(towVluesMat.Rows, towVluesMat.Cols, MatType.CV_8UC1, Scalar.White);

            for (int i = 0; i < rectList.Count; i++)
            {
                template.Rectangle(rectList[i], Scalar.Red);
                Cv2.PutText(template, (i + 1).ToString(), rectList[i].Location, HersheyFonts.HersheySimplex, 1, Scalar.All(0), 2, LineTypes.Link4);
            }
        }

        public Mat DebugShowMat(Mat towVluesMat, List<List<Rect>> rectLists, string matName, bool show = true)
        {
            // Flattens all row lists onto one image, with the same colours as the single-list
            // overload.
            var template = new Mat(towVluesMat.Rows, towVluesMat.Cols, MatType.CV_8UC1, Scalar.White);
            foreach (var rectItem in rectLists)
            {
                foreach (var rect in rectItem)
                {
                    template.Rectangle(rect, Scalar.Red);
                }
            }
            return template;


  
        }
    }
}
