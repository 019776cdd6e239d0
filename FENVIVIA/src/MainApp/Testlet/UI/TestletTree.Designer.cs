namespace FENVIVIA.MainApp.Testlet.UI
{
    partial class TestletTree
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("节点1");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("节点2");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("节点3");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("节点6");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("节点7");
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("节点8");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("节点4", new System.Windows.Forms.TreeNode[] {
            treeNode6,
            treeNode7,
            treeNode8});
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("节点5");
            System.Windows.Forms.TreeNode treeNode0 = new System.Windows.Forms.TreeNode("节点0", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2,
            treeNode3,
            treeNode4,
            treeNode5});
            this.treeView = new System.Windows.Forms.TreeView();
            this.ctmsAddArea = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiAddArea = new System.Windows.Forms.ToolStripMenuItem();
            this.ctmsRemoveArea = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiDelArea = new System.Windows.Forms.ToolStripMenuItem();
            this.ctmsAddArea.SuspendLayout();
            this.ctmsRemoveArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeView
            // 
            this.treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.treeView.HideSelection = false;
            this.treeView.ItemHeight = 18;
            this.treeView.Location = new System.Drawing.Point(0, 0);
            this.treeView.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.treeView.Name = "treeView";
            treeNode1.Name = "节点1";
            treeNode1.Text = "节点1";
            treeNode2.Name = "节点2";
            treeNode2.Text = "节点2";
            treeNode3.Name = "节点3";
            treeNode3.Text = "节点3";
            treeNode6.Name = "节点6";
            treeNode6.Text = "节点6";
            treeNode7.Name = "节点7";
            treeNode7.Text = "节点7";
            treeNode8.Name = "节点8";
            treeNode8.Text = "节点8";
            treeNode4.Name = "节点4";
            treeNode4.Text = "节点4";
            treeNode5.Name = "节点5";
            treeNode5.Text = "节点5";
            treeNode0.Name = "节点0";
            treeNode0.Text = "节点0";
            this.treeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode0});
            this.treeView.Size = new System.Drawing.Size(275, 607);
            this.treeView.TabIndex = 0;
            this.treeView.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.treeView_DrawNode);
            this.treeView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeView_KeyUp);
            this.treeView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.treeView_MouseClick);
            // 
            // ctmsAddArea
            // 
            this.ctmsAddArea.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.ctmsAddArea.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiAddArea});
            this.ctmsAddArea.Name = "ctmsAddArea";
            this.ctmsAddArea.Size = new System.Drawing.Size(125, 26);
            // 
            // tsmiAddArea
            // 
            this.tsmiAddArea.Name = "tsmiDelArea";
            this.tsmiAddArea.Size = new System.Drawing.Size(124, 22);
            this.tsmiAddArea.Text = "添加区域";
            this.tsmiAddArea.Click += new System.EventHandler(this.tsmAddArea_Click);
            // 
            // ctmsRemoveArea
            // 
            this.ctmsRemoveArea.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.ctmsRemoveArea.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiDelArea});
            this.ctmsRemoveArea.Name = "contextMenuStrip1";
            this.ctmsRemoveArea.Size = new System.Drawing.Size(125, 26);
            // 
            // tsmiDelArea
            // 
            this.tsmiDelArea.Name = "tsmiDelArea";
            this.tsmiDelArea.Size = new System.Drawing.Size(124, 22);
            this.tsmiDelArea.Text = "删除区域";
            this.tsmiDelArea.Click += new System.EventHandler(this.tsmRemoveArea_Click);
            // 
            // TestletTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeView);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "TestletTree";
            this.Size = new System.Drawing.Size(275, 607);
            this.ctmsAddArea.ResumeLayout(false);
            this.ctmsRemoveArea.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ContextMenuStrip ctmsAddArea;
        private System.Windows.Forms.ToolStripMenuItem tsmiAddArea;
        private System.Windows.Forms.ContextMenuStrip ctmsRemoveArea;
        private System.Windows.Forms.ToolStripMenuItem tsmiDelArea;
        public System.Windows.Forms.TreeView treeView;
    }
}
