/*
 * Draws the template on a double-buffered canvas. Mouse input goes to a drawing tool looked up by
 * the current page's ActionType, and painting hands the shared GraphicsList the page image size
 * and this control's client size. Each handler reads TmplBuilderController.Instance.CurrentPage
 * when it runs, so a page switch changes the tool and image size without rewiring. Resizes are
 * reported to the controller, and the Delete key removes selected shapes through it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FENVIVIA.TemplateBuilder.UI.Draw;
using FENVIVIA.TemplateBuilder.UI.Tool;
using FENVIVIA.TemplateBuilder.Controller;
using System.Drawing;
using System.ComponentModel;

namespace FENVIVIA.TemplateBuilder.UI
{
    public class DrawArea : UserControl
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
        /// Keyed by ActionType. Every non-select key has its own BaseDrawTool instance, and an
        /// ActionType missing here makes the indexer throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, IDrawTool> tools = new Dictionary<string, IDrawTool>
        {
            {"Select",new SelectDrawTool()},
            {"ShiBie",new BaseDrawTool() },
            {"KeGuanTi",new BaseDrawTool() },
            {"KeGuanTiBatch",new BaseDrawTool() },
            {"SubjectiveScore",new BaseDrawTool() },
            {"SubjectiveBorder",new BaseDrawTool() },
            {"ZhuGuanTi",new BaseDrawTool() },
            {"Barcode",new BaseDrawTool() },
            {"QueKao",new BaseDrawTool() },
            {"AB",new BaseDrawTool() },
            {"XuanKaoTi",new BaseDrawTool() },
            {"Watermark",new BaseDrawTool() },
            {"Absent",new BaseDrawTool() },
            {"ABPaper",new BaseDrawTool() },
            {"ShiBieLine",new BaseDrawTool() },
            {"FuZhuDingWei",new BaseDrawTool() },
            {"Subject",new BaseDrawTool() }
        };

        public DrawArea()
        {
            this.InitializeComponent();
        }

        private void DrawArea_MouseDown(object sender, MouseEventArgs e)
        {
            Console.WriteLine("DrawArea_MouseDown");
            // Only left-button presses reach the tool. MouseMove and MouseUp are forwarded for any
            // button.
            if (e.Button != MouseButtons.Left)
            {
                return;
            }

            tools[TmplBuilderController.Instance.CurrentPage.ActionType].MouseDown(this, e);
            // Capture keeps mouse events coming here while the button is held outside the control;
            // MouseUp releases it.
            Capture = true;
        }

        private void DrawArea_MouseMove(object sender, MouseEventArgs e)
        {
            Console.WriteLine("DrawArea_MouseMove");
            tools[TmplBuilderController.Instance.CurrentPage.ActionType].MouseMove(this, e);
        }

        private void DrawArea_MouseUp(object sender, MouseEventArgs e)
        {
            Console.WriteLine("DrawArea_MouseUp");
            tools[TmplBuilderController.Instance.CurrentPage.ActionType].MouseUp(this, e);
            Capture = false;
        }

        private void DrawArea_Paint(object sender, PaintEventArgs e)
        {
            Console.WriteLine("DrawArea_Paint");
            graphicsList.Draw(e.Graphics, TmplBuilderController.Instance.CurrentPage.ImageSize, this.ClientSize);
        }

        private void DrawArea_Resize(object sender, EventArgs e)
        {
            Console.WriteLine("DrawArea_Resize");
            this.graphicsList.OnCanvasResize();
            // The controller keeps the current client size as CanvasSize.
            TmplBuilderController.Instance.CanvasSize = this.ClientSize;
        }

        private void DrawArea_KeyUp(object sender, KeyEventArgs e)
        {
            // Key code 46 is Delete. The canvas is redrawn right away so removed shapes disappear.
            if (e.KeyValue == 46 && this.graphicsList.HasSelected)
            {
                TmplBuilderController.Instance.DeleteSelected(this.graphicsList);
                Refresh();
            }
        }

        private void DrawArea_MouseEnter(object sender, EventArgs e)
        {
            // Focus goes to the parent control, not to this canvas.
            Parent.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets size, scaling and double buffering, and connects every event handler in this class.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(8F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Margin = new Padding(4);
            this.Name = "DrawArea";
            this.Size = new Size(345, 293);
            this.Paint += new PaintEventHandler(this.DrawArea_Paint);
            this.KeyUp += new KeyEventHandler(this.DrawArea_KeyUp);
            this.MouseEnter += new EventHandler(this.DrawArea_MouseEnter);
            this.MouseDown += new MouseEventHandler(this.DrawArea_MouseDown);
            this.MouseMove += new MouseEventHandler(this.DrawArea_MouseMove);
            this.MouseUp += new MouseEventHandler(this.DrawArea_MouseUp);
            this.Resize += new EventHandler(this.DrawArea_Resize);
            this.ResumeLayout(false);
        }
    }
}
