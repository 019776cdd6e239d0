/*
 * Groups the affine rectangles that belong to one page number; it is a plain data holder with no
 * behaviour.
 */
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.UI.Abnormal.Model
{
    public class CustomAffineItem
    {
        //页码
        public int PageNo { get;  set; }
        //仿射位置区域列表
        public List<CustomAffineRect> AffineRect { get;  set; }

       
    }
}
