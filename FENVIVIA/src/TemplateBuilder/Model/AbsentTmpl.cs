/*
 * Builds and edits one template region on a page image: a border, a list of option rectangles (the
 * constructor creates exactly one) and an optional blue feature rectangle to the left of the
 * border. The constructor derives these from the image. DrawObjects turns them into a border draw
 * object with child objects, and Resize writes edited rectangles back by draw-object id. SaveTmpl
 * and LoadTmpl convert to and from AbsentModel, and checkBlankRect measures dark-pixel ratios in
 * the feature and the first option and returns a status code.
 */
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.TemplateBuilder.UI.Draw;
using System;
using System.Drawing;
using System.Collections.Generic;

namespace FENVIVIA.TemplateBuilder.Model
{
    /// <summary>
    /// 缺考框对应类
    /// </summary>
    class AbsentTmpl : BaseTmpl
    {
        /// <summary>
        /// Empty unless border.X exceeds 100 at construction or a loaded model supplies one;
        /// DrawObjects draws it only when not empty, and checkBlankRect returns -1 when it is
        /// smaller than 20 by 10.
        /// </summary>
        private RectangleF feature;
        /// <summary>
        /// Replaced by a new GUID on every DrawObjects build, so Resize matches the feature only
        /// against the id of the most recent build.
        /// </summary>
        private string featrueId;

        /// <summary>
        /// 组号
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// Set by the constructor or LoadTmpl; the parameterless constructor leaves it null.
        /// </summary>
        private List<RectangleF> options;

        public AbsentTmpl()
        {

        }

        public AbsentTmpl(Bitmap image, float x, float y, float width, float height) : base(x, y, width, height)
        {
            options = new List<RectangleF>();

            // The fitted rectangle becomes the option only when wider than 20 and taller than 10;
            // otherwise a centred default is used and creation is reported as failed, though the
            // template still holds one option.
            RectangleF innerRect = FitBorderUseCV(image);
            // 防止裁剪过大区域
            if (innerRect.Width > 20 && innerRect.Height > 10)
            {
                RectangleF option = new RectangleF();
                option.X = innerRect.X;
                option.Y = innerRect.Y;
                option.Width = innerRect.Width;
                option.Height = innerRect.Height;
                options.Add(option);
                IsCreatedSuccessful = true;
            }
            else
            {
                // 按照缺省大小设置
                RectangleF option = new RectangleF();
                // The default option is the middle half of the border: a border at (200,300) sized
                // 100 by 40 gives an option at (225,310) sized 50 by 20.
                option.X = border.X + border.Width / 4;
                option.Y = border.Y + border.Height / 4;
                option.Width = border.Width / 2;
                option.Height = border.Height / 2;
                options.Add(option);
                IsCreatedSuccessful = false;
            }

            // 创建定位点
            if (border.X > 100)
            {
                // The feature starts 100 px left of the border and is 80 px wide, leaving a 20 px
                // gap, with the border's Y and height; for border.X 300 it spans X 200 to 280. The
                // border.X > 100 test keeps its X positive.
                feature = new RectangleF(border.X - 100, border.Y, 80, border.Height);
                SetFeatrueId();
            }
            Title = "缺考标识";
        }

        //针对84机读卡虚线框去噪后过小，重置区域为55*30，最接近虚线框大小
        private RectangleF ResizeArea(RectangleF area)
        {
            area.Width = 55;
            area.Height = 30;

            return area;
        }

        /// <summary>
        /// Objects are built only when the base returns an empty list, in the order border, one
        /// child per option, then the feature; Resize depends on the options starting at index 1.
        /// </summary>
        public override List<DrawObject> DrawObjects()
        {
            var drawObjects = base.DrawObjects();
            if (drawObjects.Count > 0)
            {
                return drawObjects;
            }

            var newOne = new DrawObject(border, GetId());
            newOne.DefaultStroke();
            newOne.Select();
            newOne.Title = this.Title;
            newOne.Resizable = true;
            // Only the border object gets the Delete handler, which removes all of this template's
            // draw objects and the template itself.
            newOne.Delete += DrawObject_Delete;
            drawObjects.Add(newOne);

            foreach (var option in options)
            {
                // Options get a null id, so Resize finds them by their position in m_drawObjects
                // instead.
                DrawObject oddOne = new DrawObject(option, null);
                oddOne.Resizable = true;
                oddOne.Moveable = true;
                oddOne.Parent = newOne;
                oddOne.DefaultStroke();
                drawObjects.Add(oddOne);
            }

            if (!feature.IsEmpty)
            {
                // A fresh id for each build; Resize compares against it.
                SetFeatrueId();
                DrawObject dw = new DrawObject(feature, GetFeatrueId());
                dw.DefaultStroke();
                dw.Parent = newOne;
                dw.Stroke = Color.Blue;
                dw.Title = "定位";
                dw.Moveable = true;
                dw.Resizable = true;
                drawObjects.Add(dw);
            }
            return drawObjects;
        }

        /// <summary>
        /// The sender must be the owning List&lt;BaseTmpl&gt; and e the editor's draw list; both
        /// are changed in place.
        /// </summary>
        private void DrawObject_Delete(object sender, List<DrawObject> e)
        {
            var baseTmpls = sender as List<BaseTmpl>;
            foreach (var item in this.m_drawObjects)
            {
                e.Remove(item);
            }
            baseTmpls.Remove(this);
        }

        public override Constent.TmplType GetTmplType()
        {
            return Constent.TmplType.Absent;
        }

