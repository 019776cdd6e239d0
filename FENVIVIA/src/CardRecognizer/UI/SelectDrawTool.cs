/*
 * Moves and resizes already-selected rectangles on an ImageAreaDrawArea, acting only while
 * GlobalParams.isProcessExamNo is true. MouseDown stores in activeDrawObject the object returned
 * by StartMoveHandle or StartMove. MouseMove drives that object until MouseUp ends the drag,
 * normalizes its area and clears the field, so one drag needs the three handlers in that order.
 * With no button down, MouseMove only sets the cursor to show whether a handle or a body is under
 * the pointer.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.TemplateBuilder.UI.Draw;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 矩形选中工具，用于处理放射变换的矩形框区域选择
    /// </summary>
    class SelectDrawTool : IDrawTool
    {
        /// <summary>
        /// Non-null only between a left-button press that hit a handle or body and the next
        /// left-button release; MouseMove edits nothing while it is null.
        /// </summary>
        private DrawObject activeDrawObject;//用来保存当前选中的矩形框


        /// <summary>
        /// 鼠标按下时拖动矩形的不同点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MouseDown(ImageAreaDrawArea sender, MouseEventArgs e)
        {
            //仿射变换选区未启动时，返回
            if (!GlobalParams.isProcessExamNo)
            {
                return;
            }

            //只在鼠标左键按下时处理
            if (e.Button == MouseButtons.Left)
            {
                //选中矩形框时才会被处理
                if (sender.GraphicsList.HasSelected)
                {
                    List<DrawObject>  selectedObjects = sender.GraphicsList.GetSelected();

                    // Handles are tested before the body, and the loop stops at the first hit.
                    // With overlapping selections the earlier object in the list wins, and a press
                    // on a handle resizes rather than moves.
                    foreach (DrawObject drawObj in selectedObjects)
                    {
                        if (drawObj.Resizable)
                        {
                            //测试是否点击了缩放句柄
                            var handle = drawObj.HitHandleTest(e.Location);
                            // A handle number above zero means a handle was hit; zero or less
                            // falls through to the body test.
                            if (handle > 0)
                            {
                                this.activeDrawObject = drawObj.StartMoveHandle(handle);
                                break;
                            }
                        }

                        if (drawObj.Moveable && drawObj.HitTest(e.Location))//点击图形体内，则拖动
                        {
                            this.activeDrawObject = drawObj.StartMove(e.Location);
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 鼠标移动动作绑定 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void MouseMove(ImageAreaDrawArea sender, MouseEventArgs e)
        {
            //仿射变换选区未启动时，返回
            if (!GlobalParams.isProcessExamNo)
            {
                return;
            }

            //鼠标按着并拖动时执行
            if (e.Button == MouseButtons.Left && this.activeDrawObject != null)
            {
                //判断是图形点拖动
                if (this.activeDrawObject.IsMoveHandle())
                {
                    this.activeDrawObject.MoveHandleTo(sender.ClientSize, e.Location, 0);
                }
                //判断是图像拖动 
                else if (this.activeDrawObject.IsMove())
                {
                    this.activeDrawObject.MoveTo(sender.ClientSize, e.Location);
                }

                //重绘区域
                sender.Refresh();
                // Returning here skips the hover-cursor code, so the cursor keeps its shape during
                // a drag.
                return;
            }

            //当鼠标不按时
            if (e.Button == MouseButtons.None && sender.GraphicsList.HasSelected)
            {
                List<DrawObject> selectedObjects = sender.GraphicsList.GetSelected();

                // Stays the default arrow when the pointer is over no handle or body of any
                // selected object.
                Cursor currentCursor = Cursors.Default;

                foreach (DrawObject drawObj in selectedObjects)
                {
                    /////////////////////图像缩放////////////////////////
                    if (drawObj.Resizable)
                    {
                        //测试句柄被碰撞
                        var handle = drawObj.HitHandleTest(e.Location);
                        if (handle > 0)
                        {
                            //获取句柄对应的鼠标形状
                            currentCursor = drawObj.GetHandleCursor(handle);
                            break;
                        }
                    }
                    /////////////////////图像移动////////////////////////
                    if (drawObj.Moveable && drawObj.HitTest(e.Location))
                    {
                        currentCursor = drawObj.GetMoveCursor();
                        break;
                    }

                   
                }

                sender.Cursor = currentCursor;

            }
        }


        public void MouseUp(ImageAreaDrawArea sender, MouseEventArgs e)
        {
            //仿射变换选区未启动时，返回
            if (!GlobalParams.isProcessExamNo)
            {
                return;
            }

            if (e.Button != MouseButtons.Left)//非鼠标左键抬起时，则返回
            {
                return;
            }

            if (this.activeDrawObject != null)//处于缩放，移动状态时
            {
                //拖动编辑
                if ((this.activeDrawObject.IsMoveHandle() && this.activeDrawObject.EndMoveHandle()) || (this.activeDrawObject.IsMove() && this.activeDrawObject.EndMove()))
                {
                    var normalArea = this.activeDrawObject.GetNormalizedArea();
                    // Writing the normalized area back makes the object's stored area match what
                    // GetNormalizedArea returns for later hit tests and redraws.
                    this.activeDrawObject.ResetArea(normalArea);

                    var id = this.activeDrawObject.Parent != null ? this.activeDrawObject.Parent.Id : this.activeDrawObject.Id;

                    this.activeDrawObject = null;
                    sender.Refresh();
                }
                else
                {
                    this.activeDrawObject = null;
                    sender.Refresh();
                }
            }
            else //鼠标左键抬起时
            {
                //通过图形被选中
                var selectedObject = sender.GraphicsList.HitTest(e.X, e.Y);
                if (selectedObject != null)
                {
                    sender.Refresh();
                }
            }

            // Every left-button release while the feature is active ends with the default cursor,
            // whichever branch ran.
            sender.Cursor = Cursors.Default;
        }
    }
}
