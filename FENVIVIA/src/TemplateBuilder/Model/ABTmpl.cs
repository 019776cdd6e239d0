/*
 * Defines an AB-choice template region. The constructor snaps the drawn border to content with the
 * base CvUtil fit and splits the fitted box into an A half and a B half along its longer side.
 * DrawObjects adds a parent for the border to the cached base list and, when both halves exist,
 * children titled A卷 and B卷. SaveTmpl and LoadTmpl carry the border and the halves through an
 * ABModel.
 */
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.TemplateBuilder.CV;
using FENVIVIA.TemplateBuilder.UI.Draw;
using OpenCvSharp.Extensions;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace FENVIVIA.TemplateBuilder.Model
{
    class ABTmpl : BaseTmpl
    {
        private List<RectangleF> options;

        public ABTmpl()
            : base()
        {
            Title = "AB卷";
        }

        public ABTmpl(Bitmap image, float x, float y, float width, float height)
            : base(x, y, width, height)
        {
            options = new List<RectangleF>();

            // FitBorderUseCV returns RectangleF.Empty when fitting fails, which fails the size
            // test below and leaves options empty.
            RectangleF newBorder = FitBorderUseCV(image);
            if (newBorder.Width > 10 && newBorder.Height > 10)
            {
                // Splits along the longer side with a 10 pixel gap. A fitted box at (100, 50) of
                // 200 x 60 gives A at x 100 and B at x 205, each 95 wide and 60 high. A square box
                // is split into top and bottom halves.
                if (newBorder.Width > newBorder.Height)
                {
                    RectangleF option = new RectangleF()
                    {
                        X = newBorder.X,
                        Y = newBorder.Y,
                        Width = newBorder.Width / 2 - 5,
                        Height = newBorder.Height
                    };
                    options.Add(option);

                    option = new RectangleF()
                    {
                        X = newBorder.X + newBorder.Width / 2 + 5,
                        Y = newBorder.Y,
                        Width = newBorder.Width / 2 - 5,
                        Height = newBorder.Height
                    };
                    options.Add(option);
                }
                else
                {
                    RectangleF option = new RectangleF()
                    {
                        X = newBorder.X,
                        Y = newBorder.Y,
                        Width = newBorder.Width,
                        Height = newBorder.Height / 2 - 5
                    };
                    options.Add(option);

                    option = new RectangleF()
                    {
                        X = newBorder.X,
                        Y = newBorder.Y + newBorder.Height / 2 + 5,
                        Width = newBorder.Width,
                        Height = newBorder.Height / 2 - 5
                    };
                    options.Add(option);
                }
            }
            Title = "AB卷";

        }

        public override List<DrawObject> DrawObjects()
        {
            // A non-empty base list means the objects were already built. The adds go into that
            // same cached list.
            List<DrawObject> list = base.DrawObjects();

            if (list.Count > 0)
                return list;

            DrawObject drawObjectParent = new DrawObject(border, GetId());
            drawObjectParent.DefaultStroke();
            drawObjectParent.Select();
            drawObjectParent.Title = Title;
            drawObjectParent.Resizable = true;
            drawObjectParent.Delete += DrawObject_Delete;
            list.Add(drawObjectParent);

            // Without exactly two options, only the parent is drawn.
            if (options.Count == 2)
            {
                DrawObject drawObject = new DrawObject(options[0], null);
                drawObject.Resizable = true;
                drawObject.Title = "A卷";
                drawObject.Parent = drawObjectParent;
                drawObject.DefaultStroke();

                list.Add(drawObject);

                drawObject = new DrawObject(options[1], null);
                drawObject.Resizable = true;
                drawObject.Title = "B卷";
                drawObject.Parent = drawObjectParent;
                drawObject.DefaultStroke();

                list.Add(drawObject);
            }

            return list;
        }

        private void DrawObject_Delete(object sender, List<DrawObject> e)
        {
            // The sender must be the page's template list. This template's draw objects leave the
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
            return Constent.TmplType.AB;
        }

        public override object SaveTmpl()
        {
            ABModel model = new ABModel();
            model.Border = RectModel.FromRect(this.border);
            // A and B stay unset when there are not two options, and LoadTmpl then leaves the
            // options empty.
            if (options.Count == 2)
            {
                model.A = RectModel.FromRect(options[0]);
                model.B = RectModel.FromRect(options[1]);
            }

            return model;
        }

        public override BaseTmpl LoadTmpl(object tmpl)
        {
            // tmpl must be an ABModel; other objects cast to null and the next line throws.
            // Options are reset first, so a model without both halves loads with none.
            ABModel config = tmpl as ABModel;
            this.border = config.Border.ToRect();
            this.options = new List<RectangleF>();
            if (config.A != null && config.B != null)
            {
                RectangleF option_A = config.A.ToRect();
                RectangleF option_B = config.B.ToRect();
                this.options = new List<RectangleF> { option_A, option_B };
            }
            return this;
        }

    }
}
