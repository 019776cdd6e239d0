/*
 * Shows the template elements of the controller's current page as a tree, keeps the tree in step
 * with the controller, and turns tree clicks and menu choices into controller calls. Init stores
 * the controller, subscribes to its add, delete, select and page-change events, and builds the
 * first tree through TreeViewTool. A page change rebuilds the whole tree, while add, delete and
 * select events each change or highlight one node. A click on a named node copies the selection to
 * the draw area. A right click also picks the context menu, whose items either send an action key
 * to the controller or delete the draw area's selection.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FENVIVIA.TemplateBuilder.src.UI.Tool;
using FENVIVIA.TemplateBuilder.Controller;
using FENVIVIA.TemplateBuilder.Model;

namespace FENVIVIA.TemplateBuilder.UI
{
    /// <summary>
    /// Tree view of the current page's template elements. It mirrors controller events and picks a
    /// context menu for each clicked node.
    /// </summary>
    public class TmplTreeViewPanel : UserControl
    {
        /// <summary>
        /// Null until Init runs. MouseClick returns early while it is null, and menus are attached
        /// only after that check, so the menu handlers can use it without testing it.
        /// </summary>
        private TmplBuilderController controller;

        private IContainer components;
        private ContextMenuStrip ConMenuStrip_XuanKaoTi;
        private ToolStripMenuItem ToolStripMenuItem_XuanZuoTi;
        private ImageList ImgList_TreeView;
        private ContextMenuStrip ConMenuStrip_ShiBie;
        private ToolStripMenuItem ToolStripMenuItem_ShiBie;
        private ContextMenuStrip ConMenuStrip_KeGuanTi;
        private ToolStripMenuItem ToolStripMenuItem_KeGuanTi;
        private ContextMenuStrip ConMemuStrip_Level0;
        private ToolStripMenuItem ToolStripMenuItem_Barcode;
        private ToolStripMenuItem ToolStripMenuItem_AB;
        private ToolStripMenuItem ToolStripMenuItem_Absence;
        private ToolStripMenuItem ToolStripMenuItem_WaterMark;
        private ToolStripMenuItem ToolStripMenuItem_ShiBieLine;
        private ToolStripMenuItem ToolStripMenuItem_Absent;
        private ContextMenuStrip ConMenuStrip_Remove;
        private ToolStripMenuItem ToolStripMenuItem_Remove;
        private TreeView TreeView_TmplOverview;
        private ContextMenuStrip ConMenuStrip_Absent;
        private ToolStripMenuItem toolStripMenuItem1;
        private ContextMenuStrip ContextMenuStrip_ABPaper;
        private ToolStripMenuItem ToolStripMenuItem_ABPaper;
        private ContextMenuStrip contextMenuStripSubjectiveScore;
        private ToolStripMenuItem SubjectiveScoreToolStripMenuItem;

        public TmplTreeViewPanel()
        {
            // This must run first because it creates ImgList_TreeView, which the next statement
            // fills.
            InitializeComponent();
            // A node's ImageIndex picks an entry by position, so this order must be kept. Index 0
            // is the default icon set in InitializeComponent.
            this.ImgList_TreeView.Images.AddRange(new Image[]{
                FENVIVIA.MainApp.Properties.Resources.nothing,
                FENVIVIA.MainApp.Properties.Resources.root,
                FENVIVIA.MainApp.Properties.Resources.position,
                FENVIVIA.MainApp.Properties.Resources.barcode,
                FENVIVIA.MainApp.Properties.Resources.absence,
                FENVIVIA.MainApp.Properties.Resources.a,
                FENVIVIA.MainApp.Properties.Resources.b,
                FENVIVIA.MainApp.Properties.Resources.keguan,
                FENVIVIA.MainApp.Properties.Resources.chooce,
                FENVIVIA.MainApp.Properties.Resources.shibieline,
                FENVIVIA.MainApp.Properties.Resources.absent,
                FENVIVIA.MainApp.Properties.Resources.abPaper,
                FENVIVIA.MainApp.Properties.Resources.subjectivescore,
                FENVIVIA.MainApp.Properties.Resources.subject});
        }

        /// <summary>
        /// Must run before the panel is usable; until then clicks are ignored and the tree shows
        /// only the placeholder node. Each call adds another set of event handlers, so call it once
        /// per controller.
        /// </summary>
        public void Init(TmplBuilderController controller)
        {
            this.controller = controller;
            // The handlers are bound to this controller for the panel's life, since nothing here
            // unsubscribes them.
            controller.TmplAdded += new EventHandler<BaseTmpl>(controller_TmplAdded);
            controller.TmplDeleted += new EventHandler<BaseTmpl>(controller_TmplDeleted);
            controller.TmplSelected += new EventHandler<BaseTmpl>(controller_TmplSelected);
            controller.PageIndexChanged += new EventHandler<int>(controller_PageIndexChanged);

            // HttpModel must be non-null here and on every page change.
            TreeViewTool.ReloadTree(TreeView_TmplOverview, controller.CurrentPage, controller.HttpModel.ExamPlanName);
        }

        #region EventHandle
        private void TreeView_TmplOverview_MouseClick(object sender, MouseEventArgs e)
        {
            // Before Init there is nothing to sync and no menu is assigned, so a click leaves the
            // tree and the draw area unchanged.
            if (controller == null)
            {
                return;
            }

            TreeView treeView = sender as TreeView;
            // The node is taken from the click point rather than SelectedNode, because a right
            // click does not change the selection by itself.
            TreeNode selectNode = treeView.GetNodeAt(e.X, e.Y);
            if (selectNode != null)
            {
                // Both buttons select the node under the pointer, so a right-clicked node is
                // highlighted before its menu opens.
                treeView.SelectedNode = selectNode;
                // Only nodes with a non-empty Name are synced, and the name is the key passed to
                // the draw area.
                if (selectNode.Name != null && !String.Empty.Equals(selectNode.Name))
                {
                    // Clearing first leaves exactly the clicked element selected, which the Remove
                    // menu then deletes.
                    controller.DrawAreaView.GraphicsList.UnselectAll();
                    // The node's Name is the key, so a renamed node no longer matches its element
                    // in the draw area.
                    controller.SynSelectStateToDrawArea(selectNode.Name);
                    // Without this repaint, the draw area would keep showing the old selection
                    // until its next redraw.
                    controller.DrawAreaView.Refresh();
                }
            }

            // A left click ends after the sync above. Only a right click changes which menu the
            // tree shows.
            if (e.Button== MouseButtons.Right)
            {
                // Reset on every right click so that empty space, or a node deeper than level 2,
                // shows no menu instead of the previous one.
                TreeView_TmplOverview.ContextMenuStrip = null;
                if (selectNode != null)
                {
                    if (selectNode.Level == 0)
                    {
                        // The root node gets the menu of page-wide creation items: barcode, AB,
                        // absence, watermark and recognition line.
                        TreeView_TmplOverview.ContextMenuStrip = ConMemuStrip_Level0;
                    }
                    else if (selectNode.Level == 1)
                    {
                        // Level-1 nodes are told apart by their exact display text, so these
                        // strings must match the text the tree is built with.
                        if ("页号识别点".Equals(selectNode.Text))
                        {
                            TreeView_TmplOverview.ContextMenuStrip = ConMenuStrip_ShiBie;
                        }
                        else if ("客观题".Equals(selectNode.Text))
                        {
                            TreeView_TmplOverview.ContextMenuStrip = ConMenuStrip_KeGuanTi;
                        }
                        else if ("选考题".Equals(selectNode.Text))
                        {
                            TreeView_TmplOverview.ContextMenuStrip = ConMenuStrip_XuanKaoTi;
                        }
                        else
                        {
                            // Any other level-1 text is taken as a single element, so its only
                            // menu item is delete.
                            TreeView_TmplOverview.ContextMenuStrip = ConMenuStrip_Remove;
                        }
                    }
                    else if (selectNode.Level == 2)
                    {
                        // Level-2 nodes are elements under a level-1 group, and they also get only
                        // the delete menu.
                        TreeView_TmplOverview.ContextMenuStrip = ConMenuStrip_Remove;
                    }

                    treeView.SelectedNode = selectNode;
                    this.Focus();
                }
            }
        }
        #endregion

        #region TreeView Sync Control EventHandle

        /// <summary>
        /// The int argument is not read. The new page comes from controller.CurrentPage, and every
        /// node on the old page is replaced.
        /// </summary>
        private void controller_PageIndexChanged(object sender, int args)
        {
            TreeViewTool.ReloadTree(TreeView_TmplOverview, controller.CurrentPage, controller.HttpModel.ExamPlanName);        
        }

        private void controller_TmplAdded(object sender, BaseTmpl tmpl)
        {
            // Adds one node for the new element instead of rebuilding, so the rest of the tree
            // keeps its state.
            TreeViewTool.AddNode(TreeView_TmplOverview, tmpl);
        }

        private void controller_TmplDeleted(object sender, BaseTmpl e)
        {
            // Removes only the node that matches the deleted element.
            TreeViewTool.DeleteNode(TreeView_TmplOverview, e);
        }

        private void controller_TmplSelected(object sender, BaseTmpl e)
        {
            // Moves the tree highlight when the selection changes elsewhere, such as a click in
            // the draw area. It does not call back into the draw area.
            TreeViewTool.SelectNodeByTmpl(TreeView_TmplOverview, e);
        }

        #endregion

        #region ToolStripMenuItem

        /// <summary>
        /// Every element still selected in the draw area is removed, so a selection changed after
        /// the right click is what gets deleted.
        /// </summary>
        private void ToolStripMenuItem_Remove_Click(object sender, EventArgs e)
        {
            // Deletes whatever is selected in the draw area; the click handler has already synced
            // that selection to the clicked node.
            controller.DeleteSelected(controller.DrawAreaView.GraphicsList);
            // Repaints so the removed element disappears from the draw area at once.
            controller.DrawAreaView.Refresh();
        }

        private void ToolStripMenuItem_XuanZuoTi_Click(object sender, EventArgs e)
        {
            // Each key must be one that WantAction recognizes. Item names and keys differ:
            // XuanZuoTi sends XuanKaoTi, and Absence sends QueKao.
            controller.WantAction("XuanKaoTi");
        }

        private void ToolStripMenuItem_KeGuanTi_Click(object sender, EventArgs e)
        {
            // Sends the key for the objective-question tool, the only item on the level-1
            // objective-question menu.
            controller.WantAction("KeGuanTi");
        }

        private void ToolStripMenuItem_ShiBie_Click(object sender, EventArgs e)
        {
            // Sends the key for the page-number recognition point, the item on that level-1 node's
            // menu.
            controller.WantAction("ShiBie");
        }

        private void ToolStripMenuItem_Barcode_Click(object sender, EventArgs e)
        {
            // Each of the root menu's items sends its own key. This one, for example, starts the
            // barcode area.
            controller.WantAction("Barcode");
        }

        private void ToolStripMenuItem_AB_Click(object sender, EventArgs e)
        {
            controller.WantAction("AB");
        }

        private void ToolStripMenuItem_Absence_Click(object sender, EventArgs e)
        {
            // The visible item is ToolStripMenuItem_Absence. ToolStripMenuItem_Absent has the same
            // text but no Click handler and is not in any menu.
            controller.WantAction("QueKao");
        }

        private void ToolStripMenuItem_WaterMark_Click(object sender, EventArgs e)
        {
            // The key is spelled "Watermark", with a lower-case m, and must match that spelling
            // exactly.
            controller.WantAction("Watermark");
        }

        private void ToolStripMenuItem_ShiBieLine_Click(object sender, EventArgs e)
        {
            controller.WantAction("ShiBieLine");
        }

        #endregion

        /// <summary>
        /// Runs when the panel is disposed with disposing true, and also frees the controls it
        /// holds through the base call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the context menus and the image list created in InitializeComponent.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The context menus built here are not attached to the tree; the MouseClick handler
        /// assigns one on each right click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TmplTreeViewPanel));
            TreeNode loadingNode = new TreeNode("加载中...");
            this.ConMenuStrip_XuanKaoTi = new ContextMenuStrip(this.components);
            this.ToolStripMenuItem_XuanZuoTi = new ToolStripMenuItem();
            this.ImgList_TreeView = new ImageList(this.components);
            this.ConMenuStrip_ShiBie = new ContextMenuStrip(this.components);
            this.ToolStripMenuItem_ShiBie = new ToolStripMenuItem();
            this.ConMenuStrip_KeGuanTi = new ContextMenuStrip(this.components);
            this.ToolStripMenuItem_KeGuanTi = new ToolStripMenuItem();
            this.ConMemuStrip_Level0 = new ContextMenuStrip(this.components);
            this.ToolStripMenuItem_Barcode = new ToolStripMenuItem();
            this.ToolStripMenuItem_AB = new ToolStripMenuItem();
            this.ToolStripMenuItem_Absent = new ToolStripMenuItem();
            this.ToolStripMenuItem_WaterMark = new ToolStripMenuItem();
            this.ToolStripMenuItem_ShiBieLine = new ToolStripMenuItem();
            this.ConMenuStrip_Remove = new ContextMenuStrip(this.components);
            this.ToolStripMenuItem_Remove = new ToolStripMenuItem();
            this.TreeView_TmplOverview = new TreeView();
            this.ConMenuStrip_Absent = new ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new ToolStripMenuItem();
            this.ContextMenuStrip_ABPaper = new ContextMenuStrip(this.components);
            this.ToolStripMenuItem_ABPaper = new ToolStripMenuItem();
            this.contextMenuStripSubjectiveScore = new ContextMenuStrip(this.components);
            this.SubjectiveScoreToolStripMenuItem = new ToolStripMenuItem();
            this.ToolStripMenuItem_Absence = new ToolStripMenuItem();
            this.ConMenuStrip_XuanKaoTi.SuspendLayout();
            this.ConMenuStrip_ShiBie.SuspendLayout();
            this.ConMenuStrip_KeGuanTi.SuspendLayout();
            this.ConMemuStrip_Level0.SuspendLayout();
            this.ConMenuStrip_Remove.SuspendLayout();
            this.ConMenuStrip_Absent.SuspendLayout();
            this.ContextMenuStrip_ABPaper.SuspendLayout();
            this.contextMenuStripSubjectiveScore.SuspendLayout();
            this.SuspendLayout();
            // 
            // ConMenuStrip_XuanKaoTi
            // 
            this.ConMenuStrip_XuanKaoTi.Items.AddRange(new ToolStripItem[] {
                this.ToolStripMenuItem_XuanZuoTi});
            this.ConMenuStrip_XuanKaoTi.Name = "contextMenuStrip1";
            this.ConMenuStrip_XuanKaoTi.Size = new Size(137, 26);
            // 
            // ToolStripMenuItem_XuanZuoTi
            // 
            this.ToolStripMenuItem_XuanZuoTi.Image = (Image)resources.GetObject("ToolStripMenuItem_XuanZuoTi.Image");
            this.ToolStripMenuItem_XuanZuoTi.Name = "ToolStripMenuItem_XuanZuoTi";
            this.ToolStripMenuItem_XuanZuoTi.Size = new Size(136, 22);
            this.ToolStripMenuItem_XuanZuoTi.Text = "新建选考题";
            this.ToolStripMenuItem_XuanZuoTi.Click += new EventHandler(this.ToolStripMenuItem_XuanZuoTi_Click);
            // 
            // ImgList_TreeView
            // 
            this.ImgList_TreeView.ColorDepth = ColorDepth.Depth8Bit;
            this.ImgList_TreeView.ImageSize = new Size(16, 16);
            this.ImgList_TreeView.TransparentColor = Color.Transparent;
            // 
            // ConMenuStrip_ShiBie
            // 
            this.ConMenuStrip_ShiBie.Items.AddRange(new ToolStripItem[] {
                this.ToolStripMenuItem_ShiBie});
            this.ConMenuStrip_ShiBie.Name = "ConMenuStrip_ShiBie";
            this.ConMenuStrip_ShiBie.Size = new Size(137, 26);
            // 
            // ToolStripMenuItem_ShiBie
            // 
            this.ToolStripMenuItem_ShiBie.Image = (Image)resources.GetObject("ToolStripMenuItem_ShiBie.Image");
            this.ToolStripMenuItem_ShiBie.Name = "ToolStripMenuItem_ShiBie";
            this.ToolStripMenuItem_ShiBie.Size = new Size(136, 22);
            this.ToolStripMenuItem_ShiBie.Text = "添加页号识别点";
            this.ToolStripMenuItem_ShiBie.Click += new EventHandler(this.ToolStripMenuItem_ShiBie_Click);
            // 
            // ConMenuStrip_KeGuanTi
            // 
            this.ConMenuStrip_KeGuanTi.Items.AddRange(new ToolStripItem[] {
                this.ToolStripMenuItem_KeGuanTi});
            this.ConMenuStrip_KeGuanTi.Name = "ConMenuStrip_KeGuanTi";
            this.ConMenuStrip_KeGuanTi.Size = new Size(137, 26);
            // 
            // ToolStripMenuItem_KeGuanTi
            // 
            this.ToolStripMenuItem_KeGuanTi.Image = (Image)resources.GetObject("ToolStripMenuItem_KeGuanTi.Image");
            this.ToolStripMenuItem_KeGuanTi.Name = "ToolStripMenuItem_KeGuanTi";
            this.ToolStripMenuItem_KeGuanTi.Size = new Size(136, 22);
            this.ToolStripMenuItem_KeGuanTi.Text = "新建客观题";
            this.ToolStripMenuItem_KeGuanTi.Click += new EventHandler(this.ToolStripMenuItem_KeGuanTi_Click);
            // 
            // ConMemuStrip_Level0
            // 
            this.ConMemuStrip_Level0.Items.AddRange(new ToolStripItem[] {
                this.ToolStripMenuItem_Barcode,
                this.ToolStripMenuItem_AB,
                this.ToolStripMenuItem_Absence,
                this.ToolStripMenuItem_WaterMark,
                this.ToolStripMenuItem_ShiBieLine});
            this.ConMemuStrip_Level0.Name = "contextMenuStrip1";
            this.ConMemuStrip_Level0.Size = new Size(177, 114);
            // 
            // ToolStripMenuItem_Barcode
            // 
            this.ToolStripMenuItem_Barcode.Image = (Image)resources.GetObject("ToolStripMenuItem_Barcode.Image");
            this.ToolStripMenuItem_Barcode.Name = "ToolStripMenuItem_Barcode";
            this.ToolStripMenuItem_Barcode.Size = new Size(176, 22);
            this.ToolStripMenuItem_Barcode.Text = "新建二维码区域";
            this.ToolStripMenuItem_Barcode.Click += new EventHandler(this.ToolStripMenuItem_Barcode_Click);
            // 
            // ToolStripMenuItem_AB
            // 
            this.ToolStripMenuItem_AB.Image = (Image)resources.GetObject("ToolStripMenuItem_AB.Image");
            this.ToolStripMenuItem_AB.Name = "ToolStripMenuItem_AB";
            this.ToolStripMenuItem_AB.Size = new Size(176, 22);
            this.ToolStripMenuItem_AB.Text = "新建AB卷识别区域";
            this.ToolStripMenuItem_AB.Click += new EventHandler(this.ToolStripMenuItem_AB_Click);
            // 
            // ToolStripMenuItem_Absent
            // 
            this.ToolStripMenuItem_Absent.Name = "ToolStripMenuItem_Absent";
            this.ToolStripMenuItem_Absent.Size = new Size(176, 22);
            this.ToolStripMenuItem_Absent.Text = "新建缺考标识区域";
            // 
            // ToolStripMenuItem_WaterMark
            // 
            this.ToolStripMenuItem_WaterMark.Image = (Image)resources.GetObject("ToolStripMenuItem_WaterMark.Image");
            this.ToolStripMenuItem_WaterMark.Name = "ToolStripMenuItem_WaterMark";
            this.ToolStripMenuItem_WaterMark.Size = new Size(176, 22);
            this.ToolStripMenuItem_WaterMark.Text = "新建水印";
            this.ToolStripMenuItem_WaterMark.Click += new EventHandler(this.ToolStripMenuItem_WaterMark_Click);
            // 
            // ToolStripMenuItem_ShiBieLine
            // 
            this.ToolStripMenuItem_ShiBieLine.Image = FENVIVIA.MainApp.Properties.Resources.shibieline;
            this.ToolStripMenuItem_ShiBieLine.Name = "ToolStripMenuItem_ShiBieLine";
            this.ToolStripMenuItem_ShiBieLine.Size = new Size(176, 22);
            this.ToolStripMenuItem_ShiBieLine.Text = "新建识别线";
            this.ToolStripMenuItem_ShiBieLine.Click += new EventHandler(this.ToolStripMenuItem_ShiBieLine_Click);
            // 
            // ConMenuStrip_Remove
            // 
            this.ConMenuStrip_Remove.Items.AddRange(new ToolStripItem[] {
                this.ToolStripMenuItem_Remove});
            this.ConMenuStrip_Remove.Name = "ConMenuStrip_Delete";
            this.ConMenuStrip_Remove.Size = new Size(137, 26);
            // 
            // ToolStripMenuItem_Remove
            // 
            this.ToolStripMenuItem_Remove.Image = (Image)resources.GetObject("ToolStripMenuItem_Remove.Image");
            this.ToolStripMenuItem_Remove.Name = "ToolStripMenuItem_Remove";
            this.ToolStripMenuItem_Remove.Size = new Size(136, 22);
            this.ToolStripMenuItem_Remove.Text = "删除此元素";
            this.ToolStripMenuItem_Remove.Click += new EventHandler(this.ToolStripMenuItem_Remove_Click);
            // 
            // TreeView_TmplOverview
            // 
            this.TreeView_TmplOverview.BorderStyle = BorderStyle.None;
            this.TreeView_TmplOverview.Dock = DockStyle.Fill;
            this.TreeView_TmplOverview.Font = new Font("宋体", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.TreeView_TmplOverview.FullRowSelect = true;
            this.TreeView_TmplOverview.ImageIndex = 0;
            this.TreeView_TmplOverview.ImageList = this.ImgList_TreeView;
            this.TreeView_TmplOverview.ItemHeight = 18;
            this.TreeView_TmplOverview.Location = new Point(0, 0);
            this.TreeView_TmplOverview.Name = "TreeView_TmplOverview";
            loadingNode.Checked = true;
            loadingNode.Name = "节点0";
            loadingNode.Text = "加载中...";
            this.TreeView_TmplOverview.Nodes.AddRange(new TreeNode[] {
                loadingNode});
            this.TreeView_TmplOverview.SelectedImageIndex = 0;
            this.TreeView_TmplOverview.Size = new Size(150, 150);
            this.TreeView_TmplOverview.TabIndex = 5;
            this.TreeView_TmplOverview.MouseClick += new MouseEventHandler(this.TreeView_TmplOverview_MouseClick);
            // 
            // ConMenuStrip_Absent
            // 
            this.ConMenuStrip_Absent.Items.AddRange(new ToolStripItem[] {
                this.toolStripMenuItem1});
            this.ConMenuStrip_Absent.Name = "ConMenuStrip_Absent";
            this.ConMenuStrip_Absent.Size = new Size(149, 26);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Image = FENVIVIA.MainApp.Properties.Resources.absent;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new Size(148, 22);
            this.toolStripMenuItem1.Text = "添加缺考标识";
            // 
            // ContextMenuStrip_ABPaper
            // 
            this.ContextMenuStrip_ABPaper.Items.AddRange(new ToolStripItem[] {
                this.ToolStripMenuItem_ABPaper});
            this.ContextMenuStrip_ABPaper.Name = "ContextMenuStrip_ABPaper";
            this.ContextMenuStrip_ABPaper.Size = new Size(105, 26);
            // 
            // ToolStripMenuItem_ABPaper
            // 
            this.ToolStripMenuItem_ABPaper.Image = FENVIVIA.MainApp.Properties.Resources.abPaper;
            this.ToolStripMenuItem_ABPaper.Name = "ToolStripMenuItem_ABPaper";
            this.ToolStripMenuItem_ABPaper.Size = new Size(104, 22);
            this.ToolStripMenuItem_ABPaper.Text = "AB卷";
            // 
            // contextMenuStripSubjectiveScore
            // 
            this.contextMenuStripSubjectiveScore.Items.AddRange(new ToolStripItem[] {
                this.SubjectiveScoreToolStripMenuItem});
            this.contextMenuStripSubjectiveScore.Name = "contextMenuStrip1";
            this.contextMenuStripSubjectiveScore.Size = new Size(161, 48);
            // 
            // SubjectiveScoreToolStripMenuItem
            // 
            this.SubjectiveScoreToolStripMenuItem.Image = FENVIVIA.MainApp.Properties.Resources.subjectivescore;
            this.SubjectiveScoreToolStripMenuItem.Name = "SubjectiveScoreToolStripMenuItem";
            this.SubjectiveScoreToolStripMenuItem.Size = new Size(160, 22);
            this.SubjectiveScoreToolStripMenuItem.Text = "新建主观题分数";
            // 
            // ToolStripMenuItem_Absence
            // 
            this.ToolStripMenuItem_Absence.Image = (Image)resources.GetObject("ToolStripMenuItem_Absence.Image");
            this.ToolStripMenuItem_Absence.Name = "ToolStripMenuItem_Absence";
            this.ToolStripMenuItem_Absence.Size = new Size(176, 22);
            this.ToolStripMenuItem_Absence.Text = "新建缺考标识区域";
            this.ToolStripMenuItem_Absence.Click += new EventHandler(this.ToolStripMenuItem_Absence_Click);
            // 
            // TmplTreeViewPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.TreeView_TmplOverview);
            this.Name = "TmplTreeViewPanel";
            this.ConMenuStrip_XuanKaoTi.ResumeLayout(false);
            this.ConMenuStrip_ShiBie.ResumeLayout(false);
            this.ConMenuStrip_KeGuanTi.ResumeLayout(false);
            this.ConMemuStrip_Level0.ResumeLayout(false);
            this.ConMenuStrip_Remove.ResumeLayout(false);
            this.ConMenuStrip_Absent.ResumeLayout(false);
            this.ContextMenuStrip_ABPaper.ResumeLayout(false);
            this.contextMenuStripSubjectiveScore.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
