/*
 * Holds the rectangles drawn over one page image and keeps them matched to the control's size.
 * Model objects from the controller are turned into DrawObjects, and their areas are mapped from
 * image coordinates to client coordinates. Mouse events go to the draw tool registered for the
 * controller's current ActionType. On every resize, each area is mapped back to image coordinates
 * with the previous client size and then forward again with the new one. Delete requests are
 * passed to the controller rather than applied to the list here.
 */
using FENVIVIA.MainApp.Testlet.Controller;
using FENVIVIA.MainApp.Testlet.Model;
using FENVIVIA.MainApp.Testlet.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FENVIVIA.MainApp.Testlet.UI
{
    public partial class TestletDrawArea : UserControl
    {
        /// <summary>
        /// DrawCoord and DrawMark share BaseDrawTool. DrawMark only reaches it on move and up,
        /// because DrawArea_MouseDown handles DrawMark presses itself.
        /// </summary>
        Dictionary<Constent.ActionType, IDrawTool> tools = new Dictionary<Constent.ActionType, IDrawTool>() { { Constent.ActionType.Select, new SelectDrawTool() }, { Constent.ActionType.DrawCoord, new BaseDrawTool() }, { Constent.ActionType.DrawMark, new BaseDrawTool() } };

        public GraphicsList GraphicsList { get { return graphicsList; } }

        GraphicsList graphicsList = new GraphicsList();
        /// <summary>
        /// Client size that the current object areas were computed for. ResizeClient reads it to
        /// map areas back to image coordinates, then overwrites it with the new size.
        /// </summary>
        private Size SizeOfBeforeResize { get; set; }
        public TestletDrawArea()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Selects the first object whose Id matches. With no match, the current selection is kept
        /// and nothing repaints.
        /// </summary>
        public void SelectObjById(string id)
        {
            var selectedObj = graphicsList.List.Find(oneObj => string.Equals(oneObj.Id, id));
            if (selectedObj != null)
            {
                graphicsList.UnselectAll();
                selectedObj.Select();
                this.Refresh();
            }
        }

        #region  从Model转化为DrawObject

        /// <summary>
        /// The selection is cleared first, so the added object (which ConvertToDrawObject creates
        /// selected) ends up as the only selected one.
        /// </summary>
        public void AddObjFromModel(CoordObject coordObj)
        {
            graphicsList.UnselectAll();
            graphicsList.Add(ConvertToDrawObject(coordObj));
            this.Refresh();
        }

        public void AddObjFromMarkModel(QsMarkArea qsMarkArea)
        {
            graphicsList.UnselectAll();
            graphicsList.Add(ConvertToDrawObject(qsMarkArea));
            this.Refresh();
        }

        public void RemoveObjById(string id)
        {
            this.GraphicsList.RemoveObjById(id);
            this.Refresh();
        }

        /// <summary>
        /// Adds every object without repainting in between, then clears the selection. After a
        /// batch, none of the converted objects stays selected, and a single Refresh covers them
        /// all.
        /// </summary>
        public void AddObjsFromModel(List<CoordObject> coordObjs)
        {
            foreach (var oneCoord in coordObjs)
            {
                graphicsList.Add(ConvertToDrawObject(oneCoord));
            }
            graphicsList.UnselectAll();
            this.Refresh();
        }

        /// <summary>
        /// Adds without clearing the selection or repainting. The object stays selected and unseen
        /// until a later UnselectAll and Refresh, such as those in AddObjsFromModel.
        /// </summary>
        public void AddMarkArea(QsMarkArea qsMarkAre)
        {
            graphicsList.Add(ConvertToDrawObject(qsMarkAre));
        }

        /// <summary>
        /// The model rectangle is taken as image coordinates and mapped into client coordinates for
        /// the current ClientSize before the object is returned.
        /// </summary>
        private DrawObject ConvertToDrawObject(CoordObject coordObj)
        {
            var obj = new DrawObject(coordObj.Rectangle, coordObj.Id);
            obj.DefaultStroke();
            obj.Select();
            obj.Title = coordObj.Title;
            obj.Resizable = true;
            obj.ResetArea(TestletController.Instance.ImgToClient(this.ClientSize, obj.Area));
            return obj;
        }

        private DrawObject ConvertToDrawObject(QsMarkArea qsMarkAre)
        {
            // The casts truncate the float mark area toward zero. For example, X 10.7 and Width
            // 99.9 become 10 and 99.
            var l = (int)qsMarkAre.MarkArea.X;
            var t = (int)qsMarkAre.MarkArea.Y;
            var w = (int)qsMarkAre.MarkArea.Width;
            var h = (int)qsMarkAre.MarkArea.Height;
            //留痕区的X和Y坐标，以及宽高
            var obj = new DrawObject(new Rectangle(l, t, w, h), qsMarkAre.QuestionId);
            obj.DefaultStroke();
            obj.Select();
            obj.Title = qsMarkAre.QuestionName + "_留痕区";
            //留痕区不可调整大小
            obj.Resizable = false;
            //标示为留痕区
            obj.MarkAreaFlag = true;
            obj.ResetArea(TestletController.Instance.ImgToClient(this.ClientSize, obj.Area));
            return obj;
        }
        #endregion

        #region 鼠标拖动事件处理
        private void DrawArea_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the left button starts an action.
            if (e.Button != MouseButtons.Left) return;
            if (TestletController.Instance.ActionType == Constent.ActionType.DrawMark)
            {
                this.GraphicsList.UnselectAll();
                // In DrawMark mode a press draws nothing here. It clears the selection, then asks
                // the controller for a new mark object with a fixed 100 by 50 rectangle in client
                // pixels at the press point.
                TestletController.Instance.NewMarkObject(this.ClientSize, new RectangleF(e.X, e.Y, 100, 50));
            }
            else
            {
                tools[TestletController.Instance.ActionType].MouseDown(this, e);
                // Capturing the mouse keeps MouseMove and MouseUp coming to this control while a
                // drag leaves its bounds; DrawArea_MouseUp releases it.
                this.Capture = true;
            }
        }

        private void DrawArea_MouseMove(object sender, MouseEventArgs e)
        {
            tools[TestletController.Instance.ActionType].MouseMove(this, e);
        }

        private void DrawArea_MouseUp(object sender, MouseEventArgs e)
        {
            tools[TestletController.Instance.ActionType].MouseUp(this, e);
            this.Capture = false;
        }

        private void DrawArea_Paint(object sender, PaintEventArgs e)
        {
            graphicsList.Draw(e.Graphics);
        }

        private void DrawArea_Resize(object sender, EventArgs e)
        {
            ResizeClient(graphicsList.List);
        }

        private void ResizeClient(List<DrawObject> list)
        {
            //Work space缩放，会引发picturebox resize,继而触发drawarea resize
            //记录改变之前的面积列表
            Queue<RectangleF> BeforeAreaQueue = new Queue<RectangleF>(list.Count);
            foreach (var obj in list)
            {
                // Both loops walk the same list in the same order, so the queue pairs each object
                // with its own pre-resize area.
                BeforeAreaQueue.Enqueue(TestletController.Instance.ClientToImg(SizeOfBeforeResize, obj.Area));
            }
            // The size is stored between the loops: the first loop needs the old size, and the
            // next resize will need this one.
            this.SizeOfBeforeResize = this.ClientSize;
            foreach (var obj in list)
            {
                var area = TestletController.Instance.ImgToClient(this.ClientSize, BeforeAreaQueue.Dequeue());
                obj.ResetArea(area);
            }
        }
        #endregion
        /// <summary>
        /// 响应删除的按钮的按键响动，若已经选中对象则删除坐标区。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DrawArea_KeyUp(object sender, KeyEventArgs e)
        {
            // On Delete, only the first selected object's Id goes to the controller. This method
            // leaves graphicsList itself unchanged.
            if (e.KeyValue == (int)Keys.Delete)
            {
                if (graphicsList.HasSelected)
                {
                    List<DrawObject> selectedObj = graphicsList.GetSelected();
                    if (selectedObj != null)
                    {
                        if (selectedObj.Count > 0)
                        {
                            string id = graphicsList.GetSelected()[0].Id;
                            TestletController.Instance.RemoveCoordAreaById(id);
                        }
                    }
                }
            }
        }

        #region 设置焦点
        private void DrawArea_MouseEnter(object sender, EventArgs e)
        {
            // The parent is the picture box, as set by TestletShow, so entering the pointer gives
            // the picture box focus.
            this.Parent.Focus();
        }
        #endregion

    }
}
