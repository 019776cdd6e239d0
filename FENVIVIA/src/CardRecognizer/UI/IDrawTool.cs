/*
 * A drawing tool gets mouse down, move and up events, each with the ImageAreaDrawArea that raised
 * it.
 */
using System.Windows.Forms;
using OpenCvSharp;

namespace FENVIVIA.CardRecognizer.UI
{
    interface IDrawTool
    {
        void MouseDown(ImageAreaDrawArea sender, MouseEventArgs e);
        void MouseMove(ImageAreaDrawArea sender, MouseEventArgs e);
        void MouseUp(ImageAreaDrawArea sender, MouseEventArgs e);
    }
}
