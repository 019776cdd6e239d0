/*
 * Pairs a drawing object with the question id it is bound to, so page collections can find or
 * remove drawings by id.
 */
using System;

namespace FENVIVIA.CardRecognizer.UI.Abnormal.Model
{
    public class DrawObjectModel
    {
        //绘图对象绑定的题目id
        public String QsId { get; set; }

        public FENVIVIA.TemplateBuilder.UI.Draw.DrawObject DrawObject { get; set; }

        /// <summary>
        /// This constructor leaves both QsId and DrawObject null.
        /// </summary>
        public DrawObjectModel()
        {
        }

        public DrawObjectModel(String qsId, FENVIVIA.TemplateBuilder.UI.Draw.DrawObject drawObject)
        {
            this.QsId = qsId;
            this.DrawObject = drawObject;
        }


    }
}
