// Stand-in for EO.WebBrowser.WinForm.WebControl (the real browser engine is not served).
// Shows the hosted WebView's page as lines: each call line _name(args...) is a button that runs the
// registered handler, other lines are plain text. A free line at the top takes a call (or an address to
// open) on Enter; the status line at the bottom shows loads, calls and QueueScriptCall's scripts.
// Clicks on the page raise the view's MouseClick; a right click also raises BeforeContextMenu and shows
// whatever menu items are left.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EO.WebBrowser.WinForm
{
    public class WebControl : Control
    {
        private readonly TextBox line = new TextBox { Dock = DockStyle.Fill };
        private readonly FlowLayoutPanel page = new FlowLayoutPanel
        {
            Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true
        };
        private readonly Label status = new Label { Dock = DockStyle.Bottom, Height = 22, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ToolTip tip = new ToolTip();
        private WebView view;
        private bool loadPending;

        public WebControl()
        {
            var top = new Panel { Dock = DockStyle.Top, Height = 24 };
            top.Controls.Add(line);
            top.Controls.Add(new Label { Text = "Call or address:", Dock = DockStyle.Left, AutoSize = true, TextAlign = ContentAlignment.MiddleLeft });
            line.KeyDown += Line_KeyDown;
            Controls.Add(page);
            Controls.Add(top);
            Controls.Add(status);
            Hook(page);
            Hook(status);
        }

        public WebView WebView
        {
            get { return view; }
            set
            {
                if (view != null) view.Host = null;
                view = value;
                if (view != null)
                {
                    view.Host = this;
                    if (view.Url != null) RequestLoad();
                }
            }
        }

        internal void RequestLoad()
        {
            if (IsHandleCreated) BeginInvoke((Action)(() => view?.StartLoad()));
            else loadPending = true;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (loadPending)
            {
                loadPending = false;
                BeginInvoke((Action)(() => view?.StartLoad()));
            }
        }

        internal void ShowStatus(string text)
        {
            if (InvokeRequired) { if (IsHandleCreated) BeginInvoke((Action)(() => status.Text = text)); }
            else status.Text = text;
        }

        internal void ShowPage(Page p)
        {
            if (InvokeRequired) { if (IsHandleCreated) BeginInvoke((Action)(() => ShowPage(p))); return; }
            page.SuspendLayout();
            while (page.Controls.Count > 0) page.Controls[0].Dispose();
            foreach (var text in p.Lines)
            {
                // Where a browser would wrap a long line, this cuts it: a line of 130 characters
                // shows its first 117 and "...", with the full text in a tooltip, and a call
                // button still runs the full text.
                string shown = text.Length > 120 ? text.Substring(0, 117) + "..." : text;
                Control c;
                if (WebView.IsCall(text))
                {
                    var b = new Button { Text = shown, AutoSize = true };
                    b.Click += (s, e) => RunCall(text);
                    c = b;
                }
                else c = new Label { Text = shown, AutoSize = true };
                if (shown != text) tip.SetToolTip(c, text);
                Hook(c);
                page.Controls.Add(c);
            }
            page.ResumeLayout();
            status.Text = p.Status + " " + p.Url;
        }

        private void RunCall(string text)
        {
            var error = view?.Call(text);
            if (error != null) status.Text = error;
        }

        private void Line_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter || view == null) return;
            e.SuppressKeyPress = true;
            string text = line.Text.Trim();
            if (text.Length == 0) return;
            if (WebView.IsCall(text)) RunCall(text);
            else
            {
                Uri current, target;
                view.Url = Uri.TryCreate(view.Url, UriKind.Absolute, out current) && Uri.TryCreate(current, text, out target)
                    ? target.AbsoluteUri : text;
            }
        }

        private void Hook(Control c)
        {
            c.MouseUp += (s, e) => PageMouseUp(PointToClient(((Control)s).PointToScreen(e.Location)), e.Button);
        }

        private void PageMouseUp(Point at, MouseButtons button)
        {
            if (view == null) return;
            view.RaiseMouseClick(new MouseEventArgs(button, 1, at.X, at.Y, 0));
            if (button != MouseButtons.Right) return;
            var menu = view.RaiseBeforeContextMenu();
            if (menu.Items.Count == 0) return;
            var strip = new ContextMenuStrip();
            foreach (var item in menu.Items)
            {
                var run = item.Run;
                strip.Items.Add(item.Text, null, (s, e) => run());
            }
            strip.Show(this, at);
        }
    }
}
