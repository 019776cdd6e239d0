/*
 * Lets the user drag out one rectangle on an ImageAreaDrawArea and passes it to the
 * abnormal-process form. MouseDown seeds a 1x1 object at the cursor, and MouseMove stretches item
 * 0 of the graphics list while the left button is held. MouseUp removes the object, validates it,
 * hands its normalized area to CallBackAfterDrawingAffine and switches to the select tool.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 绘制放射矩形工具类
    /// </summary>
    class BaseDrawTool : IDrawTool
    {
        public void MouseDown(ImageAreaDrawArea sender, MouseEventArgs e)
        {
            //添加绘制矩形框
            sender.GraphicsList.Add(new TemplateBuilder.UI.Draw.DrawingObject(e.X, e.Y, 1, 1));
        }

        public void MouseMove(ImageAreaDrawArea sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (sender.GraphicsList.Count > 0)
                {
                    sender.GraphicsList[0].MoveHandleTo(sender.ClientSize, e.Location, 5);
                    sender.Refresh();
                }

            }
        }

        public void MouseUp(ImageAreaDrawArea sender, MouseEventArgs e)
        {
            var model = sender.GraphicsList.RemoveDrawingObject();
            var area = model == null ? RectangleF.Empty : model.GetNormalizedArea();
            // Areas under 5 pixels on a side or reaching outside the client area are dropped with
            // only a repaint: a 3 x 40 drag is discarded. A null model yields RectangleF.Empty,
            // whose zero size fails the same test.
            if (area.Width < 5 || area.Height < 5 || area.Left < 0 || area.Top < 0 || area.Right > sender.ClientSize.Width || area.Bottom > sender.ClientSize.Height)
            {
                sender.Refresh();
                return;
            }
            else
            {
                sender.GraphicsList.UnselectAll();
                GlobalParams.AbnormalProcessForm.CallBackAfterDrawingAffine(model.GetNormalizedArea());
                sender.ChangeSelectTool();

            }
        }
    }
}
