using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OpenCvSharp;
using OpenCvSharp.Extensions;
namespace FENVIVIA.TemplateBuilder.CV
{
    /// <summary>
    /// 主观题分数点查找: finds the score boxes of a marked-first subjective question (one row of
    /// outlined boxes) and, in batch mode, the question boxes with their mark and score areas.
    /// </summary>
    public class CvSubjectiveScoreUtil
    {
        /// <summary>
        /// Result of the last FindSubjectiveScore: 0 usable, -1 overlapping boxes, -2 box shapes
        /// too different, -3 boxes in more than one row.
        /// </summary>
        public static int checkRet = 0;
        /// <summary>
        /// Largest relative width or height difference allowed between the boxes of one row.
        /// </summary>
        public static double shapeRatio = 0.3;
        /// <summary>
        /// Contours with a side under this many pixels are noise.
        /// </summary>
        private static int minSide = 8;

        /// <summary>
        /// 查找主观题分数点. Returns one row of boxes in page coordinates, left to right, or null
        /// when nothing is found or the boxes are in more than one row (checkRet -3).
        /// </summary>
        public static List<List<RectangleF>> FindSubjectiveScore(Bitmap img, int optionsCount, int orientation, int x, int y, int width, int height, int templateNum, int qCnt)
        {
            checkRet = 0;
            List<Rect> rects = FindRects(img, x, y, width, height);
            if (rects.Count == 0)
            {
                return null;
            }
            List<RectangleF> row = rects.Select(r => new RectangleF(r.X, r.Y, r.Width, r.Height)).ToList();
            checkRet = checkResult(row);
            if (checkRet == -3)
            {
                return null;
            }
            return new List<List<RectangleF>>() { row };
        }

        /// <summary>
        /// 查找主观题定位点: the mark left of the drawn border, found as CvUtil finds the
        /// positioning mark of an objective block. x and width are the border widened by 10 px a side.
        /// </summary>
        public static RectangleF FindSubjectiveScoreFeature(Bitmap img, int optionsCount, int orientation, int x, int y, int width, int height, int templateNum, int qCnt, List<List<RectangleF>> options)
        {
            RectangleF border = new RectangleF(x + 10, y, width - 20, height);
            return CvUtil.FindFuZhuDingWei(img, border, options, 0, orientation);
        }

        /// <summary>
        /// 批量查找主观题边框, questions side by side: the qCnt largest boxes of the area, left to
        /// right; in each the leftmost content is the mark (left list) and the rightmost the score
        /// area (right list). Throws when fewer boxes or contents are found.
        /// </summary>
        public static void FindSubjectiveBorderX(Bitmap img, int optionsCount, int orientation, int x, int y, int width, int height, int templateNum, int qCnt, out List<Rect> finalLeftRectList, out List<Rect> finalRightRectList, out List<Rect> borderList)
        {
            FindSubjectiveBorder(img, x, y, width, height, qCnt, true, out finalLeftRectList, out finalRightRectList, out borderList);
        }

        /// <summary>
        /// 批量查找主观题边框, questions one below another (top to bottom).
        /// </summary>
        public static void FindSubjectiveBorderY(Bitmap img, int optionsCount, int orientation, int x, int y, int width, int height, int templateNum, int qCnt, out List<Rect> finalLeftRectList, out List<Rect> finalRightRectList, out List<Rect> borderList)
        {
            FindSubjectiveBorder(img, x, y, width, height, qCnt, false, out finalLeftRectList, out finalRightRectList, out borderList);
        }

