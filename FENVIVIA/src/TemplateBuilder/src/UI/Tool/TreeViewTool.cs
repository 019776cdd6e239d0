/*
 * Static helpers that keep a TreeView in step with a template's items. Init builds a root with
 * five category nodes at fixed positions 0 to 4. Every other method relies on those positions, so
 * Init must run before nodes are added or removed. Each template becomes a node whose Name is its
 * id: some types hang directly under the root, after the categories, and the rest hang under their
 * category. Deletion and selection find nodes by that id.
 */
using FENVIVIA.TemplateBuilder;
using FENVIVIA.TemplateBuilder.Controller;
using FENVIVIA.TemplateBuilder.Model;
using FENVIVIA.TemplateBuilder.UI.Tool;
using System.Collections.Generic;
using System.Windows.Forms;
using static FENVIVIA.TemplateBuilder.Constent;

namespace FENVIVIA.TemplateBuilder.src.UI.Tool
{
    public class TreeViewTool
    {
        //初始化节点树
        public static void Init(TreeView treeView, string examName)
        {
            var xuankaoTi = TmplBuilderController.Instance.PaperXuankaotiDic; 

            TreeNode examNode = new TreeNode(examName);//根节点
            examNode.ImageIndex = examNode.SelectedImageIndex = 0;
            TreeNode shibieNode = new TreeNode("页号识别点");
            TreeNode keguantiNode = new TreeNode("客观题");
            TreeNode xuankaotiNode = new TreeNode("选考题");
            TreeNode zhuguantiNode = new TreeNode("主观题分数");
            TreeNode fuzhudingweiNode = new TreeNode("纠偏点");
            var Node2 = new TreeNode("选考题组");
            shibieNode.ImageIndex = shibieNode.SelectedImageIndex = 1;
            keguantiNode.ImageIndex = keguantiNode.SelectedImageIndex = 1;
            xuankaotiNode.ImageIndex = xuankaotiNode.SelectedImageIndex = 1;
            zhuguantiNode.ImageIndex = zhuguantiNode.SelectedImageIndex = 1;

            // Added in this exact order, because later lookups address the categories by position.
            examNode.Nodes.AddRange(new TreeNode[] { shibieNode, keguantiNode, xuankaotiNode, zhuguantiNode, fuzhudingweiNode});//关联

            treeView.Nodes.Clear();
            treeView.Nodes.Add(examNode);
            treeView.SelectedNode = examNode;
            treeView.ExpandAll();
        }
        
        //添加节点树
        public static void AddNode(TreeView treeView, BaseTmpl tmpl)
        {
            if (tmpl.GetTmplType() == TmplType.AB ||
                 tmpl.GetTmplType() == TmplType.Barcode ||
                 tmpl.GetTmplType() == TmplType.QueKao ||
                 tmpl.GetTmplType() == TmplType.Watermark ||
                 tmpl.GetTmplType() == TmplType.ShiBieLine ||
                 tmpl.GetTmplType() == TmplType.Absent ||
                 tmpl.GetTmplType() == TmplType.ABPaper ||
                 tmpl.GetTmplType() == TmplType.Subject)
            {
                AddBrotherNode(treeView, tmpl);
            }
            else
            {
                AddSubNode(treeView, tmpl);
            }
        }

        //删除节点树
        public static void DeleteNode(TreeView treeView, BaseTmpl tmpl)
        {
            switch (tmpl.GetTmplType())
            {
                case TmplType.ShiBie:
                    treeView.Nodes[0].Nodes[0].Nodes.RemoveByKey(tmpl.GetId());
                    break;
                case TmplType.ShiBieLine:
                    treeView.Nodes[0].Nodes.RemoveByKey(tmpl.GetId());
                    break;
                case TmplType.KeGuanTi:
                    treeView.Nodes[0].Nodes[1].Nodes.RemoveByKey(tmpl.GetId());
                    break;
                case TmplType.XuanKaoTi:
                    treeView.Nodes[0].Nodes[2].Nodes.RemoveByKey(tmpl.GetId());
                    break;
                case TmplType.AB:
                    treeView.Nodes[0].Nodes.RemoveByKey(tmpl.GetId());
                    break;
                case TmplType.QueKao:
                    treeView.Nodes[0].Nodes.RemoveByKey(tmpl.GetId());
                    break;
                case TmplType.Barcode:
                    treeView.Nodes[0].Nodes.RemoveByKey(tmpl.GetId());
                    break;
                case TmplType.ZhuGuanTi:
                    treeView.Nodes[0].Nodes[3].Nodes.RemoveByKey(tmpl.GetId());
                    break;
                case TmplType.Watermark:
                    treeView.Nodes[0].Nodes.RemoveByKey(tmpl.GetId());
                    break;
                case TmplType.Absent:
                    treeView.Nodes[0].Nodes.RemoveByKey(tmpl.GetId());
                    break;
                case TmplType.ABPaper:
                    treeView.Nodes[0].Nodes.RemoveByKey(tmpl.GetId());
                    break;
                // SubjectiveScore nodes are stored in category 3, the same category as ZhuGuanTi.
                case TmplType.SubjectiveScore:
                    treeView.Nodes[0].Nodes[3].Nodes.RemoveByKey(tmpl.GetId());
                    break;
                case TmplType.FuZhuDingWei:
                    treeView.Nodes[0].Nodes[4].Nodes.RemoveByKey(tmpl.GetId());
                    break;
                case TmplType.Subject:
                    treeView.Nodes[0].Nodes.RemoveByKey(tmpl.GetId());
                    break;
            }
        }
        
