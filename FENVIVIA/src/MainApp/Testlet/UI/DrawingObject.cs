/*
 * A drawing object with the default stroke and a dashed line, used for a rectangle still being
 * drawn.
 */
using System.Drawing.Drawing2D;

namespace FENVIVIA.MainApp.Testlet.UI
{
    /// <summary>
    /// 正在绘制中的虚线矩形，鼠标抬起后由控制器生成正式区域
    /// </summary>
    public class DrawingObject : DrawObject
    {
        public DrawingObject(int x, int y, int width, int height) : base(x, y, width, height)
        {
            DefaultStroke();
            StrokeStyle = DashStyle.Dash;
        }
    }
}
