/*
 * A drawing tool gets mouse down, move and up events, each with the TestletDrawArea that raised
 * it.
 */
using System.Windows.Forms;
using OpenCvSharp;
using Testlet;

namespace FENVIVIA.MainApp.Testlet.UI
{
    interface IDrawTool
    {
        void MouseDown(TestletDrawArea sender, MouseEventArgs e);
        void MouseMove(TestletDrawArea sender, MouseEventArgs e);
        void MouseUp(TestletDrawArea sender, MouseEventArgs e);
    }
}
