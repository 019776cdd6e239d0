/*
 * A scrolling panel that turns Ctrl plus mouse wheel into zoom steps. Each such notch sets
 * OffsetValue to plus or minus ZoomOffset and raises PropertyChanged, while any other wheel use
 * scrolls as usual. It takes focus on mouse enter so that it receives wheel events.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
namespace FENVIVIA.MainApp.Testlet.UI
{
    class TestletZoomPanel : System.Windows.Forms.Panel, INotifyPropertyChanged
    {
        private float offsetValue;

        [Category("Behavior")]
        public float ZoomOffset { set; get; }

        public float OffsetValue
        {
            get
            {
                return offsetValue;
            }
            set
            {
                offsetValue = value;
                // The event is raised on every set, even with an unchanged value, so repeated
                // notches in one direction each notify. The name passed is "offsetValue", not the
                // property name.
                NotifyPropertyChanged("offsetValue");
            }
        }

        public TestletZoomPanel()
        {
            this.AutoScroll = true;
        }

        /// <summary>
        /// Returning the current display position keeps the panel from scrolling to a child that
        /// receives focus.
        /// </summary>
        protected override Point ScrollToControl(Control activeControl)
        {
            return base.DisplayRectangle.Location;
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            if (!this.Focused)
            {
                this.Focus(); //绑定 MouseWheel 事件
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (!Control.ModifierKeys.Equals(Keys.Control))
            {
                base.OnMouseWheel(e);
                return;
            }
            if (e.Delta < 0)
            {
                OffsetValue = -ZoomOffset;
            }
            else
            {
                OffsetValue = ZoomOffset;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
