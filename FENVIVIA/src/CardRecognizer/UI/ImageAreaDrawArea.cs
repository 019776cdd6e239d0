/*
 * Transparent, double-buffered drawing layer over an abnormal card image. It forwards mouse input
 * to the current tool, which is the select tool by default or the base-drawing tool after
 * ChangeBaseDrawTool. It paints graphicsList scaled from ImageSize to ClientSize. Both tool
 * instances live as long as the control, and switching only changes which one gets the events.
 */
using FENVIVIA.TemplateBuilder.UI.Draw;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 异常卡图像上的绘图层：显示切割框，选中/移动框，重画纠偏点
    /// </summary>
    public class ImageAreaDrawArea : UserControl
    {
        private IContainer components;

        public GraphicsList GraphicsList
        {
            get
            {
                return graphicsList;
            }
        }

        private GraphicsList graphicsList = new GraphicsList();

        /// <summary>
        /// 当前图像的像素尺寸，框的坐标按它与ClientSize的比例绘制
        /// </summary>
        public Size ImageSize { get; set; }

        private IDrawTool selectTool = new SelectDrawTool();
        private IDrawTool baseDrawTool = new BaseDrawTool();
        private IDrawTool currentTool;

        public ImageAreaDrawArea()
        {
            this.InitializeComponent();
            this.currentTool = selectTool;
        }

        public void ChangeSelectTool()
        {
            this.currentTool = selectTool;
        }

        public void ChangeBaseDrawTool()
        {
            this.currentTool = baseDrawTool;
        }

        private void DrawArea_MouseDown(object sender, MouseEventArgs e)
        {
            // Only a left press starts a tool action; Capture then keeps move and up events coming
            // to this control even if the pointer leaves it.
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            currentTool.MouseDown(this, e);
            Capture = true;
        }

        private void DrawArea_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves and releases are forwarded for any button, with or without an earlier left
            // press.
            currentTool.MouseMove(this, e);
        }

        private void DrawArea_MouseUp(object sender, MouseEventArgs e)
        {
            currentTool.MouseUp(this, e);
            Capture = false;
        }

        private void DrawArea_Paint(object sender, PaintEventArgs e)
        {
            // The list gets both sizes, so ImageSize has to be set for the boxes to line up with
            // the image.
            graphicsList.Draw(e.Graphics, this.ImageSize, this.ClientSize);
        }

        private void DrawArea_Resize(object sender, System.EventArgs e)
        {
            this.graphicsList.OnCanvasResize();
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
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Margin = new Padding(0);
            this.Name = "ImageAreaDrawArea";
            this.Size = new Size(345, 293);
            this.Paint += new PaintEventHandler(this.DrawArea_Paint);
            this.MouseDown += new MouseEventHandler(this.DrawArea_MouseDown);
            this.MouseMove += new MouseEventHandler(this.DrawArea_MouseMove);
            this.MouseUp += new MouseEventHandler(this.DrawArea_MouseUp);
            this.Resize += new System.EventHandler(this.DrawArea_Resize);
            this.ResumeLayout(false);
        }
    }
}
