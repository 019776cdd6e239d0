/*
 * A dashed rubber-band rectangle kept directly in client pixels: it draws m_area as it is, with no
 * scaling, title, fill or handles, and resizes from the client point it is given.
 */
namespace FENVIVIA.TemplateBuilder.UI.Draw
{
    using static FENVIVIA.TemplateBuilder.Constent;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    public class DrawingObject : DrawObject
    {
        public DrawingObject(int x, int y, int width, int height)
        {
            ConstructerType = ConstructerType.NotDefault;
            ResetArea(x, y, width, height);
            // canvasArea is fixed to the starting rectangle and dirty is cleared, so the base Draw
            // conversion does not apply; MoveHandleTo later reads these fixed edges.
            canvasArea = this.Area;
            dirty = false;
            DefaultStroke();
            StrokeStyle = DashStyle.Dash;
        }

        public override void Draw(Graphics g, Size imageSize, Size clientSize)
        {
            var pen = new Pen(Stroke, StrokeWidth);
            pen.DashStyle = StrokeStyle;

            var rectToDraw = GetNormalizedArea();
            g.DrawRectangle(pen, rectToDraw.X, rectToDraw.Y, rectToDraw.Width, rectToDraw.Height);
        }

        /// <summary>
        /// Ignores canvasSize and takes the point as client pixels; the edges that are not moved
        /// come from the rectangle set at construction. Example: from a start of (20,20,0,0),
        /// dragging handle 5 to (80,60) gives area (20,20,60,40).
        /// </summary>
        public override void MoveHandleTo(Size canvasSize, Point point, int handleNumber)
        {
            var left = canvasArea.X;
            var top = canvasArea.Y;
            var right = canvasArea.Right;
            var bottom = canvasArea.Bottom;

            switch (handleNumber)
            {
                case 1:
                    left = point.X;
                    top = point.Y;
                    break;
                case 2:
                    top = point.Y;
                    break;
                case 3:
                    right = point.X;
                    top = point.Y;
                    break;
                case 4:
                    right = point.X;
                    break;
                case 5:
                    right = point.X;
                    bottom = point.Y;
                    break;
                case 6:
                    bottom = point.Y;
                    break;
                case 7:
                    left = point.X;
                    bottom = point.Y;
                    break;
                case 8:
                    left = point.X;
                    break;
            }

            ResetArea(left, top, right - left, bottom - top);
        }
    }
}
