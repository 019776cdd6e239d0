/*
 * Models a subject-mark area on a card. The constructor replaces border with a rectangle that
 * FitBorderUseCV finds in the image. A fit with zero width and zero height marks the area as blank
 * and leaves IsCreatedSuccessful unset. DrawObjects shows the frame as one fixed box, and SaveTmpl
 * and LoadTmpl store only that frame through SubjectModel.
 */
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.TemplateBuilder.UI.Draw;
using OpenCvSharp;
using System.Collections.Generic;
using System.Drawing;
using static FENVIVIA.TemplateBuilder.Constent;

namespace FENVIVIA.TemplateBuilder.Model
{
    class SubjectTmpl:BaseTmpl
    {
        public SubjectTmpl() : base()
        {
            Title = "学科标识";
        }
        public bool IsBlankArea { get; set; }
        /// <summary>
        /// 构建学科标识
        /// </summary>
        /// <param name="x">生成学科标识边框的X</param>
        /// <param name="y">生成学科标识边框的Y</param>
        /// <param name="width">生成学科标识边框的Width</param>
        /// <param name="height">生成学科标识边框的Heigh</param>
        public SubjectTmpl(Bitmap image, float x, float y, float width, float height)
            : base(x, y, width, height)
        {
            // The fitted rectangle overwrites border. If its width and height are both zero, the
            // constructor returns before Title and IsCreatedSuccessful are assigned.
            border = FitBorderUseCV(image);
            if (border.Width == 0 && border.Height == 0)
            {
                IsBlankArea = true;
                return;
            }
            IsCreatedSuccessful = true;
            Title = "学科标识";
        }

        public override System.Collections.Generic.List<UI.Draw.DrawObject> DrawObjects()
        {
            var result = base.DrawObjects();
            // Any object already returned by the base is kept, and no new frame is added. The
            // frame made here can be neither moved nor resized.
            if (result.Count > 0)
            {
                return result;
            }
            DrawObject selectObj = new DrawObject(border, GetId());
            selectObj.DefaultStroke();
            selectObj.Select();
            selectObj.Title = Title;
            selectObj.Resizable = false;
            selectObj.Moveable = false;
            selectObj.Delete += DrawObject_Delete;
            result.Add(selectObj);
            return result;
        }

        private void DrawObject_Delete(object sender, List<DrawObject> e)
        {
            // Removes this template's drawing objects from the drawing list in the event argument,
            // then removes the template itself from the sender list.
            var list = sender as List<BaseTmpl>;
            foreach (var item in m_drawObjects)
            {
                e.Remove(item);
            }
            list.Remove(this);
        }

        public override object SaveTmpl()
        {
            SubjectModel model = new SubjectModel();
            model.Border = RectModel.FromRect(border);
            return model;
        }

        public override BaseTmpl LoadTmpl(object tmpl)
        {
            SubjectModel model = tmpl as SubjectModel;
            border = model.Border.ToRect();
            return this;
        }

        public override TmplType GetTmplType()
        {
            return TmplType.Subject;
        }
    }
}
