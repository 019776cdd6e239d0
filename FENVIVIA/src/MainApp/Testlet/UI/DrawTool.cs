/*
 * Two mouse tools for the testlet drawing area. BaseDrawTool draws a new rectangle: mouse down
 * appends a 1×1 object to the graphics list, dragging resizes the list's first entry, and mouse up
 * takes the object back and, if it is large enough and inside the client area, asks the controller
 * to create a coordinate area. SelectDrawTool moves or resizes selected objects and reports the
 * final area to the controller, or after a plain click the clicked object's id.
 */
using FENVIVIA.MainApp.Testlet.Controller;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.MainApp.Testlet.UI
{
    class BaseDrawTool : IDrawTool
    {
        public void MouseDown(TestletDrawArea sender, MouseEventArgs e)
        {
            sender.GraphicsList.Add(new DrawingObject(e.X, e.Y, 1, 1));
        }

        public void MouseMove(TestletDrawArea sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Left) && (sender.GraphicsList.Count > 0))
            {
                // Only the first entry of the list is resized, through handle index 5, and only
                // while the left button is held.
                sender.GraphicsList[0].MoveHandleTo(e.Location, 5);
                sender.Refresh();
            }
        }

        public void MouseUp(TestletDrawArea sender, MouseEventArgs e)
        {
            var drawObj = sender.GraphicsList.RemoveDrawingObject();
            RectangleF drawArea = drawObj == null ? RectangleF.Empty : drawObj.GetNormalizedArea();
            // Rejects areas narrower or shorter than 5 or reaching past any edge of the client
            // area. For example, a drag from (10,10) to (12,40) gives width 2 and ends with only a
            // redraw.
            if(drawArea.Width<5||drawArea.Height<5||drawArea.Left<0||drawArea.Top<0|| drawArea.Right>sender.ClientSize.Width || drawArea.Bottom > sender.ClientSize.Height)
            {
                sender.Refresh();
                return;
            }
            sender.GraphicsList.UnselectAll();
            TestletController.Instance.NewCoordObject(sender.ClientSize, drawObj.GetNormalizedArea());
        }
    }

    public class SelectDrawTool : IDrawTool
    {
        /// <summary>
        /// Object being moved or resized between mouse down and mouse up; null when no drag is in
        /// progress.
        /// </summary>
        private DrawObject activeDrawObject;
        /// <summary>
        /// Handle index hit at mouse down, used by MouseMove while the active object is resizing.
        /// </summary>
        private int activeDrawObjectHandle;

        public void MouseDown(TestletDrawArea sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !sender.GraphicsList.HasSelected)
                return;
            //选择模式下，先检测是否点击了绘制对象的调整尺寸的角
            var selectedDrawObjects = sender.GraphicsList.GetSelected();
            int index;
            // Selected objects are tested in order and the first hit wins. For each object a
            // handle hit (index above 0) is checked before a body hit, so a press on a corner
            // resizes rather than moves.
            foreach (var drawObject in selectedDrawObjects)
            {
                index = drawObject.HitHandleTest(e.Location);
                if (index > 0)
                {
                    activeDrawObject = drawObject;
                    activeDrawObject.StartResize();
                    activeDrawObjectHandle = index;
                    break;
                }

                if (drawObject.HitTest(e.Location))
                {
                    activeDrawObject = drawObject.StartMove(e.Location);
                    break;
                }
            }
        }

        public void MouseMove(TestletDrawArea sender, MouseEventArgs e)
        {
            System.Console.WriteLine(activeDrawObject != null);
            if ((e.Button == MouseButtons.Left) && (activeDrawObject != null))
            {

                if (activeDrawObject.IsMove())
                {
                    activeDrawObject.MoveTo(sender.ClientSize, e.Location);
                }
                else
                {
                    activeDrawObject.MoveHandleTo(e.Location, activeDrawObjectHandle);
                }

                sender.Refresh();
            }
            else if ((e.Button == MouseButtons.None) && sender.GraphicsList.HasSelected)
            {
                //选择模式下，如果鼠标经过绘制对象的调整尺寸的角，修改光标形状
                var selectedDrawObjects = sender.GraphicsList.GetSelected();
                Cursor cursor = Cursors.Default;
                int index;
                foreach (var drawObject in selectedDrawObjects)
                {
                    index = drawObject.HitHandleTest(e.Location);
                    if (index > 0)
                    {
                        cursor = drawObject.GetHandleCursor(index);
                        break;
                    }
                    if (drawObject.HitTest(e.Location))
                    {
                        cursor = drawObject.GetMoveCursor();
                        break;
                    }
                }
                sender.Cursor = cursor;
            }
        }

        public void MouseUp(TestletDrawArea sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;

            if (activeDrawObject != null)
            {
                // An object pressed but not changed is only released, with no controller call.
                if (activeDrawObject.IsAreaChanged())
                {
                    var normalizedArea = activeDrawObject.GetNormalizedArea();
                    // The normalized rectangle is written back to the object before the controller
                    // is told, so both hold the same area.
                    activeDrawObject.ResetArea(normalizedArea);
                    TestletController.Instance.ResizeTestletArea(activeDrawObject, sender.ClientSize, normalizedArea);
                    activeDrawObject.EndMove();
                }
                activeDrawObject = null;
                sender.Refresh();
            }
            else
            {
                // With no active drag, a plain click selects the object under the pointer through
                // the controller. It passes this tool as sender, so the testlet tree does not skip
                // the event.
                var drawObject = sender.GraphicsList.HitTest(e.X, e.Y);
                if (drawObject != null)
                {
                    TestletController.Instance.FairCoordObjectSelected(this,drawObject.Id);
                    sender.Refresh();
                }
            }

            sender.Cursor = Cursors.Default;
        }
    }
}
