using System.Windows.Forms;
using OpenCvSharp;
using FENVIVIA.CardRecognizer.Model.Service.QuestionZip.Model;
using Testlet;
using FENVIVIA.CardRecognizer.Service;
using FENVIVIA.MainApp.Common.Helper;

namespace FENVIVIA.MainApp.Testlet.UI
{
    /// <summary>
    /// Same shape as the other IDrawTool interfaces, but typed to TestletDrawArea; it lives in a
    /// separate namespace.
    /// </summary>
    interface IDrawTool
    {
        void MouseDown(TestletDrawArea sender, MouseEventArgs e);
        void MouseMove(TestletDrawArea sender, MouseEventArgs e);
        void MouseUp(TestletDrawArea sender, MouseEventArgs e);
    }
}
