/*
 * Builds and edits an objective-question template region: a border, a grid of option rectangles
 * indexed as Options[i][j], an optional blue feature rectangle, and lists of question numbers and
 * names. Both constructors locate the options and the feature in the page image. The first takes
 * its settings from a modal PaperQuizMatcherForm and the second from its parameters. DrawObjects
 * exposes the rectangles as editor objects whose ids let Resize write edits back, SaveTmpl and
 * LoadTmpl convert to KeGuanTiModel, and checkBlankRect reports a status code from dark-pixel
 * ratios.
 */
using FENVIVIA.TemplateBuilder.UI.Draw;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FENVIVIA.TemplateBuilder.Model
{
    // 生成客观题模板
    class KeGuanTiTmpl : BaseTmpl, IQuestionNo
    {
        /// <summary>
        /// Replaced by a new GUID on each DrawObjects build; Resize matches the feature only
        /// against the latest one.
        /// </summary>
        private string featrueId;

        // 矫正点
        private RectangleF feature;

        /// <summary>
        /// Grid position i, j becomes the draw-object id "i_j"; left null when the dialog is not
        /// confirmed or no options are found.
        /// </summary>
        public List<List<RectangleF>> Options { get; set; }
        public int OptionsCount { get; set; }
        /// <summary>
        /// Kept parallel to QuestionNameList; GetFirstQuestionNo parses its first entry.
        /// </summary>
        public List<string> QuestionNoList { get; set; }
        public List<string> QuestionNameList { get; set; }

        public KeGuanTiTmpl()
        {

        }

        public KeGuanTiTmpl(Bitmap image, float x, float y, float width, float height)
            : base(x, y, width, height)
        {
            // 选项个数的选择框
            FENVIVIA.MainApp.TemplateBuilder.UI.PaperQuizMatcherForm matcher = new MainApp.TemplateBuilder.UI.PaperQuizMatcherForm();
            // Blocks until the dialog closes. OptionsCount and Orientation are then read from
            // static members of the form class, and IsOk and the combo-box lists from this
            // instance.
            matcher.ShowDialog();

            // 去噪程度疵点的面积
            int denosieLevel = 0;
            // OptionsCount is taken even when the dialog is not confirmed.
            OptionsCount = MainApp.TemplateBuilder.UI.PaperQuizMatcherForm.OptionsCount;

            if (matcher.IsOk)
            {
                // The border is rounded to whole pixels, so an X of 120.6 becomes 121.
                int rectX = (int)Math.Round(border.X, 0);
                int rectY = (int)Math.Round(border.Y, 0);
                int rectWidth = (int)Math.Round(border.Width, 0);
                int rectHeight = (int)Math.Round(border.Height, 0);
                int orientation = MainApp.TemplateBuilder.UI.PaperQuizMatcherForm.Orientation;
                // 客观题答案选项
                Options = CV.CvUtil.FindKeGuanTiDaAn(image, OptionsCount, denosieLevel, rectX, rectY, rectWidth, rectHeight, orientation, matcher.ComBoxValueList.Count);
                // A null result marks failure with an empty feature and leaves the names, numbers
                // and title unset.
                if (Options == null)
                {
                    feature = RectangleF.Empty;
                    IsCreatedSuccessful = false;                    
                    return;
                }
                // 定位框
                feature = CV.CvUtil.FindFuZhuDingWei(image, border, Options, denosieLevel, orientation);
                // The id given here is replaced on every DrawObjects build.
                SetFeatrueId();

                QuestionNameList = matcher.ComBoxKeyList;
                QuestionNoList = matcher.ComBoxValueList;//匹配同一选题框内的ComBox

                // The title lists the selected names joined by commas, so names "1" and "2" give
                // "客观题 1,2".
                Title = "客观题 " + string.Join(",", matcher.ComBoxKeyList.ToArray());
                IsCreatedSuccessful = true;                
            }
            else
            {                
                IsCreatedSuccessful = false;
            }
        }

        /// <summary>
        /// Runs the same steps as the dialog constructor without user input, taking orientation,
        /// question count, option count and noise level from the arguments.
        /// </summary>
        public KeGuanTiTmpl(Bitmap image, float x, float y, float width, float height, int orientation, int qsCount, List<string> questionNoList, List<string> questionNameList, int optionsCount, int denosieLevel)
            : base(x, y, width, height)
        {
            // 客观题答案选项个数
            OptionsCount = optionsCount;

            int rectX = (int)Math.Round(border.X, 0);
            int rectY = (int)Math.Round(border.Y, 0);
            int rectWidth = (int)Math.Round(border.Width, 0);
            int rectHeight = (int)Math.Round(border.Height, 0);
            // 客观题答案选项
            Options = CV.CvUtil.FindKeGuanTiDaAn(image, OptionsCount, denosieLevel, rectX, rectY, rectWidth, rectHeight, orientation, qsCount);
            if (Options == null)
            {
                feature = RectangleF.Empty;
                IsCreatedSuccessful = false;
                return;
            }
            // 定位框
            feature = CV.CvUtil.FindFuZhuDingWei(image, border, Options, denosieLevel, orientation);
            SetFeatrueId();

            QuestionNameList = questionNameList;
            QuestionNoList = questionNoList;

            Title = "客观题 " + string.Join(",", QuestionNameList.ToArray());
            IsCreatedSuccessful = true;
        }

        /// <summary>
        /// Built only when the base returns an empty list: the border first, then the options row
        /// by row, then the feature with a new GUID id.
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
            newOne.Title = Title;
            newOne.Resizable = true;
            newOne.Delete += DrawObject_Delete;
            drawObjects.Add(newOne);

            for (int i = 0; i < Options.Count; i++)
            {
                for (int j = 0; j < Options[i].Count; j++)
                {
                    RectangleF o = Options[i][j];
                    // The id encodes the grid position; Resize splits it on '_' to find
                    // Options[i][j].
                    var oddOne = new DrawObject(o, i + "_" + j);
                    oddOne.Parent = newOne;
                    oddOne.Moveable = true;
                    oddOne.Resizable = true;
                    oddOne.DefaultStroke();
                    drawObjects.Add(oddOne);
                }
            }
            if (!feature.IsEmpty)
            {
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
        /// Removes this template's draw objects from the editor list e and the template from the
        /// sender, which must be the owning List&lt;BaseTmpl&gt;.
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

        /// <summary>
        /// Stores the border, option grid, question numbers and names, option count and feature;
        /// the feature id is not stored.
        /// </summary>
        public override object SaveTmpl()
        {
            var model = new Common.Model.Tmpl.KeGuanTiModel();
            model.Border = Common.Model.Tmpl.RectModel.FromRect(border);
            model.Options = Common.Model.Tmpl.KeGuanTiOption.FromRect2DList(this.Options);
            model.No = new List<string>();
            model.No = QuestionNoList;
            model.Name = new List<string>();
            model.Name = QuestionNameList;
            model.OptionsCount = OptionsCount;
            model.Feature = Common.Model.Tmpl.RectModel.FromRect(feature);
            return model;
        }

        /// <summary>
        /// Expects a KeGuanTiModel, copies the number and name lists with ToList, and rebuilds the
        /// title from the names.
        /// </summary>
        public override BaseTmpl LoadTmpl(object tmpl)
        {
            var model = tmpl as Common.Model.Tmpl.KeGuanTiModel;
            border = model.Border.ToRect();
            this.Options = Common.Model.Tmpl.KeGuanTiOption.ToRect2DList(model.Options);
            feature = model.Feature.ToRect();
            this.OptionsCount = model.OptionsCount;
            this.QuestionNoList = model.No.ToList();
            this.QuestionNameList = model.Name.ToList();
            Title = "客观题 " + string.Join(",", QuestionNameList);

            return this;
        }

        public override Constent.TmplType GetTmplType()
        {
            return Constent.TmplType.KeGuanTi;
        }

        /// <summary>
        /// Returns the first question number as an int, or 0 when the list is empty or the first
        /// entry does not parse; " 12 " gives 12, "12a" gives 0.
        /// </summary>
        public int GetFirstQuestionNo()
        {
            if (QuestionNoList.Count == 0)
            {
                return 0;
            }
            int questionNo = 0;
            try
            {
                questionNo = int.Parse(QuestionNoList[0].Trim());
            }
            catch (Exception)
            {
            }
            return questionNo;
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

            // Option ids split into exactly two parts, and border and feature ids were handled
            // above. The bounds check means an id outside the current grid, such as "3_1" with
            // three rows, changes nothing.
            string[] ids = id.Split('_');
            if (ids.Count() == 2)
            {
                var i = int.Parse(ids[0]);
                var j = int.Parse(ids[1]);
                if (i < this.Options.Count && j < this.Options[i].Count)
                {
                    this.Options[i][j] = rect;
                }
            }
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
        /// Returns -1 when the feature is under 20 by 10 (an empty feature included) and -3 when
        /// any option is under 20 by 10. It returns -2 when under 5% of the feature is dark, -4
        /// when any option is under 10% dark, and 0 otherwise. The first failing check in that
        /// order decides.
        /// </summary>
        public int checkBlankRect(Bitmap image)
        {
            var imageMat = OpenCvSharp.Extensions.BitmapConverter.ToMat(image);
            //判断题目框大小
            if (this.feature.Width < 20 || this.feature.Height < 10)
            {
                return -1;
            }

            for (int i = 0; i < Options.Count; i++)
            {
                for (int j = 0; j < Options[i].Count; j++)
                {
                    RectangleF o = Options[i][j];
                    if (o.Width < 20 || o.Height < 10)
                    {
                        return -3;
                    }
                }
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

            //判断答案选项矩形内的黑点比例
            for (int i = 0; i < Options.Count; i++)
            {
                for (int j = 0; j < Options[i].Count; j++)
                {
                    RectangleF o = Options[i][j];
                    dotRatio = getDotRatio(imageMat, (int)o.X,
                       (int)(float)o.Y,
                       (int)o.Width,
                       (int)o.Height);

                    if (dotRatio < 0.10)
                    {
                        return -4;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Binarizes the region at 20, so values at or below 20 become 0, then returns the share of
        /// zero pixels; 80 dark pixels in a 40 by 20 region give 0.1. The ROI shares data with
        /// imgMat, so each call rewrites that part of the image with binarized values, and a later
        /// overlapping call thresholds them to the same result.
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
