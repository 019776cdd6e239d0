/*
 * Holds one rectangle kept in image pixels (m_area) and draws it on a client surface scaled from
 * the image, with a title, an optional fill and corner handles when selected. Draw converts m_area
 * to client pixels into canvasArea only while dirty is set, and HitTest and HitHandleTest test
 * that cached client rectangle, so they reflect the last Draw. Dragging runs StartMove, then
 * MoveTo repeatedly, then EndMove, or StartMoveHandle, MoveHandleTo, EndMoveHandle. The Start call
 * saves the area so the End call can report whether it changed and a repaint is due.
 * Client-to-image conversion uses the imageSize stored by the latest Draw.
 */
namespace FENVIVIA.TemplateBuilder.UI.Draw
{
    using static FENVIVIA.TemplateBuilder.Constent;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class DrawObject
    {
        /// <summary>
        /// Client-pixel copy of m_area, recomputed in Draw only while dirty is set; the hit tests
        /// read it.
        /// </summary>
        protected System.Drawing.RectangleF canvasArea;
        /// <summary>
        /// Image size from the latest Draw call; both coordinate conversions scale by it, so it
        /// stays zero until Draw has run.
        /// </summary>
        protected System.Drawing.Size imageSize;
        /// <summary>
        /// Area captured by StartMove or StartMoveHandle; a value here means a drag is in progress
        /// and lets the End methods compare before and after.
        /// </summary>
        private System.Nullable<System.Drawing.RectangleF> beforeMoveArea;
        /// <summary>
        /// Handle being dragged, numbered clockwise from 1 at the top-left corner to 8 on the left
        /// edge; 0 means none.
        /// </summary>
        private int moveHandleType;
        /// <summary>
        /// Client point of the previous MoveTo, so each call moves by the step since the last call
        /// rather than since StartMove.
        /// </summary>
        private Nullable<Point> lastMoveLocation;
        /// <summary>
        /// The rectangle in image pixels; width or height may go negative after a handle is dragged
        /// past the opposite edge.
        /// </summary>
        private System.Drawing.RectangleF m_area;

        /// <summary>
        /// True after StartMove until an End call clears the saved area; StartMoveHandle alone does
        /// not set lastMoveLocation.
        /// </summary>
        public bool IsMove()
        {
            return beforeMoveArea.HasValue && lastMoveLocation.HasValue;
        }

        /// <summary>
        /// True while a handle drag started by StartMoveHandle with a number above 0 is active.
        /// </summary>
        public bool IsMoveHandle()
        {
            return (beforeMoveArea.HasValue) && (moveHandleType > 0);
        }

        public Cursor GetMoveCursor()
        {
            return Cursors.SizeAll;
        }

        /// <summary>
        /// Returns this so the caller can chain the start of a drag onto the object it picked.
        /// </summary>
        public DrawObject StartMove(Point location)
        {
            beforeMoveArea = Area;
            lastMoveLocation = location;

            return this;
        }

        /// <summary>
        /// Converts both the current and the previous client point to image pixels and shifts the
        /// area by their difference, keeping its size. Example: an image of 2000x1000 shown at
        /// 500x250 scales by 4, so moving the mouse from (100,50) to (110,50) shifts the area 40
        /// image pixels right. Does nothing when no drag has been started.
        /// </summary>
        public void MoveTo(Size canvasSize, Point point)
        {
            if (!beforeMoveArea.HasValue)
            {
                return;
            }

            var tempLocation = ClientToImg(point, canvasSize);
            var tempLastLocation = ClientToImg(lastMoveLocation.Value, canvasSize);

            var deltaX = tempLocation.X - tempLastLocation.X;
            var deltaY = tempLocation.Y - tempLastLocation.Y;

            lastMoveLocation = point;

            ResetArea(m_area.X + deltaX, m_area.Y + deltaY, m_area.Width, m_area.Height);
        }

        /// <summary>
        /// Returns true when the area differs from the one saved at StartMove, meaning a repaint is
        /// needed, and false when no drag was in progress; the drag state is then cleared.
        /// </summary>
        public bool EndMove()
        {
            if (!beforeMoveArea.HasValue)
            {
                return false;
            }

            // 如果位置发生了改变,则需要重绘
            var res = !beforeMoveArea.HasValue || beforeMoveArea.Value != Area;

            lastMoveLocation = null;
            beforeMoveArea = null;

            return res;
        }

        /// <summary>
        /// Corners 1 and 5 share the NW-SE cursor and 3 and 7 the NE-SW one; edges 2 and 6 get the
        /// vertical cursor and 4 and 8 the horizontal one; any other number gives the default
        /// cursor.
        /// </summary>
        public Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeNWSE;
                case 2:
                    return Cursors.SizeNS;
                case 3:
                    return Cursors.SizeNESW;
                case 4:
                    return Cursors.SizeWE;
                case 5:
                    return Cursors.SizeNWSE;
                case 6:
                    return Cursors.SizeNS;
                case 7:
                    return Cursors.SizeNESW;
                case 8:
                    return Cursors.SizeWE;
                default:
                    return Cursors.Default;
            }
        }

        /// <summary>
        /// Saves the area for EndMoveHandle and remembers which handle MoveHandleTo moves when it
        /// is called without a number.
        /// </summary>
        public DrawObject StartMoveHandle(int moveHandleType)
        {
            beforeMoveArea = Area;
            this.moveHandleType = moveHandleType;

            return this;
        }

        /// <summary>
        /// Converts the client point to image pixels and moves only the edges that belong to the
        /// handle, keeping the others. A handle of 0 falls back to the one stored by
        /// StartMoveHandle, and an unknown number leaves the area unchanged. Example: area
        /// (10,10,100,50) with handle 1 dragged to (130,20) gives left 130 and right 110, so width
        /// becomes -20; Draw normalizes that to x 110, width 20.
        /// </summary>
        public virtual void MoveHandleTo(Size canvasSize, Point point, int moveHandleType = 0)
        {
            var location = ClientToImg(point, canvasSize);
            var left = m_area.Left;
            var top = m_area.Top;
            var right = m_area.Right;
            var bottom = m_area.Bottom;

            if (moveHandleType == 0)
            {
                moveHandleType = this.moveHandleType;
            }

            switch (moveHandleType)
            {
                case 1:
                    left = location.X;
                    top = location.Y;
                    break;
                case 2:
                    top = location.Y;
                    break;
                case 3:
                    right = location.X;
                    top = location.Y;
                    break;
                case 4:
                    right = location.X;
                    break;
                case 5:
                    right = location.X;
                    bottom = location.Y;
                    break;
                case 6:
                    bottom = location.Y;
                    break;
                case 7:
                    left = location.X;
                    bottom = location.Y;
                    break;
                case 8:
                    left = location.X;
                    break;
            }

            ResetArea(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Same result rule as EndMove, but clears the handle number instead of the last mouse
        /// point.
        /// </summary>
        public bool EndMoveHandle()
        {
            if (!beforeMoveArea.HasValue)
            {
                return false;
            }

            // 如果位置发生了改变,则需要重绘
            var res = !beforeMoveArea.HasValue || beforeMoveArea.Value != Area;

            moveHandleType = 0;
            beforeMoveArea = null;

            return res;
        }

        /// <summary>
        /// Read-only from outside; the ResetArea overloads are the only places m_area is set, and
        /// both mark the object dirty.
        /// </summary>
        public RectangleF Area
        {
            get { return m_area; }
        }

        #region 属性
        public Color Stroke { get; set; }
        public float StrokeWidth { get; set; }
        public DashStyle StrokeStyle { get; set; }
        public Brush FillBrush { get; set; }
        public bool Resizable { get; set; }
        public bool Moveable { get; set; }
        public bool Selected { get; set; }
        #endregion

        /// <summary>
        /// Starts true so the first Draw computes canvasArea; set again by ResetArea and
        /// OnCanvasResize.
        /// </summary>
        protected bool dirty = true;

        /// <summary>
        /// Raised only through FireDeleteEvent, with the objects to remove as its argument.
        /// </summary>
        public event EventHandler<List<DrawObject>> Delete;

        public DrawObject Parent { get; set; }

        public string Title { get; set; }

        public String Id { get; set; }

        public ConstructerType ConstructerType { get; set; }

        /// <summary>
        /// Leaves Id unset and the area empty; ConstructerType records that this constructor was
        /// used.
        /// </summary>
        public DrawObject()
        {
            ConstructerType = ConstructerType.Default;
        }

        /// <summary>
        /// A null id gets a new GUID string; the area is taken as image pixels and marked dirty.
        /// </summary>
        public DrawObject(RectangleF area, String id = null)
        {
            ConstructerType = ConstructerType.NotDefault;
            Id = id == null ? Guid.NewGuid().ToString() : id;
            ResetArea(area);
        }

        /// <summary>
        /// 设置默认边框
        /// </summary>
        public void DefaultStroke()
        {
            Stroke = Color.Red;
            StrokeWidth = 1;
            StrokeStyle = DashStyle.Solid;
        }

        /// <summary>
        /// 线条变粗,表示被选中了
        /// </summary>
        /// <returns>如果选择前的选中状态不同于当前状态,返回true,否则返回false</returns>
        public bool Select()
        {
            var selected = Selected;
            // 可选
            Selected = true;
            // 加粗
            StrokeWidth = 2;
            // 如果选择前的选中状态不同于当前状态,返回true,否则返回false
            return selected == Selected ? false : true;
        }

        /// <summary>
        /// Mirror of Select, putting the stroke width back to 1.
        /// </summary>
        public bool UnSelect()
        {
            var selected = Selected;
            Selected = false;
            StrokeWidth = 1;
            // 如果选择前的选中状态不同于当前状态,返回true,否则返回false
            return selected == Selected ? false : true;
        }

        /// <summary>
        /// Replacing the area does not refresh canvasArea at once; the client rectangle follows at
        /// the next Draw.
        /// </summary>
        public void ResetArea(RectangleF area)
        {
            m_area = area;

            dirty = true;
        }

        /// <summary>
        /// Writes the fields of m_area one by one, which changes the stored rectangle because
        /// m_area is a field of the struct type RectangleF.
        /// </summary>
        public void ResetArea(float x, float y, float width, float height)
        {
            m_area.X = x;
            m_area.Y = y;
            m_area.Width = width;
            m_area.Height = height;

            dirty = true;
        }

        /// <summary>
        /// Tests only the four corners 1, 3, 5 and 7 against canvasArea in client pixels, with a
        /// 3-pixel tolerance each way and in that order, so when corners lie within 3 pixels of
        /// each other the earlier number wins. Returns 0 when no corner is hit; the edge handles
        /// are never returned here.
        /// </summary>
        public int HitHandleTest(Point point)
        {
            if (Math.Abs(canvasArea.Left - point.X) <= 3 && Math.Abs(canvasArea.Top - point.Y) <= 3)
            {
                return 1;
            }
            else if (Math.Abs(canvasArea.Right - point.X) <= 3 && Math.Abs(canvasArea.Top - point.Y) <= 3)
            {
                return 3;
            }
            else if (Math.Abs(canvasArea.Right - point.X) <= 3 && Math.Abs(canvasArea.Bottom - point.Y) <= 3)
            {
                return 5;
            }
            else if (Math.Abs(canvasArea.Left - point.X) <= 3 && Math.Abs(canvasArea.Bottom - point.Y) <= 3)
            {
                return 7;
            }

            return 0;
        }

        /// <summary>
        /// Static title font shared by all instances; Draw assigns it on each call according to
        /// Title.
        /// </summary>
        static System.Drawing.Font TITLE_FONT = new System.Drawing.Font("微软雅黑", 8);
        /// <summary>
        /// Stores the image size for later conversions and refreshes canvasArea if dirty. It then
        /// draws the outline, the optional fill, the title above the rectangle and, when the object
        /// is selected and resizable, four 6x6 handles centred on the corners. Any exception is
        /// written to the console and not rethrown.
        /// </summary>
        public virtual void Draw(Graphics g, Size imageSize, Size clientSize)
        {
            if (this.imageSize != imageSize)
            {
                this.imageSize = imageSize;
            }

            if (dirty)
            {
                dirty = false;
                // Example: m_area (100,100,200,80) with a 2000x1000 image drawn in a 500x250
                // client gives canvasArea (25,25,50,20).
                canvasArea = ImgToClient(m_area, clientSize);
            }
            try
            {
                var pen = new Pen(Stroke, StrokeWidth);
                pen.DashStyle = StrokeStyle;
                //矩形框的错觉问题
                var rectToDraw = GetNormalizedArea(canvasArea);
                g.DrawRectangle(pen, rectToDraw.X, rectToDraw.Y, rectToDraw.Width, rectToDraw.Height);

                if (FillBrush != null)
                {
                    g.FillRectangle(FillBrush, rectToDraw);
                }
                // The title 空白页 is drawn at 20 pt bold, any other title at 8 pt.
                if ("空白页".Equals(Title))
                {
                    TITLE_FONT = new System.Drawing.Font("微软雅黑", 20, FontStyle.Bold);
                }
                else
                {
                    TITLE_FONT = new System.Drawing.Font("微软雅黑", 8);
                }
                // Placed one font line height above the rectangle's top, at its left edge.
                g.DrawString(Title, TITLE_FONT, Brushes.Red, rectToDraw.X, rectToDraw.Y - TITLE_FONT.GetHeight());
                if (Selected)
                {
                    if (Resizable)
                    {
                        // 4个手柄
                        g.DrawRectangle(pen, rectToDraw.Left - 3, rectToDraw.Top - 3, 6, 6);
                        g.DrawRectangle(pen, rectToDraw.Right - 3, rectToDraw.Top - 3, 6, 6);
                        g.DrawRectangle(pen, rectToDraw.Left - 3, rectToDraw.Bottom - 3, 6, 6);
                        g.DrawRectangle(pen, rectToDraw.Right - 3, rectToDraw.Bottom - 3, 6, 6);
                    }
                }

                pen.Dispose();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Tests the client-space canvasArea cached by the last Draw without normalizing it, so a
        /// rectangle with negative width or height contains no point.
        /// </summary>
        public bool HitTest(PointF point)
        {
            return canvasArea.Contains(point);
        }

        /// <summary>
        /// Normalized copy of the image-space area, for callers that need positive width and
        /// height.
        /// </summary>
        public RectangleF GetNormalizedArea()
        {
            return GetNormalizedArea(m_area);
        }

        /// <summary>
        /// 把一个矩形区域,标准化为可以用GDI进行绘制
        /// 说明:
        /// area描述方式为区域左上角顶点坐标+长宽,这在编程上非常方便,但对GDI无效
        /// GDI要求描述为左上角坐标+右下角坐标
        /// 如果用户当前输入为 从右下角向左上角方向拖动鼠标的话,则计算时就会出现左和右下的坐标混乱
        /// 这里增加这个方法的目的就是将非常规的区域计算成规范化的区域描述
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        private RectangleF GetNormalizedArea(RectangleF rect)
        {
            var left = rect.X;
            var top = rect.Y;
            var right = rect.X + rect.Width;
            var bottom = rect.Y + rect.Height;

            // Example: x 110 with width -20 gives left 110 and right 90, which are swapped to 90
            // and 110.
            if (right < left)
            {
                var temp = right;
                right = left;
                left = temp;
            }

            if (bottom < top)
            {
                var temp = bottom;
                bottom = top;
                top = temp;
            }

            return new RectangleF(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// Invokes Delete only when a handler is attached, passing the sender and the list through
        /// unchanged.
        /// </summary>
        public void FireDeleteEvent(Object sender, List<DrawObject> list)
        {
            if (Delete != null)
            {
                Delete(sender, list);
            }
        }

        /// <summary>
        /// 当画布大小发生变化时,所有对象都需要重绘
        /// </summary>
        public void OnCanvasResize()
        {
            // Only sets the flag; canvasArea is recomputed with the new client size at the next
            // Draw.
            dirty = true;
        }

        /// <summary>
        /// 坐标变换,实像素->窗口像素
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        private RectangleF ImgToClient(RectangleF rect, Size clientSize)
        {
            // Separate x and y factors, so a client area with a different aspect ratio stretches
            // the rectangle.
            var sx = (float)clientSize.Width / (float)imageSize.Width;
            var sy = (float)clientSize.Height / (float)imageSize.Height;

            var x = rect.X * sx;
            var y = rect.Y * sy;
            var width = rect.Width * sx;
            var height = rect.Height * sy;

            return new RectangleF(x, y, width, height);
        }

        /// <summary>
        /// Inverse of ImgToClient using the imageSize from the last Draw; results are rounded to
        /// whole pixels by Convert.ToInt32, which rounds halves to even. Example: a 2000x1000 image
        /// in a 500x250 client maps (101,50) to (404,200).
        /// </summary>
        public Point ClientToImg(Point point, Size clientSize)
        {
            var sx = (float)imageSize.Width / (float)clientSize.Width;
            var sy = (float)imageSize.Height / (float)clientSize.Height;
            var x = Convert.ToInt32((point.X * sx));
            var y = Convert.ToInt32((point.Y * sy));
            return new Point(x, y);
        }
    }
}
