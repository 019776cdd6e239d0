/*
 * Mat helpers for template building: cut a Bitmap region into a Mat, find contours as a Rect list,
 * denoise at a given level and make horizontal and vertical Mats. Debug overloads draw a single or
 * nested Rect list, and show defaults to true.
 */
using OpenCvSharp;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.TemplateBuilder.CV.Utils
{
    internal interface IMatProsessor
    {
        Mat ToMat(Bitmap bitmap, Rect rect);
        List<Rect> FindContours(Mat mat);
        Mat TowValues(Mat mat);
        Mat DenoisedMat(Mat mat,int denoisedLevel);
        Mat ToHorizontalMat(Mat sourceMat);
        Mat ToVerticalMat(Mat sourceMat);
        void DebugShowMat(Mat mat,string matName,bool show=true);
        Mat DebugShowMat(Mat sourceMat, List<Rect> rectList, string matName, bool show = true);
        void DebugShowMatAndSequence(Mat sourceMat, List<Rect> rectList, string matName);
        Mat DebugShowMat(Mat sourceMat, List<List<Rect>> rectList, string matName, bool show = true);
    }
}
