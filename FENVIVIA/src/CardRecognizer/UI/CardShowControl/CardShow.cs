/*
 * Shows one card image inside a zoom panel, with a title label and a floating button bar, and lets
 * callers load images, zoom, centre an area and add orange correction boxes. The constructor first
 * builds the nested controls (outer panel, zoom panel, image area), then InitStatus forwards mouse
 * input to the zoom panel (or disables zoom and move), records the starting image-area size and
 * adds the label and buttons. Rectangles move between two coordinate spaces through ImgToClient2,
 * and the order of its size arguments decides the direction. Correction boxes are fitted by CvUtil
 * before they are stored in the cut model and drawn.
 */
using FENVIVIA.CardRecognizer.UI.Abnormal.Functional;
using FENVIVIA.CardRecognizer.UI.Abnormal.Model;
using FENVIVIA.TemplateBuilder.CV;
using FENVIVIA.TemplateBuilder.UI.Draw;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI.CardShowControl
{
    public class CardShow : UserControl
    {
        /// <summary>
        /// Captured in InitStatus right after the controls are built; ResetImageAreaSize restores
        /// it.
        /// </summary>
        private Size InitImageAreaSize;
        /// <summary>
        /// Always set by the constructor through InitStatus, so the functional-bar methods can use
        /// it without a null check.
        /// </summary>
        private FunctionalFloat myFunctional;
        private System.ComponentModel.IContainer components;
        private Panel cardShowPanel;
        public ImageAreaZoomPanel cardShowZoom;
        public ImageArea cardShowImageArea;
        #region 外部方法
        /// <summary>
        /// Only five handlers come from the caller; the third button is always wired to the
        /// control's own upside-down handler.
        /// </summary>
        public CardShow(string title,
            EventHandler FrontEventIn,
            EventHandler BackEventIn,
            EventHandler DropEventIn,
            EventHandler DownloadEventIn,
            EventHandler NextEventIn, bool disabled = false)
        {
            this.InitializeComponent();

            // Must follow InitializeComponent, because InitStatus uses the controls it creates.
            InitStatus(title, FrontEventIn, BackEventIn, new EventHandler(this.btnUpsideDown_Click), DropEventIn, DownloadEventIn, NextEventIn, disabled);
        }

        /// <summary>
        /// 绑定显示的关联性
        /// </summary>
        public void BindOtherCardShow(CardShow otherCardShow)
        {
            cardShowZoom.BindOtherCardShow(otherCardShow);
        }

        /// <summary>
        /// 重置图片显示区域尺寸大小
        /// </summary>
        public void ResetImageAreaSize()
        {
            this.cardShowImageArea.Size = this.InitImageAreaSize;
        }

        /// <summary>
        /// 改变成选择工具
        /// </summary>
        public void ChangeSelectTool()
        {
            cardShowImageArea.DrawArea.ChangeSelectTool();
        }

        /// <summary>
        /// 选中当前区域
        /// </summary>
        public void HoverCardShowPanel()
        {
            cardShowZoom.HoverBorder();
        }

        public void InitCardShowPanelBackColor()
        {
            cardShowZoom.InitBorder();
        }

        /// <summary>
        /// 放大指定次数
        /// </summary>
        public void ZoomOut(int rate)
        {
            // Calls the zoom panel once per step, so a rate of zero or less does nothing.
            for (int i = 0; i < rate; i++)
            {
                cardShowZoom.ZoomOut();
            }
        }

        public void LoadImage(string imagePath, List<DrawObject> cutList, bool isPageNo = false)
        {
            cardShowImageArea.ReloadNewImage(imagePath, cutList, this.cardShowZoom.Height, isPageNo);
        }
        #endregion

        #region 纠偏
        /// <summary>
        /// 绘制新的矩形框
        /// </summary>
        /// <param name="rect">图片坐标</param>
        public bool DrawNewAffine(RectangleF rect, int index, string DrawingQsId, int DrawingPageNo, AbnormalProcessFormCutModel cutModel)
        {
            //缩放
            var scenRect = ImgToClient2(rect, this.cardShowImageArea.DrawArea.ClientSize, this.cardShowImageArea.DrawArea.ImageSize);

            // The displayed image must be a Bitmap for this cast and for the CV fitting.
            var bMap = (Bitmap)this.cardShowImageArea.picBox.Image;
            // A failed fit comes back as RectangleF.Empty, whose zero size is caught by the check
            // below.
            var fittingRect = this.FitBorderUseCV(bMap, scenRect);
            // A failed fit or a box of 5 pixels or less is rejected, and nothing is added to the
            // model or the drawing.
            if (fittingRect.Width <= 5 || fittingRect.Height <= 5)
            {
                return false;
            }

            var newDrawObject = new DrawObject(fittingRect, "");
            newDrawObject.ResetArea(fittingRect);
            newDrawObject.DefaultStroke();
            newDrawObject.StrokeWidth = 2;
            // Indexes above 3 restart the numbering, so index 5 gives "纠偏点2" and index 2 stays
            // "纠偏点2".
            newDrawObject.Title = "纠偏点" + (index <= 3 ? index : (index - 3));
            newDrawObject.Stroke = Color.Orange;
            // The question id lets DeleteDrawObjectByQsId find this box again.
            newDrawObject.Id = DrawingQsId;
            cutModel.AddDrawObject(DrawingPageNo, DrawingQsId, newDrawObject);

            this.cardShowImageArea.DrawArea.GraphicsList.List.Add(newDrawObject);
            this.cardShowImageArea.Refresh();
            return true;
        }
        /// <summary>
        /// 根据题目ID删除绘制对象
        /// </summary>
        public void DeleteDrawObjectByQsId(string qsId)
        {
            // Find returns only the first object whose Id matches, or null if none match.
            var delobj = cardShowImageArea.DrawArea.GraphicsList.List.Find(item =>
            {
                return item.Id == qsId;
            });
            cardShowImageArea.DrawArea.GraphicsList.List.Remove(delobj);
            cardShowImageArea.Refresh();
            // After the removal, the draw area goes back to its base tool.
            cardShowImageArea.DrawArea.ChangeBaseDrawTool();
        }

        /// <summary>
        /// 将要绘制的异常块移动到中间
        /// </summary>
        public void MoveAbnormalAreaToCenter(RectangleF drawAreRect)
        {
            // Here the sizes are passed the other way round, so the scale is client size over
            // image size; with an image 2000 wide, a client 1000 wide, X 400 and width 200, the
            // result is X 200, width 100, centre 250.
            drawAreRect = ImgToClient2(drawAreRect, this.cardShowImageArea.DrawArea.ImageSize, this.cardShowImageArea.DrawArea.ClientSize);
            //绘制点的中点
            var drawPoint = new Point(
                (int)(drawAreRect.X + (drawAreRect.Width / 2)),
                (int)(drawAreRect.Y + (drawAreRect.Height / 2)));

            //图片所在显示块的中点
            var imgViewPoint = new Point(cardShowZoom.Bounds.Width / 2, cardShowZoom.Bounds.Height / 2);
            // The offset is the view centre minus the area centre, so the area ends up in the
            // middle of the zoom panel.
            var moveX = imgViewPoint.X - drawPoint.X;
            var moveY = imgViewPoint.Y - drawPoint.Y;
            // The first child of the zoom panel, which InitializeComponent makes the image area,
            // is moved by that offset.
            cardShowZoom.Controls[0].Location = new Point(moveX, moveY);
        }
        #endregion

        #region 私有控件事件
        /// <summary>
        /// 告诉panel,这个张图片可以放大缩小
        /// </summary>
        private void InitStatus(string title,
            EventHandler FrontEventIn,
            EventHandler BackEventIn,
            EventHandler XuanEventIn,
            EventHandler DropEventIn,
            EventHandler DownloadEventIn,
            EventHandler NextEventIn, bool disabled = false)
        {
            if (!disabled)
            {
                // Mouse down and move on both the picture box and the draw area go to the zoom
                // panel's own handlers.
                this.cardShowImageArea.picBox.MouseDown += cardShowZoom.SelfMouseDown;
                this.cardShowImageArea.picBox.MouseMove += cardShowZoom.SelfMouseMove;
                this.cardShowImageArea.DrawArea.MouseDown += cardShowZoom.SelfMouseDown;
                this.cardShowImageArea.DrawArea.MouseMove += cardShowZoom.SelfMouseMove;
            }
            else
            {
                cardShowZoom.DisableZoomAndMove();
            }

            //禁掉滚动条
            this.cardShowZoom.AutoScroll = false;
            //记录初始化的图片显示区域
            this.InitImageAreaSize = this.cardShowImageArea.Size;

            Label lbl = new Label();
            // An empty title still adds a label but sizes it 0×0; title must not be null because
            // Equals is called on it.
            if (title.Equals(string.Empty))
            {
                lbl.Size = new Size(0, 0);
            }
            else
            {
                lbl.Size = new Size(65, 20);
            }
            lbl.Font = new Font("微软雅黑", 9, FontStyle.Bold);
            lbl.TextAlign = ContentAlignment.MiddleCenter;
            lbl.BorderStyle = BorderStyle.Fixed3D;
            lbl.BackColor = Color.DarkOrange;
            lbl.ForeColor = Color.White;
            lbl.Text = title;
            lbl.Location = new Point(0, 0);
            this.cardShowPanel.Controls.Add(lbl);
            // The panel is sent back and the label brought to front, so the label draws above the
            // zoom panel.
            this.cardShowPanel.SendToBack();
            lbl.Parent = this.cardShowPanel;
            lbl.BringToFront();

            // The handlers are passed in the same order as the six flags of ChangeFunctionalItems.
            FunctionalFloat functional = new FunctionalFloat(
                FrontEventIn,
                BackEventIn,
                XuanEventIn,
                DropEventIn,
                DownloadEventIn,
                NextEventIn
                );
            functional.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cardShowPanel.Controls.Add(functional);
            this.cardShowPanel.SendToBack();
            functional.Parent = this.cardShowPanel;
            functional.BringToFront();
            myFunctional = functional;
        }

        /// <summary>
        /// 改变图片容器的状态
        /// </summary>
        public void ChangePicBoxState()
        {
            // The picture box is fitted to the zoom panel's client area and the image is scaled to
            // fit with its aspect ratio kept.
            this.cardShowImageArea.picBox.Size = this.cardShowZoom.ClientSize;
            this.cardShowImageArea.picBox.SizeMode = PictureBoxSizeMode.Zoom;
        }

        public void ChangeFunctionalPosition()
        {
            // The bar sits 70 pixels from the right edge and 5 from the top, and the anchor keeps
            // it on the right when the control resizes.
            this.myFunctional.Location = new Point(this.cardShowPanel.Width - 70, 5);
            this.myFunctional.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        }

        /// <summary>
        /// 是否显示功能
        /// </summary>
        public void ChangeFunctionalItems(bool front, bool back, bool xuan, bool remove, bool download, bool next)
        {
            myFunctional.ChangeFunctionalItems(front, back, xuan, remove, download, next);
        }

        private void btnUpsideDown_Click(object sender, EventArgs e)
        {
            // The zoom panel height is passed so the image can be laid out again after flipping.
            cardShowImageArea.UpsideDownImage(cardShowZoom.Height);
        }
        #endregion

        #region 公用方法
        /// <summary>
        /// Each coordinate is multiplied by imgSize over clientSize; with imgSize 2000 and
        /// clientSize 1000 wide, X 100 becomes 200.
        /// </summary>
        private RectangleF ImgToClient2(RectangleF rect, Size clientSize, Size imgSize)
        {
            var rateX = (float)imgSize.Width / (float)clientSize.Width;
            var rateY = (float)imgSize.Height / (float)clientSize.Height;

            var left = rect.X * rateX;
            var top = rect.Y * rateY;

            var width = rect.Width * rateX;
            var height = rect.Height * rateY;

            return new RectangleF(left, top, width, height);
        }

        //纠偏
        private RectangleF FitBorderUseCV(Image img, RectangleF border)
        {
            // Math.Round here rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            var iX = (int)Math.Round(border.X, 0);
            var iY = (int)Math.Round(border.Y, 0);
            var iW = (int)Math.Round(border.Width);
            var iH = (int)Math.Round(border.Height);
            var bMap = (Bitmap)img;

            // CvUtil.FitBorder adjusts the four values in place, and they are used only when it
            // returns true.
            var result = CvUtil.FitBorder(bMap, ref iX, ref iY, ref iW, ref iH);
            RectangleF scenRect = new RectangleF();
            if (result)
            {
                scenRect.X = iX;
                scenRect.Y = iY;
                scenRect.Width = iW;
                scenRect.Height = iH;
            }
            else
            {
                scenRect = RectangleF.Empty;
            }
            return scenRect;
        }
        #endregion

        /// <summary>
        /// Disposes the designer components container, then lets the base class dispose the child
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The zoom panel fills the outer panel inside its 60/30 padding (1367−120=1247,
        /// 834−60=774), and the image area is 2 pixels smaller each way for the single border;
        /// InitStatus later turns off the AutoScroll set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.cardShowPanel = new Panel();
            this.cardShowZoom = new ImageAreaZoomPanel();
            this.cardShowImageArea = new ImageArea();
            this.cardShowPanel.SuspendLayout();
            this.cardShowZoom.SuspendLayout();
            this.SuspendLayout();
            // 
            // cardShowPanel
            // 
            this.cardShowPanel.BackColor = Color.DimGray;
            this.cardShowPanel.Controls.Add(this.cardShowZoom);
            this.cardShowPanel.Dock = DockStyle.Fill;
            this.cardShowPanel.Location = new Point(0, 0);
            this.cardShowPanel.Margin = new Padding(0);
            this.cardShowPanel.Name = "cardShowPanel";
            this.cardShowPanel.Padding = new Padding(60, 30, 60, 30);
            this.cardShowPanel.Size = new Size(1367, 834);
            this.cardShowPanel.TabIndex = 0;
            // 
            // cardShowZoom
            // 
            this.cardShowZoom.AutoScroll = true;
            this.cardShowZoom.BackColor = Color.DimGray;
            this.cardShowZoom.BorderStyle = BorderStyle.FixedSingle;
            this.cardShowZoom.Controls.Add(this.cardShowImageArea);
            this.cardShowZoom.Dock = DockStyle.Fill;
            this.cardShowZoom.Location = new Point(60, 30);
            this.cardShowZoom.Margin = new Padding(0);
            this.cardShowZoom.Name = "cardShowZoom";
            this.cardShowZoom.Size = new Size(1247, 774);
            this.cardShowZoom.TabIndex = 1;
            this.cardShowZoom.ZoomOffset = 0.1f;
            // 
            // cardShowImageArea
            // 
            this.cardShowImageArea.BackColor = SystemColors.AppWorkspace;
            this.cardShowImageArea.Location = new Point(0, 0);
            this.cardShowImageArea.Margin = new Padding(0);
            this.cardShowImageArea.Name = "cardShowImageArea";
            this.cardShowImageArea.Size = new Size(1245, 772);
            this.cardShowImageArea.TabIndex = 0;
            // 
            // CardShow
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.DimGray;
            this.Controls.Add(this.cardShowPanel);
            this.Margin = new Padding(2);
            this.Name = "CardShow";
            this.Size = new Size(1367, 834);
            this.cardShowPanel.ResumeLayout(false);
            this.cardShowZoom.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
