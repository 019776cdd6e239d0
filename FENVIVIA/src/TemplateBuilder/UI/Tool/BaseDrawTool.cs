/*
 * Lets the user drag out a rectangle on the DrawArea to create a new template. A press adds a 1x1
 * drawing object, a left-drag moves one of its handles, and the release hands the finished area to
 * the controller and switches to the Select tool.
 */
using System.Drawing;
using System.Windows.Forms;
using FENVIVIA.TemplateBuilder.UI.Draw;
using FENVIVIA.TemplateBuilder.Controller;

namespace FENVIVIA.TemplateBuilder.UI.Tool
{
    class BaseDrawTool : IDrawTool
    {
        public void MouseDown(DrawArea sender, MouseEventArgs e)
        {
            // The box starts 1x1 at the press point and grows only through the MouseMove handle
            // drag.
            sender.GraphicsList.Add(new DrawingObject(e.X, e.Y, 1, 1));
        }

        public void MouseMove(DrawArea sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (sender.GraphicsList.Count > 0)
                {
                    // Only the entry at index 0 is dragged, by handle number 5, with ClientSize
                    // passed along as the bound.
                    sender.GraphicsList[0].MoveHandleTo(sender.ClientSize, e.Location, 5);
                    sender.Refresh();
                }
            }
        }

        public void MouseUp(DrawArea sender, MouseEventArgs e)
        {
            DrawingObject drawObj = sender.GraphicsList.RemoveDrawingObject();
            // If RemoveDrawingObject returns null, the empty rectangle has width 0 and fails the
            // check below, so no template is created.
            RectangleF newArea = drawObj == null ? RectangleF.Empty : drawObj.GetNormalizedArea();
            //如果矩形区域面积太小了就不算
            if (newArea.Width < 5 || newArea.Height < 5 || 
                newArea.Left < 0 || newArea.Top < 0 ||
                newArea.Right > sender.ClientSize.Width || 
                newArea.Bottom > sender.ClientSize.Height)
            {
                sender.Refresh();
                return;
            }
            sender.GraphicsList.UnselectAll();
            TmplBuilderController.Instance.NewTemplate(drawObj.GetNormalizedArea());
            //切换到选择模式
            TmplBuilderController.Instance.WantAction("Select");
            sender.Refresh();
        }
    }
}
