/*
 * Holds one movable, resizable border drawn with a light hatch fill; the image is not used, and
 * only the border is saved and loaded through WatermarkModel.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.TemplateBuilder.UI.Draw;

namespace FENVIVIA.TemplateBuilder.Model
{
    class WatermarkTmpl : BaseTmpl
    {
        public WatermarkTmpl()
        {
            Title = "水印";
        }

        public WatermarkTmpl(Bitmap image, float x, float y, float width, float height) : base(x, y, width, height)
        {
            Title = "水印";
        }

        /// <summary>
        /// Builds the single border object only when the base list is empty; its Delete handler
        /// removes the template.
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
            newOne.FillBrush = new HatchBrush(HatchStyle.Percent05, Color.Gray, Color.Transparent);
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
            var model = new WatermarkModel();
            model.Border = RectModel.FromRect(this.border);
            return model;
        }

        public override Constent.TmplType GetTmplType()
        {
            return Constent.TmplType.Watermark;
        }

        /// <summary>
        /// Expects a WatermarkModel; only the border is restored, and the title stays as the
        /// constructor set it.
        /// </summary>
        public override BaseTmpl LoadTmpl(object tmpl)
        {
            var model = tmpl as WatermarkModel;
            border = model.Border.ToRect();
            return this;
        }
    }
}
