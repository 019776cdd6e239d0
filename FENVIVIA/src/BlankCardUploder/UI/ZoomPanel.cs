/*
 * Scrollable panel that zooms its child controls with Ctrl plus the mouse wheel. On creation each
 * child is fitted inside the auto-scroll margin. After that, every wheel step scales all children
 * by ZoomOffset, and AutoScroll adds scrollbars once they outgrow the panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BlankCardUploder.UI
{
    class ZoomPanel : Panel
    {
         /// <summary>
         /// Fraction applied per wheel step: with 0.1 a child grows by a factor of 1.1 or shrinks
         /// by 0.9, and 0 leaves sizes unchanged.
         /// </summary>
         [System.ComponentModel.Category("Behavior")]
        public float ZoomOffset { get; set; }


        public ZoomPanel():base()
        {
            AutoScroll = true;
        }
      
         /// <summary>
         /// Example: a 400x300 client area with a 10x20 margin puts each child at (10,20), sized
         /// 380x260. Docking is cleared first so these explicit bounds hold.
         /// </summary>
         protected override void OnCreateControl()
         {          
            Console.WriteLine("ZoomPanel_OnCreateControl");
            int MarginBottom = AutoScrollMargin.Height;
            int MarginRight = AutoScrollMargin.Width;
            Point autoScrollMarignLocation = new Point(AutoScrollMargin.Width, AutoScrollMargin.Height);
            Size realSize = new Size(
                        this.ClientSize.Width - MarginRight * 2,
                        this.ClientSize.Height - MarginBottom * 2
                );
             foreach (Control c in this.Controls)
             {
                 c.Dock = DockStyle.None;
                 c.Location = autoScrollMarignLocation;
                 c.Size = realSize;
             }
         }

      /// <summary>
      /// Returning the current display location keeps the scroll position when a child gets focus,
      /// instead of jumping to show it.
      /// </summary>
      protected override Point ScrollToControl(Control activeControl)
      {
          return DisplayRectangle.Location;
      }

      /// <summary>
      /// Takes focus on hover so wheel messages reach this panel rather than another focused
      /// control.
      /// </summary>
      protected override void OnMouseEnter(EventArgs e)
      {
          if (!Focused)
            Focus();
      }

      /// <summary>
      /// Zooms only when Control is the sole modifier; any other state, including Ctrl+Shift,
      /// scrolls normally. Wheel down (negative Delta) shrinks through ZoomIn and wheel up enlarges
      /// through ZoomOut, and the base handler is skipped so zooming does not also scroll.
      /// </summary>
      protected override void OnMouseWheel(MouseEventArgs e)
      {
            var firstArg = ModifierKeys;
            var secondArg = Keys.Control;

          if (!firstArg.Equals(secondArg))
          {
              base.OnMouseWheel(e);
             return; 
          }

          if (e.Delta < 0)
              ZoomIn();
          else
              ZoomOut();
          
      }

        /// <summary>
        /// With ZoomOffset 0.1, a 200x100 child is asked to become 220x110. Fractions are
        /// truncated, and the child's preferred size for that request is what it finally gets.
        /// </summary>
        private void ZoomOut()
        {
            Console.WriteLine("ZoomPanel_ZoomOut");
            foreach (Control c in this.Controls)
            {
                 var oldHeight = c.Size.Height;
                 var oldWidth = c.Size.Width;
                float newHeight = oldHeight * (1F + ZoomOffset);
                float newWidth = oldWidth * (1F + ZoomOffset);
                Size newSize = new Size((int)newWidth,(int)newHeight);
                c.Size = c.GetPreferredSize(newSize);
            }
        }

        /// <summary>
        /// Mirror of ZoomOut with factor 1 - ZoomOffset: 200x100 becomes 180x90, and a 15-pixel
        /// side becomes 13 after 13.5 is truncated.
        /// </summary>
        private void ZoomIn()
        {
            Console.WriteLine("ZoomPanel_ZoomIn");
            foreach (Control c in this.Controls)
            {
                var oldHeight = c.Size.Height;
                var oldWidth = c.Size.Width;
                float newHeight = oldHeight * (1F - ZoomOffset);
                float newWidth = oldWidth * (1F - ZoomOffset);
                Size newSize = new Size((int)newWidth, (int)newHeight);
                c.Size = c.GetPreferredSize(newSize);
            }
        }
    }
}
