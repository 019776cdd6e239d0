/*
 * Holds no data yet; it has only a public parameterless constructor.
 */
using System.Windows.Forms;

namespace FENVIVIA.Common.Model.Rec
{
    public class RecResultModel
    {
        public RecResultModel()
        {
        }
    }
}