        public override void Resize(string id, RectangleF rect)
        {
            if (id == GetId())
            {
                border = rect;
                return;
            }

            if (id == GetFeatrueId())
            {
                feature = rect;
                return;
            }

            // Index 0 is the border, so draw object n maps to options[n - 1]; with one option, the
            // object at index 1 updates options[0].
            var index = m_drawObjects.FindIndex(item => item.Id == id);
            if (index <= options.Count)
            {
                options[index - 1] = rect;
            }
        }

        /// <summary>
        /// Saves the border, options, title and feature; GroupId and the feature id are not stored,
        /// and the id is regenerated on the next DrawObjects.
        /// </summary>
        public override object SaveTmpl()
        {
            var model = new AbsentModel();
            model.Border = RectModel.FromRect(this.border);
            model.Options = new List<RectModel>();
            model.Title = this.Title;
            for (int i = 0; i < options.Count; i++)
            {
                RectangleF option = options[i];
                RectModel rectModel = RectModel.FromRect(option);
                model.Options.Add(rectModel);
            }
            model.Feature = RectModel.FromRect(feature);
            return model;
        }

        /// <summary>
        /// Expects an AbsentModel and replaces all geometry and the title.
        /// </summary>
        public override BaseTmpl LoadTmpl(object tmpl)
        {
            var model = tmpl as AbsentModel;
            border = model.Border.ToRect();
            options = model.OptionsToRectList();
            feature = model.Feature.ToRect();
            Title = model.Title;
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
        /// Returns -1 when the feature is under 20 by 10 (an empty feature included). It returns 0
        /// when there are no options, and -3 when the first option is under 20 by 10. It returns -2
        /// when under 5% of the feature is dark, -4 when under 2% of the first option's edge band
        /// is dark, and 0 otherwise. The first failing check in that order decides, and only
        /// options[0] is examined.
        /// </summary>
        public int checkBlankRect(Bitmap image)
        {
            var imageMat = OpenCvSharp.Extensions.BitmapConverter.ToMat(image);
            //判断题目框大小
            if (this.feature.Width < 20 || this.feature.Height < 10)
            {
                return -1;
            }

            if (options.Count == 0)
            {
                return 0;
            }
            var option = options[0];
            if (option.Width < 20 || options[0].Height < 10)
            {
                return -3;
            }

            //判断题框空白矩形内有无定位点
            double dotRatio = getDotRatio(imageMat, (int)this.feature.X,
                (int)(float)this.feature.Y,
                (int)feature.Width,
                (int)feature.Height);

            if (dotRatio < 0.05)
            {
                return -2;
            }

            //缺考添加空白率判断
            option = options[0];
            // Uses the edge-band ratio, so marks in the centre of the option do not count.
            dotRatio = getDotRatioBlank(imageMat, (int)option.X, (int)option.Y, (int)option.Width, (int)option.Height);
            if (dotRatio < 0.02)
            {
                return -4;
            }

            return 0;
        }

        /// <summary>
        /// Binarizes the region at 20, so values at or below 20 become 0 and the rest 255, then
        /// counts zero pixels while skipping those strictly inside the middle third in both
        /// directions. The ROI shares pixel data with imgMat, so thresholding also rewrites that
        /// part of the caller's image.
        /// </summary>
        private double getDotRatioBlank(OpenCvSharp.Mat imgMat, int x, int y, int width, int height)
        {
            var roiMat = new OpenCvSharp.Mat(imgMat, new OpenCvSharp.Rect(x, y, width, height));
            OpenCvSharp.Cv2.Threshold(roiMat, roiMat, 20, 255, OpenCvSharp.ThresholdTypes.Binary);

            var rowYuZhi = roiMat.Rows / 3;
            var colYuZhi = roiMat.Cols / 3;
            int dotCount = 0;
            for (int i = 0; i < roiMat.Cols; i++)
            {
                for (int j = 0; j < roiMat.Rows; j++)
                {
                    if (i > colYuZhi && i < roiMat.Cols - colYuZhi
                        && j > rowYuZhi && j < roiMat.Rows - rowYuZhi)
                    {
                        continue;
                    }

                    if (j >= roiMat.Rows || i >= roiMat.Cols)
                    {
                        continue;
                    }
                    var color = roiMat.At<byte>(j, i);
                    if (color == 0)
                    {
                        dotCount++;
                    }
                }
            }
            // The divisor is the region area minus a middle block of (Cols - 2*colYuZhi) by (Rows
            // - 2*rowYuZhi); a 60 by 30 region gives 1800 - 20*10 = 1600.
            double dotRatio = (double)dotCount / (double)((roiMat.Cols * roiMat.Rows) - (roiMat.Cols - colYuZhi * 2) * (roiMat.Rows - rowYuZhi * 2));
            return dotRatio;
        }

        /// <summary>
        /// Same binarization over the whole region; returns zero pixels divided by area, so 80 dark
        /// pixels in a 40 by 20 region give 0.1.
        /// </summary>
        private double getDotRatio(OpenCvSharp.Mat imgMat, int x, int y, int width, int height)
        {
            var roiMat = new OpenCvSharp.Mat(imgMat, new OpenCvSharp.Rect(x, y, width, height));
            OpenCvSharp.Cv2.Threshold(roiMat, roiMat, 20, 255, OpenCvSharp.ThresholdTypes.Binary);

            int dotCount = 0;
            for (int i = 0; i < roiMat.Cols; i++)
            {
                for (int j = 0; j < roiMat.Rows; j++)
                {
                    if (j >= roiMat.Rows || i >= roiMat.Cols)
                    {
                        continue;
                    }
                    var color = roiMat.At<byte>(j, i);
                    if (color == 0)
                    {
                        dotCount++;
                    }
                }
            }
            double dotRatio = (double)dotCount / (double)(roiMat.Cols * roiMat.Rows);
            return dotRatio;
        }
    }

}
