/*
 * Holds a single movable, resizable border drawn as one editor object and saved or loaded through
 * ShiBieLineModel; ValidateDirection reports whether it is wider than tall.
 */
using System.Drawing;
using FENVIVIA.TemplateBuilder.UI.Draw;
using System.Collections.Generic;

namespace FENVIVIA.TemplateBuilder.Model
{
    class ShiBieLineTmpl : BaseTmpl
    {
        public ShiBieLineTmpl()
        {
            Title = "定位线";
        }

        /// <summary>
        /// The image is not used; the drawn rectangle becomes the border as given.
        /// </summary>
        public ShiBieLineTmpl(Bitmap image, float x, float y, float width, float height) : base(x, y, width, height)
        {
            Title = "定位线";
        }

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
            newOne.Moveable = true;
            newOne.Delete += DrawObject_Delete;
            drawObjects.Add(newOne);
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

        public override object SaveTmpl()
        {
            var model = new Common.Model.Tmpl.ShiBieLineModel();
            model.Border = Common.Model.Tmpl.RectModel.FromRect(border);
            return model;
        }

        public override BaseTmpl LoadTmpl(object tmpl)
        {
            var model = tmpl as Common.Model.Tmpl.ShiBieLineModel;
            border = model.Border.ToRect();
            return this;
        }

        public override Constent.TmplType GetTmplType()
        {
            return Constent.TmplType.ShiBieLine;
        }

        /// <summary>
        /// True only when width / height exceeds 1, so 300 by 20 gives 15 and true while a square
        /// gives false. A zero height with a positive width gives infinity and true, and a
        /// zero-sized box gives NaN and false.
        /// </summary>
        public bool ValidateDirection()
        {
            float width = border.Width;
            float height = border.Height;

            var ratio = width / height;

            return ratio > 1;
        }
    }
}
