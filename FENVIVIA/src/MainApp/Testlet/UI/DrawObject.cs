/*
 * A rectangle shape on the answer-sheet canvas with its stroke, optional fill, a red title drawn
 * just above it, and corner handles while selected and resizable. It supports hit testing,
 * resizing by corner handles and dragging. A drag or resize follows an order: StartMove or
 * StartResize stores the starting area, MoveTo or MoveHandleTo change the area, IsAreaChanged or
 * RevertArea compare with or restore the start, and EndMove clears the stored state. The stored
 * area may have negative width or height after resizing, so drawing goes through
 * GetNormalizedArea.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace FENVIVIA.MainApp.Testlet.UI
{
    public class DrawObject : ICloneable
    {
        private static Font TITLE_FONT = new Font("微软雅黑", 8f);
        /// <summary>
        /// Kept as a field because RectangleF is a struct: ResetArea can set its members in place,
        /// which through the Area property would only reach a copy.
        /// </summary>
        private RectangleF m_area = new RectangleF();//图形区域

        public RectangleF Area
        {
            get { return m_area; }
            set { m_area = value; }
        }
        public Color Stroke { get; set; }
        public float StrokeWidth { get; set; }
        public DashStyle StrokeStyle { get; set; }

        public Brush FillBrush { get; set; }
        public bool Resizable { get; set; }
        public bool Selected { set; get; }
        public DrawObject Parent { get; set; }
        public String Title { get; set; }
        public String Id { get; set; }
        /// <summary>
        /// When set, HitHandleTest reports no handle, so this shape cannot be resized through its
        /// corners.
        /// </summary>
        public bool MarkAreaFlag { get; set; }

 

        #region 坐标移动的控制多边形
        /*  起点___2___终点
         *  |1     3|
         *  |       |
         *  |7     5|
         *  -------------
         */
        /// <summary>
        /// 判断坐标是否在控制柄范围内，并返回控制柄编号
        /// </summary>
        /// <param name="point">坐标位置</param>
        /// <returns>控制柄编号</returns>
        public int HitHandleTest(Point point)
        {
            if (MarkAreaFlag)
            {
                return 0;
            }
            // Each corner accepts points within 3 units on both axes, matching the 6x6 handle
            // squares that Draw centers on the corners. Corners are tested in the order 1, 3, 5, 7
            // against the stored area, not the normalized one. Example: area (10,10,100,50) and
            // point (112,58) give |110-112| = 2 and |60-58| = 2, so handle 5.
            if (Math.Abs(m_area.Left - point.X) <= 3 && Math.Abs(m_area.Top - point.Y) <= 3) return 1;//控制点1的矩形区域
            if (Math.Abs(m_area.Right - point.X) <= 3 && Math.Abs(m_area.Top - point.Y) <= 3) return 3;//控制点3的矩形区域
            if (Math.Abs(m_area.Right - point.X) <= 3 && Math.Abs(m_area.Bottom - point.Y) <= 3) return 5;//控制点5的矩形区域
            if (Math.Abs(m_area.Left - point.X) <= 3 && Math.Abs(m_area.Bottom - point.Y) <= 3) return 7;//控制点7的矩形区域
            return 0;
        }

        /// <summary>
        /// 根据控制柄编号判断用何种方式移动鼠标指针
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public Cursor GetHandleCursor(int handleNumber)
        {
            // Edge numbers 2, 4, 6 and 8 have cursors here, while HitHandleTest returns only the
            // corner numbers 1, 3, 5 and 7; 0 gives the default cursor.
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
        /// 根据控制柄编号设定矩形起点和终点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>

        public void MoveHandleTo(Point point, int handleNumber)
        {
            // The handle moves the sides it touches while the opposite sides stay fixed. Example:
            // area (10,10,100,50) with handle 5 moved to (60,30) becomes (10,10,50,20); handle 1
            // moved to (120,20) gives x1 120 and x2 110, so width -10 and height 40.
            float calcX1 = m_area.X;
            float calcY1 = m_area.Y;
            float calcX2 = m_area.Right;
            float calcY2 = m_area.Bottom;
            switch (handleNumber)
            {
                case 1:
                    calcX1 = point.X;
                    calcY1 = point.Y;
                    break;
                case 2:
                    calcY1 = point.Y;
                    break;
                case 3:
                    calcX2 = point.X;
                    calcY1 = point.Y;
                    break;
                case 4:
                    calcX2 = point.X;
                    break;
                case 5:
                    calcX2 = point.X;
                    calcY2 = point.Y;
                    break;
                case 6:
                    calcY2 = point.Y;
                    break;
                case 7:
                    calcX1 = point.X;
                    calcY2 = point.Y;
                    break;
                case 8:
                    calcX1 = point.X;
                    break;
                default:
                    break;
            }

            ResetArea(calcX1, calcY1, calcX2 - calcX1, calcY2 - calcY1);
        }
        #endregion
        /// <summary>
        /// Leaves Id null and the area empty; GraphicsList.HitTest returns such a blank object when
        /// selections were only cleared.
        /// </summary>
        public DrawObject()//无参构造函数

        {

        }
        /// <summary>
        /// 绘图对象构造函数
        /// </summary>
        /// <param name="area">绘图区域(RectangleF)</param>
        public DrawObject(RectangleF area, string id = null)
        {
            // A null id gets a new GUID string, so every shape made here has an Id for
            // GraphicsList.RemoveObjById.
            this.Id = id == null ? System.Guid.NewGuid().ToString() : id;
            ResetArea(area);//设置绘制区域
        }
        /// <summary>
        /// 绘图对象构造函数，区域由4个float型构成
        /// </summary>
        /// <param name="x">绘图区域X坐标</param>
        /// <param name="y">绘图区域Y坐标</param>
        /// <param name="width">绘图区域宽度</param>
        /// <param name="height">绘图区域高度</param>
        public DrawObject(float x, float y, float width, float height)
        {
            // This constructor sets no Id, so it stays null.
            ResetArea(x, y, width, height);//设置绘制区域
        }

        public void DefaultStroke()
        {
            this.Stroke = Color.Red;
            this.StrokeWidth = 1f;
            this.StrokeStyle = DashStyle.Solid;
        }

        /// <summary>
        /// Select and UnSelect return true only when Selected actually changed, and set the stroke
        /// to 2 or 1 so a selected shape draws thicker; GraphicsList.HitTest uses the UnSelect
        /// result to learn whether anything was deselected.
        /// </summary>
        public bool Select()
        {
            var result = this.Selected;
            this.Selected = true;
            this.StrokeWidth = 2.0f;
            return !(result == this.Selected);
        }

        public bool UnSelect()
        {
            var result = this.Selected;
            this.Selected = false;
            this.StrokeWidth = 1.0f;
            return !(result == this.Selected); ;
        }

        /// <summary>
        /// 重新确定绘图区域
        /// </summary>
        /// <param name="area">绘图区域</param>
        public void ResetArea(RectangleF area)
        {
            m_area = area;
        }
        /// <summary>
        /// 重新确定绘图区域
        /// </summary>
        /// <param name="x">绘图区域X坐标</param>
        /// <param name="y">绘图区域Y坐标</param>
        /// <param name="width">绘图区域宽度</param>
        /// <param name="height">绘图区域高度</param>
        public void ResetArea(float x, float y, float width, float height)
        {
            // Setting members of the field changes the stored area in place; width and height may
            // be negative here.
            m_area.X = x;
            m_area.Y = y;
            m_area.Width = width;
            m_area.Height = height;
        }

        public void Draw(Graphics g)// 图形对象绘制

        {
            try
            {
                Pen p = new Pen(Stroke, this.StrokeWidth);
                p.DashStyle = StrokeStyle;
                // Normalizing lets a shape with negative width or height, left by dragging a
                // handle past the opposite side, still draw in the right place.
                RectangleF rect = this.GetNormalizedArea();
                g.DrawRectangle(p, rect.X, rect.Y, rect.Width, rect.Height);
                if (this.FillBrush != null)
                {
                    g.FillRectangle(this.FillBrush, rect);
                }

                TITLE_FONT = new Font("微软雅黑", 8);
                // The title sits one font height above the top edge, outside the rectangle.
                g.DrawString(Title, TITLE_FONT, Brushes.Red, rect.X, rect.Y - (float)TITLE_FONT.GetHeight());

                // Handles appear only when the shape is both selected and resizable.
                if (Selected && Resizable)
                {
                    //四个顶点矩形框
                    g.DrawRectangle(p, rect.Left - 3, rect.Top - 3, 6, 6);
                    g.DrawRectangle(p, rect.Right - 3, rect.Top - 3, 6, 6);
                    g.DrawRectangle(p, rect.Left - 3, rect.Bottom - 3, 6, 6);
                    g.DrawRectangle(p, rect.Right - 3, rect.Bottom - 3, 6, 6);
                }
                p.Dispose();
            }
            catch (System.Exception ex)
            {
                // A drawing error is written to the console and the rest of this shape is skipped,
                // so GraphicsList.Draw still goes on to the other shapes.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// 坐标点落在图形的区域范围内，返回true，否则false
        /// </summary>
        /// <param name="point">图形坐标</param>
        /// <returns>落在图形的区域范围内，返回true，否则false</returns>

        public bool HitTest(PointF point)
        {
            // Tests the stored area: RectangleF.Contains includes the left and top edges and
            // excludes the right and bottom ones, and a rectangle with negative width or height
            // contains no point.
            return m_area.Contains(point);
        }
        /// <summary>
        /// 获取规整后的RectangleF, left<=right, top<=bottom 
        /// </summary>

        public RectangleF GetNormalizedArea()
        {
            // Swaps edges so width and height come out non-negative: a stored (120,20,-10,40)
            // gives left 120 and right 110, which swap to (110,20,10,40).
            float left = m_area.X;
            float top = m_area.Y;
            float right = m_area.X + m_area.Width;
            float bottom = m_area.Y + m_area.Height;
            if (right < left)
            {
                float t = right;
                right = left;
                left = t;
            }
            if (bottom < top)
            {
                float t = bottom;
                bottom = top;
                top = t;
            }
            return new RectangleF(left, top, right - left, bottom - top);
        }

        public object Clone() {
          // MemberwiseClone is shallow: the copy shares FillBrush and Parent with this object,
          // while the area and any stored move state are copied by value.
          return    this.MemberwiseClone();
        }

        #region 移动矩形框


        /// <summary>
        /// Area at the start of a move or resize; a non-null value marks an operation in progress
        /// and is the basis for IsAreaChanged and RevertArea.
        /// </summary>
        private RectangleF? beforeMoveArea;

        /// <summary>
        /// Mouse point of the previous MoveTo during a drag; it stays null during a resize.
        /// </summary>
        private Point? lastMoveLocation;

        public bool IsMove()
        {
            // True only between StartMove and EndMove; after StartResize it stays false because no
            // mouse point is stored.
            return this.beforeMoveArea != null && this.lastMoveLocation != null;
        }

        public Cursor GetMoveCursor() { return Cursors.SizeAll;  }
        /// <summary>
        /// 开始移动矩形画框
        /// </summary>
        /// <param name="location">开始移动的坐标位置</param>
        public DrawObject StartMove(Point location) {
            // Returns this so the caller can keep the shape being dragged.
            this.beforeMoveArea = this.Area;
            this.lastMoveLocation = location;
            return this;
        }

        /// <summary>
        /// 开始改变矩形大小
        /// </summary>
        public void StartResize(){
            this.beforeMoveArea = this.Area;
            this.lastMoveLocation = null;
        }



 
        /// <summary>
        /// Moves by the distance from the previous mouse point, not from the start, then stores the
        /// new point; call it only after StartMove, since it reads lastMoveLocation.Value. Example:
        /// previous (50,50) and point (55,48) shift the area by +5 and -2 with its size unchanged.
        /// </summary>
        public void MoveTo(Size canvasSize,Point point)
        {
            if(beforeMoveArea==null) return;
            Point newLocation = point;
            var last = this.lastMoveLocation.Value;
            var dx = newLocation.X - last.X;
            var dy = newLocation.Y - last.Y;
            this.lastMoveLocation = point;
            this.ResetArea(this.m_area.X + dx, this.m_area.Y + dy, this.m_area.Width, this.m_area.Height);
        }

        public bool IsAreaChanged()
        {
            // With no operation in progress it reports no change; otherwise it compares the start
            // and current areas by value.
            if(beforeMoveArea==null)return false;

            var beforeArea = this.beforeMoveArea;
            var currentArea = this.Area;
           return  (beforeArea == null || beforeArea != currentArea);
        }


        /// <summary>
        /// Restores the area stored by StartMove or StartResize, so call it before EndMove, which
        /// clears that snapshot.
        /// </summary>
        public void RevertArea()
        {
            this.m_area = this.beforeMoveArea.Value;
        }
        /// <summary>
        /// 结束移动
        /// </summary>
        public void EndMove()
        {
            // Clearing both fields ends the operation, so IsMove and IsAreaChanged return false
            // afterwards.
            this.lastMoveLocation = null;
            this.beforeMoveArea = null;

        }


        #endregion
    }
}
