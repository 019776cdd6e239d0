/*
 * Defines a QR-code template region that consists only of a border. The constructor does not read
 * the image it is given. DrawObjects adds one movable, resizable parent to the cached base list,
 * and SaveTmpl and LoadTmpl carry just the border through a BarcodeModel.
 */
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.TemplateBuilder.UI.Draw;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FENVIVIA.TemplateBuilder.Model
{
    class BarcodeTmpl : BaseTmpl
    {
        public BarcodeTmpl()
            : base()
        {
            Title = "二维码";
        }

        public BarcodeTmpl(Bitmap image, float x, float y, float width, float height)
            : base(x, y, width, height)
        {
            Title = "二维码";
        }

        public override List<DrawObject> DrawObjects()
        {
            List<DrawObject> list = base.DrawObjects();

            // The base list is the cached m_drawObjects, so the parent is built only once.
            if (list.Count > 0)
                return list;

            DrawObject drawObjectParent = new DrawObject(border, GetId());
            drawObjectParent.DefaultStroke();
            drawObjectParent.Select();
            drawObjectParent.Title = Title;
            drawObjectParent.Resizable = true;
            drawObjectParent.Moveable = true;
            drawObjectParent.Delete += DrawObject_Delete;
            list.Add(drawObjectParent);

            return list;
        }

        private void DrawObject_Delete(object sender, List<DrawObject> e)
        {
            // The sender must be the page's template list. Draw objects are removed from the
            // shared list e before the template leaves the page.
            List<BaseTmpl> parent = sender as List<BaseTmpl>;
            foreach (DrawObject obj in m_drawObjects)
            {
                e.Remove(obj);
            }
            parent.Remove(this);
        }

        public override Constent.TmplType GetTmplType()
        {
            return Constent.TmplType.Barcode;
        }

        public override object SaveTmpl()
        {
            BarcodeModel model = new BarcodeModel();
            model.Border = RectModel.FromRect(this.border);

            return model;
        }

        public override BaseTmpl LoadTmpl(object tmpl)
        {
            // tmpl must be a BarcodeModel; otherwise the cast yields null and the next line
            // throws.
            BarcodeModel config = tmpl as BarcodeModel;
            this.border = config.Border.ToRect();

            return this;
        }
    }
}
