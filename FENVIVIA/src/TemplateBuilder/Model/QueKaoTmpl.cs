/*
 * Holds a full-page region whose hatched border is inset 200 px from each image edge, plus a fixed
 * feature rectangle and a blank flag that are saved and loaded with QueKaoModel. The constructor
 * replaces the drawn rectangle with the inset border, and DrawObjects shows only the border.
 */
using System.Drawing;
using FENVIVIA.TemplateBuilder.UI.Draw;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace FENVIVIA.TemplateBuilder.Model
{
    class QueKaoTmpl : BaseTmpl
    {
        private RectangleF feature;

        /// <summary>
        /// Assigned only by LoadTmpl, so a newly built template saves it as null.
        /// </summary>
        private string blankFlag;

        public QueKaoTmpl()
        {
            Title = "空白页";
        }

        public QueKaoTmpl(Bitmap image, float x, float y, float width, float height)
            : base(x, y, width, height)
        {
            // A fixed 100 by 100 square at the image origin, changed only by LoadTmpl.
            feature = new RectangleF();
            feature.X = 0;
            feature.Y = 0;
            feature.Width = 100;
            feature.Height = 100;

            // For a 2480 by 3508 image, the border becomes (200,200) sized 2080 by 3108.
            ResetBorder(200, 200, image.Width - 400, image.Height - 400);

            Title = "空白页";
        }

        /// <summary>
        /// Built only when the base returns an empty list; the single object is made resizable but
        /// not movable here.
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
            newOne.FillBrush = new HatchBrush(HatchStyle.BackwardDiagonal, Color.Gray, Color.Transparent);
            newOne.Select();
            newOne.Title = Title;
            newOne.Resizable = true;
            newOne.Delete += DrawObject_Delete;
            drawObjects.Add(newOne);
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

        public override Constent.TmplType GetTmplType()
        {
            return Constent.TmplType.QueKao;
        }

        public override object SaveTmpl()
        {
            var model = new Common.Model.Tmpl.QueKaoModel();
            model.Border = Common.Model.Tmpl.RectModel.FromRect(border);
            model.Feature = Common.Model.Tmpl.RectModel.FromRect(feature);
            model.BlankFlag = blankFlag;
            return model;
        }

        public override BaseTmpl LoadTmpl(object tmpl)
        {
            var model = tmpl as Common.Model.Tmpl.QueKaoModel;
            border = model.Border.ToRect();
            feature = model.Feature.ToRect();
            blankFlag = model.BlankFlag;
            return this;
        }
    }
}
