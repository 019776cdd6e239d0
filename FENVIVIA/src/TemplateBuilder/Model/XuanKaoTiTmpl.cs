/*
 * Builds a template region for a group of question numbers picked in a dialog. The constructor
 * fits the border to the image and splits it into equal slots, one option box per question number,
 * then adds a locator box to the left of the border. DrawObjects turns the border, options and
 * locator into draw objects, with the options and locator as children of the border object. Resize
 * sends a changed rectangle back to the border, the locator or an option; an option is found by
 * its index in m_drawObjects less one. SaveTmpl and LoadTmpl convert to and from XuanKaoTiModel,
 * and checkBlankRect counts dark pixels in the locator and first option on an image.
 */
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.MainApp.TemplateBuilder.UI;
using FENVIVIA.TemplateBuilder.UI.Draw;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


namespace FENVIVIA.TemplateBuilder.Model
{
    class XuanKaoTiTmpl : BaseTmpl, IQuestionNo
    {
        public string GroupId { get; set; }
        /// <summary>
        /// Question numbers in option order; SaveTmpl reads entry i for option i, so this array
        /// must be at least as long as options.
        /// </summary>
        private string[] QuestionNo;
        /// <summary>
        /// Locator rectangle. While it is empty, DrawObjects adds no locator object.
        /// </summary>
        private RectangleF feature; //定位点
        /// <summary>
        /// A fresh GUID is made by every SetFeatrueId call, so this changes each time DrawObjects
        /// adds the locator.
        /// </summary>
        private string featrueId; //定位点ID
        private List<RectangleF> options; //选项框

        public XuanKaoTiTmpl() { }

        /// <summary>
        /// Position and size go to the base constructor; image is passed to FitBorderUseCV to get
        /// the rectangle that the options are laid out in.
        /// </summary>
        public XuanKaoTiTmpl(Bitmap image,float x, float y, float width, float height) : base(x, y, width, height)
        {
            //弹窗编辑选考题列表
            PaperQuizMatcherXuanForm matcherform = new PaperQuizMatcherXuanForm();
            // ShowDialog blocks until the form closes; unless IsOk is set, nothing is built and
            // IsCreatedSuccessful stays false.
            matcherform.ShowDialog();
            if (matcherform.IsOk)
            {
                this.QuestionNo = matcherform.ComBoxValueList.ToArray();
                GroupId = matcherform.GroupId;
                options = new List<RectangleF>();

                RectangleF fitRect = FitBorderUseCV(image);
                // The fitted rectangle must be wider than 20 and taller than 10; otherwise
                // creation fails before the locator, feature ID or title are set.
                if (fitRect.Width > 20f && fitRect.Height > 10f)
                {
                    for (int i = 0; i < QuestionNo.Length; i++)
                    {
                        RectangleF option = new RectangleF();
                        //选项均等分
                        option.X = fitRect.X + fitRect.Width * i / QuestionNo.Length;
                        option.Y = fitRect.Y;
                        option.Width = fitRect.Width / QuestionNo.Length - 10;
                        option.Height = fitRect.Height;
                        //下面才是实际的选项框
                        option = ResizeArea(option);
                        options.Add(option);
                    }
                }
                else
                {
                    IsCreatedSuccessful = false;
                    return;
                }

                // The locator is 40 wide and as tall as the border, starting 50 to its left, which
                // leaves a 10-pixel gap.
                feature = new RectangleF(border.X - 50, border.Y, 40, border.Height);
                //给绘制对象生成ID
                SetFeatrueId();
                this.Title = string.Join(",", matcherform.ComBoxKeyList);
                IsCreatedSuccessful = true;
            }
            else
            {
                IsCreatedSuccessful = false;
            }
        }


        /// <summary>
        /// Keeps the top-left corner and sets a fixed size of 55 by 30.
        /// </summary>
        private RectangleF ResizeArea(RectangleF area)
        {
            area.Width = 55;
            area.Height = 30;
            return area;
        }

