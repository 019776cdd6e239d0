/*
 * A Panel subclass with an empty constructor, adding no behavior of its own.
 */
using System.Windows.Forms;

namespace FENVIVIA.MainApp.Testlet.UI
{
    class TestletWorkSpacePanel : System.Windows.Forms.Panel
    {
        public TestletWorkSpacePanel()
        {

        }
    }
}
