/*
 * Handles mouse input in selection mode. A left press over a selected object's resize handle or
 * body starts a resize or a move. Left-drags then update that object within the DrawArea's
 * ClientSize, and the release sends its normalized area to the controller. With no button held,
 * the cursor shows what a press would grab, and a left release with no drag in progress selects
 * the object under the point.
 */
using System.Windows.Forms;
using FENVIVIA.TemplateBuilder.UI.Draw;
using static FENVIVIA.TemplateBuilder.Constent;
using FENVIVIA.TemplateBuilder.Controller;
using System;
using System.Collections.Generic;

namespace FENVIVIA.TemplateBuilder.UI.Tool
{
    class SelectDrawTool : IDrawTool
    {
        /// <summary>
        /// Holds the value returned by StartMoveHandle or StartMove on the last left press. It
        /// persists across MouseMove calls and is cleared on every left release that finds it set.
        /// </summary>
        private DrawObject activeDrawObject;

        public void MouseDown(DrawArea sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && sender.GraphicsList.HasSelected)
            {
                // Selected objects are checked in list order, and the first hit wins. Within one
                // object, a handle hit is tested before a body hit, so a press on a handle resizes
                // rather than moves.
                List<DrawObject> selected = sender.GraphicsList.GetSelected();
                foreach (DrawObject drawObj in selected)
                {
                    if (drawObj.Resizable)
                    {
                        int handle = drawObj.HitHandleTest(e.Location);
                        if (handle > 0)
                        {
                            this.activeDrawObject = drawObj.StartMoveHandle(handle);
                            break;
                        }
                    }
                    if (drawObj.Moveable && drawObj.HitTest(e.Location))
                    {
                        this.activeDrawObject = drawObj.StartMove(e.Location);
                        break;
                    }
                }
            }
        }

        public void MouseMove(DrawArea sender, MouseEventArgs e)
        {
            Console.WriteLine(this.activeDrawObject != null);
            if (e.Button == MouseButtons.Left)
            {
                if (this.activeDrawObject != null)
                {
                    if (this.activeDrawObject.IsMoveHandle())
                    {
                        this.activeDrawObject.MoveHandleTo(sender.ClientSize, e.Location, 0);
                    }
                    else if (this.activeDrawObject.IsMove())
                    {
                        this.activeDrawObject.MoveTo(sender.ClientSize, e.Location);
                    }
                    sender.Refresh();
                    // Returning here skips the cursor update below while a drag is in progress.
                    return;
                }
            }
            if (e.Button == MouseButtons.None && sender.GraphicsList.HasSelected)
            {
                //只有存在选择的情况下，控制修改鼠标样式
                Cursor cursor = Cursors.Default;

                // Uses the same hit order as MouseDown, so the cursor matches what a press at this
                // point would start. If nothing is hit, the cursor falls back to Default.
                List<DrawObject> selected = sender.GraphicsList.GetSelected();
                foreach (DrawObject drawObj in selected)
                {
                    if (drawObj.Resizable)
                    {
                        int handle = drawObj.HitHandleTest(e.Location);
                        if (handle > 0)
                        {
                            cursor = drawObj.GetHandleCursor(handle);
                            break;
                        }
                    }
                    if (drawObj.Moveable && drawObj.HitTest(e.Location))
                    {
                        cursor = drawObj.GetMoveCursor();
                        break;
                    }
                }
                sender.Cursor = cursor;
            }
        }

        public void MouseUp(DrawArea sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (this.activeDrawObject != null)
                {
                    // Short-circuit evaluation means EndMoveHandle runs only for handle drags and
                    // EndMove only for moves. A false result from either one takes the else
                    // branch, which drops the object without notifying the controller.
                    if ((this.activeDrawObject.IsMoveHandle() && this.activeDrawObject.EndMoveHandle()) ||
                        (this.activeDrawObject.IsMove() && this.activeDrawObject.EndMove()))
                    {
                        //重置ID与Area
                        System.Drawing.RectangleF area = this.activeDrawObject.GetNormalizedArea();
                        this.activeDrawObject.ResetArea(area);
                        // For a child object, the parent's Id is sent as the template Id and the
                        // child's own Id as the second argument. A top-level object sends its own
                        // Id for both.
                        string parentID = this.activeDrawObject.Parent == null ? this.activeDrawObject.Id : this.activeDrawObject.Parent.Id;
                        TmplBuilderController.Instance.ResizeTemplate(parentID, this.activeDrawObject.Id, area);
                        this.activeDrawObject = null;
                        sender.Refresh();
                    }
                    else
                    {
                        this.activeDrawObject = null;
                        sender.Refresh();
                    }
                }
                else
                {
                    // No drag was active, so the release is treated as a click. HitTest is called
                    // a second time for the controller call, and a NoReaction object is only
                    // redrawn.
                    DrawObject selectedObj = sender.GraphicsList.HitTest(e.X, e.Y);
                    if (selectedObj != null)
                    {
                        if (selectedObj.ConstructerType != ConstructerType.NoReaction)
                        {
                            TmplBuilderController.Instance.SelectTmpl(sender.GraphicsList.HitTest(e.X, e.Y));
                        }
                        sender.Refresh();
                    }
                }
                // The cursor is reset on every left release, including ones where nothing was hit.
                sender.Cursor = Cursors.Default;
            }
        }
    }
}
