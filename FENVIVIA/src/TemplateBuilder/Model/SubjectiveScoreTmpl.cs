/*
 * Models a subjective-question scoring area: a frame, groups of option rectangles, a blue feature
 * rectangle used for location, and the question names, numbers and scores tied to them. The first
 * constructor searches one frame through a dialog. CreateSubjectivScoreTmpls searches a region and
 * returns lists of rectangles, and the second constructor builds one template from a left
 * rectangle, a right rectangle and a question index. DrawObjects gives each option and the feature
 * their own ids, which Resize reads to write edited rectangles back. checkRect and checkBlankRect
 * return integer codes for layout and emptiness problems, and SaveTmpl and LoadTmpl round-trip
 * everything through SubjectiveScoreModel.
 */
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.MainApp.TemplateBuilder.UI;
using FENVIVIA.TemplateBuilder.CV;
using FENVIVIA.TemplateBuilder.UI.Draw;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static FENVIVIA.TemplateBuilder.Constent;

namespace FENVIVIA.TemplateBuilder.Model
{
    /// <summary>
    /// 主观题评分模板
    /// </summary>
    class SubjectiveScoreTmpl : BaseTmpl, IQuestionNo
    {
        /// <summary>
        /// Id of the feature drawing object. SetFeatrueId gives it a new GUID at creation and again
        /// on every DrawObjects call that draws the feature.
        /// </summary>
        private string featrueId;
        private RectangleF feature;
        /// <summary>
        /// Failure code from the dialog constructor. It holds the nonzero
        /// CvSubjectiveScoreUtil.checkRet, or -4 when the options found do not form one group of
        /// OptionsCount rectangles.
        /// </summary>
        public int createResultRet;
        /// <summary>
        /// Option rectangles in groups. Drawing ids and Resize address them as group_index.
        /// </summary>
        public List<List<RectangleF>> Options { get; set; }
        public int OptionsCount { get; set; }
        public List<string> QuestionNoList { get; set; }
        public List<string> QuestionNameList { get; set; }
        /// <summary>
        /// Scores for the options. SaveTmpl passes them to FromRect2DList, and LoadTmpl gets them
        /// from ToRect2DList.
        /// </summary>
        public List<string> scoreList;

        public SubjectiveScoreTmpl() : base()
        {

        }
        /// <summary>
        /// 构建涂点模板
        /// </summary>
        /// <param name="x">生成涂点区边框的X</param>
        /// <param name="y">生成涂点区边框的Y</param>
        /// <param name="width">生成涂点区边框的Width</param>
        /// <param name="height">生成涂点区边框的Heigh</param>
        public SubjectiveScoreTmpl(Bitmap image, float x, float y, float width, float height)
            : base(x, y, width, height)
        {
            //创建对话框
            PaperSubjectiveScoreMatcherForm dialog = new PaperSubjectiveScoreMatcherForm();
            dialog.ShowDialog();
            int orientation = 0;

            // OptionsCount is read from the form's static value even when the dialog is cancelled.
            OptionsCount = PaperSubjectiveScoreMatcherForm.OptionsCount;
            if (dialog.IsOk)
            {
                // The search region is the frame widened by 10 pixels on each side. For example,
                // border X 100 and width 200 give x1 90 and width1 220.
                int x1 = (int)Math.Round(border.X - 10f);
                int y1 = (int)Math.Round(border.Y);
                int width1 = (int)Math.Round(border.Width + 20f);
                int height1 = (int)Math.Round(border.Height);
                int templateNum = 0;//区分模板类型
                Options = CvSubjectiveScoreUtil.FindSubjectiveScore(image, OptionsCount, orientation, x1, y1, width1, height1, templateNum,dialog.ComBoxValueList.Count);
                // A nonzero checkRet is stored as createResultRet and feature is left empty, so
                // DrawObjects draws no feature box.
                if (CvSubjectiveScoreUtil.checkRet != 0)
                {
                    feature = System.Drawing.RectangleF.Empty;
                    IsCreatedSuccessful = false;
                    createResultRet = CvSubjectiveScoreUtil.checkRet;
                    return;
                }
                // The search must return exactly one group with exactly OptionsCount rectangles.
                // Anything else, including null, fails with -4.
                if (Options == null || Options.Count != 1 || Options[0].Count != OptionsCount)
                {
                    feature = System.Drawing.RectangleF.Empty;
                    IsCreatedSuccessful = false;
                    createResultRet = -4;
                    return;

                }
                // The feature search reuses the same region and the options just found. A new
                // feature id follows so the feature box gets its own drawing id.
                feature = CvSubjectiveScoreUtil.FindSubjectiveScoreFeature(image, OptionsCount, orientation, x1, y1, width1, height1, templateNum,dialog.ComBoxValueList.Count,Options);
                SetFeatrueId();
                scoreList= dialog.ScoreList;
                QuestionNameList = dialog.ComBoxKeyList;
                QuestionNoList = dialog.ComBoxValueList;
                // The title lists the question names joined by commas. For example, names 3 and 4
                // give "主观题 3,4".
                Title = "主观题 " + String.Join(",", dialog.ComBoxKeyList.ToArray());
                IsCreatedSuccessful = true;
            }
            else
            {
                IsCreatedSuccessful = false;
            }
        }

