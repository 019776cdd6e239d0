/*
 * Extends the tab control with owner-drawn tabs that carry a close image, deletion by clicking
 * that image, and reordering by dragging one tab onto another. A left press selects the tab. If
 * the press lands in the close box and the user confirms, the tab is deleted. The press then
 * starts a drag whose target is tracked in OnDragOver and applied in OnDragDrop. Deletions, moves
 * and user selection changes are reported to Controller by page index, and tab texts are
 * renumbered after each deletion or drop so they follow position. The otherOper flag is raised
 * around structural changes so drawing and selection handling skip the events those changes raise.
 */
using FENVIVIA.MainApp.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BlankCardUploder.UI
{
    [ToolboxBitmapAttribute(typeof(DraggableTabControl))]
    public class DraggableTabControl : TabControl
    {
        /// <summary>
        /// Side in pixels of the close box, used both for drawing and for hit-testing, and also the
        /// vertical tab padding.
        /// </summary>
        private const int CLOSE_SIZE = 15;
        /// <summary>
        /// Page being dragged: it is read from the drag data in OnDragOver and reinserted at the
        /// drop index in OnDragDrop.
        /// </summary>
        private TabPage drag_tab;
        private IContainer components;
        /// <summary>
        /// Receives delete, exchange and selection notifications without a null check, so it must
        /// be set before the user can delete, move or select a tab.
        /// </summary>
        public FENVIVIA.BlankCardUploader.Controller.BlankCardController Controller { get; set; }

        public DraggableTabControl()
        {
            InitializeComponent();
            AllowDrop = true;
            // Owner drawing routes every tab header through TabContro_DrawItem; Padding widens
            // headers so the close image fits beside the text.
            DrawMode = TabDrawMode.OwnerDrawFixed;
            Padding = new Point(10, CLOSE_SIZE);

            DrawItem += new DrawItemEventHandler(TabContro_DrawItem);
            MouseDown += new MouseEventHandler(TabContro_MouseDown);
        }

        /// <summary>
        /// Source and target indices of the pending move; -1 means the last drag-over found no
        /// valid target, and OnDragDrop then does nothing.
        /// </summary>
        private int item_drag_index = -1;
        private int drop_location_index = -1;

        /// <summary>
        /// True while this control changes its own pages or drags, so the DrawItem and
        /// SelectedIndexChanged handlers return early instead of acting on intermediate states.
        /// </summary>
        private bool otherOper;
        protected override void OnDragOver(DragEventArgs e)
        {
            // Indices are cleared on every drag-over, so a drop outside any tab header, or of data
            // that is not a TabPage, leaves nothing to apply.
            item_drag_index = -1;
            drop_location_index = -1;
            otherOper = true;
            base.OnDragOver(e);

            Point pt = new Point(e.X, e.Y);
            // Drag coordinates arrive in screen space, while tab rectangles are in client space.
            pt = PointToClient(pt);
            TabPage page = GetTabPageByTab(pt);
            if (page != null)
            {
                if (e.Data.GetDataPresent(typeof(TabPage)))
                {
                    e.Effect = DragDropEffects.Move;
                    drag_tab = (TabPage)e.Data.GetData(typeof(TabPage));
                    item_drag_index = FindIndex(drag_tab);
                    drop_location_index = FindIndex(page);
                }
            }
            else
            {
                // Only a pointer outside every header sets None; over a header carrying
                // non-TabPage data, the effect is left as it came in.
                e.Effect = DragDropEffects.None;
            }
            otherOper = false;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            otherOper = true;
            base.OnDragDrop(e);

            if (item_drag_index != -1)
            {
                if (item_drag_index != drop_location_index)
                {
                    // Rebuilds the order without the dragged page, then inserts it at the target
                    // index: with pages A,B,C,D, dropping A (0) on C (2) gives B,C,D and then
                    // B,C,A,D.
                    ArrayList pages = new ArrayList();
                    for (int i = 0; i < TabPages.Count; i++)
                    {
                        if (i != item_drag_index)
                            pages.Add(TabPages[i]);
                    }
                    pages.Insert(drop_location_index, drag_tab);
                    // Any selection changes raised while clearing and re-adding pages are ignored
                    // by the handler because otherOper is set; SelectedTab then makes the dragged
                    // page current.
                    TabPages.Clear();
                    TabPages.AddRange((TabPage[])pages.ToArray(typeof(TabPage)));
                    SelectedTab = drag_tab;
                    // Controller receives the original and target indices as a two-item list, in
                    // that order.
                    ExchangePage(item_drag_index, drop_location_index);
                }
                // Runs even when a tab was dropped on itself.
                ReNameTab();
            }
            otherOper = false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Selects the clicked tab first (Mono's TabControl does it here; on Windows the native control already has).
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                int x = e.X;
                int y = e.Y;
                if (SelectedIndex == -1)
                    return;
                // Captured before removal, because removing the page changes SelectedIndex.
                int deleteTabIndex = SelectedIndex;
                // The hit box sits 18 px left of the selected tab's right edge and 2 px below its
                // top, CLOSE_SIZE square, and the strict comparisons exclude its border pixels.
                Rectangle closeRec = GetTabRect(SelectedIndex);
                closeRec.Offset(closeRec.Width - 18, 2);
                closeRec.Width = CLOSE_SIZE;
                closeRec.Height = CLOSE_SIZE;
                bool isDel = x > closeRec.X && x < closeRec.Right && y > closeRec.Y && y < closeRec.Bottom;
                if (isDel && MessageBox.Show("确定删除此张?", "确认删除框", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    otherOper = true;
                    TabPages.Remove(SelectedTab);
                    // Controller is told the pre-removal index; ReNameTab then renumbers the
                    // remaining pages from 1.
                    DeletePage(deleteTabIndex);
                    ReNameTab();
                    otherOper = false;
                    this.Refresh();
                }

                // Mouse coordinates are already client-relative here, unlike in OnDragOver. Any
                // left press on a header starts a drag, and DoDragDrop returns only after the drag
                // ends.
                Point pt = new Point(e.X, e.Y);
                TabPage tabPage = GetTabPageByTab(pt);
                if (tabPage != null)
                {
                    otherOper = true;
                    this.DoDragDrop(tabPage, DragDropEffects.All);
                    otherOper = false;
                }
            }
        }

        /// <summary>
        /// Returns the first page whose header rectangle contains the client point, or null when
        /// the point is outside every header.
        /// </summary>
        private TabPage GetTabPageByTab(Point pt)
        {
            TabPage items = null;
            for (int j = 0; j < TabPages.Count; j++)
            {
                if (GetTabRect(j).Contains(pt))
                {
                    items = TabPages[j];
                    break;
                }
            }
            return items;
        }

        /// <summary>
        /// Position of the page by reference in TabPages, or -1 if it is not in this control.
        /// </summary>
        private int FindIndex(TabPage page)
        {
            for (int i = 0; i < TabPages.Count; i++)
            {
                if (TabPages[i] == page)
                    return i;
            }
            return -1;
        }

        private void TabContro_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Painting is skipped while otherOper is set; AddTabPage and the delete path call
            // Refresh after clearing it so tabs get repainted.
            if (otherOper)
            {
                return;
            }
            // Any exception while painting a tab is swallowed, so it does not propagate out of the
            // paint.
            try
            {
                Rectangle r;
                Rectangle closeRectangle = GetTabRect(e.Index);
                r = new Rectangle(closeRectangle.Location, GetTabRect(e.Index).Size);

                Rectangle closeButton = GetTabRect(e.Index);

                // The highlight applies only when State equals Selected exactly, so a state that
                // combines Selected with other flags is painted transparent.
                var tmpColor = (e.State == DrawItemState.Selected) ? Color.LightSteelBlue : Color.Transparent;
                using (Brush b = new SolidBrush(tmpColor)) e.Graphics.FillRectangle(b, r);
                e.Graphics.DrawString(TabPages[e.Index].Text, new Font("微软雅黑", 10), SystemBrushes.InfoText, r.X + 2, r.Y + 5);

                using (Pen pen = new Pen(Color.Transparent))
                {
                    // The close image goes 20 px left of the tab's right edge and 5 px down,
                    // CLOSE_SIZE square.
                    closeButton.Offset(r.Width - 20, 5);
                    closeButton.Width = CLOSE_SIZE;
                    closeButton.Height = CLOSE_SIZE;
                    e.Graphics.DrawRectangle(pen, closeButton);
                }

                var brushColor = (e.State == DrawItemState.Selected) ? Color.Transparent : Color.Transparent;
                using (Brush b = new SolidBrush(brushColor)) e.Graphics.DrawImage(Resources.close, closeButton);
            }
            catch (Exception)
            { }
        }

        private void TabContro_MouseDown(object sender, MouseEventArgs e)
        { }

        /// <summary>
        /// Appends a page named by its 1-based position and selects it; otherOper keeps that
        /// selection change from reaching Controller.
        /// </summary>
        public void AddTabPage()
        {
            otherOper = true;
            TabPage buttonNode = new TabPage();
            buttonNode.Text = "模板第" + (TabPages.Count + 1).ToString() + "张" + "   ";
            TabPages.Add(buttonNode);
            AddPage();
            SelectedIndex = TabPages.Count - 1;
            otherOper = false;
            this.Refresh();
        }

        private void ReNameTab()
        {
            // Texts are rebuilt from position so numbering stays 1..n: deleting the second of
            // three renames the old third as the second.
            for (int i = TabPages.Count, j = 0; j < i; j++)
            {
                TabPages[j].Text = "模板第" + (j + 1).ToString() + "张" + "   ";
            }
        }

        private void AddPage()
        {
        }

        private void DeletePage(int index)
        {
            this.Controller.FirePageDeleted(index);
        }

        private void ExchangePage(int indexA, int indexB)
        {
            Controller.FirePageExchanged(new List<int> { indexA, indexB });
        }

        /// <summary>
        /// Forwards selection changes made by the user to Controller; an index of -1, meaning no
        /// page is selected, is not reported.
        /// </summary>
        private void DraggableTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (otherOper)
            {
                return;
            }
            if (SelectedIndex == -1)
            {
                return;
            }
            Controller.FirePageIndexChanged(SelectedIndex);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the selection handler; without this call no selection change reaches Controller.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Size = new Size(565, 177);
            this.SelectedIndexChanged += new EventHandler(DraggableTabControl_SelectedIndexChanged);
            this.ResumeLayout(false);
        }
    }
}
