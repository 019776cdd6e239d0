/*
 * Shows one page image with its draw area layered on top and keeps both sized to the zoom level.
 * The constructor nests the draw area, picture box, work-space panel and zoom panel, and
 * subscribes to the controller singleton's events. Load and add events are filtered by comparing
 * ImageNo with each object's page order, so only this page's objects are drawn. A zoom change
 * scales the work-space panel, the docked picture box and draw area follow it, and the draw area
 * then rescales its objects in its own resize handler.
 */
using FENVIVIA.MainApp.Testlet.Controller;
using FENVIVIA.MainApp.Testlet.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.MainApp.Testlet.UI
{
    public partial class TestletShow : UserControl
    {
        /// <summary>
        /// Page order this view shows; it is compared with AnswerSheetPageOrder to filter
        /// controller events.
        /// </summary>
        public int ImageNo { get; set; }
        TestletZoomPanel zoomPanel;
        TestletWorkSpacePanel workSpcPanel;
        PictureBox pictureBox;
        TestletDrawArea drawArea;

        public TestletShow(int pageNo, String picPath)
        {
            InitializeComponent();
            ImageNo = pageNo;
            // Parenting the transparent draw area to the picture box makes it paint over the image
            // instead of over the work-space panel's background.
            drawArea.Parent = pictureBox;
            pictureBox.ImageLocation = picPath;
            pictureBox.Parent = workSpcPanel;
            workSpcPanel.Parent = zoomPanel;
            zoomPanel.Enabled = true;
            zoomPanel.PropertyChanged += new PropertyChangedEventHandler(zoomPanel_PropertyChanged);
            this.VisibleChanged += new EventHandler(TestletShow_VisibleChanged); //绑定此事件
            // Every view registers with the same controller instance, so each event reaches every
            // page view, and each view filters by ImageNo itself.
            TestletController.Instance.ModelLoaded += new EventHandler<Model.TestletModel>(Instance_ModelLoaded);
            TestletController.Instance.CoordObjectAdded += new EventHandler<CoordObject>(Instance_CoordObjectAdded);
            TestletController.Instance.MarkObjectAdded += new EventHandler<Model.QsMarkArea>(Instance_MarkObjectAdded);
            TestletController.Instance.CoordObjectDeleted += new EventHandler<string>(Instance_CoordObjectDeleted);
        }

        public void UnselectAll()
        {
            drawArea.GraphicsList.UnselectAll();
        }

        public void SelectObjById(string id)
        {
            drawArea.SelectObjById(id);
        }

        #region Instance部分
        private void Instance_CoordObjectAdded(object sender, CoordObject coordObj)
        {
            if (ImageNo == coordObj.AnswerSheetPageOrder)
            {
                drawArea.AddObjFromModel(coordObj);
            }
        }

        private void Instance_MarkObjectAdded(object sender, QsMarkArea qsMarkArea)
        {
            if (ImageNo == qsMarkArea.MarkArea.AnswerSheetPageOrder)
            {
                drawArea.AddObjFromMarkModel(qsMarkArea);
            }
        }

        private void Instance_CoordObjectDeleted(object sender, string id)
        {
            // Deletion is not filtered by page; the id goes to this view's draw area whatever page
            // the object was on.
            drawArea.RemoveObjById(id);
        }

        /// <summary>
        /// 根据获取的数据初始化显示的坐标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="model"></param>
        private void Instance_ModelLoaded(object sender, TestletModel model)
        {
            // Coordinate objects for this page are gathered across all groups and added in one
            // batch. Mark areas are added one by one as each group is visited. The batch add,
            // which clears the selection and repaints, only runs when at least one coordinate
            // object was found.
            List<CoordObject> objList = new List<CoordObject>();
            foreach (var oneGroup in model.GroupList)
            {
                foreach (var oneCoordObj in oneGroup.AnswerCardInfos)
                {
                    if (ImageNo == oneCoordObj.AnswerSheetPageOrder)
                    {
                        objList.Add(oneCoordObj);
                    }
                }

                foreach (var oneMarkZone in TestletController.QsMarkAreasModel.GetQsMarkAreaByGroupId(oneGroup.QuestionGroupId))
                {
                    if (ImageNo == oneMarkZone.MarkArea.AnswerSheetPageOrder)
                    {
                        drawArea.AddMarkArea(oneMarkZone);
                    }
                }
            }
            if (objList.Count > 0)
            {
                drawArea.AddObjsFromModel(objList);
            }
        }
        #endregion

        #region  缩放改变的处理
        private void zoomPanel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the offsetValue property resize the work space.
            if (e.PropertyName != "offsetValue") return;
            TestletZoomPanel thisPanel = (TestletZoomPanel)sender;
            SetWorkSpaceAndDrawAreaSize(GetWorkSpaceSizeByOffset(thisPanel.OffsetValue));
        }

        /// <summary>
        /// 获取offset偏移后的work space size
        /// </summary>
        /// <param name="offset"></param>
        /// <returns></returns>
        public Size GetWorkSpaceSizeByOffset(float offset)
        {
            
            // The base is the panel's current size, so each call scales whatever size the last
            // zoom left. For example, 853x533 with offset 0.1 gives 938.3x586.3, truncated to
            // 938x586.
            var oriWorkSpaceHeightValue = workSpcPanel.Size.Height;
            var oriWorkSpaceWidthValue = workSpcPanel.Size.Width;
            var newHeightValue = oriWorkSpaceHeightValue * (1 + offset);
            var newWidthValue = oriWorkSpaceWidthValue * (1 + offset);
            var newSize = new Size((int)newWidthValue, (int)newHeightValue);
            return newSize;
        }

        /// <summary>
        /// 设置工作区和画布的大小：右侧工作区面积的长宽都最高不能超过实际的图片，画布大小等于工作区大小
        /// </summary>
        /// <param name="proposedSize">拟设置大小，初始为自适应大小panel的大小</param>
        public void SetWorkSpaceAndDrawAreaSize(Size proposedSize)
        {
            #region  workspace
            Size newSize = new Size();
            Size imgSize = TestletController.Instance.ImageSize;

            // With no image size yet (width 0), the proposed size is used unchanged, height
            // included.
            if (imgSize.Width == 0)
            {
                newSize = proposedSize;
            }
            else
            {
                // Width is capped at the image width and otherwise held at no less than 500.
                // Height follows the image's aspect ratio using integer division. For a 2000x1400
                // image, a proposed width of 938 gives 938x656 (1400*938/2000 = 656.6, truncated),
                // 2500 gives 2000x1400, and 300 gives 500x350.
                var newWidth = proposedSize.Width > imgSize.Width ? imgSize.Width : proposedSize.Width < 500 ? 500 : proposedSize.Width;
                var newHeight = imgSize.Height * newWidth / imgSize.Width;
                newSize = new Size(newWidth, newHeight);
            }
            // Only the work-space panel is set here; the picture box and draw area are docked to
            // fill it and resize with it.
            workSpcPanel.Size = newSize;
            #endregion
        }
        #endregion

        private void TestletShow_VisibleChanged(object sender, EventArgs e)
        {
            // Runs once. The first time the view becomes visible, it sizes the work space from the
            // client width minus 90; the height of 0 is replaced by the aspect-ratio height
            // whenever the image size is known. The handler then removes itself.
            if (this.Visible && !this.Disposing)
            {
                //第一次加载, 设置右侧工作区面积
                SetWorkSpaceAndDrawAreaSize(new Size(this.ClientSize.Width - 90, 0));
                this.VisibleChanged -= new EventHandler(TestletShow_VisibleChanged); //解除绑定
            }
        }

    }
}
