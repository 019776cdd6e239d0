
/*
 * Stores one rectangular region as an integer position and size; the constructor sets all four
 * values at once.
 */
namespace FENVIVIA.CardRecognizer.UI.Abnormal.Model
{
    public class CustomAffineRect
    {
        //虚拟分辨率下相对于图片头的坐标
        public int X { get; set; }
        //虚拟分辨率下相对于图片头的坐标
        public int Y { get; set; }
        //虚拟分辨率下区域宽度
        public int Width { get; set; }
        //虚拟分辨率下区域高度
        public int Height { get; set; }


        public CustomAffineRect(int X, int Y, int Width, int Height)
        {
            // The parameter names match the property names, so the this. prefix sends each value
            // to the property rather than back to the parameter.
            this.X = X;
            this.Y = Y;
            this.Width = Width;
            this.Height = Height;

        }



    }
}
