/*
 * A drawing tool gets mouse down, move and up events, each with the DrawArea that raised it.
 */
using System.Windows.Forms;
using OpenCvSharp;
using FENVIVIA.TemplateBuilder.UI.Tool;

namespace FENVIVIA.TemplateBuilder.UI.Tool
{
    interface IDrawTool
    {
        void MouseDown(DrawArea sender, MouseEventArgs e);
        void MouseMove(DrawArea sender, MouseEventArgs e);
        void MouseUp(DrawArea sender, MouseEventArgs e);
    }
}