        public SubjectiveScoreTmpl(float x, float y, float width, float height, Rect finalLeftRect, Rect finalRightRect,Rect borderListRect , int index, string score)
            : base(x, y, width, height)
        {
            // Builds a one-option template. finalRightRect becomes the only option and
            // finalLeftRect the feature. The name and number come from the border form's static
            // lists at index, so index must be within those lists.
            OptionsCount = 1;
            
            Options = new List<List<RectangleF>>();
            List<RectangleF> optionList = new List<RectangleF>();
            optionList.Add(new RectangleF(finalRightRect.X, finalRightRect.Y, finalRightRect.Width, finalRightRect.Height));
            Options.Add(optionList);
            feature = new RectangleF(finalLeftRect.X, finalLeftRect.Y, finalLeftRect.Width, finalLeftRect.Height);
            SetFeatrueId();
            QuestionNameList = new List<string>(){PaperSubjectiveBorderMatcherForm.ComBoxKeyList[index]};
            string QuestionNo = PaperSubjectiveBorderMatcherForm.ComBoxValueList[index];
            QuestionNoList = new List<string>(){QuestionNo};
            Title = "主观题 " + PaperSubjectiveBorderMatcherForm.ComBoxKeyList[index];
            scoreList = new List<string>() { score };
            IsCreatedSuccessful = true;
            
        }
        //批量创建对应的题散的定位点
        public static bool CreateSubjectivScoreTmpls(Bitmap image, float x, float y, float width, float height, bool isBorder, out List<Rect> finalLeftRectList, out List<Rect> finalRightRectList, out List<Rect> borderList)
        {
            finalLeftRectList = new List<Rect>();
            finalRightRectList = new List<Rect>();
            borderList = new List<Rect>();
            // The settings chosen in this dialog are read later from static members of
            // PaperSubjectiveBorderMatcherForm, here and in the second constructor.
            PaperSubjectiveBorderMatcherForm dialog = new PaperSubjectiveBorderMatcherForm();
            dialog.ShowDialog();
            int orientation = 0;
            if (dialog.IsOk)
            {
                // Applies the same 10-pixel widening on each side as the dialog constructor, using
                // the given coordinates. For example, x 50 and width 300 give 40 and 320.
                int x1 = (int)Math.Round(x - 10f);
                int y1 = (int)Math.Round(y);
                int width1 = (int)Math.Round(width + 20f);
                int height1 = (int)Math.Round(height);
                try
                {
                    // Orientation 0 runs the X search with template number 0; any other value runs
                    // the Y search with template number 1. The local orientation passed in is 0 on
                    // both paths.
                    if (PaperSubjectiveBorderMatcherForm.Orientation == 0)
                    {
                        CvSubjectiveScoreUtil.FindSubjectiveBorderX(image, 1, orientation, x1, y1, width1, height1, 0, PaperSubjectiveBorderMatcherForm.ComBoxValueList.Count, out finalLeftRectList, out finalRightRectList, out borderList);
                    }
                    else
                    {
                        CvSubjectiveScoreUtil.FindSubjectiveBorderY(image, 1, orientation, x1, y1, width1, height1, 1, PaperSubjectiveBorderMatcherForm.ComBoxValueList.Count, out finalLeftRectList, out finalRightRectList, out borderList);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public override System.Collections.Generic.List<UI.Draw.DrawObject> DrawObjects()
        {
            var result = base.DrawObjects();
            // Objects already returned by the base are reused as they are, and nothing new is
            // built.
            if (result.Count > 0)
            {
                return result;
            }
            DrawObject selectObj = new DrawObject(border, GetId());
            selectObj.DefaultStroke();
            selectObj.Select();

            selectObj.Title = Title;
            selectObj.Resizable = true;
            selectObj.Delete += DrawObject_Delete;
            result.Add(selectObj);
            for (int drgIndex = 0; drgIndex < Options.Count; drgIndex++)
            {
                for (int optIndex = 0; optIndex < Options[drgIndex].Count; optIndex++)
                {
                    RectangleF rect = Options[drgIndex][optIndex];
                    // Option ids take the form group_index. For example, "0_2" is the third option
                    // of the first group, and Resize splits the id on '_' to find it again.
                    DrawObject subObj = new DrawObject(rect, drgIndex + "_" + optIndex);
                    subObj.Parent = selectObj;
                    subObj.Moveable = true;
                    subObj.Resizable = true;
                    subObj.DefaultStroke();
                    result.Add(subObj);
                }
            }
            // The feature box is drawn only when feature is non-empty. A new GUID is taken on each
            // call, so Resize recognises only the feature object from the most recent call.
            if (!feature.IsEmpty)
            {
                SetFeatrueId();
                DrawObject fuObj = new DrawObject(feature, GetFeatrueId());
                fuObj.DefaultStroke();
                fuObj.Parent = selectObj;
                fuObj.Stroke = Color.Blue;
                fuObj.Title = "定位";
                fuObj.Moveable = true;
                fuObj.Resizable = true;
                result.Add(fuObj);
            }

            return result;
        }


        private void DrawObject_Delete(object sender, List<DrawObject> e)
        {
            var list = sender as List<BaseTmpl>;
            foreach (var item in m_drawObjects)
            {
                e.Remove(item);
            }
            list.Remove(this);
        }

        public override object SaveTmpl()
        {
            SubjectiveScoreModel model = new SubjectiveScoreModel();
            model.Border = RectModel.FromRect(border);
            model.Options = SubjectiveScoreOption.FromRect2DList(Options,scoreList);
            model.No = new List<string>();
            model.No = QuestionNoList;
            model.Name = QuestionNameList;
            model.OptionsCount = OptionsCount;
            model.Feature = RectModel.FromRect(feature);
            return model;
        }

        public override BaseTmpl LoadTmpl(object tmpl)
        {
            SubjectiveScoreModel model = tmpl as SubjectiveScoreModel;
            border = model.Border.ToRect();
            // When groups exist, scoreList starts as an empty list with capacity for the first
            // group and is handed to ToRect2DList. With no groups, scoreList keeps its previous
            // value.
            if (model.Options.Count > 0)
            {
                scoreList = new List<string>(model.Options[0].Count);
            }
            Options = SubjectiveScoreOption.ToRect2DList(model.Options,scoreList);
            feature = model.Feature.ToRect();
            OptionsCount = model.OptionsCount;
            QuestionNoList = model.No.ToList();
            QuestionNameList = model.Name.ToList();
            Title = "主观题 " + String.Join(",", QuestionNameList);
            return this;
        }

        public override TmplType GetTmplType()
        {
            return TmplType.SubjectiveScore;
        }

        public int GetFirstQuestionNo()
        {
            int result = 0;
            try
            {
                // Parses the first question number after trimming. Any failure gives 0, including
                // a null or empty list or text like "12a"; " 12 " gives 12.
                result = Int32.Parse(QuestionNoList[0].Trim());
            }
            catch (Exception)
            {

            }
            return result;
        }
        public override void Resize(string id, RectangleF rect)
        {
            // Ids are matched in this order: the frame, then the feature, then an option in
            // group_index form.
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
                // Only ids with exactly two parts are parsed. Indexes beyond the lists are
                // ignored, but a non-numeric part makes Int32.Parse throw.
                string[] arr = id.Split('_');
                if (arr.Count() == 2)
                {
                    int y = Int32.Parse(arr[0]);
                    int x = Int32.Parse(arr[1]);
                    if (y < Options.Count && x < Options[y].Count)
                    {
                        Options[y][x] = rect;
                    }
                }
            }
        }
        /// <summary>
        /// 初始化辅助定位区ID
        /// </summary>
        private void SetFeatrueId()
        {
            featrueId = Guid.NewGuid().ToString();
        }
        /// <summary>
        /// 获取辅助定位ID
        /// </summary>
        /// <returns></returns>
        private string GetFeatrueId()
        {
            return featrueId;
        }

        /// <summary>
        /// 主观题检查矩形区是否在模板边框内以及是否与其他主观题评分是否有重叠
        /// </summary>
        /// <returns></returns>
        public int checkRect()
        {
            // Returns -1 unless there is exactly one option group. Otherwise the code comes from
            // CvSubjectiveScoreUtil.checkResult for that group.
            int retcode = -1;
            if (Options != null && Options.Count == 1)
            {
                retcode = CvSubjectiveScoreUtil.checkResult(Options[0]);
            }
            return retcode;
        }

        /// <summary>
        /// 主观题检查矩形区是否为空白区域
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public int checkBlankRect(Bitmap image)
        {
            Mat imgMat = BitmapConverter.ToMat(image);
            // Codes in the order they are tested: -1 when the feature is smaller than 20x10, -3
            // when any option is smaller than 20x10, -2 when the feature ratio is below 0.02, -4
            // when an option ratio is below 0.009, and 0 when all checks pass. All size checks run
            // before any pixel is read.
            if (feature.Width < 20 || feature.Height < 10)
            {
                return -1;
            }
            for (int drgIndex = 0; drgIndex < Options.Count; drgIndex++)
            {
                for (int optIndex = 0; optIndex < Options[drgIndex].Count; optIndex++)
                {
                    RectangleF rect = Options[drgIndex][optIndex];
                    if (rect.Width < 20 || rect.Height < 10)
                    {
                        return -3;
                    }
                }
            }
            // Each getDotRatio call thresholds its region of imgMat in place. Later calls on
            // overlapping regions therefore read pixels that have already been thresholded.
            double dotRatio = getDotRatio(imgMat, (int)feature.X, (int)feature.Y, (int)feature.Width, (int)feature.Height);
            if (dotRatio < 0.02)
            {
                return -2;
            }
            for (int drgIndex = 0; drgIndex < Options.Count; drgIndex++)
            {
                // A group with a single option ends the whole loop through break, so that group
                // and every later group skip the ratio test. A template built by the second
                // constructor therefore tests only its feature.
                if (Options[drgIndex].Count == 1)
                {
                    break;
                }
                for (int optIndex = 0; optIndex < Options[drgIndex].Count; optIndex++)
                {
                    RectangleF rect = Options[drgIndex][optIndex];
                    dotRatio = getDotRatio(imgMat, (int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
                if (dotRatio < 0.009)
                {
                    return -4;
                }
                }
            }
            return 0;
        }
        private double getDotRatio(Mat imgMat, int x, int y, int width, int height)
        {
            Mat roiMat = new Mat(imgMat, new Rect(x, y, width, height));
            // This threshold is 20: values above 20 become 255, the rest become 0, and the zero
            // pixels are counted. For example, 9 zero pixels out of 1000 gives 0.009, which just
            // passes the option test.
            Cv2.Threshold(roiMat, roiMat, 20, 255, ThresholdTypes.Binary);
            int sum = 0;
            int paperBackColor = 0;



            for (int c = 0; c < roiMat.Cols; c++)
            {
                for (int r = 0; r < roiMat.Rows; r++)
                {
                    if (r < roiMat.Rows && c < roiMat.Cols && roiMat.At<byte>(r, c) == paperBackColor)
                    {
                        sum += 1;
                    }
                }
            }
            double ratio = (double)sum / (roiMat.Cols * roiMat.Rows);
            return ratio;
        }
    }
}
