/*
 * Holds one page number and the list of drawings cut from that page. Init must run before
 * AddDrawObject, because the list starts as null.
 */
using System;
using System.Collections.Generic;

namespace FENVIVIA.CardRecognizer.UI.Abnormal.Model
{
    public class SingleCutModel
    {
        //页码
        public int PageNo { get; set; }
        //绘图对象集合
        public List<DrawObjectModel> DrawObjectModelList { get; set; }

        public void Init(int pageNo)
        {
            this.PageNo = pageNo;
            // Calling Init again replaces the list, which discards any drawings added earlier.
            this.DrawObjectModelList = new List<DrawObjectModel>();
        }

        public void AddDrawObject(String qsId, FENVIVIA.TemplateBuilder.UI.Draw.DrawObject drawObject)
        {
            DrawObjectModelList.Add(new DrawObjectModel(qsId, drawObject));
        }




    }
}
