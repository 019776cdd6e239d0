/*
 * Scrollable container that zooms its child controls when the wheel is turned with Ctrl held,
 * scaling each child by the ZoomOffset fraction and letting the child's GetPreferredSize adjust
 * the result. When the control is created, children are undocked and laid out inside the scroll
 * margins, so they can later grow beyond the client area. Focus is taken on mouse enter so wheel
 * events reach the panel. Overriding ScrollToControl keeps the scroll position when a child is
 * activated.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace TemplateBuilder.UI
{
    class ZoomPanel : Panel
    {
        [Category("Behavior")]
        public float ZoomOffset { get; set; }
        public ZoomPanel()
        {
            this.AutoScroll = true;
        }
        protected override void OnCreateControl()
        {
            Console.WriteLine("ZoomPanel_OnCreateControl");
            // Example: client 800x600 with margin 10x10 places each child at (10,10) with size
            // 780x580.
            int marginH = this.AutoScrollMargin.Height;
            int marginW = this.AutoScrollMargin.Width;

            Point ctlLocation = new Point(this.AutoScrollMargin.Width, this.AutoScrollMargin.Height);
            Size ctlSize = new Size(this.ClientSize.Width - (marginW * 2), this.ClientSize.Height - (marginH * 2));

            foreach (Control ctl in base.Controls)
            {
                // Undocking is required, because a docked child would be forced back to the client
                // size.
                ctl.Dock = DockStyle.None;
                ctl.Location = ctlLocation;
                ctl.Size = ctlSize;
            }
        }
        protected override Point ScrollToControl(Control activeControl)
        {
            // Returns the current position instead of scrolling the activated child into view, so
            // clicking a child does not make the view jump.
            return this.DisplayRectangle.Location;
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            // Wheel messages go to the focused control, so without this Ctrl+wheel would not reach
            // OnMouseWheel.
            if (!this.Focused)
                this.Focus();// Keep focus
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // 如果是ctrl+滑动滚轮，则调用缩放操作。
            // 如果只是滑动滚轮，仍然还是按照原来的操作
            if (!ModifierKeys.Equals(Keys.Control))
            {
                base.OnMouseWheel(e);
                return;
            }
            if (e.Delta < 0)
                this.ZoomIn();
            else
                this.ZoomOut();
        }
        /// <summary>
        /// Enlarges each child: 500x700 with offset 0.1 becomes 550x770, truncated to int before
        /// GetPreferredSize.
        /// </summary>
        private void ZoomOut()
        {
            Console.WriteLine("ZoomPanel_ZoomOut");
            foreach (Control ctl in base.Controls)
            {
                var h = ctl.Size.Height;
                var w = ctl.Size.Width;
                var toH = h * (1 + this.ZoomOffset);
                var toW = w * (1 + this.ZoomOffset);

                Size resize = new Size((int)toW, (int)toH);
                ctl.Size = ctl.GetPreferredSize(resize);
            }
        }
        /// <summary>
        /// Shrinks each child: 500x700 with offset 0.1 becomes 450x630.
        /// </summary>
        private void ZoomIn()
        {
            Console.WriteLine("ZoomPanel_ZoomIn");
            foreach (Control ctl in base.Controls)
            {
                var h = ctl.Size.Height;
                var w = ctl.Size.Width;
                var toH = h * (1 - this.ZoomOffset);
                var toW = w * (1 - this.ZoomOffset);

                Size resize = new Size((int)toW, (int)toH);
                ctl.Size = ctl.GetPreferredSize(resize);
            }
        }
    }
}
