/*
 * Shows the testlet model as a three-level tree and keeps it in step with TestletController. Each
 * top-level node is a question group named by its group id, with two children in fixed order: a
 * question container at index 0 and an area container at index 1. Their level-2 children are named
 * by question id or area id. Controller events add, mark, unmark, remove and select these nodes
 * through FindNodeByName. Clicks, context menus and the Delete key send selection, group,
 * action-type and removal requests back to the controller. A question node's text carries its
 * marked state, which several handlers test.
 */
using FENVIVIA.MainApp.Testlet.Controller;
using FENVIVIA.MainApp.Testlet.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FENVIVIA.MainApp.Testlet.UI
{
    public partial class TestletTree : UserControl
    {
        private Color nodeColor = Color.Green;
        public TestletTree()
        {
            InitializeComponent();
            TestletController.Instance.CurrentGroupNoChanged += Instance_CurrentGroupNoChanged;
            TestletController.Instance.CoordObjectAdded += Instance_CoordObjectAdded;
            TestletController.Instance.MarkObjectAdded += Instance_MarkObjectAdded;
            TestletController.Instance.CoordObjectDeleted += Instance_CoordObjectDeleted;
            TestletController.Instance.CoordObjectSelected += Instance_CoordObjectSelected;
        }

        private void Instance_CoordObjectAdded(object sender, CoordObject coordObject)
        {
            foreach (TreeNode item in treeView.Nodes)
            {
                // Parses each top-level Name as an int, so it relies on names set by
                // LoadTreeByModel. Nodes[1] is the area container because the question container
                // is added first.
                if(int.Parse(item.Name) == coordObject.GroupId)
                {
                    TreeNode areaNode = new TreeNode(Constent.AREA);
                    areaNode.Name = coordObject.Id;
                    item.Nodes[1].Nodes.Add(areaNode);
                    break;
                }
            }
        }

        private void Instance_MarkObjectAdded(object sender, QsMarkArea qsMarkArea)
        {
            // Relies on the question node existing. Its unmarked suffix is swapped for the marked
            // one and the text turns green, as LoadTreeByModel shows marked questions.
            var quizNode = FindNodeByName(qsMarkArea.QuestionId);
            quizNode.Text=quizNode.Text.Replace(Constent.UNMARKED, Constent.MARKED);
            quizNode.ForeColor = Color.Green;
        }

        private void Instance_CoordObjectDeleted(object sender, string name)
        {
            DeleteNodeByName(name);
        }

        private void Instance_CoordObjectSelected(object sender, string name)
        {
            // Events sent by a TestletTree are skipped, since treeView_MouseClick raises this
            // selection with itself as sender and has already selected the node.
            if (!sender.GetType().Equals(this.GetType()))
            {
                var node = FindNodeByName(name);
                if (node != null)
                    treeView.SelectedNode = node;
            }
        }

        private void Instance_CurrentGroupNoChanged(object sender, int groupNo)
        {
            // groupNo is 1-based and used as a position among top-level nodes, so group 3 selects
            // Nodes[2]. This matches only while groups were loaded in number order.
            treeView.SelectedNode = treeView.Nodes[groupNo - 1];
        }

        public void LoadTreeByModel(TestletModel model)
        {
            treeView.Nodes.Clear();
            foreach (QuestionGroup group in model.GroupList)
            {
                TreeNode groupNode = new TreeNode(Constent.QUIZ_GROUP + group.QuestionGroupId);
                groupNode.Name = group.QuestionGroupId.ToString();
                TreeNode quizNode = new TreeNode(Constent.QUIZ);
                TreeNode areaNode = new TreeNode(Constent.AREA);
                var bigName = group.BigQuestionName;
                foreach (var quiz in group.MarkPapersQuestionList)
                {
                    // The text is the big question name, the split sign and the question name,
                    // plus a marked or unmarked suffix taken from the mark-area model. The click
                    // handler later parses the name back out of this text.
                    TreeNode node = new TreeNode(bigName + Constent.SPLIT_SIGN + quiz.questionName);
                    node.Name = quiz.testQuestionId;
                    if(TestletController.QsMarkAreasModel.GetQsMarkAreaByQsId(quiz.testQuestionId)!=null)
                    {
                        node.Text += Constent.MARKED;
                        node.ForeColor = Color.Green;
                    }
                    else
                        node.Text += Constent.UNMARKED;
                    quizNode.Nodes.Add(node);
                }
                foreach (var area in group.AnswerCardInfos)
                {
                    TreeNode node = new TreeNode(Constent.AREA);
                    node.Name = area.Id;
                    areaNode.Nodes.Add(node);
                }
                groupNode.Nodes.Add(quizNode);
                groupNode.Nodes.Add(areaNode);
                treeView.Nodes.Add(groupNode);
            }
            treeView.SelectedNode = treeView.Nodes[0];
            treeView.ExpandAll();
            SetTreeColor();
        }

        public void DeleteNodeByName(string name)
        {
            var node = FindNodeByName(name);
            if(node != null)
            {
                // A marked question node is kept and reverted to unmarked and black. Any other
                // node found, such as an area node, is removed from the tree.
                if(node.Text.Contains(Constent.MARKED))
                {
                    node.Text = node.Text.Replace(Constent.MARKED, Constent.UNMARKED);
                    node.ForeColor = Color.Black;
                } 
                else
                {
                    node.Remove();
                }
            }
        }

        public TreeNode FindNodeByName(string name)
        {
            // Looks only at level-2 nodes under containers whose text is exactly the area or
            // question label, in tree order. It returns the first node whose Name equals name, or
            // null, so group and container nodes are never returned.
            foreach (TreeNode item in treeView.Nodes)
            {
                foreach (TreeNode subItem in item.Nodes)
                {
                    if (string.Equals(Constent.AREA, subItem.Text))
                    {
                        foreach (TreeNode node in subItem.Nodes)
                        {
                            if(string.Equals(name,node.Name))
                            {
                                return node;
                            }
                        }
                    } else if (string.Equals(Constent.QUIZ, subItem.Text))
                    {
                        foreach (TreeNode node in subItem.Nodes)
                        {
                            if (string.Equals(name, node.Name))
                            {
                                return node;
                            }
                        }
                    }
                }
            }
            return null;
        }

        private void treeView_MouseClick(object sender, MouseEventArgs e)
        {
            TreeNode nodeSel = treeView.GetNodeAt(e.X, e.Y);
            if (null != nodeSel)
            {
                treeView.SelectedNode = nodeSel;
                // Container nodes have no Name and raise no selection. Group nodes do, with their
                // group id as the name.
                if(!string.IsNullOrEmpty(nodeSel.Name))
                    TestletController.Instance.FairCoordObjectSelected(this,nodeSel.Name);
                int groupID = GetGroupIdByNode(nodeSel);
                TestletController.Instance.ChangeCurrentGroupID(groupID);
            }
            if (e.Button == MouseButtons.Right)
            {
                // The menu is cleared first, so right-clicking any other node shows none. The area
                // container gets the add menu, while area nodes and marked question nodes get the
                // remove menu.
                treeView.ContextMenuStrip = null;
                if (null != nodeSel)
                {
                    if (nodeSel.Level == 1 && Constent.AREA.Equals(nodeSel.Text))
                    {
                        treeView.ContextMenuStrip = ctmsAddArea;
                    }
                    else if (nodeSel.Level == 2 && Constent.AREA.Equals(nodeSel.Parent.Text))
                    {
                        treeView.ContextMenuStrip = ctmsRemoveArea;
                    }
                    else if (nodeSel.Level == 2 && Constent.QUIZ.Equals(nodeSel.Parent.Text) && nodeSel.Text.Contains(Constent.MARKED))
                    {
                        treeView.ContextMenuStrip = ctmsRemoveArea;
                    }
                    treeView.SelectedNode = nodeSel;
                    Focus();
                }
            }
            // A left click on an unmarked question switches to mark drawing for it. The name is
            // the text after the first '、' up to the next '_', so "1、Q5_x" yields "Q5", and the
            // text must contain '、'.
            if(e.Button == MouseButtons.Left && nodeSel != null && nodeSel.Text.Contains(Constent.UNMARKED))
            {
                TestletController.Instance.ChangeActionType(Constent.ActionType.DrawMark);
                var qsInfo = new QuestionInfo() 
                {
                    testQuestionId = nodeSel.Name,
                    questionName = nodeSel.Text.Split('、')[1].Split('_')[0]
                };
                TestletController.Instance.ChangeCurrentQsID(qsInfo);
            }
        }

        private void tsmAddArea_Click(object sender, EventArgs e)
        {
            TestletController.Instance.ChangeActionType(Constent.ActionType.DrawCoord);
        }

        private void tsmRemoveArea_Click(object sender, EventArgs e)
        {
            TreeNode node = treeView.SelectedNode;
            TestletController.Instance.RemoveCoordAreaById(node.Name);
        }

        /// <summary>
        /// Group nodes and area containers are drawn bold, and area containers also in nodeColor;
        /// question containers keep the default look.
        /// </summary>
        private void SetTreeColor()
        {
            Font font = new Font("微软雅黑", 9, FontStyle.Bold, GraphicsUnit.Point, 134);
            foreach (TreeNode item in treeView.Nodes)
            {
                item.NodeFont = font;
                foreach (TreeNode subItem in item.Nodes)
                {
                    if (string.Equals(Constent.AREA, subItem.Text))
                    {
                        subItem.NodeFont = font;
                        subItem.ForeColor = nodeColor;
                    }
                }
            }
        }

        private int GetGroupIdByNode(TreeNode node)
        {
            // Level 0 is the group, level 1 a container, level 2 a question or area node. For
            // example, an area node under group "3" returns its grandparent's parsed Name, 3, and
            // deeper levels fall back to 1.
            int groupId = 1;
            switch (node.Level)
            {
                case 0:
                    groupId = int.Parse(node.Name);
                    break;
                case 1:
                    groupId = int.Parse(node.Parent.Name);
                    break;
                case 2:
                    groupId = int.Parse(node.Parent.Parent.Name);
                    break;
            }
            return groupId;
        }

        private void treeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            e.Graphics.FillRectangle(Brushes.White, e.Node.Bounds);
            // Custom painting happens only when the state is exactly Selected with no other flags,
            // giving white text on DodgerBlue. Any other state uses default drawing.
            if (e.State == TreeNodeStates.Selected)
            {
                e.Graphics.FillRectangle(Brushes.DodgerBlue, new Rectangle(e.Node.Bounds.Left, e.Node.Bounds.Top, e.Node.Bounds.Width, e.Node.Bounds.Height));
                e.Graphics.DrawString(e.Node.Text, treeView.Font, Brushes.White, e.Bounds);
            }
            else
            {
                e.DrawDefault = true;
            }
        }

        private void treeView_KeyUp(object sender, KeyEventArgs e)
        {
            //删除区域
            if (e.KeyValue == 46)
            {
                var node = this.treeView.SelectedNode;
                if(node!=null)
                {
                    // Only level-2 nodes under the area or question container are passed to the
                    // controller.
                    if(node.Level==2 && (string.Equals(node.Parent.Text, Constent.AREA)||string.Equals(node.Parent.Text, Constent.QUIZ)))
                        TestletController.Instance.RemoveCoordAreaById(node.Name);
                }
            }
        }
    }
}