        /// <summary>
        /// If the base list already holds objects, it is returned unchanged, so the objects below
        /// are built only when it is empty.
        /// </summary>
        public override List<DrawObject> DrawObjects()
        {
            List<DrawObject> drawObjContext = base.DrawObjects();

            if (drawObjContext.Count > 0)
            {
                return drawObjContext;
            }

            DrawObject drawObject = new DrawObject(border, GetId());
            drawObject.DefaultStroke();
            drawObject.Select();
            drawObject.Title = Title;
            drawObject.Resizable = true;
            drawObject.Delete += DrawObject_Delete;
            drawObjContext.Add(drawObject);

            foreach (var item in options)
            {
                // Options get no ID here and hang off the border object as children.
                DrawObject sgDrawObj = new DrawObject(item, null);
                sgDrawObj.Resizable = true;
                sgDrawObj.Moveable = true;
                sgDrawObj.Parent = drawObject;
                sgDrawObj.DefaultStroke();
                drawObjContext.Add(sgDrawObj);
            }

            if (!feature.IsEmpty)
            {
                // A new locator ID is made on each build. Resize compares against the ID from the
                // latest call, so an object built earlier no longer matches.
                SetFeatrueId();
                DrawObject sgDrawObj = new DrawObject(feature, GetFeatrueId());
                sgDrawObj.DefaultStroke();
                sgDrawObj.Parent = drawObject;
                sgDrawObj.Stroke = Color.Blue;
                sgDrawObj.Title = "定位";
                sgDrawObj.Moveable = true;
                sgDrawObj.Resizable = true;
                drawObjContext.Add(sgDrawObj);
            }

            return drawObjContext;
        }

        /// <summary>
        /// The sender must be the List&lt;BaseTmpl&gt; that owns this template. The template's draw
        /// objects are taken out of e before the template leaves that list.
        /// </summary>
        private void DrawObject_Delete(object sender, List<DrawObject> e)
        {
            List<BaseTmpl> list = sender as List<BaseTmpl>;
            foreach (var d in m_drawObjects)
            {
                e.Remove(d);
            }
            list.Remove(this);
        }

        public override Constent.TmplType GetTmplType()
        {
            return Constent.TmplType.XuanKaoTi;
        }

        /// <summary>
        /// Parses the first question number after trimming. Any failure, such as a non-numeric
        /// entry or an empty array, yields 0. For example, " 12" gives 12 and "12a" gives 0.
        /// </summary>
        public int GetFirstQuestionNo()
        {
            int ret = 0;
            try
            {
                ret = int.Parse(this.QuestionNo[0].Trim());
            }
            catch (Exception) { }
            return ret;
        }

        /// <summary>
        /// Routing goes by ID: first the border, then the locator. Any other ID is treated as an
        /// option.
        /// </summary>
        public override void Resize(string id, RectangleF rect)
        {
            if (id == GetId())
            {
                this.border = rect;
            }
            else if (id == GetFeatrueId())
            {
                this.feature = rect;
            }
            else
            {
                var itemIndex = m_drawObjects.FindIndex(item => item.Id == id);
                // The index is shifted by one because the border object comes before the options.
                options[itemIndex - 1] = rect;
            }
        }

        /// <summary>
        /// Each option is saved along with its question number; a null number becomes "".
        /// </summary>
        public override object SaveTmpl()
        {
            XuanKaoTiModel tmpl = new XuanKaoTiModel();
            tmpl.Border = RectModel.FromRect(border);
            tmpl.Options = new List<RectModel>();
            tmpl.No = new List<string>();
            tmpl.GroupId = GroupId;
            tmpl.Title = Title;

            for (var i = 0; i < options.Count; i++)
            {
                var region = options[i];
                RectModel option = RectModel.FromRect(region);
                tmpl.No.Add(this.QuestionNo[i] ?? "");
                tmpl.Options.Add(option);
            }

            tmpl.Feature = RectModel.FromRect(feature);

            return tmpl;
        }

