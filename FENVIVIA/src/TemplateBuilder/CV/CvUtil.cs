/*
 * Locates printed marks and option boxes in scanned sheet images with OpenCvSharp and returns
 * their rectangles in the bitmap's pixel coordinates. Most public methods share one pipeline. They
 * convert the Bitmap to a Mat, crop the requested region and make ink white on black (grayscale,
 * invert, threshold at 50). They then denoise, sometimes smear marks with a morphological
 * gradient, and extract contours. Finally they filter, group and merge the bounding boxes and
 * shift them back by the crop offset. FindKeGuanTiDaAn reads and writes the static
 * stadenosieLevel, so the denoise level that last succeeded is tried first by the next call from
 * any caller. ZCorrection straightens an image file and writes a copy beside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using OpenCvSharp;
using OpenCvSharp.Extensions;
namespace FENVIVIA.TemplateBuilder.CV
{
    /// <summary>
    /// Holds only static members; the two public fields are the only state kept between calls.
    /// </summary>
    public class CvUtil
    {
        /// <summary>
        /// The denoise level FindKeGuanTiDaAn tries first. After an accepted result it is
        /// overwritten with (start + step) % 4 for the level that produced it, so it carries over
        /// to later calls. Level n &gt; 0 means a median blur of size 2n−1; level 0 means no blur.
        /// </summary>
        public static int stadenosieLevel = 0;
        /// <summary>
        /// Size tolerance for treating rectangles as the same shape: a height or width matches when
        /// its difference from the row's first rect, divided by its own size, is at most 0.15.
        /// Example: first height 20 against 17 gives 3/17 ≈ 0.18 and fails.
        /// </summary>
        public static double neatRatio = 0.15;
        /// <summary>
        /// 相似度判断
        /// </summary>
        /// <param name="image">判断的图像</param>
        /// <param name="featureRect">用于判断的特征</param>
        /// <param name="borderRect">范围小框</param>
        /// <param name="bigRate">范围大框是范围小框的放大多少</param>
        /// <returns></returns>
        public static bool SimilarCheck(System.Drawing.Bitmap image, Rect featureRect, Rect borderRect, int bigRate)
        {
            // Returns true only when exactly one blob in the enlarged search area has a plausible
            // size and matches the featureRect patch; zero or several matches both give false.
            Mat srcMat = BitmapConverter.ToMat(image);//原始图像
            Mat smallMat = new Mat();
            // A featureRect that cannot be cropped from the image makes the Mat constructor throw,
            // which is turned into false here.
            try
            {
                smallMat = new Mat(srcMat, featureRect);
            }
            catch
            {
                return false;
            }
            // Grows borderRect by bigRate pixels on every side and clamps it to the image.
            // Example: borderRect (5,10,40,30), bigRate 20, image 100×100 gives x 0, y 0, right
            // 65, bottom 60, so the search rect is (0,0,65,60).
            int x = borderRect.X - bigRate < 0 ? 0 : borderRect.X - bigRate;
            int y = borderRect.Y - bigRate < 0 ? 0 : borderRect.Y - bigRate;
            int right = borderRect.X + borderRect.Width + bigRate > image.Width ? image.Width : borderRect.X + borderRect.Width + bigRate;
            int bottom = borderRect.Y + borderRect.Height + bigRate > image.Height ? image.Height : borderRect.Y + borderRect.Height + bigRate;
            int width = right - x;
            int height = bottom - y;
            Rect rect = new Rect(x, y, width, height);
            Mat cutMat = new Mat(srcMat, rect);
            // Multi-channel crops are reduced to gray and binarized at 50, so dark ink becomes 0
            // and paper 255; the binarized result replaces cutMat for the contour search.
            if (cutMat.Channels() > 1)
            {
                Mat gray = new Mat();
                Cv2.CvtColor(cutMat, gray, ColorConversionCodes.BGRA2GRAY, 0);
                Cv2.Threshold(gray, cutMat, 50, 255, ThresholdTypes.Binary);
            }

            if (smallMat.Channels() > 1)
            {
                Mat gray = new Mat();
                Cv2.CvtColor(smallMat, gray, ColorConversionCodes.BGRA2GRAY, 0);
                Cv2.Threshold(gray, smallMat, 50, 255, ThresholdTypes.Binary);
            }
            // A 5×5 median removes speckle from both binarized images before contours are taken.
            Cv2.MedianBlur(smallMat, smallMat, 5);
            Cv2.MedianBlur(cutMat, cutMat, 5);
            OpenCvSharp.Point[][] contours;
            HierarchyIndex[] hierarchyIndexes;
            // CComp returns outer boundaries and their holes on two levels. Only cutMat, the
            // search area, is scanned; smallMat serves as the size reference below.
            Cv2.FindContours(cutMat, out contours, out hierarchyIndexes, mode: RetrievalModes.CComp, method: ContourApproximationModes.ApproxSimple);
            // No contours only logs a message: rectList stays empty and the method ends with
            // false.
            if (contours.Length == 0)
            {
                Console.WriteLine("没有轮廓1");
            }
            // A box is kept when both sides are at least 10 px and each side is 0.4 to 2 times the
            // feature's matching side. It must also be more than 10 px narrower and more than 10
            // px shorter than the search area, which drops the contour tracing the whole crop.
            // Example: a 30×30 feature accepts widths 12–60, and a 40×25 box passes in a 65×60
            // area.
            List<Rect> rectList = new List<Rect>();
            foreach (var item in contours)
            {
                Rect r = Cv2.BoundingRect(item);
                if (r.Width < 10 || r.Height < 10) { continue; }
                if ((double)r.Width / (double)smallMat.Width < 0.4) { continue; }
                if ((double)r.Height / smallMat.Height < 0.4) { continue; }
                if ((double)r.Width / (double)smallMat.Width > 2) { continue; }
                if ((double)r.Height / smallMat.Height > 2) { continue; }
                int xDis = Math.Abs(cutMat.Width - r.Width);
                int yDis = Math.Abs(cutMat.Height - r.Height);
                if (xDis > 10 && yDis > 10)
                {
                    rectList.Add(r);
                }
            }
            DebugShowMat(cutMat, rectList, "找到的轮廓");
            // The earlier Mats were binarized and blurred, so the search area and the feature are
            // cropped again from a fresh conversion of the image; template matching below compares
            // these unthresholded pixels.
            srcMat = BitmapConverter.ToMat(image);//原始
            cutMat = new Mat(srcMat, rect);
            smallMat = new Mat(srcMat, featureRect);

            List<double> smalllist = new List<double>();
            // A candidate counts as a match when normalized correlation of the feature inside it
            // reaches 0.7, or failing that when MatchAreaAndPixelRatio accepts the pair.
            // MatchTemplate throws when the feature is larger than the candidate crop, and such
            // candidates are dropped by the empty catch.
            for (int i = 0; i < rectList.Count; i++)
            {
                Mat cutMat1 = new Mat(cutMat, rectList[i]);
                try
                {
                    Mat _Resultsrc = new Mat();
                    double maxVal = 0.0, minVal = 0.0;
                    OpenCvSharp.Point maxLoc = new OpenCvSharp.Point();
                    OpenCvSharp.Point minLoc = new OpenCvSharp.Point();
                    Cv2.MatchTemplate(cutMat1, smallMat, _Resultsrc, TemplateMatchModes.CCoeffNormed);
                    Cv2.MinMaxLoc(_Resultsrc, out minVal, out maxVal, out minLoc, out maxLoc);
                    if (maxVal >= 0.7)
                    {
                        smalllist.Add(maxVal);
                    }
                    else
                    {
                        if (MatchAreaAndPixelRatio(cutMat1, smallMat))
                        {
                            smalllist.Add(maxVal);
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
            if (smalllist.Count != 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fallback match for candidates that correlate poorly. It accepts when the two crops
        /// differ by at most 5 px in width and in height and more than 85% of the pixels of each
        /// are at or below 50, i.e. both are nearly solid dark blocks of nearly the same size.
        /// Clones are passed because getDotRatio thresholds its input in place.
        /// </summary>
        private static bool MatchAreaAndPixelRatio(Mat cutMat, Mat smallMat)
        {
            int xDis = Math.Abs(cutMat.Width - smallMat.Width);
            int yDis = Math.Abs(cutMat.Height - smallMat.Height);
            double ratio = getDotRatio(cutMat.Clone(), 0, 0, cutMat.Width, cutMat.Height);
            double s2ratio = getDotRatio(smallMat.Clone(), 0, 0, smallMat.Width, smallMat.Height);
            if (xDis <= 5 && yDis <= 5 && ratio > 0.85 && s2ratio > 0.85) { return true; }
            return false;
        }


        /// <summary>
        /// Returns the fraction of pixels in the given sub-rect whose value is at most 50; the
        /// binary threshold turns these into 0. Example: a 10×10 region with 90 such pixels returns
        /// 0.9. The threshold is applied in place to a sub-rect that shares memory with imgMat, so
        /// the caller's pixels become 0 or 255. Repeating the same threshold leaves them unchanged.
        /// </summary>
        private static double getDotRatio(Mat imgMat, int x, int y, int width, int height)
        {
            Mat dstMat = new Mat(imgMat, new Rect(x, y, width, height));
            Cv2.Threshold(dstMat, dstMat, 50, 255, ThresholdTypes.Binary);
            int num = 0;
            for (int i = 0; i < dstMat.Cols; i++)
            {
                for (int j = 0; j < dstMat.Rows; j++)
                {
                    if (j < dstMat.Rows && i < dstMat.Cols)
                    {
                        byte temp = dstMat.At<byte>(j, i);
                        if (temp == 0)
                        {
                            num++;
                        }
                    }
                }
            }
            double ret = (double)num / (dstMat.Cols * dstMat.Rows);
            return ret;
        }

        /// <summary>
        /// Draws each rect as a 1-px outline on a white single-channel canvas the size of
        /// towVluesMat and returns the canvas; nothing is displayed. Only the first component of
        /// the colour reaches a one-channel image.
        /// </summary>
        public static Mat DebugShowMat(Mat towVluesMat, List<Rect> rectList, string matName)
        {
            Mat tempMat = new Mat(towVluesMat.Rows, towVluesMat.Cols, MatType.CV_8UC1, Scalar.White);
            for (int i = 0; i < rectList.Count; i++)
            {
                tempMat.Rectangle(rectList[i], Scalar.Red, 1, LineTypes.Link8, 0);
            }
            return tempMat;
        }

        /// <summary>
        /// 辅助定位标记查找
        /// </summary>
        /// <param name="img"></param>
        /// <param name="border">边框RectangleF</param>
        /// <param name="options">一行</param>
        /// <param name="orientation"></param>
        /// <returns></returns>
        public static RectangleF FindFuZhuDingWei(Bitmap img, RectangleF border, List<List<RectangleF>> options, int denosieLevel, int orientation)
        {
            // Builds a search strip beside the block of option rects and hands it to the private
            // overload, which finds the mark inside it. Empty options or an empty first row return
            // RectangleF.Empty. optionArea becomes the union of every option rect. With
            // orientation 1 the strip lies above the options; with any other value it lies to
            // their left. The result is in image coordinates.
            if (options.Count == 0)
            {
                return RectangleF.Empty;
            }
            if (options[0].Count == 0)
            {
                return RectangleF.Empty;
            }
            RectangleF optionArea = options[0][0];
            foreach (var item in options)
            {
                foreach (var option in item)
                {
                    optionArea = RectangleF.Union(optionArea, option);
                }
            }
            // Vertical case: the strip keeps optionArea's width and is as tall as optionArea, or
            // half as tall when the first row has more than three options. It is shifted up by its
            // own height and then by border.Y − options[0][0].Y, so its bottom lands on border.Y
            // when the first option sits at optionArea's top. Example: optionArea y 300 h 200,
            // five options in the first row, border.Y 250 → h 100, y 300−100−50 = 150.
            if (orientation == 1)
            {
                RectangleF fuZhuDingWeiArea = new RectangleF(optionArea.Location, optionArea.Size);
                if (options[0].Count <= 3)
                {
                    fuZhuDingWeiArea.Height = fuZhuDingWeiArea.Height;
                }
                else
                {
                    fuZhuDingWeiArea.Height = fuZhuDingWeiArea.Height / 2f;
                }
                fuZhuDingWeiArea.Offset(0, -fuZhuDingWeiArea.Height);
                fuZhuDingWeiArea.Offset(0, border.Y - options[0][0].Y);
                // A strip that would start above the image is cut at 0 and shortened by the
                // overhang, keeping its bottom edge in place.
                if (fuZhuDingWeiArea.Y < 0)
                {
                    fuZhuDingWeiArea.Height += fuZhuDingWeiArea.Y;
                    fuZhuDingWeiArea.Y = 0;
                }
                return FindFuZhuDingWei(img, optionArea, fuZhuDingWeiArea, denosieLevel, orientation);
            }
            else
            {
                // The horizontal case mirrors the vertical one on X. The strip is optionArea's
                // full or half width, shifted left so it ends at border.X when the first option is
                // at optionArea's left edge, and clipped at x 0.
                RectangleF fuZhuDingWeiArea = new RectangleF(optionArea.Location, optionArea.Size);
                if (options[0].Count <= 3)
                {
                    fuZhuDingWeiArea.Width = fuZhuDingWeiArea.Width;
                }
                else
                {
                    fuZhuDingWeiArea.Width = fuZhuDingWeiArea.Width / 2f;
                }
                fuZhuDingWeiArea.Offset(-fuZhuDingWeiArea.Width, 0);
                fuZhuDingWeiArea.Offset(border.X - options[0][0].X, 0);
                if (fuZhuDingWeiArea.X < 0)
                {
                    fuZhuDingWeiArea.Width += fuZhuDingWeiArea.X;
                    fuZhuDingWeiArea.X = 0;
                }
                return FindFuZhuDingWei(img, optionArea, fuZhuDingWeiArea, denosieLevel, orientation);
            }
        }

        /// <summary>
        /// Searches fuZhuDingWeiArea for a cluster of ink and returns its box in image coordinates,
        /// or RectangleF.Empty when no contour is found. The strip is cropped with truncated
        /// integer coordinates and must lie inside the image, or the Mat constructor throws. For
        /// colour input ink is made white, so contours trace marks rather than paper.
        /// </summary>
        private static RectangleF FindFuZhuDingWei(Bitmap img, RectangleF optionArea, RectangleF fuZhuDingWeiArea, int denosieLevel, int orientation)
        {
            Mat srcMat = BitmapConverter.ToMat(img);
            Mat cutMat = new Mat(srcMat, new Rect((int)fuZhuDingWeiArea.X, (int)fuZhuDingWeiArea.Y, (int)fuZhuDingWeiArea.Width, (int)fuZhuDingWeiArea.Height));
            Mat towVluesMat = new Mat();//二值图像
            if (cutMat.Channels() > 1)
            {
                Mat gray = new Mat();
                Cv2.CvtColor(cutMat, gray, ColorConversionCodes.BGRA2GRAY, 0);
                Cv2.BitwiseNot(gray, gray);
                Cv2.Threshold(gray, towVluesMat, 50, 255, ThresholdTypes.Binary);
            }
            else
            {
                Cv2.BitwiseNot(cutMat, towVluesMat);
            }

            //消噪
            Mat denosieMat = null;
            // Level 0 skips smoothing; level n uses a median kernel of 2n−1, i.e. 1, 3 and 5 for
            // levels 1–3. OpenCV requires the median kernel to be odd and positive.
            if (denosieLevel == 0)
            {
                denosieMat = towVluesMat.Clone();
            }
            else
            {
                denosieMat = new Mat();
                Cv2.MedianBlur(towVluesMat, denosieMat, denosieLevel * 2 - 1);
            }

            //形态学梯度
            Mat vec = Cv2.GetStructuringElement(MorphShapes.Rect, new OpenCvSharp.Size(3, towVluesMat.Height));
            Mat dilateMat = new Mat();
            // The gradient uses a kernel 3 px wide and as tall as the strip, which stretches each
            // mark vertically. Marks that overlap in x then tend to merge into one column-shaped
            // blob, and the sorting below works on these blobs.
            Cv2.MorphologyEx(denosieMat, dilateMat, MorphTypes.Gradient, vec);

            //提取轮廓
            OpenCvSharp.Point[][] contours;
            HierarchyIndex[] hierarchyIndexes;
            // External mode keeps only outermost contours, so holes inside filled marks add no
            // boxes.
            Cv2.FindContours(dilateMat, out contours, out hierarchyIndexes, mode: RetrievalModes.External, method: ContourApproximationModes.ApproxSimple);
            if (contours.Length == 0)
            {
                Console.WriteLine("Couldn't find any object in the image.");
                return RectangleF.Empty;
            }
            // Orientation 0, strip left of the options: boxes are sorted right to left, so
            // rectList[0] is the blob nearest the options.
            if (orientation == 0)
            {
                List<Rect> rectList = new List<Rect>();
                foreach (var item in contours)
                {
                    Rect r = Cv2.BoundingRect(item);
                    rectList.Add(r);
                }
                if (rectList.Count == 0)
                {
                    return RectangleF.Empty;
                }
                rectList.Sort(delegate (Rect rect1, Rect rect2) { return rect2.X - rect1.X; });
                // neatDistance is a third of the gap between that nearest blob and the options,
                // measured in image coordinates. Example: optionArea.Left 400, strip X 250,
                // nearest blob right edge 120 → gap 400−120−250 = 30, neatDistance 10.
                float neatDistance = optionArea.Left - rectList[0].Right - (int)fuZhuDingWeiArea.X;
                neatDistance = neatDistance / 3f;
                Rect remainRect = new Rect();
                Rect preRemainRect = new Rect();
                // Walks leftwards, unioning each box while its right edge is less than
                // neatDistance from the left edge of the previously added box; the first larger
                // gap ends the cluster. With neatDistance 10, a box ending 5 px before the
                // previous one joins, and one ending 30 px before stops the walk. An all-zero Rect
                // marks that nothing has been taken yet.
                foreach (var item in rectList)
                {
                    if (remainRect.Equals(new Rect()))
                    {
                        remainRect = item;
                        preRemainRect = item;
                    }
                    else
                    {
                        if (preRemainRect.Left - item.Right >= neatDistance)
                        {
                            break;
                        }
                        remainRect = remainRect.Union(item);
                        preRemainRect = item;
                    }
                }
                // The result is grown to at least 20×20 px; X and Y stay, so growth goes right and
                // down.
                if (remainRect.Width < 20)
                {
                    remainRect.Width = 20;
                }
                if (remainRect.Height < 20)
                {
                    remainRect.Height = 20;
                }
                // Adds the strip's float offset back to give image coordinates.
                RectangleF rectF = new RectangleF(remainRect.X + fuZhuDingWeiArea.X, remainRect.Y + fuZhuDingWeiArea.Y, remainRect.Width, remainRect.Height);
                return rectF;
            }
            else
            {
                // Any other orientation runs the same clustering on the Y axis. Boxes are sorted
                // bottom to top, neatDistance is a third of the gap from the lowest blob to
                // optionArea.Top, and the walk stops at the first vertical gap of at least
                // neatDistance.
                List<Rect> rectList = new List<Rect>();
                foreach (var item in contours)
                {
                    Rect r = Cv2.BoundingRect(item);
                    rectList.Add(r);
                }
                if (rectList.Count == 0)
                {
                    return RectangleF.Empty;
                }
                rectList.Sort(delegate (Rect rect1, Rect rect2) { return rect2.Y - rect1.Y; });
                float neatDistance = optionArea.Top - rectList[0].Bottom - (int)fuZhuDingWeiArea.Y;
                neatDistance = neatDistance / 3f;
                Rect remainRect = new Rect();
                Rect preRemainRect = new Rect();
                foreach (var item in rectList)
                {
                    if (remainRect.Equals(new Rect()))
                    {
                        remainRect = item;
                        preRemainRect = item;
                    }
                    else
                    {
                        if (preRemainRect.Top - item.Bottom >= neatDistance)
                        {
                            break;
                        }
                        remainRect = remainRect.Union(item);
                        preRemainRect = item;
                    }
                }
                if (remainRect.Width < 20)
                {
                    remainRect.Width = 20;
                }
                if (remainRect.Height < 20)
                {
                    remainRect.Height = 20;
                }
                RectangleF rectF = new RectangleF(remainRect.X + fuZhuDingWeiArea.X, remainRect.Y + fuZhuDingWeiArea.Y, remainRect.Width, remainRect.Height);
                return rectF;
            }
        }

        /// <summary>
        /// 查找客观题答案
        /// </summary>
        /// <param name="img"></param>
        /// <param name="optionsCount">选项数量</param>
        /// <param name="denosieLevel">去噪水平</param>
        /// <param name="x">起始x坐标</param>
        /// <param name="y">起始y坐标</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <param name="orientation"></param>
        /// <returns></returns>
        public static List<List<RectangleF>> FindKeGuanTiDaAn(Bitmap img, int optionsCount, int denosieLevel, int x, int y, int width, int height, int orientation, int qCnt)
        {
            // Finds the option boxes of an answer grid inside (x, y, width, height), grouped by
            // row (orientation 0) or by column (orientation 1), in image coordinates. It returns
            // an empty list when the area overruns the image or a level yields no contours. It
            // returns null when no level gives a consistent grid and the even split is impossible.
            // x and y must be non-negative, since only the far edges are compared with the image
            // size. The denosieLevel argument is overwritten on each pass.
            Mat srcMat = BitmapConverter.ToMat(img);
            if (x > srcMat.Cols || y > srcMat.Rows || x + width > srcMat.Cols || y + height > srcMat.Rows)
            {
                return new List<List<RectangleF>>(0);
            }
            Mat cutMat = new Mat(srcMat, new Rect(x, y, width, height));
            Mat towVluesMat = new Mat();//二值图像
            // For colour input ink becomes 255 and paper 0: grayscale, invert, then threshold at
            // 50, so original gray below 205 counts as ink. Single-channel input is only inverted.
            if (cutMat.Channels() > 1)
            {
                Mat gray = new Mat();
                Cv2.CvtColor(cutMat, gray, ColorConversionCodes.BGRA2GRAY, 0);
                Cv2.BitwiseNot(gray, gray);//打在白色背景上的图，填充的答题卡底色为白的
                Cv2.Threshold(gray, towVluesMat, 50, 255, ThresholdTypes.Binary);
            }
            else
            {
                Cv2.BitwiseNot(cutMat, towVluesMat);
            }

            // Tries the four denoise levels once each, starting from stadenosieLevel and wrapping
            // modulo 4. preLevel is the level of the last pass, where the even-split fallback is
            // allowed. Example: stadenosieLevel 2 tries 2, 3, 0, 1 and preLevel is 1.
            int originDenosieLevel = CvUtil.stadenosieLevel;
            int preLevel = (originDenosieLevel + 3) % 4;
            for (int punish = 0; punish < 4; punish++)
            {
                //消噪
                denosieLevel = (originDenosieLevel + punish) % 4;
                Mat denosieMat = null;//去噪平滑图像
                if (denosieLevel == 0)
                {
                    denosieMat = towVluesMat.Clone();
                }
                else
                {
                    denosieMat = new Mat();
                    Cv2.MedianBlur(towVluesMat, denosieMat, denosieLevel * 2 - 1);
                }

                //形态学梯度
                Mat vec = Cv2.GetStructuringElement(MorphShapes.Rect, new OpenCvSharp.Size(towVluesMat.Width, 3));
                // Two gradients are taken, one with a kernel as wide as the area and 3 px tall,
                // one 3 px wide and as tall as the area. They are ANDed, so a pixel survives only
                // where both smeared images are lit. This leaves blobs roughly at the crossings of
                // ink rows and ink columns.
                Mat dilateMat1 = new Mat();

                Cv2.MorphologyEx(denosieMat, dilateMat1, MorphTypes.Gradient, vec);

                Mat vec2 = Cv2.GetStructuringElement(MorphShapes.Rect, new OpenCvSharp.Size(3, towVluesMat.Height));
                Mat dilateMat2 = new Mat();
                Cv2.MorphologyEx(denosieMat, dilateMat2, MorphTypes.Gradient, vec2);
                Mat dilateMat = new Mat();
                Cv2.BitwiseAnd(dilateMat1, dilateMat2, dilateMat);

                //提取轮廓
                OpenCvSharp.Point[][] contours;
                HierarchyIndex[] hierarchyIndexes;
                Cv2.FindContours(dilateMat, out contours, out hierarchyIndexes, mode: RetrievalModes.External, method: ContourApproximationModes.ApproxSimple);
                // No contours end the whole search with an empty list instead of trying the next
                // level.
                if (contours.Length == 0)
                {
                    Console.WriteLine("Couldn't find any object in the image.");
                    return new List<List<RectangleF>>(0);
                }
                // Splits contours into rows: a contour joins the current row when its top differs
                // by less than 5 px from the previous contour's top, otherwise it starts a new
                // row. Grouping follows FindContours' output order, so only consecutive contours
                // can share a row.
                List<List<Rect>> contourGroup = new List<List<Rect>>();
                List<Rect> smallGroup = null;
                Rect preRect = new Rect();
                foreach (var item in contours)
                {
                    Rect r = Cv2.BoundingRect(item);
                    if (preRect == new Rect())
                    {
                        smallGroup = new List<Rect>();
                        smallGroup.Add(r);
                        contourGroup.Add(smallGroup);
                    }
                    else if (Math.Abs(preRect.Top - r.Top) < 5)
                    {
                        smallGroup.Add(r);
                    }
                    else
                    {
                        smallGroup = new List<Rect>();
                        smallGroup.Add(r);
                        contourGroup.Add(smallGroup);
                    }
                    preRect = r;
                }
                // avgDistance ends as the largest gap between neighbouring boxes in any row after
                // each row is sorted by X; it stays 0 when no row has two boxes. The in-place sort
                // also fixes the box order used by every later step.
                int avgDistance = 0;
                // From here on rows are handled in the reverse of contour order.
                contourGroup.Reverse();
                foreach (var group in contourGroup)
                {
                    group.Sort(delegate (Rect a, Rect b) { return a.X - b.X; });
                    Rect previousRect = new Rect();
                    foreach (var item in group)
                    {
                        if (!previousRect.Equals(new Rect()))
                        {
                            int d = XDistanceBetweenRect(previousRect, item);
                            if (d > avgDistance)
                            {
                                avgDistance = d;
                            }
                        }
                        previousRect = item;
                    }
                }
                List<List<Rect>> aftersplitingContour = new List<List<Rect>>();
                // qCntt is the number of items expected per row: optionsCount / qCnt for
                // orientation 0, qCnt otherwise. qCnt must be nonzero, and for orientation 0
                // optionsCount must be at least qCnt, or the division here or the modulo below
                // throws.
                int qCntt = 1;//有多个题目时，每个题目的行或列数量
                if (orientation == 0) { qCntt = optionsCount / qCnt; } else { qCntt = qCnt; }
                #region 根据平均间距分割选项轮廓
                // First plan: every row's box count must be a positive multiple of qCntt, with all
                // heights within neatRatio of the first. Each run of subCount = count / qCntt
                // neighbouring boxes is then treated as the pieces of one option. Any failing row
                // stops the plan with success false.
                bool success = false;
                foreach (var group in contourGroup)
                {
                    success = true;
                    List<Rect> aftersplitingContourSub = new List<Rect>();
                    aftersplitingContour.Add(aftersplitingContourSub);
                    int partCnt = group.Count;
                    if (partCnt <= 0) { success = false; break; }
                    if (partCnt % qCntt != 0) { success = false; break; }
                    Rect preInsideRect = group[0];
                    foreach (var i in group)
                    {
                        if (i.Height <= 0)
                        {
                            success = false;
                            break;
                        }
                        if ((double)Math.Abs(preInsideRect.Height - i.Height) / i.Height > neatRatio)
                        {
                            success = false;
                            break;
                        }
                    }
                    if (!success)
                    {
                        break;
                    }
                    // Example: 6 boxes and qCntt 3 give subCount 2, so boxes 0–1, 2–3 and 4–5 each
                    // form one option.
                    var subCount = partCnt / qCntt;
                    if (subCount > 1)
                    {
                        //动态计算中间间距，中间有分割f符才分割
                        List<List<double>> middleSpanceOfSubcount = new List<List<double>>();
                        // Pieces merge only if the split is regular. For each inner position k,
                        // the gap group[subCount·j+k+1].Left − group[subCount·j+k].Right is
                        // collected over every item j, and all gaps at one k must lie within 1 px
                        // of the first. Example: subCount 2 and k 0 give preK 2j+2 and postK 2j+1,
                        // i.e. the gaps between boxes 1 and 0, 3 and 2, 5 and 4.
                        for (int i = 0; i < subCount - 1; i++)
                        {
                            middleSpanceOfSubcount.Add(new List<double>());
                        }
                        for (int j = 0; j < qCntt; j++)
                        {
                            for (int k = 0; k < subCount - 1; k++)
                            {
                                int preK = subCount * (j + 1) - ((subCount - 1) - (k + 1));
                                int postK = preK - 1;
                                if (preK - 1 > partCnt - 1 || postK - 1 > partCnt - 1)
                                {
                                    success = false;
                                    break;
                                }
                                middleSpanceOfSubcount[k].Add(group[preK - 1].Left - group[postK - 1].Right);
                            }
                            if (!success)
                            {
                                break;
                            }
                        }
                        for (int i = 0; i < subCount - 1; i++)
                        {
                            foreach (var item in middleSpanceOfSubcount[i])
                            {
                                if (Math.Abs(((double)item - middleSpanceOfSubcount[i][0])) > 1)
                                {
                                    success = false;
                                    break;
                                }
                            }
                        }
                        if (!success)
                        {
                            break;
                        }

                        // Merges each run: a box at a position that is a multiple of subCount
                        // starts a new option, and the following ones are unioned into it with |.
                        int position = 0;
                        Rect tmpRect = new Rect();
                        foreach (var item in group)
                        {
                            if (position % subCount == 0)
                            {
                                tmpRect = item;
                                aftersplitingContourSub.Add(tmpRect);
                            }
                            else
                            {
                                tmpRect = tmpRect | item;
                                aftersplitingContourSub[aftersplitingContourSub.Count - 1] = tmpRect;
                            }
                            position++;
                        }
                    }
                    else
                    {
                        // subCount 1 means every box is already one option and is copied
                        // unchanged.
                        foreach (var item in group)
                        {
                            aftersplitingContourSub.Add(item);
                        }
                    }
                }
                #endregion

                // After a successful split, every merged box must have width and height within
                // neatRatio of its row's first box; otherwise success turns false and the fallback
                // below rebuilds the rows.
                if (success)
                {
                    foreach (var group in aftersplitingContour)
                    {
                        foreach (var item in group)
                        {
                            double rOfHeight = (double)(Math.Abs(group[0].Height - item.Height)) / item.Height;
                            if (rOfHeight > neatRatio)
                            {
                                success = false;
                                break;
                            }
                            double rOfWidth = (double)(Math.Abs(group[0].Width - item.Width)) / item.Width;
                            if (rOfWidth > neatRatio)
                            {
                                success = false;
                                break;
                            }
                        }
                        if (!success)
                        {
                            break;
                        }
                    }
                }
                // Fallback plan: rebuilds every row by gap size. A box joins the running union
                // when its gap to that union is under 0.7 × avgDistance, else it starts a new
                // option. Example: avgDistance 30 merges a 12 px gap (0.4) and separates a 25 px
                // gap (0.83). With avgDistance 0 the float division gives infinity for positive
                // gaps, so boxes stay apart, and minus infinity for overlaps, so they merge.
                if (!success)
                {
                    aftersplitingContour = new List<List<Rect>>();
                    foreach (var group in contourGroup)
                    {
                        Rect preRect1 = new Rect();
                        List<Rect> rectGroup = new List<Rect>();
                        aftersplitingContour.Add(rectGroup);
                        foreach (var item in group)
                        {
                            if (preRect1 == new Rect())
                            {
                                preRect1 = item;
                                rectGroup.Add(preRect1);
                            }
                            else
                            {
                                int dis = XDistanceBetweenRect(preRect1, item);
                                if ((dis / (float)avgDistance) < 0.7)
                                {
                                    preRect1 = preRect1 | item;
                                    rectGroup[rectGroup.Count - 1] = preRect1;
                                }
                                else
                                {
                                    preRect1 = item;
                                    rectGroup.Add(preRect1);
                                }

                            }
                        }
                    }
                }
                // Keeps only the optionsCount largest boxes. When there are more, all boxes are
                // sorted largest first, the first optionsCount leave the removal list, and the
                // rest are removed from the rows. RemoveAll matches by value, so a kept box equal
                // to a removed one goes too. Rows left empty are then dropped.
                List<Rect> mustRemoveRects = aftersplitingContour.SelectMany(item => item).ToList();
                if (mustRemoveRects.Count() > optionsCount)
                {
                    mustRemoveRects.Sort(new Comparison<Rect>(CompareRect)); //按面积从大到小排序
                    mustRemoveRects.RemoveRange(0, optionsCount);
                }
                else
                {
                    mustRemoveRects.Clear();
                }
                foreach (var item in aftersplitingContour)
                {
                    item.RemoveAll(mustRemoveRects.Contains);
                }
                aftersplitingContour.RemoveAll(item => item.Count == 0);

                // _wh records whether the current pass is usable. A successful first plan has
                // already passed the size check, so only fallback rows are checked again here,
                // after trimming.
                bool _wh = true;
                if (!success)
                {
                    foreach (var group in aftersplitingContour)
                    {
                        foreach (var item in group)
                        {
                            double rOfHeight = (double)(Math.Abs(group[0].Height - item.Height)) / item.Height;
                            if (rOfHeight > neatRatio)
                            {
                                _wh = false;
                                break;
                            }
                            double rOfWidth = (double)(Math.Abs(group[0].Width - item.Width)) / item.Width;
                            if (rOfWidth > neatRatio)
                            {
                                _wh = false;
                                break;
                            }
                        }
                        if (!_wh)
                        {
                            break;
                        }

                    }
                }

                List<List<RectangleF>> resultRects = new List<List<RectangleF>>();
                #region 方案3：所有方案都失效的情况下，使用平均分割法
                // Rows layout: each remaining row is shifted by (x, y) into image coordinates and
                // must hold optionsCount / qCnt boxes. A wrong count fails this pass unless it is
                // the last level. On the last level, a wrong count or a failed size check switches
                // to the even split.
                if (orientation == 0)
                {
                    int rCnt = aftersplitingContour.Count();
                    bool longCutDone = false;
                    if (rCnt != qCnt)
                    {
                        rCnt = qCnt;
                    }
                    foreach (var group in aftersplitingContour)
                    {
                        List<RectangleF> g = new List<RectangleF>();
                        resultRects.Add(g);
                        foreach (var item in group)
                        {
                            g.Add(new RectangleF(item.X + x, item.Y + y, item.Width, item.Height));
                        }
                        if (g.Count != optionsCount / rCnt)
                        {
                            if (denosieLevel == preLevel)//如果是最后1个方案，还是不能搞定（使用平均分割法）
                            {
                                longCutDone = true;
                                break;
                            }
                            else
                            {
                                _wh = false;//还不是最后一个方案，当前方案失败，正常找下1种方案
                                break;
                            }
                        }
                        else if (denosieLevel == preLevel)
                        {
                            if (_wh == false)
                            {
                                longCutDone = true;
                                break;
                            }
                        }
                    }
                    if (longCutDone)
                    {
                        resultRects.Clear();
                        // Even split: qCnt rows of singleCount cells, each the area's share minus
                        // 20 px, starting 20 px in and stepped by cell size plus 15. Example:
                        // width 400, height 120, qCnt 2, optionsCount 8 → singleCount 4, w0 80, h0
                        // 40; row 0 cells at x+20, x+115, x+210, x+305, row 1 at y+75. Under 35 px
                        // per cell in either direction returns null.
                        int singleCount = optionsCount / qCnt;
                        if (height < qCnt * 35 || width < singleCount * 35)
                        {
                            return null;
                        }
                        int h0 = height / qCnt - 20;
                        int w0 = width / singleCount - 20;
                        for (int long0 = 0; long0 < qCnt; long0++)
                        {
                            List<RectangleF> list = new List<RectangleF>();
                            resultRects.Add(list);
                            int cx = x + 20;
                            int cy = y + 20;
                            for (int wcnt = 0; wcnt < singleCount; wcnt++)
                            {
                                list.Add(new RectangleF((float)(cx + (15 + w0) * wcnt), (float)(cy + (h0 + 15) * long0), (float)w0, (float)h0));
                            }
                        }
                        _wh = true;
                    }

                }
                #endregion

                #region 方案4：竖向题目使用到的方案 参考 方案1
                // Columns layout for orientation 1: the i-th box of every row is appended to
                // column i, at most qCnt per row, so rows are transposed into qCnt column lists;
                // extra boxes in a row are ignored.
                if (orientation == 1)
                {
                    List<List<Rect>> tmpGroup = new List<List<Rect>>();
                    int colsCnt = qCnt;
                    for (int i = 0; i < colsCnt; i++)
                    {
                        tmpGroup.Add(new List<Rect>());
                    }
                    List<Rect>[] twoDimArr = tmpGroup.ToArray();
                    int eleCnt = 0;
                    foreach (var item in aftersplitingContour)
                    {
                        eleCnt = 0;
                        foreach (var item2 in item)
                        {
                            if (eleCnt == colsCnt || eleCnt >= twoDimArr.Count()) { break; }
                            twoDimArr[eleCnt].Add(item2);
                            eleCnt++;
                        }
                    }
                    if (colsCnt != qCnt)
                    {
                        colsCnt = qCnt;
                    }
                    bool longAve = false;
                    // Each column must hold optionsCount / qCnt boxes, with the same pass, fail
                    // and last-level rules as the rows layout.
                    foreach (var item in tmpGroup)
                    {
                        List<RectangleF> g = new List<RectangleF>();
                        resultRects.Add(g);
                        foreach (var item2 in item)
                        {
                            g.Add(new RectangleF(item2.X + x, item2.Y + y, item2.Width, item2.Height));
                        }
                        if (g.Count != optionsCount / colsCnt)
                        {
                            if (denosieLevel == preLevel)//如果是最后1个方案，还是不能搞定（使用平均分割法）
                            {
                                longAve = true;
                                break;
                            }
                            else
                            {
                                _wh = false;//还不是最后一个方案，当前方案失败，正常找下1种方案
                                break;
                            }
                        }
                        else if (denosieLevel == preLevel)
                        {
                            if (_wh == false)
                            {
                                longAve = true;
                                break;
                            }
                        }
                    }
                    if (longAve)
                    {
                        resultRects.Clear();
                        // Even split by columns: qCnt columns of singleCount cells stacked
                        // downwards, with w0 = width / qCnt − 20 and h0 = height / singleCount −
                        // 20. Column long0 sits at x+20+(w0+15)·long0 and cell wcnt at
                        // y+20+(h0+15)·wcnt. Fewer than 35 px per cell returns null.
                        int singleCount = optionsCount / qCnt;
                        if (height < (singleCount * 35) || width < qCnt * 35)
                        {
                            return null;
                        }
                        int h0 = height / singleCount - 20;
                        int w0 = width / qCnt - 20;
                        for (int long0 = 0; long0 < qCnt; long0++)
                        {
                            List<RectangleF> list = new List<RectangleF>();
                            resultRects.Add(list);
                            int cx = x + 20;
                            int cy = y + 20;
                            for (int wcnt = 0; wcnt < singleCount; wcnt++)
                            {
                                list.Add(new RectangleF((float)(cx + (15 + w0) * long0), (float)(cy + (h0 + 15) * wcnt), (float)w0, (float)h0));
                            }
                        }
                        _wh = true;
                    }
                }
                #endregion

                // A usable pass stores its level in the shared stadenosieLevel, so the next call
                // starts from it, and returns. Otherwise the loop tries the next level; after four
                // failed levels null is returned.
                if (_wh)
                {
                    stadenosieLevel = denosieLevel;
                    return resultRects;
                }
            }

            return null;
        }
        //rect大小排序
        private static int CompareRect(Rect x, Rect y)
        {
            // Comparer for sorting by area, largest first. Example: areas 100 for x and 400 for y
            // give 300, so the 400 box comes first.
            return y.Width * y.Height - x.Width * x.Height;
        }
        //两矩形的间距
        private static int XDistanceBetweenRect(Rect a, Rect b)
        {
            // Horizontal gap from the right edge of the box that starts further left to the left
            // edge of the other; negative when they overlap. Example: a at x 10 width 20, b at x
            // 40 → 40 − 30 = 10.
            Rect lesser;
            Rect larger;
            if (a.X < b.X)
            {
                lesser = a;
                larger = b;
            }
            else
            {
                lesser = b;
                larger = a;
            }
            return larger.Left - lesser.Right;
        }

        /// <summary>
        /// 无效了
        /// </summary>
        /// <param name="img"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="rectList"></param>
        /// <returns></returns>
        public static bool FitABBorder(Bitmap img, ref int x, ref int y, ref int width, ref int height, ref List<Rect> rectList)
        {
            // Finds the two largest narrow marks in the area and appends them to rectList in image
            // coordinates, then sorts the whole list, earlier entries included, by distance from
            // the image origin. Returns true only when two marks were appended; a single mark is
            // still appended before false is returned. Out-of-bounds areas and areas without
            // contours return false without touching the list.
            Mat srcMat = BitmapConverter.ToMat(img);
            if (x > srcMat.Cols || y > srcMat.Rows || x + width > srcMat.Cols || y + height > srcMat.Rows)
            {
                return false;
            }
            Mat cutMat = new Mat(srcMat, new Rect(x, y, width, height));
            Mat towVluesMat = new Mat();
            if (cutMat.Channels() > 1)
            {
                Mat gray = new Mat();
                Cv2.CvtColor(cutMat, gray, ColorConversionCodes.BGRA2GRAY, 0);
                Cv2.BitwiseNot(gray, gray);//打在白色背景上的图，填充的答题卡底色为白的
                Cv2.Threshold(gray, towVluesMat, 50, 255, ThresholdTypes.Binary);
            }
            else
            {
                Cv2.BitwiseNot(cutMat, towVluesMat);
            }
            //消噪
            Mat denosieMat = new Mat();
            // A 3×3 box blur followed by a threshold at 50 keeps a pixel lit only if at least 2 of
            // its 9 neighbours were lit (2·255/9 ≈ 57 > 50, 1·255/9 ≈ 28). Single stray pixels
            // vanish and one-pixel gaps between ink pixels fill in.
            Cv2.Blur(towVluesMat, denosieMat, new OpenCvSharp.Size(3, 3), null, BorderTypes.Default);
            Cv2.Threshold(denosieMat, denosieMat, 50, 255, ThresholdTypes.Binary);

            //提取轮廓
            OpenCvSharp.Point[][] contours;
            HierarchyIndex[] hierarchyIndexes;
            // List mode returns every contour, inner ones included, with no nesting, so holes also
            // yield candidate boxes.
            Cv2.FindContours(denosieMat, out contours, out hierarchyIndexes, mode: RetrievalModes.List, method: ContourApproximationModes.ApproxSimple);
            if (contours.Length == 0)
            {
                Console.WriteLine("Couldn't find any object in the image.");
                return false;
            }

            List<Rect> rList = new List<Rect>();
            //掩膜
            Mat mask = denosieMat.Clone();
            Cv2.CvtColor(mask, mask, ColorConversionCodes.GRAY2BGR);
            int contourIndex = 0;
            int srcHeight = towVluesMat.Height;
            int srcWidth = towVluesMat.Width;
            // Candidates wider than 100 px or shorter than 10 px are dropped.
            while (contourIndex < contours.Count())
            {
                var item = contours[contourIndex];
                Rect r = Cv2.BoundingRect(item);
                int _width = r.Width;
                int _height = r.Height;
                if (_width > 100 || _height < 10)
                {
                    contourIndex++;
                    continue;
                }
                rList.Add(r);
                contourIndex++;
            }
            // Sorted by width + height, largest first, so the loop below takes the two biggest
            // candidates.
            rList.Sort(new Comparison<Rect>(CompareWidth));
            int appendedCount = 0;
            foreach (var item in rList)
            {
                appendedCount++;
                Rect r2 = new Rect(item.X + x, item.Y + y, item.Width, item.Height);
                rectList.Add(r2);
                if (appendedCount == 2)
                {
                    break;
                }
            }
            rectList.Sort(new Comparison<Rect>(CompareDis));
            if (appendedCount != 2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Descending order by width + height: it returns 1, placing x after y, whenever x's sum is
        /// not larger.
        /// </summary>
        private static int CompareWidth(Rect x, Rect y)
        {
            return x.Width + x.Height <= y.Width + y.Height ? 1 : -1;
        }
        /// <summary>
        /// Ascending order by squared distance of the top-left corner from (0, 0), which avoids a
        /// square root. Example: (3, 4) scores 25 and sorts before (6, 0) at 36.
        /// </summary>
        private static int CompareDis(Rect x, Rect y)
        {
            return (x.X * x.X + x.Y * x.Y) <= (y.X * y.X + y.Y * y.Y) ? -1 : 1;
        }


        /// <summary>
        /// 缩小边框
        /// </summary>
        /// <param name="img"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static bool FitBorder(Bitmap img, ref int x, ref int y, ref int width, ref int height)
        {
            // Shrinks the box passed by reference to the extent of the ink inside it and returns
            // true. Out-of-bounds areas or areas without contours return false and leave the box
            // unchanged. Example: x 100, width 300 with ink from local column 12 to 250 becomes x
            // 112, width 238.
            Mat srcMat = BitmapConverter.ToMat(img);
            if (x > srcMat.Cols || y > srcMat.Rows || x + width > srcMat.Cols || y + height > srcMat.Rows)
            {
                return false;
            }
            Mat cutMat = new Mat(srcMat, new Rect(x, y, width, height));
            Mat towVluesMat = new Mat();//二值图像
            if (cutMat.Channels() > 1)
            {
                Mat gray = new Mat();
                Cv2.CvtColor(cutMat, gray, ColorConversionCodes.BGRA2GRAY, 0);
                Cv2.BitwiseNot(gray, gray);//打在白色背景上的图，填充的答题卡底色为白的
                Cv2.Threshold(gray, towVluesMat, 50, 255, ThresholdTypes.Binary);
            }
            else
            {
                Cv2.BitwiseNot(cutMat, towVluesMat);
            }
            //消噪
            Mat denosieMat = new Mat();
            // A 5×5 median removes specks that would otherwise widen the box.
            Cv2.MedianBlur(towVluesMat, denosieMat, 5);

            //提取轮廓
            OpenCvSharp.Point[][] contours;
            HierarchyIndex[] hierarchyIndexes;
            Cv2.FindContours(denosieMat, out contours, out hierarchyIndexes, mode: RetrievalModes.External, method: ContourApproximationModes.ApproxSimple);
            if (contours.Length == 0)
            {
                Console.WriteLine("Couldn't find any object in the image.");
                return false;
            }

            // Starts at contour 0 and follows hierarchy Next links, which in External mode chain
            // the top-level contours until −1. It takes the minimum and maximum x and y of their
            // points.
            int i = 0;
            int minY = denosieMat.Height;
            int minX = denosieMat.Width;
            int maxX = 0;
            int maxY = 0;
            while (i >= 0)
            {
                OpenCvSharp.Point[] ps = contours[i];
                foreach (var item in ps)
                {
                    if (item.X < minX)
                    {
                        minX = item.X;
                    }
                    else if (item.X > maxX)
                    {
                        maxX = item.X;
                    }
                    if (item.Y < minY)
                    {
                        minY = item.Y;
                    }
                    else if (item.Y > maxY)
                    {
                        maxY = item.Y;
                    }
                }
                i = hierarchyIndexes[i].Next;
            }
            // The minimums are local to the crop, so they are added to the old origin; width and
            // height are max − min.
            x = x + minX;
            y = y + minY;
            width = maxX - minX;
            height = maxY - minY;
            // The Mats hold native memory, which Dispose releases now rather than at finalization.
            srcMat.Dispose();
            cutMat.Dispose();
            towVluesMat.Dispose();
            return true;
        }

        /// <summary>
        /// 缩小边框
        /// </summary>
        /// <param name="img"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static bool FitMaxBorder(Bitmap img, ref int x, ref int y, ref int width, ref int height)
        {
            // Works like FitBorder, but shrinks the box to the single largest outer contour whose
            // bounding box is at least 10×10 and mostly dark (see getDotRatio), instead of to all
            // ink. Returns false and leaves the box unchanged when no contour qualifies.
            Mat srcMat = BitmapConverter.ToMat(img);
            if (x > srcMat.Cols || y > srcMat.Rows || x + width > srcMat.Cols || y + height > srcMat.Rows)
            {
                return false;
            }
            Mat cutMat = new Mat(srcMat, new Rect(x, y, width, height));
            Mat towVluesMat = new Mat();//二值图像
            if (cutMat.Channels() > 1)
            {
                Mat gray = new Mat();
                Cv2.CvtColor(cutMat, gray, ColorConversionCodes.BGRA2GRAY, 0);
                Cv2.BitwiseNot(gray, gray);//打在白色背景上的图，填充的答题卡底色为白的
                Cv2.Threshold(gray, towVluesMat, 50, 255, ThresholdTypes.Binary);
            }
            else
            {
                Cv2.BitwiseNot(cutMat, towVluesMat);
            }
            //消噪
            Mat denosieMat = new Mat();
            Cv2.MedianBlur(towVluesMat, denosieMat, 5);

            //提取轮廓
            OpenCvSharp.Point[][] contours;
            HierarchyIndex[] hierarchyIndexes;
            Cv2.FindContours(denosieMat, out contours, out hierarchyIndexes, mode: RetrievalModes.External, method: ContourApproximationModes.ApproxSimple);
            if (contours.Length == 0)
            {
                Console.WriteLine("Couldn't find any object in the image.");
                return false;
            }

            int i = 0;
            int maxAreaHeight = 0;
            int maxAreaWidth = 0;
            int maxAreaY = denosieMat.Height;
            int maxAreaX = denosieMat.Width;
            int maxAreaLeft = 0;
            int maxAreaRight = 0;

            List<Rect> rList = new List<Rect>();
            // Visits each top-level contour through Next links. getDotRatio runs on the
            // unbinarized crop, and boxes with under 85% of pixels at or below 50 are skipped. So
            // are boxes under 10 px on a side and boxes smaller in area than the best so far.
            // maxAreaHeight holds that best area, so a later contour of equal area replaces the
            // earlier one.
            while (i >= 0)
            {
                OpenCvSharp.Point[] ps = contours[i];
                Rect re = Cv2.BoundingRect(ps);
                double dots = getDotRatio(cutMat, re.X, re.Y, re.Width, re.Height);
                if (re.Width < 10 || re.Height < 10)
                {
                    i = hierarchyIndexes[i].Next;
                }
                else if (dots < 0.85)//小于这个比例可能不是一行完整的框，可能是一行中各个字的框，非顶级的轮廓
                {
                    i = hierarchyIndexes[i].Next;
                    continue;
                }
                else if (re.Height * re.Width < maxAreaHeight)//高度和宽度的 大小，只选出最大 面积的方框
                {
                    i = hierarchyIndexes[i].Next;
                    continue;
                }
                else
                {
                    maxAreaHeight = re.Height * re.Width;
                    maxAreaY = denosieMat.Height;
                    maxAreaX = denosieMat.Width;
                    maxAreaLeft = 0;
                    maxAreaRight = 0;
                    // Recomputes the winner's extent from its points: maxAreaX and maxAreaRight
                    // hold the smallest and largest x, maxAreaY and maxAreaLeft the smallest and
                    // largest y.
                    foreach (var item in ps)//寻找边框
                    {
                        if (item.X < maxAreaX)
                        {
                            maxAreaX = item.X;
                        }
                        else if (item.X > maxAreaRight)
                        {
                            maxAreaRight = item.X;
                        }
                        if (item.Y < maxAreaY)
                        {
                            maxAreaY = item.Y;
                        }
                        else if (item.Y > maxAreaLeft)
                        {
                            maxAreaLeft = item.Y;
                        }

                    }
                    i = hierarchyIndexes[i].Next;
                }

            }
            if (maxAreaHeight == 0)
            {
                return false;
            }
            // Converts the winner's extent to image coordinates: the origin is shifted by its
            // minimum x and y, and the size is max − min.
            x = x + maxAreaX;
            y = y + maxAreaY;
            width = maxAreaRight - maxAreaX;
            height = maxAreaLeft - maxAreaY;
            srcMat.Dispose();
            cutMat.Dispose();
            towVluesMat.Dispose();
            return true;
        }


        /// <summary>
        /// Deskews an image file by finding the longest nearly horizontal line and rotating the
        /// whole image about its centre by that line's angle. It writes the result next to the
        /// input and returns the new path. With no qualifying line the angle stays 0 and an
        /// unrotated copy is written.
        /// </summary>
        public static string ZCorrection(string fileName)
        {
            //加载原始图像
            Mat srcMat = Cv2.ImRead(fileName, ImreadModes.Color);
            Mat edMat = new Mat();

            //边缘检测
            Cv2.Canny(srcMat, edMat, 50, 200, 3, false);

            //霍夫线段检测
            LineSegmentPoint[] lineSegments = Cv2.HoughLinesP(edMat, 1, Math.PI / 180, 50, 50, 10);
            // 找到最大的线段
            double maxLength = 0;
            double angle = 0;
            // Canny (thresholds 50/200) feeds a probabilistic Hough search with 1 px and 1° steps,
            // 50 votes, segments of at least 50 px and gaps up to 10 px bridged. Only segments
            // within ±10° of horizontal compete for longest. atan2 of a segment drawn right to
            // left gives an angle near ±180°, so it is skipped. Example: P1 (0, 0), P2 (100, 5)
            // gives about 2.9°.
            for (int i = 0; i < lineSegments.Length; i++)
            {
                LineSegmentPoint lineSegment = lineSegments[i];
                double length = lineSegment.Length();
                if (length > maxLength)
                {
                    double rad = Math.Atan2(lineSegment.P2.Y - lineSegment.P1.Y, lineSegment.P2.X - lineSegment.P1.X);
                    double _angle = rad * 180.0 / Math.PI;
                    if (Math.Abs(_angle) < 10)
                    {
                        maxLength = length;
                        angle = _angle;
                    }
                }
            }

            //仿射变换得到矫正后图像
            Mat mask = new Mat();
            //角度矫正
            //以图像中点作为旋转的支点
            OpenCvSharp.Point srcPointRot = new OpenCvSharp.Point(srcMat.Cols / 2, srcMat.Rows / 2);
            // Rotating by the measured angle at scale 1 into the same output size keeps the image
            // dimensions. Corners uncovered by the rotation are filled white, and content turned
            // past the edges is cut off.
            Mat rotMat = Cv2.GetRotationMatrix2D((Point2f)srcPointRot, angle, 1.0);
            Cv2.WarpAffine(srcMat, mask, rotMat, srcMat.Size(), InterpolationFlags.Linear, BorderTypes.Constant, new Scalar(255, 255, 255));

            // The output name gets the suffix "r" before the extension, e.g. scan.png becomes
            // scanr.png in the same folder; ImWrite overwrites an existing file of that name.
            string fileName_r = GetNewFileName(fileName, "r");
            Cv2.ImWrite(fileName_r, mask);
            return fileName_r;
        }

        /// <summary>
        /// Inserts postfix between the file name and its extension, keeping the directory; a name
        /// without a directory yields just the new file name.
        /// </summary>
        private static string GetNewFileName(string fileName, string postfix)
        {
            string directory = System.IO.Path.GetDirectoryName(fileName);
            string name = System.IO.Path.GetFileNameWithoutExtension(fileName);
            string extension = System.IO.Path.GetExtension(fileName);
            return System.IO.Path.Combine(directory, name + postfix + extension);

        }
    }
}
