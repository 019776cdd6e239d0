/*
 * Defines an AB-paper template region. On creation it asks CvUtil for boxes inside the drawn
 * border and keeps two non-overlapping ones as options; otherwise it keeps one centred
 * placeholder. It also places a locating feature box to the left of the border. DrawObjects turns
 * the border, options and feature into one parent draw object with children in the cached base
 * list, and Resize maps edits back by id and list position. SaveTmpl and LoadTmpl move the
 * rectangles through an ABPaperModel, and checkBlankRect tests the regions on a scanned image and
 * returns a status code.
 */
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.TemplateBuilder.CV;
using FENVIVIA.TemplateBuilder.UI.Draw;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FENVIVIA.TemplateBuilder.Model
{
    class ABPaperTmpl : BaseTmpl
    {
        public string GroupId { get; set; }
        /// <summary>
        /// Locating box to the left of the border. It stays empty when the border starts at x 100
        /// or less.
        /// </summary>
        private RectangleF feature;
        /// <summary>
        /// Resize compares ids against this value, so it must be set before the feature draw object
        /// is created.
        /// </summary>
        private string featrueId;
        /// <summary>
        /// Option boxes in image coordinates. Their order matches the child draw objects that
        /// follow the parent, which Resize relies on.
        /// </summary>
        private List<RectangleF> options;

        public ABPaperTmpl()
            : base()
        {
        }

        public ABPaperTmpl(Bitmap image, float x, float y, float width, float height)
            : base(x, y, width, height)
        {
            options = new List<RectangleF>();

            // CvUtil.FitABBorder fills this list through the ref argument, and only its count and
            // rectangles are used here.
            List<OpenCvSharp.Rect> rectList = new List<OpenCvSharp.Rect>();
            RectangleF newBorder = FitBorderUseCV(image, rectList);

            if (rectList.Count() == 2)
            {
                double IoU = overlap(rectList[0], rectList[1]);
                if (IoU > 0)
                {
                    // Fallback box at half the border's size, centred in it. For example, a border
                    // at (300, 50) of 200 x 100 gives (350, 75) of 100 x 50, which the user can
                    // then adjust.
                    RectangleF option = new RectangleF()
                    {
                        X = border.X + border.Width / 4,
                        Y = border.Y + border.Height / 4,
                        Width = border.Width / 2,
                        Height = border.Height / 2
                    };
                    options.Add(option);
                    IsCreatedSuccessful = false;
                }
                else
                {
                    for (int i = 0; i < 2; i++)
                    {
                        RectangleF item = new RectangleF()
                        {
                            X = (float)rectList[i].X,
                            Y = (float)rectList[i].Y,
                            Width = (float)rectList[i].Width,
                            Height = (float)rectList[i].Height,
                        };
                        options.Add(item);
                    }
                    IsCreatedSuccessful = true;
                }
            }
            else
            {
                RectangleF option = new RectangleF()
                {
                    X = border.X + border.Width / 4,
                    Y = border.Y + border.Height / 4,
                    Width = border.Width / 2,
                    Height = border.Height / 2
                };
                options.Add(option);
                IsCreatedSuccessful = false;
            }

            // The feature needs room on the left. With border.X 300 it spans x 200 to 280, leaving
            // a 20 pixel gap before the border.
            if (border.X > 100)
            {
                feature = new RectangleF(border.X - 100, border.Y, 80, border.Height);
                SetFeatrueId();
            }

            Title = "AB卷";
        }

        /// <summary>
        /// 计算矩形相交部分面积
        /// </summary>
        /// <param name="box1"></param>
        /// <param name="box2"></param>
        /// <returns></returns>
        private double overlap(OpenCvSharp.Rect box1, OpenCvSharp.Rect box2)
        {
            // Returns the intersection area, not a ratio. Boxes that are apart or only touch along
            // an edge give 0, while (0,0,10,10) and (5,5,10,10) give 5 x 5 = 25.
            if (box1.X > box2.X + box2.Width) { return 0; }
            if (box1.Y > box2.Y + box2.Height) { return 0; }
            if (box1.X + box1.Width < box2.X) { return 0; }
            if (box1.Y + box1.Height < box2.Y) { return 0; }
            double colInt = Math.Min(box1.X + box1.Width, box2.X + box2.Width) - Math.Max(box1.X, box2.X);
            double rowInt = Math.Min(box1.Y + box1.Height, box2.Y + box2.Height) - Math.Max(box1.Y, box2.Y);
            double intersection = colInt * rowInt;
            return intersection;
        }

        /// <summary>
        /// 获得相交框
        /// </summary>
        /// <param name="img"></param>
        /// <param name="rectList"></param>
        /// <returns></returns>
        protected RectangleF FitBorderUseCV(Bitmap img, List<OpenCvSharp.Rect> rectList)
        {
            // Rounds the border to whole pixels for CvUtil. The adjusted ref values are used only
            // when FitABBorder returns true; otherwise the result is RectangleF.Empty.
            int x = (int)Math.Round(border.X, 0);
            int y = (int)Math.Round(border.Y, 0);
            int width = (int)Math.Round(border.Width, 0);
            int height = (int)Math.Round(border.Height, 0);

            RectangleF newBorder = new RectangleF();
            
            if (CvUtil.FitABBorder(img, ref x, ref y, ref width, ref height,ref rectList))
            {
                newBorder.X = x;
                newBorder.Y = y;
                newBorder.Width = width;
                newBorder.Height = height;
            }
            else
            {
                newBorder = RectangleF.Empty;
            }

            return newBorder;
        }

        private RectangleF ResizeArea(RectangleF area)
        {
            // RectangleF is a struct, so this sets the size on a copy and returns it, keeping the
            // position and leaving the caller's rectangle untouched.
            area.Width = 55;
            area.Height = 30;
            return area;
        }

        public override List<DrawObject> DrawObjects()
        {
            // The base returns m_drawObjects itself, so a non-empty list means the draw objects
            // were already built, and the adds below fill that same cached list.
            List<DrawObject> list = base.DrawObjects();

            if (list.Count > 0)
                return list;

            // The parent sits at index 0 with the template id. Options follow at indices 1 to
            // options.Count and the feature comes last, an order Resize depends on.
            DrawObject drawObjectParent = new DrawObject(border, GetId());
            drawObjectParent.DefaultStroke();
            drawObjectParent.Select();
            drawObjectParent.Title = Title;
            drawObjectParent.Resizable = true;
            drawObjectParent.Delete += DrawObject_Delete;
            list.Add(drawObjectParent);

            foreach (RectangleF item in options)
            {
                DrawObject option = new DrawObject(item, null);
                option.Resizable = true;
                option.Moveable = true;
                option.Parent = drawObjectParent;
                option.DefaultStroke();

                list.Add(option);
            }

            if (!(feature.IsEmpty))
            {
                // A fresh feature id is issued each time the list is built, before the draw object
                // takes it.
                SetFeatrueId();

                DrawObject drawObject = new DrawObject(feature, GetFeatrueId());
                drawObject.DefaultStroke();
                drawObject.Parent = drawObjectParent;
                drawObject.Stroke = Color.Blue;
                drawObject.Title = "定位";
                drawObject.Moveable = true;
                drawObject.Resizable = true;
                list.Add(drawObject);

            }


            return list;
        }


        private void DrawObject_Delete(object sender, List<DrawObject> e)
        {
            // The sender must be the page's template list. This template's draw objects are
            // removed from the shared list e, then the template is removed from the page.
            List<BaseTmpl> parent = sender as List<BaseTmpl>;
            foreach (DrawObject obj in m_drawObjects)
            {
                e.Remove(obj);
            }
            parent.Remove(this);
        }

        public override Constent.TmplType GetTmplType()
        {
            return Constent.TmplType.ABPaper;
        }

        public override void Resize(string id, RectangleF rect)
        {
            if (id == GetId())
            {
                border = rect;
            }
            else if (id == GetFeatrueId())
            {
                feature = rect;
            }
            else
            {
                // Options are found by position: subtracting one skips the parent at index 0, and
                // the bound keeps the feature's later index out. With two options, index 2 updates
                // options[1].
                int index = m_drawObjects.FindIndex(item => item.Id == id);
                if (index <= options.Count)
                    options[index - 1] = rect;
            }
        }

        public override object SaveTmpl()
        {
            ABPaperModel model = new ABPaperModel();
            model.Border = RectModel.FromRect(this.border);
            model.Options = new List<RectModel>();
            model.Title = this.Title;
            for (int i = 0; i < options.Count; i++)
            {
                RectangleF item = options[i];
                RectModel rect = RectModel.FromRect(item);
                model.Options.Add(rect);
            }
            model.Feature = RectModel.FromRect(feature);

            return model;
        }

        public override BaseTmpl LoadTmpl(object tmpl)
        {
            // tmpl must be an ABPaperModel; any other object casts to null and the next line
            // throws. The feature id is issued later, when DrawObjects builds the list.
            ABPaperModel config = tmpl as ABPaperModel;
            this.border = config.Border.ToRect();
            this.options = config.OptionsToRectList();
            this.feature = config.Feature.ToRect();
            this.Title = config.Title;
            return this;
        }

        private void SetFeatrueId()
        {
            featrueId = Guid.NewGuid().ToString();
        }

        private string GetFeatrueId()
        {
            return featrueId;
        }

        /// <summary>
        /// 判断是不是空白卡
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public int checkBlankRect(Bitmap image)
        {
            // Checks run in order and the first failure sets the code. The codes are -1 for a
            // feature under 20 x 10 and -5 when there are not exactly two options. Next come -3
            // for a first option under 20 x 10, -2 for a feature under 5% dark, -4 for a first
            // option under 2% dark and -6 for overlapping options. 0 means every check passed.
            Mat imgMat = image.ToMat();
            if (feature.Width < 20 || feature.Height < 10) {
                return -1;
            }
            if (options.Count != 2)
            {
                return -5;
            }
            if (options[0].Width < 20 || options[0].Height < 10)
            {
                return -3;
            }
            double dotRatio = getDotRatio(imgMat, (int)feature.X, (int)feature.Y, (int)feature.Width, (int)feature.Height);
            if (dotRatio < 0.05) {
                return -2;
            }
            dotRatio = getDotRatio(imgMat, (int)options[0].X, (int)options[0].Y, (int)options[0].Width, (int)options[0].Height);
            if (dotRatio < 0.02)
            {
                return -4;
            }
            Rect Q0 = new Rect((int)options[0].X, (int)options[0].Y, (int)options[0].Width, (int)options[0].Height);
            Rect Q1 = new Rect((int)options[1].X, (int)options[1].Y, (int)options[1].Width, (int)options[1].Height);
            double IoU = overlap(Q0, Q1);
            if (IoU > 0)
            {
                return -6;
            }

            return 0;
        }

        /// <summary>
        /// 检测x,y左侧宽度为width,高度为height矩形区域内纯黑的那部分占了多少比列
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private double getDotRatio(Mat imgMat, int x, int y, int width, int height)
        {
            // A Mat built from a Mat and a Rect is a view into imgMat's pixels, so the threshold
            // below rewrites that region of imgMat too. The rectangle must lie inside the image.
            Mat img = new Mat(imgMat, new Rect(x, y, width, height));
            // Pixels above 20 become 255 and the rest become 0, so only near-black pixels count as
            // dark.
            Cv2.Threshold(img, img, 20, 255, ThresholdTypes.Binary);
            int darkCount = 0;
            for (int col = 0; col < img.Cols; col++)
            {
                for (int row = 0; row < img.Rows; row++)
                {
                    if (row >= img.Rows || col >= img.Cols)
                    {
                        continue;
                    }
                    byte pixel = img.At<byte>(row, col);
                    if (pixel == 0)
                    {
                        darkCount++;
                    }
                }
            }

            // An 80 x 40 region with 160 dark pixels gives 160 / 3200 = 0.05, which exactly meets
            // the feature threshold and passes.
            double darkRatio = darkCount * 1d / (img.Cols * img.Rows);
            return darkRatio;
        }


    }
}
