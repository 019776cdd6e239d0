/*
 * Hosts an image panel as its child and lets the user zoom it with the mouse wheel and drag it
 * with the left button, with scrollbars when it overflows. Zooming resizes every child through the
 * child's own GetPreferredSize, while dragging moves only Controls[0], so at least one child must
 * exist before a drag. When another CardShow is bound, each wheel step, press and drag is
 * forwarded to its cardShowZoom so both views move together.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.CardRecognizer.UI.CardShowControl;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    public class ImageAreaZoomPanel : Panel
    {
        private bool disabled = false;

        /// <summary>
        /// Each wheel step changes sizes by a quarter of this value: 0.4 gives factors 1.1 and 0.9,
        /// and the default 0 leaves sizes unchanged.
        /// </summary>
        [Category("Behavior")]
        public float ZoomOffset { get; set; }

        //存储mouseDownPoint（鼠标落下点坐标）
        Point mouseDownPoint = new Point();
        //windows坐标系下的，缩放面板原点位置
        Point dragStartLocation = new Point();

        CardShow otherCardShow = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ImageAreaZoomPanel()
        {
            this.AutoScroll = true;
        }

        /// <summary>
        /// Only OnMouseWheel checks the flag; direct calls to SelfOnMouseWheel and the drag methods
        /// still act.
        /// </summary>
        public void DisableZoomAndMove()
        {
            this.AutoScroll = false;
            disabled = true;
        }

        public void HoverBorder()
        { }

        public void InitBorder()
        { }

        //修改border颜色和大小
        public Color BorderColor = Color.Black;
        public int BorderWidth = 1;
        public ButtonBorderStyle BorderLineStyle = ButtonBorderStyle.Inset;

        #region "override系列方法"

        /// <summary>
        /// Undocks each child and fills the client area inside the scroll margin on every side,
        /// e.g. a 600x800 client with a margin 10 wide and 20 high gives location (10,20) and size
        /// 580x760.
        /// </summary>
        protected override void OnCreateControl()
        {
            // Add a margin around all edges of the child controls.
            int S1 = this.AutoScrollMargin.Height;
            int S2 = this.AutoScrollMargin.Width;
            Point p = new Point(this.AutoScrollMargin.Width,
                                this.AutoScrollMargin.Height);
            {
                Size s = new Size(
                    this.ClientSize.Width - S2 * 2,
                    this.ClientSize.Height - S1 * 2);
                foreach (Control c in this.Controls)
                {
                    c.Dock = DockStyle.None;
                    c.Location = p;
                    c.Size = s;
                }
            }
        }

        /// <summary>
        /// Returning the current display origin keeps the scroll position still when a child gets
        /// focus, instead of scrolling that child into view.
        /// </summary>
        protected override Point ScrollToControl(Control activeControl)
        {
            return this.DisplayRectangle.Location;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // Taking focus on hover lets this panel receive mouse wheel messages, which Windows
            // Forms delivers to the focused control.
            if (!this.Focused)
                this.Focus();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (disabled)
            {
                return;
            }

            SelfOnMouseWheel(e);
        }

        /// <summary>
        /// Called by OnMouseWheel and by a bound panel; a negative delta shrinks the children
        /// through ZoomIn, and any other delta grows them through ZoomOut.
        /// </summary>
        public void SelfOnMouseWheel(MouseEventArgs e)
        {
            //放大缩小图像
            if (e.Delta < 0)
                ZoomIn();
            else
                ZoomOut();

            if (otherCardShow != null)
            {
                this.otherCardShow.cardShowZoom.SelfOnMouseWheel(e);
            }
        }

        #endregion

        public void BindOtherCardShow(CardShow otherCardShow)
        {
            this.otherCardShow = otherCardShow;
        }

        public void ZoomOut()
        {
            foreach (Control control in this.Controls)
            {
                int oldHeight = control.Size.Height;
                int oldWidth = control.Size.Width;

                // The child may change the proposed size; an ImageArea keeps its width between 500
                // and its image width and derives the height from it. With offset 0.4, an 800x1120
                // child is proposed 880x1232.
                float newHeight = (float)oldHeight * (1f + ZoomOffset / 4f);
                float newWidth = (float)oldWidth * (1f + ZoomOffset / 4f);

                //重置Size值
                control.Size = control.GetPreferredSize(new Size((int)newWidth, (int)newHeight));
            }
        }

        private void ZoomIn()
        {
            foreach (Control control in this.Controls)
            {
                int oldHeight = control.Size.Height;
                int oldWidth = control.Size.Width;

                float newHeight = (float)oldHeight * (1f - ZoomOffset / 4f);
                float newWidth = (float)oldWidth * (1f - ZoomOffset / 4f);

                //重置Size值
                control.Size = control.GetPreferredSize(new Size((int)newWidth, (int)newHeight));
            }
        }

        #region 自动生成的方法

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ImageAreaZoomPanel
            // 
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// 模拟鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SelfMouseDown(object sender, MouseEventArgs e)
        {
            // While isProcessExamNo and HasSelected are both set, a press neither starts a drag
            // nor is forwarded.
            if (GlobalParams.isProcessExamNo)
            {
                if (GlobalParams.HasSelected)
                    return;
            }

            if (e.Button == MouseButtons.Left)
            {
                // Stores the cursor in client coordinates and the child's origin as the base for
                // SelfMouseMove. The cursor comes from MousePosition rather than e, so a forwarded
                // call maps the real cursor into its own panel.
                mouseDownPoint = this.PointToClient(MousePosition);
                dragStartLocation = this.Controls[0].Location;
            }

            if (this.otherCardShow != null)
            {
                this.otherCardShow.cardShowZoom.SelfMouseDown(null, e);
            }
        }

        /// <summary>
        /// 模拟鼠标移动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SelfMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (GlobalParams.isProcessExamNo)
                {
                    if (GlobalParams.HasSelected)
                        return;
                }

                //鼠标现在的位置
                Point p = this.PointToClient(MousePosition);
                int cx = p.X - mouseDownPoint.X;
                int cy = this.PointToClient(MousePosition).Y - mouseDownPoint.Y;
                // The child moves by the cursor offset since the press, e.g. pressed at (100,100)
                // with the child at (10,20), a cursor now at (130,90) puts it at (40,10).
                this.Controls[0].Location = new Point(dragStartLocation.X + cx, dragStartLocation.Y + cy);
                
                if (this.otherCardShow != null)
                {
                    this.otherCardShow.cardShowZoom.SelfMouseMove(null, e);
                }
            }
        }
    }
}