        //重新加载节点树
        public static void ReloadTree(TreeView treeView, TmplBuilderModel model, string examName)
        {
            Init(treeView, examName);
            if (model == null)
            {
                return;
            }
            foreach (BaseTmpl tmpl in model.TmplList)
            {
                AddNode(treeView, tmpl);
            }
        }

        //查找对应的节点并选中显示
        public static void SelectNodeByTmpl(TreeView treeView, BaseTmpl tmpl)
        {
            TreeNode findNode = FindNode(treeView.Nodes[0], tmpl.GetId());
            treeView.SelectedNode = findNode;
            treeView.SelectedNode.Expand();
        }

        #region 私有方法

        //添加二级子节点
        private static void AddSubNode(TreeView treeView, BaseTmpl tmpl)
        {
            TreeNode subeNode = new TreeNode();
            // The id becomes the node key, which is what RemoveByKey and FindNode match on.
            subeNode.Name = tmpl.GetId();
            switch (tmpl.GetTmplType())
            {
                case TmplType.ShiBie:
                    subeNode.Text = tmpl.Title;
                    subeNode.ImageIndex = subeNode.SelectedImageIndex = 2;
                    treeView.Nodes[0].Nodes[0].Nodes.Add(subeNode);
                    break;
                case TmplType.KeGuanTi:
                    subeNode.Text = tmpl.Title;
                    subeNode.ImageIndex = subeNode.SelectedImageIndex = 7;
                    treeView.Nodes[0].Nodes[1].Nodes.Add(subeNode);
                    break;
                case TmplType.XuanKaoTi:
                    subeNode.Text = tmpl.Title;
                    subeNode.ImageIndex = subeNode.SelectedImageIndex = 8;
                    treeView.Nodes[0].Nodes[2].Nodes.Add(subeNode);
                    break;
                case TmplType.SubjectiveScore:
                    subeNode.Text = tmpl.Title;
                    subeNode.ImageIndex = subeNode.SelectedImageIndex = 12;
                    treeView.Nodes[0].Nodes[3].Nodes.Add(subeNode);
                    break;
                case TmplType.FuZhuDingWei:
                    subeNode.Text = tmpl.Title;
                    subeNode.ImageIndex = subeNode.SelectedImageIndex = 2;
                    treeView.Nodes[0].Nodes[4].Nodes.Add(subeNode);
                    break;
                case TmplType.ShiBieLine:
                    break;
                case TmplType.Subject:
                    break;
            }
            treeView.SelectedNode = subeNode;
            treeView.ExpandAll();
        }

        //添加同级子节点
        private static void AddBrotherNode(TreeView treeView, BaseTmpl tmpl)
        {
            TreeNode subeNode = new TreeNode();
            subeNode.Name = tmpl.GetId();
            switch (tmpl.GetTmplType())
            {
                case TmplType.AB:
                    subeNode.Text = tmpl.Title;
                    subeNode.ImageIndex = subeNode.SelectedImageIndex = 5;
                    break;
                case TmplType.QueKao:
                    subeNode.Text = tmpl.Title;
                    subeNode.ImageIndex = subeNode.SelectedImageIndex = 4;
                    break;
                case TmplType.Barcode:
                    subeNode.Text = tmpl.Title;
                    subeNode.ImageIndex = subeNode.SelectedImageIndex = 3;
                    break;
                case TmplType.Watermark:
                    subeNode.Text = tmpl.Title;
                    subeNode.ImageIndex = subeNode.SelectedImageIndex = 3;
                    break;
                case TmplType.ShiBieLine:
                    subeNode.Text = tmpl.Title;
                    subeNode.ImageIndex = subeNode.SelectedImageIndex = 9;
                    break;
                case TmplType.Absent:
                    subeNode.Text = tmpl.Title;
                    subeNode.ImageIndex = subeNode.SelectedImageIndex = 10;
                    break;
                case TmplType.ABPaper:
                    subeNode.Text = tmpl.Title;
                    subeNode.ImageIndex = subeNode.SelectedImageIndex = 11;
                    break;
                case TmplType.Subject:
                    subeNode.Text = tmpl.Title;
                    subeNode.ImageIndex = subeNode.SelectedImageIndex = 12;
                    break;
            }
            // Appending after the five categories keeps their indexes 0 to 4 unchanged.
            treeView.Nodes[0].Nodes.Add(subeNode);
            treeView.SelectedNode = subeNode;
            treeView.ExpandAll();
        }

        //递归查找相应的节点
        private static TreeNode FindNode(TreeNode tnParent, string strValue)
        {
            if (tnParent == null)
            {
                return null;
            }

            if (tnParent.Name == strValue)
            {
                return tnParent;
            }

            TreeNode tnRet = null;
            foreach (TreeNode tn in tnParent.Nodes)
            {
                tnRet = FindNode(tn, strValue);
                if (tnRet != null)
                {
                    break;
                }
            }
            return tnRet;
        }

        #endregion
        
    }
}
