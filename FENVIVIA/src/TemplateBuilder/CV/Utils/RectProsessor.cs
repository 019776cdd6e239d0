/*
 * Geometry helpers on OpenCV Rects, used to filter and merge contour boxes. They cover corner
 * points, inclusive point and containment tests, per-axis overlap and gap, a closeness test
 * combining both gaps, and the union of a list. The overlap and distance methods build on the
 * corner and axis helpers, so they share one edge rule: a point on the right or bottom edge
 * (X+Width, Y+Height) counts as inside.
 */
using OpenCvSharp;
using System.Collections.Generic;

namespace FENVIVIA.TemplateBuilder.CV.Utils
{
    public class RectProsessor : IRectProsessor
    {
        /// <summary>
        /// Corners use X+Width and Y+Height, which lie one past the last pixel column and row of
        /// the rect.
        /// </summary>
        public Point LeftTopPoint(Rect rect)
        {
            return new Point(rect.X, rect.Y);
        }
        public Point LeftBottomPoint(Rect rect)
        {
            return new Point(rect.X, rect.Y + rect.Height);
        }
        public Point RightTopPoint(Rect rect)
        {
            return new Point(rect.X + rect.Width, rect.Y);
        }
        public Point RightBottomPoint(Rect rect)
        {
            return new Point(rect.X + rect.Width, rect.Y + rect.Height);
        }


        public bool PointInRect(Point point, Rect rect)
        {
            // Both bounds are inclusive: for (0,0,10,10), the point (10,10) is inside.
            if (point.X >= rect.X && point.X <= rect.X + rect.Width
               && point.Y >= rect.Y && point.Y <= rect.Y + rect.Height)
                return true;
            return false;
        }
        public bool RectInRect(Rect insideRect, Rect outRect)
        {
            // All four corners must be inside; because bounds are inclusive, a rect is inside
            // itself and inside any rect that shares its edges.
            var p1 = LeftTopPoint(insideRect);
            var p2 = RightTopPoint(insideRect);
            var p3 = LeftBottomPoint(insideRect);
            var p4 = RightBottomPoint(insideRect);
            return PointInRect(p1, outRect)
                && PointInRect(p2, outRect)
                && PointInRect(p3, outRect)
                && PointInRect(p4, outRect);
        }
        public bool RectOverlap(Rect rectA, Rect rectB)
        {
            var rectAP1 = LeftTopPoint(rectA);
            var rectAP2 = RightTopPoint(rectA);
            var rectAP3 = LeftBottomPoint(rectA);
            var rectAP4 = RightBottomPoint(rectA);
            var rectBP1 = LeftTopPoint(rectB);
            var rectBP2 = RightTopPoint(rectB);
            var rectBP3 = LeftBottomPoint(rectB);
            var rectBP4 = RightBottomPoint(rectB);
            // True when any corner of either rect lies in the other. Touching counts: (0,0,10,10)
            // and (10,0,5,5) overlap because (10,0) sits on the first rect's right edge.
            if (PointInRect(rectAP1, rectB) || PointInRect(rectAP2, rectB)
                || PointInRect(rectAP3, rectB) || PointInRect(rectAP4, rectB)
                || PointInRect(rectBP1, rectA) || PointInRect(rectBP2, rectA)
                || PointInRect(rectBP3, rectA) || PointInRect(rectBP4, rectA))
                return true;
            return false;
        }
        public bool DistanceLessThen(Rect rectA, Rect rectB, int distancePixel)
        {
            // An overlapping axis gives -1, which passes any non-negative limit; e.g. A(0,0,10,10)
            // and B(14,2,10,10) have an X gap of 4 and overlapping Y, so with a limit of 6 both
            // tests pass.
            bool x = GetDistanceXaxis(rectA, rectB) <= distancePixel ? true : false;
            bool y = GetDistanceYaxis(rectA, rectB) <= distancePixel ? true : false;
            if (x)
            {
                if (y)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 获得RectA和RectB的距离，如果没有重合部分的话，如果有重合的部分，则为other
        /// </summary>
        /// <param name="rectA"></param>
        /// <param name="rectB"></param>
        /// <returns></returns>
        public int GetDistanceXaxis(Rect rectA, Rect rectB)
        {
            if (XaxisOverlap(rectA, rectB))
            {
                return -1;
            }
            else
            {
                // The rect with the smaller X is the left one, and the gap runs from its right
                // edge to the other's left edge, so touching rects give 0; equal X always counts
                // as overlap and never reaches here.
                Rect firstRect = rectA.X < rectB.X ? rectA : rectB;
                Rect secondRect = rectA.X < rectB.X ? rectB : rectA;
                return secondRect.X - (firstRect.X + firstRect.Width);
            }
        }

        public int GetDistanceYaxis(Rect rectA, Rect rectB)
        {
            if (YaxisOverlap(rectA, rectB))
            {
                return -1;
            }
            else
            {
                // Vertical version of the X gap, measured from the upper rect's bottom edge.
                Rect firstRect = rectA.Y < rectB.Y ? rectA : rectB;
                Rect secondRect = rectA.Y < rectB.Y ? rectB : rectA;
                return secondRect.Y - (firstRect.Y + firstRect.Height);
            }
        }

        public bool XaxisOverlap(Rect rectA, Rect rectB)
        {
            var axisAX = rectA.X;
            var axisAY = rectA.X + rectA.Width;
            var axisaX = rectB.X;
            var axisAaY = rectB.X + rectB.Width;
            // Separate only when one interval starts strictly first and ends at or before the
            // other's start; equal starts always overlap, while touching intervals such as [0,10]
            // and [10,15] do not.
            if (axisAX < axisaX && axisAY <= axisaX || (axisaX < axisAX && axisAaY <= axisAX))
            {
                return false;
            }
            return true;
        }

        public bool YaxisOverlap(Rect rectA, Rect rectB)
        {
            var axisAX = rectA.Y;
            var axisAY = rectA.Y + rectA.Height;
            var axisaX = rectB.Y;
            var axisAaY = rectB.Y + rectB.Height;
            // Vertical version of the same interval test.
            if (axisAX < axisaX && axisAY <= axisaX || (axisaX < axisAX && axisAaY <= axisAX))
            {
                return false;
            }
            return true;
        }

        public Rect MergeRect(List<Rect> rects)
        {
            // Needs at least one rect because rects[0] is read first. The | operator gives the
            // smallest rect covering both, e.g. (0,0,10,10) | (20,5,10,10) = (0,0,30,15). Items
            // equal to the first are skipped, which leaves the union unchanged.
            var resultRect = rects[0];
            foreach (var item in rects)
            {
                if (rects[0] != item)
                {
                    resultRect = resultRect | item;
                }
            }
            return resultRect;
        }
    }
}