        private static void FindSubjectiveBorder(Bitmap img, int x, int y, int width, int height, int qCnt, bool byX, out List<Rect> finalLeftRectList, out List<Rect> finalRightRectList, out List<Rect> borderList)
        {
            finalLeftRectList = new List<Rect>();
            finalRightRectList = new List<Rect>();
            List<Rect> boxes = FindRects(img, x, y, width, height);
            if (boxes.Count < qCnt)
            {
                throw new Exception("主观题边框个数不足");
            }
            // 按面积从大到小取前qCnt个，再按题目排列方向排序
            boxes.Sort((a, b) => (b.Width * b.Height).CompareTo(a.Width * a.Height));
            borderList = boxes.GetRange(0, qCnt);
            borderList.Sort((a, b) => byX ? a.X - b.X : a.Y - b.Y);
            foreach (Rect box in borderList)
            {
                // 只看框内内容，不含边框本身
                List<Rect> inner = FindRects(img, box.X, box.Y, box.Width, box.Height, true);
                if (inner.Count < 2)
                {
                    throw new Exception("主观题边框内未找到定位点和分数区");
                }
                finalLeftRectList.Add(inner[0]);
                finalRightRectList.Add(inner.OrderBy(r => r.Right).Last());
            }
        }

        /// <summary>
        /// 检查分数点: 0 usable, -1 two boxes overlap, -2 a box's width or height differs from
        /// the first box by more than shapeRatio, -3 a box's centre lies outside the first box's
        /// rows (more than one row).
        /// </summary>
        public static int checkResult(List<RectangleF> options)
        {
            if (options == null || options.Count == 0)
            {
                return 0;
            }
            RectangleF first = options[0];
            foreach (RectangleF item in options)
            {
                float centerY = item.Y + item.Height / 2f;
                if (centerY < first.Top || centerY > first.Bottom)
                {
                    return -3;
                }
            }
            for (int i = 0; i < options.Count; i++)
            {
                for (int j = i + 1; j < options.Count; j++)
                {
                    if (options[i].IntersectsWith(options[j]))
                    {
                        return -1;
                    }
                }
            }
            foreach (RectangleF item in options)
            {
                if (Math.Abs(first.Width - item.Width) / item.Width > shapeRatio || Math.Abs(first.Height - item.Height) / item.Height > shapeRatio)
                {
                    return -2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Outer contours of the dark content of an area, noise dropped, in page coordinates,
        /// sorted left to right. inBox: the area is a framed box; its frame is left out and what
        /// lies inside the frame is returned.
        /// </summary>
        private static List<Rect> FindRects(Bitmap img, int x, int y, int width, int height, bool inBox = false)
        {
            Mat srcMat = BitmapConverter.ToMat(img);
            Rect area = new Rect(x, y, width, height).Intersect(new Rect(0, 0, srcMat.Cols, srcMat.Rows));
            List<Rect> result = new List<Rect>();
            if (area.Width <= 0 || area.Height <= 0)
            {
                return result;
            }
            Mat cutMat = new Mat(srcMat, area);
            Mat gray = cutMat;
            if (cutMat.Channels() > 1)
            {
                gray = new Mat();
                Cv2.CvtColor(cutMat, gray, cutMat.Channels() == 4 ? ColorConversionCodes.BGRA2GRAY : ColorConversionCodes.BGR2GRAY, 0);
            }
            Mat towVluesMat = new Mat();//二值图像
            Cv2.Threshold(gray, towVluesMat, 128, 255, ThresholdTypes.BinaryInv);
            OpenCvSharp.Point[][] contours;
            HierarchyIndex[] hierarchyIndexes;
            Cv2.FindContours(towVluesMat, out contours, out hierarchyIndexes, mode: inBox ? RetrievalModes.CComp : RetrievalModes.External, method: ContourApproximationModes.ApproxSimple);
            for (int i = 0; i < contours.Length; i++)
            {
                Rect r = Cv2.BoundingRect(contours[i]);
                // CComp: holes have a parent; the frame is as large as the area
                if (inBox && (hierarchyIndexes[i].Parent >= 0 || (r.Width * 10 >= area.Width * 9 && r.Height * 10 >= area.Height * 9)))
                {
                    continue;
                }
                if (r.Width >= minSide && r.Height >= minSide)
                {
                    result.Add(new Rect(r.X + area.X, r.Y + area.Y, r.Width, r.Height));
                }
            }
            result.Sort((a, b) => a.X - b.X);
            return result;
        }
    }
}
