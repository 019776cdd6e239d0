/*
 * Abstract base for template regions on a card page. It holds a generated id, a title, a border
 * and the draw-object list that subclass DrawObjects overrides fill on their first call. Helpers
 * snap a rectangle to image content through CvUtil. ValidateArea checks an edited rectangle
 * against the current page image from TmplBuilderController.
 */
using FENVIVIA.TemplateBuilder.Controller;
using FENVIVIA.TemplateBuilder.CV;
using FENVIVIA.TemplateBuilder.UI.Draw;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace FENVIVIA.TemplateBuilder.Model
{
    public abstract class BaseTmpl
    {
        /// <summary>
        /// Assigned once per instance. Subclasses use it as the id of their parent draw object,
        /// which Resize compares against.
        /// </summary>
        protected string _guid;
        public string Title { get; set; }
        protected RectangleF border = new RectangleF();
        /// <summary>
        /// DrawObjects returns this list by reference, so subclasses append to it and check its
        /// count to build it only once.
        /// </summary>
        protected List<DrawObject> m_drawObjects = new List<DrawObject>();

        public BaseTmpl()
        {
            _guid = Guid.NewGuid().ToString();
        }

        public BaseTmpl(float x, float y, float width, float height)
        {
            ResetBorder(x, y, width, height);
            _guid = Guid.NewGuid().ToString();
        }

        protected void ResetBorder(float x, float y, float width, float height)
        {
            border.X = x;
            border.Y = y;
            border.Width = width;
            border.Height = height;
        }

        protected RectangleF FitBorderUseCV(Bitmap img)
        {
            // Rounds to whole pixels for CvUtil. The adjusted ref values are used only when
            // FitBorder returns true; otherwise RectangleF.Empty comes back. FitRectUseCV does the
            // same for any rectangle through FitMaxBorder.
            int x = (int)Math.Round(border.X, 0);
            int y = (int)Math.Round(border.Y, 0);
            int width = (int)Math.Round(border.Width, 0);
            int height = (int)Math.Round(border.Height, 0);

            RectangleF newBorder = new RectangleF();

            if (CvUtil.FitBorder(img, ref x, ref y, ref width, ref height))
            {
                newBorder.X = x;
                newBorder.Y = y;
                newBorder.Width = width;
                newBorder.Height = height;
            }
            else
            {
                newBorder = RectangleF.Empty;
            }

            return newBorder;
        }
        protected RectangleF FitRectUseCV(Bitmap img, RectangleF rect)
        {
            int x = (int)Math.Round(rect.X, 0);
            int y = (int)Math.Round(rect.Y, 0);
            int width = (int)Math.Round(rect.Width, 0);
            int height = (int)Math.Round(rect.Height, 0);

            RectangleF newBorder = new RectangleF();

            if (CvUtil.FitMaxBorder(img, ref x, ref y, ref width, ref height))
            {
                newBorder.X = x;
                newBorder.Y = y;
                newBorder.Width = width;
                newBorder.Height = height;
            }
            else
            {
                newBorder = RectangleF.Empty;
            }

            return newBorder;
        }
        public virtual List<DrawObject> DrawObjects()
        {
            return m_drawObjects;
        }

        public virtual object SaveTmpl()
        {
            return null;
        }

        public virtual BaseTmpl LoadTmpl(object config)
        {
            return null;
        }

        public virtual Constent.TmplType GetTmplType()
        {
            return Constent.TmplType.Default;
        }

        public string GetId()
        {
            return _guid;
        }

        public virtual void Resize(string id, RectangleF rect)
        {
            ResetBorder(rect.X, rect.Y, rect.Width, rect.Height);
        }

        public virtual bool ValidateArea(string id, RectangleF rect)
        {
            // Rejects rectangles under 5 pixels on a side or reaching outside the page image. On a
            // 1000-wide page, a rect at x 980 of width 30 ends at 1010 and fails. The first draw
            // object is then reset to the stored border, so DrawObjects must already hold one.
            if (rect.Width < 5 || rect.Height < 5 || rect.Left < 0 || rect.Top < 0 || rect.Right > TmplBuilderController.Instance.CurrentPage.ImageSize.Width || rect.Bottom > TmplBuilderController.Instance.CurrentPage.ImageSize.Height)
            {
                DrawObjects()[0].ResetArea(border);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Defaults to false until a constructor sets it.
        /// </summary>
        public bool IsCreatedSuccessful { get; set; }
    }
}
