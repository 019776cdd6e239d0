/*
 * Window that only shows a fixed loading label, laid out by its designer part.
 */
using System.Windows.Forms;

namespace FENVIVIA.MainApp.src.BlankCardUploder.UI
{
    public partial class WaitForm : Form
    {
        public WaitForm()
        {
            InitializeComponent();
        }
    }
}
