/*
 * Holds a border around an inner blue feature rectangle found in the image by FitBorderUseCV,
 * keeping the feature inside the border and under a third of the current page width. The
 * constructor fits the feature and grows the border around it. DrawObjects returns the border and
 * the feature at indices 0 and 1, and Resize and ValidateArea accept editor changes or undo them
 * by resetting those objects to the stored rectangles. SaveTmpl and LoadTmpl convert to
 * ShiBieModel.
 */
using FENVIVIA.TemplateBuilder.Controller;
using FENVIVIA.TemplateBuilder.UI.Draw;
using System.Drawing;
using System.Collections.Generic;

namespace FENVIVIA.TemplateBuilder.Model
{
    class ShiBieTmpl : BaseTmpl
    {
        private RectangleF feature;

        public ShiBieTmpl()
        {
            Title = "定位区域";
        }

        public ShiBieTmpl(Bitmap image, float x, float y, float width, float height) : base(x, y, width, height)
        {
            feature = FitBorderUseCV(image);
            // The width is capped at a third of the page width: on a 2480 px page a fitted width
            // of 900 becomes about 826.7. Then 3 px are added to each dimension.
            if (feature.Width * 3 >= TmplBuilderController.Instance.CurrentPage.ImageSize.Width)
            {
                feature.Width = TmplBuilderController.Instance.CurrentPage.ImageSize.Width / 3;
            }
            feature.Width += 3;
            feature.Height += 3;

            // Either branch grows a rectangle by 30 px on every side, so a feature at (500,100)
            // sized 203 by 83 gives a border at (470,70) sized 263 by 143.
            if (border.Equals(feature))
            {
                ResetBorder(border.X - 30, border.Y - 30, border.Width + 60, border.Height + 60);
            }
            else
            {
                ResetBorder(feature.X - 30, feature.Y - 30, feature.Width + 60, feature.Height + 60);
            }

            Title = "定位区域";
        }

        /// <summary>
        /// Objects are built when the base list holds fewer than two; Resize and ValidateArea rely
        /// on index 0 being the border and index 1 the feature.
        /// </summary>
        public override List<DrawObject> DrawObjects()
        {
            var drawObjects = base.DrawObjects();
            if (drawObjects.Count >= 2)
            {
                return drawObjects;
            }
            var newOne = new DrawObject(border, GetId());
            newOne.DefaultStroke();
            newOne.Select();
            newOne.Title = Title;
            newOne.Resizable = true;
            newOne.Moveable = true;

            newOne.Delete += DrawObject_Delete;

            DrawObject child_feature = new DrawObject(feature, null);
            child_feature.Parent = newOne;
            child_feature.DefaultStroke();
            child_feature.Stroke = Color.Blue;
            child_feature.Title = "页号识别点";
            child_feature.Resizable = true;
            child_feature.Moveable = true;
            // Deleting either object removes the whole template.
            child_feature.Delete += DrawObject_Delete;

            drawObjects.Add(newOne);
            drawObjects.Add(child_feature);
            return drawObjects;
        }

        private void DrawObject_Delete(object sender, List<DrawObject> e)
        {
            var baseTmpls = sender as List<BaseTmpl>;
            foreach (var item in this.m_drawObjects)
            {
                e.Remove(item);
            }
            baseTmpls.Remove(this);
        }

        public override object SaveTmpl()
        {
            var model = new Common.Model.Tmpl.ShiBieModel();
            model.Border = Common.Model.Tmpl.RectModel.FromRect(border);
            model.Feature = Common.Model.Tmpl.RectModel.FromRect(feature);
            return model;
        }

        public override BaseTmpl LoadTmpl(object tmpl)
        {
            var model = tmpl as Common.Model.Tmpl.ShiBieModel;
            border = model.Border.ToRect();
            feature = model.Feature.ToRect();
            return this;
        }

        public override Constent.TmplType GetTmplType()
        {
            return Constent.TmplType.ShiBie;
        }

        /// <summary>
        /// A border change is kept only if the new rectangle still contains the feature; otherwise
        /// the border object is reset. A feature change is kept only inside the border and while
        /// its width times 3 stays below page width + 10; on a 2480 px page, 829 px wide is kept
        /// and 830 is reset.
        /// </summary>
        public override void Resize(string id, RectangleF rect)
        {
            if (id == GetId())
            {
                if (rect.Contains(this.feature))
                {
                    border = rect;
                }
                else
                {
                    DrawObjects()[0].ResetArea(border);
                }
            }
            else
            {
                if (border.Contains(rect))
                {
                    if (rect.Width * 3 >= TmplBuilderController.Instance.CurrentPage.ImageSize.Width + 10)
                    {
                        //子边框宽度超过图片宽度1/3时，强制保持子边框大小不变
                        DrawObjects()[1].ResetArea(feature);
                    }
                    else
                    {
                        feature = rect;
                        return;
                    }
                }
                else
                {
                    DrawObjects()[1].ResetArea(feature);
                }
            }
        }

        /// <summary>
        /// Rejects a rectangle under 5 px wide or tall or reaching outside the page image. It
        /// resets the matching draw object, the border for the border id and the feature for any
        /// other id, and returns false.
        /// </summary>
        public override bool ValidateArea(string id, RectangleF rect)
        {
            if (rect.Width < 5 || rect.Height < 5
                || rect.Left < 0 || rect.Top < 0
                || rect.Right > TmplBuilderController.Instance.CurrentPage.ImageSize.Width
                || rect.Bottom > TmplBuilderController.Instance.CurrentPage.ImageSize.Height)
            {
                if (id != GetId())
                {
                    DrawObjects()[1].ResetArea(feature);
                }
                else
                {
                    DrawObjects()[0].ResetArea(border);
                }
                return false;
            }

            return true;
        }
    }
}
