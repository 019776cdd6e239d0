/*
 * Geometry helpers on OpenCvSharp Rect: corner points, tests for a point or rect inside a rect and
 * for overlap, distance and overlap along each axis, a check against a distance limit, and merging
 * a list into one Rect.
 */
using OpenCvSharp;
using System.Collections.Generic;

namespace FENVIVIA.TemplateBuilder.CV.Utils
{
    internal interface IRectProsessor
    {
        Point LeftTopPoint(Rect rect);
        Point LeftBottomPoint(Rect rect);
        Point RightTopPoint(Rect rect);
        Point RightBottomPoint(Rect rect);
        bool PointInRect(Point point,Rect rect);
        bool RectInRect(Rect insideRect, Rect outRect);
        bool RectOverlap(Rect rectA, Rect rectB);
        bool DistanceLessThen(Rect rectA, Rect rectB, int distance);
        int GetDistanceXaxis(Rect rectA, Rect rectB);
        int GetDistanceYaxis(Rect rectA, Rect rectB);
        bool XaxisOverlap(Rect rectA, Rect rectB);
        bool YaxisOverlap(Rect rectA, Rect rectB);
        Rect MergeRect(List<Rect> rects);
    }
}
