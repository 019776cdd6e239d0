/*
 * Shows a scanned blank answer card one sheet at a time, with the front and back images side by
 * side, driven by a BlankCardController whose events supply image paths. On load it calls
 * controller.LoadModel, fills the exam labels from the model and registers scanner callbacks with
 * TwainHelper. Scanning disables the form until ScannerEvent_ScanFinished enables it again, and
 * every two paths in the model make one tab page. The rotate buttons change the displayed Image in
 * place and write it back to its file, and the swap button exchanges the two paths in the model's
 * LocalImgPaths. Save checks the page count, then awaits three controller calls in order.
 */
using FENVIVIA.BlankCardUploader.Controller;
using FENVIVIA.Common;
using FENVIVIA.Common.Twain;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.MainApp.src.BlankCardUploder.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BlankCardUploder.UI
{
    public partial class BlankCardUploadForm : Form
    {
        /// <summary>
        /// Set by the constructor or by Controllor, and set to null in
        /// BlankCardUploadForm_FormClosed.
        /// </summary>
        FENVIVIA.BlankCardUploader.Controller.BlankCardController controller;
        int leftIndex;
        bool flag1;

        public BlankCardController Controllor
        {
            get
            {
                return controller;
            }
            set
            {
                // Each assignment adds one more subscription per event, so assigning the same
                // controller twice makes every handler run twice.
                controller = value;
                controller.ImageScanned += controller_ImageScanned;
                controller.PageDeleted += controller_PageDeleted;
                controller.PageIndexChanged += controller_PageIndexChanged;
                controller.ImagesLoaded += controller_ImagesLoaded;

                //为Tab传入Controller
                TabControlTmpl.Controller = controller;

            }
        }

        //当成功删除页后触发的事件
        void controller_PageDeleted(object sender, List<string> e) 
        {
            
            // An empty list means no pages remain, so both boxes are cleared. Otherwise e[0] is
            // shown as the front and e[1] as the back.
            if (e.Count == 0) {
                picBoxFront.Image = null;
                picBoxBack.Image = null;

                picBoxFront.ImageLocation = string.Empty;
                picBoxBack.ImageLocation = string.Empty;

                return;
            }

            PicSizeAutoFit(picBoxFront, e[0]);
            PicSizeAutoFit(picBoxBack, e[1]);

        }

        //当Tab页改变时显示图片
        void controller_PageIndexChanged(object sender, List<string> e)
        {
            PicSizeAutoFit(picBoxFront, e[0]);
            PicSizeAutoFit(picBoxBack, e[1]);
        
        }

        void controller_ImagesLoaded(object sender, List<string> e)
        {

            // One tab page is added per pair of paths. With 4 paths, (i+1)%2 is 0 at i=1 and i=3,
            // which gives 2 pages.
            for (int i = 0; i < e.Count; i++)
            {
                if ((i + 1) % 2 == 0) {
                    TabControlTmpl.AddTabPage();
                    
                }

            }

            // Selects the first tab and shows the first pair, so the list needs at least two
            // entries.
            TabControlTmpl.SelectedIndex = 0;
            PicSizeAutoFit(picBoxFront, e[0]);
            PicSizeAutoFit(picBoxBack, e[1]);
            enableButton();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="controller"></param>
        public BlankCardUploadForm(BlankCardController controller)
        {
            // Only the field is assigned here, so the controller's events are subscribed only when
            // Controllor is set.
            this.controller = controller;
            InitializeComponent();

            // The rotate and swap buttons stay disabled until images have been scanned or loaded.
            disableButton();

            this.SizeChanged += BlankCardUploadForm_SizeChanged;
            // Keeps the swap button 100 px from the right edge of the front panel, for example x =
            // 691 - 100 = 591.
            btnExchangeForAndBack.Location = new Point(panel1.Width - 100, 0);

        }

        //图片扫描
        void controller_ImageScanned(object sender, ImageScannedArgs e)
        {
            // Sides arrive one at a time. A back side completes a sheet, so the tab page is added
            // only then.
            if (e.IsFront)
                PicSizeAutoFit(picBoxFront, e.Path);
            else {
                PicSizeAutoFit(picBoxBack, e.Path);
                TabControlTmpl.AddTabPage();
            }
            enableButton();
        }

        void BlankCardUploadForm_SizeChanged(object sender, EventArgs e)
        {
            // Right-aligns the button panel with a 100 px gap and centres it vertically. For
            // example, x = 1394 - 285 - 100 = 1009 and y = (93 - 50) / 2 = 21.
            int left = panelFunc.Width - panelBtns.Width-100;
            int top = (panelFunc.Height - panelBtns.Height) / 2;


            panelBtns.Location = new Point(left,top);
        }

        private void BlankCardUploadForm_Load(object sender, EventArgs e)
        {
            //自动调整所有子控件的宽和高
            foreach (Control c in zoomPanel.Controls)
            {

                // Only the children of the back side's zoomPanel are resized, each to 100 px
                // smaller than the panel: 691x889 becomes 591x789.
                c.Size = new System.Drawing.Size(zoomPanel.Size.Width-100,zoomPanel.Size.Height-100); 

            }
            
            //加载模型
            controller.LoadModel();

            //填写考试计划信息
            lblExamPlanName.Text = controller.Model.ExamPlanName;
            lblSubjectName.Text = controller.Model.SubjectName;
            // Model is read only after LoadModel has run. Page-done and DPI-error events go to the
            // controller, and the scan-finished event goes to this form.
            TwainHelper.Instance.Init(this, controller.ScannerEvent_PageDone, ScannerEvent_ScanFinished, controller.ScannerEvent_PageDPIError);

        }

        public void ScannerEvent_ScanFinished(object sender, EventArgs e)
        {
            // Switching TopMost on and then off brings the form to the front without leaving it
            // above other windows.
            TopMost = true;
            Enabled = true;
            TopMost = false;

        }

        private void btnScanMulti_Click(object sender, EventArgs e)
        {
            // The form stays disabled for the whole scan and is enabled again only by
            // ScannerEvent_ScanFinished.
            Enabled = false;
            TopMost = false;
            TwainHelper.Instance.ChangeTiffCodecInfoToNormal();
            TwainHelper.Instance.is200Dpi = false;
            TwainHelper.Instance.StartScan();
            GlobalParams.IsNotShowImg = false;
        }

        //保存
        private async void btnSave_Click(object sender, EventArgs e)
        {
            // A null list is rejected here together with an empty one, before the even-count
            // check.
            if (controller.Model.LocalImgPaths == null || controller.Model.LocalImgPaths.Count == 0)
            {
                MessageBox.Show("空白答题卡为空,请先扫描空白答题卡!");
                return;
            }
            // Each sheet gives a front and a back, so 3 paths fail here and 4 pass.
            if (controller.Model.LocalImgPaths.Count % 2 != 0)
            {
                MessageBox.Show("扫描的空白卡页数应该为双数, 请确认扫描时选择了双面扫描!");
                return;
            }

            // The three awaits run in order, WantDelete, then IsMarkingPageOk, then SaveModel, and
            // the first false result stops the save.
            if (!await controller.WantDelete())
            {
                return;
            }

            bool isMarkingPageOk = await controller.IsMarkingPageOk();
            if (!isMarkingPageOk)
            {
                MessageBox.Show("当前状态,空卡页数不可更改.");
                return;
            }

            if (await controller.SaveModel())
                MessageBox.Show("数据保存成功.");
            else
                MessageBox.Show("数据保存失败.");
            
        }

        private void PicSizeAutoFit(Control control, string filename) 
        {
            int height = zoomPanel.Height;

            // The image is opened only to read its size and is disposed at once. The box then
            // loads the file itself through ImageLocation.
            Image img = Image.FromFile(filename);
            Size wantsize = img.Size;
            img.Dispose();

            // The width is the parent's width minus 140, and the height keeps the aspect ratio. A
            // parent of 691 gives 551, and a 2480x3508 image gives 3508*551/2480 = 779 after
            // integer division.
            int width = control.Parent.Size.Width - 140;
            int fittedHeight = wantsize.Height * width / wantsize.Width;
            
            Size newSize = new Size(width, fittedHeight);

            ((PictureBox)control).ImageLocation = filename;
            ((AutoFitPictureBox)control).ImageSize = wantsize;
            control.Size = newSize;
        }

        private void pictureBoxBack_MouseEnter(object sender, EventArgs e)
        {
            ((Control)sender).Parent.Focus();
        }

        private void picBoxFront_MouseEnter(object sender, EventArgs e)
        {
            ((Control)sender).Parent.Focus();
        }

        private void BlankCardUploadForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Releases the scanner helper and drops the controller reference when the form closes.
            TwainHelper.Instance.Clean();
            controller = null;

        }

        //显示旋转按钮
        public void ShowRotateButton() {
            // Shows all five image-editing buttons together. HideRotateButton below hides the same
            // five.
            btnRotateLeftFront.Visible = true;
            btnRotateRightFront.Visible = true;
            btnRotateLeftBack.Visible = true;
            btnRotateRightBack.Visible = true;
            btnExchangeForAndBack.Visible = true;
        }

        //隐藏旋转按钮
        public void HideRotateButton()
        {
            btnRotateLeftFront.Visible = false;
            btnRotateRightFront.Visible = false;
            btnRotateLeftBack.Visible = false;
            btnRotateRightBack.Visible = false;
            btnExchangeForAndBack.Visible = false;
        }

        //正面左转
        private void btnRotateLeftFront_Click(object sender, EventArgs e)
        {
            // disableButton always returns true, so this guard never exits. It keeps all five
            // buttons disabled while the image is being changed.
            if (!disableButton()) return;
            // The format is read before rotating, so the file at ImageLocation is overwritten in
            // its own format.
            var format = picBoxFront.Image != null ? picBoxFront.Image.RawFormat : null;
            Image img = RotateLeft(picBoxFront.Image);
            if (img == null)
            {
                enableButton();
                return;
            }
            // Calls the Image overload, which recomputes the box size because rotation swaps width
            // and height.
            PicSizeAutoFit(picBoxFront, img);
            //保存
            img.Save(picBoxFront.ImageLocation, format);
            
            enableButton();
        }

        //正面右转
        private void btnRotateRightFront_Click(object sender, EventArgs e)
        {
            if (!disableButton()) return;
            var format = picBoxFront.Image != null ? picBoxFront.Image.RawFormat : null;
            Image img = RotateRight(picBoxFront.Image);
            if (img == null)
            {
                enableButton();
                return;
            }
            PicSizeAutoFit(picBoxFront, img);
            //保存
            img.Save(picBoxFront.ImageLocation, format);
            
            enableButton();
        }

        //反面左转
        private void btnRotateLeftBack_Click(object sender, EventArgs e)
        {
            if (!disableButton()) return;
            var format = picBoxBack.Image != null ? picBoxBack.Image.RawFormat : null;
            Image img = RotateLeft(picBoxBack.Image);
            if (img == null)
            {
                enableButton();
                return;
            }
            PicSizeAutoFit(picBoxBack, img);
            //保存
            img.Save(picBoxBack.ImageLocation, format);
            
            enableButton();
        }

        //反面右转
        private void btnRotateRightBack_Click(object sender, EventArgs e)
        {
            // Same steps as the other rotate handlers, but on the back image rotated clockwise.
            disableButton();
            var format = picBoxBack.Image != null ? picBoxBack.Image.RawFormat : null;
            Image img = RotateRight(picBoxBack.Image);
            if (img == null)
            {
                enableButton();
                return;
            }
            PicSizeAutoFit(picBoxBack, img);
            //保存
            img.Save(picBoxBack.ImageLocation, format);
            
            enableButton();
        }


        //交换正反面
        private void btnExchangeForAndBack_Click(object sender, EventArgs e)
        {
            if (!disableButton()) return;

            string pathFront = picBoxFront.ImageLocation;
            string pathBack = picBoxBack.ImageLocation;

            // The entry after the front path's index is taken as its back side, and the two
            // entries are exchanged in the model.
            int index = controller.Model.LocalImgPaths.FindIndex(s => s == pathFront);

            if (index < controller.Model.LocalImgPaths.Count)
            {
                controller.Model.LocalImgPaths[index] = pathBack;
            }

            if ((index + 1) < controller.Model.LocalImgPaths.Count)
            {
                controller.Model.LocalImgPaths[index + 1] = pathFront;
            }
            // The boxes switch paths, so the swap also shows on screen.
            PicSizeAutoFit(picBoxFront, pathBack);
            PicSizeAutoFit(picBoxBack, pathFront);
            enableButton();
        }

        //图片左转
        public Image RotateLeft(Image originalImg)
        {
            // Returns null for a missing image, which the handlers treat as nothing to do.
            if (originalImg == null) return null;

            // Rotates the same Image object 90 degrees counterclockwise and returns it rather than
            // a copy.
            originalImg.RotateFlip(RotateFlipType.Rotate270FlipNone);
            return originalImg;
        }

        //图片右转
        public Image RotateRight(Image originalImg)
        {
            if (originalImg == null) return null;

            // Rotates 90 degrees clockwise in place.
            originalImg.RotateFlip(RotateFlipType.Rotate90FlipNone);

            return originalImg;
        }


        /// <summary>
        /// Same sizing as the path overload, but it assigns Image directly, so ImageLocation keeps
        /// the old file path that the rotate handlers save to.
        /// </summary>
        private void PicSizeAutoFit(Control control, Image img)
        {
            int height = zoomPanel.Height;

            Size wantsize = img.Size;

            int width = control.Parent.Size.Width - 140;
            int fittedHeight = wantsize.Height * width / wantsize.Width;

            Size newSize = new Size(width, fittedHeight);

            ((PictureBox)control).Image = img;
            ((AutoFitPictureBox)control).ImageSize = wantsize;
            control.Size = newSize;
        }


        //禁用按钮
        private bool disableButton() {
            // Always returns true. The rotate and swap handlers use this as their entry check.
            btnExchangeForAndBack.Enabled = false;
            btnRotateLeftBack.Enabled = false;
            btnRotateLeftFront.Enabled = false;
            btnRotateRightBack.Enabled = false;
            btnRotateRightFront.Enabled = false;
            return true;
        }

        /// <summary>
        /// Undoes disableButton. Handlers call it on every exit path after they disable the
        /// buttons.
        /// </summary>
        private void enableButton() 
        {
            btnExchangeForAndBack.Enabled = true;
            btnRotateLeftBack.Enabled = true;
            btnRotateLeftFront.Enabled = true;
            btnRotateRightBack.Enabled = true;
            btnRotateRightFront.Enabled = true;
        }

    }
}