        /// <summary>
        /// tmpl must be an XuanKaoTiModel. The question numbers are copied into a new array the
        /// size of No, and the template returns itself.
        /// </summary>
        public override BaseTmpl LoadTmpl(object tmpl)
        {
            XuanKaoTiModel xuanKaoTiModel = tmpl as XuanKaoTiModel;
            border = xuanKaoTiModel.Border.ToRect();
            options = xuanKaoTiModel.OptionsToRectList();
            QuestionNo = new string[(xuanKaoTiModel.No).Count];
            GroupId = xuanKaoTiModel.GroupId;
            feature = xuanKaoTiModel.Feature.ToRect();

            for (int i = 0; i < (xuanKaoTiModel.No).Count; i++)
            {
                this.QuestionNo[i] = xuanKaoTiModel.No[i];
            }
            Title = xuanKaoTiModel.Title;
            
            return this;
        }

        private void SetFeatrueId()
        {
            this.featrueId = Guid.NewGuid().ToString();
        }

        private string GetFeatrueId()
        {
            return this.featrueId;
        }

        /// <summary>
        /// 校验：定位点、选项框是否为空白（模板校验）
        /// </summary>
        /// <param name="image">模板对应底图</param>
        /// <returns>
        /// -1 定位点区域过小，未绘制
        /// -2 定位点未勾画
        /// -3 选项框区域过小，未绘制
        /// -4 选项框未勾画（有且仅有第一个）
        ///  0 正常
        /// </returns>
        public int checkBlankRect(Bitmap image)
        {
            // The image is converted afresh on each call. Locator faults are reported before
            // option faults. With no options, the result is 0 once the locator size passes, and no
            // pixels are read.
            Mat imgMat = image.ToMat();
            //1.先看这两个框的大小是否合适
            if(this.feature.Width < 20 || this.feature.Height < 10)
            {
                return -1;
            }
            else if(this.options.Count == 0)
            {
                return 0;
            }
            else if(this.options[0].Width < 20 || this.options[0].Height < 10)
            {
                return -3;
            }
            //2.再看这两个框里是否有黑色
            //黑色越多，ratio越大
            double ratio = getDotRatio(imgMat, (int)this.feature.X, (int)this.feature.Y, (int)this.feature.Width, (int)this.feature.Height);
            // At least 5% of the locator's pixels must be dark. For example, a 40×100 locator
            // (4000 pixels) needs 200 dark pixels, or the result is -2.
            if (ratio < 0.05)
            {
                return -2;
            }

            //第一个选项里检测：因为第一个选项必有关联
            RectangleF rf = this.options[0];
            ratio = getDotRatio(imgMat, (int)rf.X, (int)rf.Y, (int)rf.Width, (int)rf.Height);
            // The first option only needs 2% dark pixels.
            if (ratio < 0.02)
            {
                return -4;
            }          
            return 0;
        }

        /// <summary>
        /// 计算指定区域中黑色像素的比例
        /// </summary>
        /// <param name="imgMat">图片的Mat</param>
        /// <param name="x">起点x</param>
        /// <param name="y">起点y</param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        /// <returns></returns>
        private double getDotRatio(Mat imgMat, int x, int y, int width, int height)
        {
            
            //基于原图截取roi
            Mat roi = new Mat(imgMat, new Rect(x, y, width, height));
            //二值化图像，大于50像素的黑色的pix全变为白底（255）
            Cv2.Threshold(roi, roi, 50, 255, ThresholdTypes.Binary);

            //统计黑色像素数量百分比
            int dotOfTotalBlackAreaCount = 0;
            // The ROI shares data with imgMat, so the in-place threshold also alters that region
            // of imgMat. Each pixel is read as one byte, and a 0 counts as dark.
            for (int i = 0; i < roi.Cols; i++)
            {
                for (int j = 0; j < roi.Rows; j++)
                {
                    if (j < roi.Rows && i < roi.Cols && roi.At<byte>(j, i) == 0)
                    {
                        dotOfTotalBlackAreaCount++;
                    }
                }
            }
            // Example: a 20×10 region with 30 dark pixels gives 30/200 = 0.15.
            double dotRatioOfTotal = (double)dotOfTotalBlackAreaCount / (roi.Cols * roi.Rows);
            return dotRatioOfTotal;
        }
        
    }
}
