/*
 * Models one correction-point area on a card image: a frame (border) and a feature rectangle that
 * FitRectUseCV finds inside it. Both creation and Resize pass the fitted rectangle, the frame and
 * a size taken from the feature to CvUtil.SimilarCheck, and that result sets IsCreatedSuccessful.
 * DrawObjects shows the frame and the feature as linked drawing objects. SaveTmpl and LoadTmpl
 * store and restore both rectangles through FuZhuDingWeiModel. The static CheckPosition takes the
 * feature rectangles of a list of these templates and tests that they sit in separate image
 * corners, far enough apart.
 */
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.TemplateBuilder.CV;
using FENVIVIA.TemplateBuilder.UI.Draw;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static FENVIVIA.TemplateBuilder.Constent;

namespace FENVIVIA.TemplateBuilder.Model
{
    /// <summary>
    /// 辅助定位区
    /// </summary>
    class FuZhuDingWeiTmpl : BaseTmpl
    {
        /// <summary>
        /// Fitted rectangle inside the frame. A fit with zero width and zero height marks the area
        /// as blank. GetBorderRect, CheckInnerContent and CheckPosition all work on this rectangle,
        /// not on border.
        /// </summary>
        private RectangleF feature;

        /// <summary>
        /// 辅助定位点是否是空白区域，没有边框
        /// </summary>
        public bool IsBlankArea { get; set; }

        public FuZhuDingWeiTmpl() : base()
        {
            Title = "纠偏点";
        }
        /// <summary>
        /// 构建辅助定位
        /// </summary>
        /// <param name="x">生成辅助定位边框的X</param>
        /// <param name="y">生成辅助定位边框的Y</param>
        /// <param name="width">生成辅助定位边框的Width</param>
        /// <param name="height">生成辅助定位边框的Heigh</param>
        public FuZhuDingWeiTmpl(Bitmap image, float x, float y, float width, float height)
            : base(x, y, width, height)
        {
            // The fit searches the given image within border. Its result decides both the blank
            // check below and the similarity check.
            feature = FitRectUseCV(image, border);
            // A zero-sized fit marks a blank area; IsCreatedSuccessful is left unset and Title
            // is not assigned here.
            if (feature.Width == 0 && feature.Height == 0)
            {
                IsBlankArea = true;
                return;
            }

            // OpenCV needs whole pixels, so the float rectangles are truncated, not rounded. For
            // example, X 12.8 becomes 12.
            Rect featureRect = new Rect((int)feature.X, (int)feature.Y, (int)feature.Width, (int)feature.Height);
            Rect borderRect = new Rect((int)border.X, (int)border.Y, (int)border.Width, (int)border.Height);
            IsCreatedSuccessful = SimilarCheck(image, featureRect, borderRect);
            Title = "纠偏点";
        }

        private bool SimilarCheck(Bitmap image, Rect featureRect, Rect borderRect)
        {
            // logoSize is the longer side of the feature, and it stays at 100 when the feature is
            // square. A 40x60 feature gives 60; a 50x50 feature gives 100.
            int logoSize = 100;
            if (featureRect.Width > featureRect.Height)
            {
                logoSize = featureRect.Width;
            }
            else if (featureRect.Width < featureRect.Height)
            {
                logoSize = featureRect.Height;
            }
            return CvUtil.SimilarCheck(image, featureRect, borderRect, logoSize);
        }

        /// <summary>
        /// 边框是否分析过大
        /// </summary>
        /// <returns></returns>
        public bool BorderOverFlow()
        {
            // If either side is over 300 pixels, the frame counts as overflow. A 301x50 frame
            // returns true; a 300x300 frame returns false.
            if (border.Width > 300 || border.Height > 300)
            {
                return true;
            }
            return false;
        }

        public override System.Collections.Generic.List<UI.Draw.DrawObject> DrawObjects()
        {
            var result = base.DrawObjects();
            // Two or more objects from the base are taken as the frame and feature already being
            // present, so nothing is added again.
            if (result.Count >= 2)
            {
                return result;
            }
            // The frame carries the template id that Resize matches. It can be resized but not
            // moved. It is added before the feature box, and that order is what DrawObjects()[0]
            // in Resize relies on to reach the frame.
            DrawObject selectObj = new DrawObject(border, GetId());
            selectObj.DefaultStroke();
            selectObj.Select();
            selectObj.Title = "定位区域";
            selectObj.Resizable = true;
            selectObj.Moveable = false;
            selectObj.Delete += DrawObject_Delete;
            // The feature box has no id and is a child of the frame. It is drawn in blue and can
            // be neither moved nor resized, so only the frame ever reaches Resize.
            DrawObject featureRect = new DrawObject(feature, null);
            featureRect.Parent = selectObj;
            featureRect.DefaultStroke();
            featureRect.Stroke = Color.Blue;
            featureRect.Title = Title;
            featureRect.Resizable = false;
            featureRect.Moveable = false;
            featureRect.Delete += DrawObject_Delete;
            result.Add(selectObj);
            result.Add(featureRect);
            return result;
        }

