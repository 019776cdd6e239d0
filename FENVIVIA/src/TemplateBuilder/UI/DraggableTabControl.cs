/*
 * Provides a TabControl that paints its own tab headers and names each new page from a queue of
 * sheet front/back labels. Selecting a tab passes the new index to the shared
 * TmplBuilderController's SwitchPage. AddTabPageOnly takes names from the queue, and
 * ResetTabContent refills it with the ten labels for sheets 1 to 5.
 */
using FENVIVIA.TemplateBuilder.Controller;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TemplateBuilder.UI
{
    [ToolboxBitmap(typeof(DraggableTabControl))]
    public class DraggableTabControl : TabControl
    {
        private IContainer components;
        /// <summary>
        /// As an auto-property override, this stores the colour without going through the base
        /// TabControl property.
        /// </summary>
        public override Color BackColor { get; set; }
        private TmplBuilderController _controller = TmplBuilderController.Instance;
        private List<string> tab_name_list = new List<string>();
        public DraggableTabControl()
        {
            this.InitializeComponent();
            this.AllowDrop = true;
            // The name queue is filled before any page can be added.
            this.ResetTabContent();
            // OwnerDrawFixed makes DrawItem fire for every tab, so all tab painting is done by
            // TabContro_DrawItem.
            this.DrawMode = TabDrawMode.OwnerDrawFixed;
            this.DrawItem += new DrawItemEventHandler(this.TabContro_DrawItem);
            this.BackColor = Color.White;
        }

        public void ResetTabContent()
        {
            tab_name_list = new List<string>(){
            "第1张正面",
            "第1张反面",
            "第2张正面",
            "第2张反面",
            "第3张正面",
            "第3张反面",
            "第4张正面",
            "第4张反面",
            "第5张正面",
            "第5张反面"
            };
        }

        private void TabContro_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Any exception while painting is swallowed, and that tab is simply left unpainted.
            try
            {
                var itemRect = GetTabRect(e.Index);
                var itemRectangle = new Rectangle(itemRect.Location, GetTabRect(e.Index).Size); ;//需要绘制的区域

                var rectStrin = GetTabRect(e.Index);

                // The state is compared for exact equality, so the tab turns orange only when
                // Selected is the sole flag set.
                var backcol = ((e.State == DrawItemState.Selected) ? Color.Orange : Color.Transparent);//通过判断选择的控件，来确定绘制区域的绘制颜色
                using (var brush = new SolidBrush(backcol))
                {
                    //填充矩形
                    e.Graphics.FillRectangle(brush, itemRectangle);//有填充,就是将这个区域全部填满.
                }
                //生成字体
                e.Graphics.DrawString(TabPages[e.Index].Text, new Font("微软雅黑", 10, FontStyle.Regular), SystemBrushes.InfoText, itemRectangle.X + 10, itemRectangle.Y +10);
            }
            catch (Exception)
            {              
            }
        }

        public void AddTabPageOnly()
        {
            // Takes the next unused name. Past the ten fixed names, the next one is made the same way.
            // Removing a page does not return its name; only ResetTabContent restores them.
            if (tab_name_list.Count == 0)
            {
                // Example: with five pages, 5/2+1 = 3 and 5%2 = 1, giving the third sheet's back
                // face, "第3张反面".
                tab_name_list.Add("第" + (TabPages.Count / 2 + 1) + "张" + (TabPages.Count % 2 == 0 ? "正面" : "反面"));
            }
            TabPage newTabPage = new TabPage();
            //给新添加的标签页设置名称
            newTabPage.Text = tab_name_list[0];
            tab_name_list.RemoveAt(0);
            //向标签页集合中添加新建的标签页
            this.TabPages.Add(newTabPage);
        }

        /// <summary>
        /// Wired up in InitializeComponent; the new SelectedIndex is passed unchanged to the
        /// controller.
        /// </summary>
        private void DraggableTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            _controller.SwitchPage(this.SelectedIndex);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Size = new Size(565, 177);
            this.SelectedIndexChanged += new EventHandler(this.DraggableTabControl_SelectedIndexChanged);
            this.ResumeLayout(false);
        }
    }
}