        private void DrawObject_Delete(object sender, List<DrawObject> e)
        {
            // The sender is treated as the template list and the event argument as the drawing
            // list. This template's drawing objects are removed from the drawing list first, then
            // the template itself from the template list.
            var list = sender as List<BaseTmpl>;
            foreach (var item in m_drawObjects)
            {
                e.Remove(item);
            }
            list.Remove(this);
        }

        public override object SaveTmpl()
        {
            FuZhuDingWeiModel model = new FuZhuDingWeiModel();
            model.Border = RectModel.FromRect(border);
            model.Feature = RectModel.FromRect(feature);
            return model;
        }

        public override BaseTmpl LoadTmpl(object tmpl)
        {
            FuZhuDingWeiModel model = tmpl as FuZhuDingWeiModel;
            border = model.Border.ToRect();
            // A model without Feature leaves the current feature unchanged. On an instance made
            // with the parameterless constructor, that is an empty rectangle.
            if (model.Feature != null)
            {
                feature = model.Feature.ToRect();
            }
            return this;
        }

        public override TmplType GetTmplType()
        {
            return TmplType.FuZhuDingWei;
        }

        public override void Resize(string id, RectangleF rect)
        {
            // Only the frame's id is handled. If the new frame does not fully contain the current
            // feature, it is rejected and the drawn frame goes back to the old border.
            if (id == GetId())
            {
                if (!rect.Contains(feature))
                {
                    DrawObjects()[0].ResetArea(border);
                    return;
                }
                // The fit is redone on the current page's card image within the proposed frame and
                // then checked for similarity. replaceRect is used only for this check, so feature
                // keeps its old value. border takes the new rectangle only when the check passes.
                RectangleF replaceRect = FitRectUseCV(Controller.TmplBuilderController.Instance.CurrentPage.CardImage, rect);
                Rect newRect = new Rect((int)replaceRect.X, (int)replaceRect.Y, (int)replaceRect.Width, (int)replaceRect.Height);
                Rect border1 = new Rect((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
                IsCreatedSuccessful = SimilarCheck(Controller.TmplBuilderController.Instance.CurrentPage.CardImage, newRect, border1);
                if (IsCreatedSuccessful)
                {
                    border = rect;
                }
                else
                {
                    DrawObjects()[0].ResetArea(border);
                }
            }
        }

        /// <summary>
        /// 获取黑块的Rect
        /// </summary>
        /// <returns></returns>
        public Rect GetBorderRect()
        {
            // Returns the feature rectangle, not border, truncated to whole pixels. CheckPosition
            // uses these rectangles to place each point.
            return new Rect((int)feature.X, (int)feature.Y, (int)feature.Width, (int)feature.Height);
        }

        /// <summary>
        /// 检查框内是否有大面积相同的颜色
        /// </summary>
        /// <param name="CardImage"></param>
        /// <returns></returns>
        public bool CheckInnerContent(Bitmap CardImage)
        {
            // The whole card is converted to a Mat, and getDotRatio then measures only the feature
            // region. A ratio under 0.05 returns false; for example, 40 zero pixels out of 1000
            // gives 0.04.
            Mat imgMat = BitmapConverter.ToMat(CardImage);
            double dotRatio = getDotRatio(imgMat, (int)feature.X, (int)feature.Y, (int)feature.Width, (int)feature.Height);
            if (dotRatio < 0.05)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 四定位点在图片中的位置检查
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="fuZhuDingWeiList"></param>
        /// <returns></returns>
        public static bool CheckPosition(Bitmap bitmap, List<BaseTmpl> fuZhuDingWeiList)
        {
            // Every item must be a FuZhuDingWeiTmpl, otherwise the cast throws.
            List<Rect> blankFuZhuDingWeiList = fuZhuDingWeiList.Select((item) =>
            {
                FuZhuDingWeiTmpl fuZhuDingWeiTmpl = (FuZhuDingWeiTmpl)item;
                return fuZhuDingWeiTmpl.GetBorderRect();
            }).ToList();
            int imageWidth = bitmap.Width;
            int imageHeight = bitmap.Height;
            // A default Rect with all fields zero marks a corner that has no point. The Equals
            // checks below test for this value.
            Rect leftTop = new Rect();
            Rect rightTop = new Rect();
            Rect leftDown = new Rect();
            Rect rightDown = new Rect();
            List<Rect> btList = blankFuZhuDingWeiList.FindAll((item) =>
            {
                // A rectangle belongs to a corner only if it lies entirely on one side of both
                // integer half lines. A rectangle that crosses a centre line joins no corner. More
                // than one rectangle in any corner fails the whole check.
                return item.X + item.Width < imageWidth / 2 && item.Y + item.Height < imageHeight / 2;
            });
            if (btList.Count > 1)
            {
                return false;
            }
            if (btList.Count == 1)
            {
                leftTop = btList[0];
            }
            List<Rect> rtList = blankFuZhuDingWeiList.FindAll((item) =>
            {
                return item.X > imageWidth / 2 && item.Y + item.Height < imageHeight / 2;
            });
            if (rtList.Count > 1)
            {
                return false;
            }
            if (rtList.Count == 1)
            {
                rightTop = rtList[0];
            }
            List<Rect> bdList = blankFuZhuDingWeiList.FindAll((item) =>
            {
                return item.X + item.Width < imageWidth / 2 && item.Y > imageHeight / 2;
            });
            if (bdList.Count > 1)
            {
                return false;
            }
            if (bdList.Count == 1)
            {
                leftDown = bdList[0];
            }
            List<Rect> rdList = blankFuZhuDingWeiList.FindAll((item) =>
            {
                return item.X > imageWidth / 2 && item.Y > imageHeight / 2;
            });
            if (rdList.Count > 1)
            {
                return false;
            }
            if (rdList.Count == 1)
            {
                rightDown = rdList[0];
            }

            // rowFirst is the left-side point whose right edge reaches furthest right, whether it
            // is top or bottom. rowSecond, built below, is the right-side point that starts
            // furthest left.
            Rect rowFirst = new Rect();
            if (leftTop.Equals(new Rect()))
            {
                rowFirst = leftDown;
            }
            else if (leftDown.Equals(new Rect()))
            {
                rowFirst = leftTop;
            }
            else
            {
                rowFirst = leftTop.X + leftTop.Width > leftDown.X + leftDown.Width ? leftTop : leftDown;
            }

            Rect rowSecond = new Rect();
            if (rightTop.Equals(new Rect()))
            {
                rowSecond = rightDown;
            }
            else if (rightDown.Equals(new Rect()))
            {
                rowSecond = rightTop;
            }
            else
            {
                rowSecond = rightTop.X < rightDown.X ? rightTop : rightDown;
            }
            // The horizontal gap between them must be at least a third of the image width. For a
            // 1200-pixel-wide image, a left point ending at 150 and a right point starting at 1050
            // leave a gap of 900, which passes the 400 minimum. If there are no left points,
            // rowFirst is the zero rect and the gap is simply rowSecond.X.
            if (rowSecond.X - rowFirst.X - rowFirst.Width < imageWidth / 3)
            {
                return false;
            }


            // The same test runs vertically. The lower edge of the top points is compared with the
            // upper edge of the bottom points, and the gap must be at least a third of the height.
            Rect colFirst = new Rect();
            if (leftTop.Equals(new Rect()))
            {
                colFirst = rightTop;
            }
            else if (rightTop.Equals(new Rect()))
            {
                colFirst = leftTop;
            }
            else
            {
                colFirst = leftTop.Y + leftTop.Height > rightTop.Y + rightTop.Height ? leftTop : rightTop;
            }

            Rect colSecond = new Rect();
            if (leftDown.Equals(new Rect()))
            {
                colSecond = rightDown;
            }
            else if (rightDown.Equals(new Rect()))
            {
                colSecond = leftDown;
            }
            else
            {
                colSecond = leftDown.Y < rightDown.Y ? leftDown : rightDown;
            }
            if (colSecond.Y - colFirst.Y - colFirst.Height < imageHeight / 3)
            {
                return false;
            }

            return true;
        }

        private double getDotRatio(Mat imgMat, int x, int y, int width, int height)
        {
            // The ROI Mat shares memory with imgMat, so the binary threshold rewrites that region
            // in place. Values above 50 become 255 and the rest become 0. The loop then counts the
            // zero pixels.
            Mat roiMat = new Mat(imgMat, new Rect(x, y, width, height));
            Cv2.Threshold(roiMat, roiMat, 50, 255, ThresholdTypes.Binary);
            int sum = 0;
            int paperBackColor = 0;
            for (int c = 0; c < roiMat.Cols; c++)
            {
                for (int r = 0; r < roiMat.Rows; r++)
                {
                    if (r < roiMat.Rows && c < roiMat.Cols)
                    {
                        if (roiMat.At<byte>(r, c) == paperBackColor)
                        {
                            sum += 1;
                        }
                    }
                }
            }
            // The result is zero pixels divided by ROI area. For example, 30 zero pixels out of
            // 600 gives 0.05.
            double ratio = (double)sum / (roiMat.Cols * roiMat.Rows);
            return ratio;
        }
    }
}
