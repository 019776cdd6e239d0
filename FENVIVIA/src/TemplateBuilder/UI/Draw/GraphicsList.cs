/*
 * Keeps the drawable rectangles in one list with the topmost at index 0: Add inserts at the front
 * and Draw paints from the back, so the front ends up on top. HitTest does click selection,
 * clearing every selection before choosing at most one hit. Like Add, it mirrors its selection
 * flag into GlobalParams.HasSelected.
 */
namespace FENVIVIA.TemplateBuilder.UI.Draw
{
    using FENVIVIA.CardRecognizer.Model.ClientRecognize;
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    public class GraphicsList
    {
        public List<DrawObject> List { get; set; }
        /// <summary>
        /// Set true by Add and by a successful HitTest, and false at the start of every HitTest;
        /// UnselectAll and Clear leave it unchanged.
        /// </summary>
        public bool HasSelected { get; set; }

        public GraphicsList()
        {
            List = new List<DrawObject>();
        }

        /// <summary>
        /// 向List添加元素,新创建的元素在最上层,所以将其插入到List的头部
        /// </summary>
        /// <param name="obj"></param>
        public void Add(DrawObject obj)
        {
            List.Insert(0, obj);
            this.HasSelected = true;
            GlobalParams.HasSelected = true;
        }

        /// <summary>
        /// 只有DrawingObject允许处于第一个元素的位置
        /// </summary>
        public DrawingObject RemoveDrawingObject()
        {
            // Removes the head only when it is a DrawingObject; otherwise the list is left alone
            // and null is returned.
            if (List.Count == 0)
            {
                return null;
            }

            var obj = List[0];
            if (obj is DrawingObject)
            {
                List.RemoveAt(0);
                return obj as DrawingObject;
            }

            return null;
        }

        public int Count
        {
            get
            {
                return List.Count;
            }
        }

        /// <summary>
        /// Out-of-range indexes return null rather than throwing.
        /// </summary>
        public DrawObject this[int index]
        {
            get
            {
                if (index < 0)
                {
                    return null;
                }

                if (index >= List.Count)
                {
                    return null;
                }

                return List[index];
            }
        }

        /// <summary>
        /// 所有的对象都需要绘制
        /// </summary>
        /// <param name="g"></param>
        public void Draw(Graphics g, Size imageSize, Size clientSize)
        {
            int count = List.Count;
            // Back to front, so index 0, the newest object, is painted last and over the others.
            for (int i = count - 1; i >= 0; i--)
            {
                var obj = List[i];
                obj.Draw(g, imageSize, clientSize);
            }

        }

        public bool Clear()
        {
            // True only when there was something to remove.
            var res = List.Count > 0;
            List.Clear();
            return res;
        }

        public void UnselectAll()
        {
            foreach (var item in List)
            {
                item.UnSelect();
            }
        }

        /// <summary>
        /// Returns the selected object, null when no selection changed, or a fresh empty DrawObject
        /// when selections were only cleared, which callers can use as a repaint signal. Hits are
        /// collected in list order, topmost first, against each object's client rectangle from its
        /// last Draw.
        /// </summary>
        public DrawObject HitTest(int x, int y)
        {
            var newObj = new DrawObject();

            bool hasUnselect = false;
            foreach (var item in List)
            {
                // The call comes before the OR so every object is unselected, not only those up to
                // the first change.
                hasUnselect = item.UnSelect() || hasUnselect;
            }
            this.HasSelected = false;
            GlobalParams.HasSelected = false;

            var point = new PointF(x, y);

            // 命中的所有对象
            var hitList = new List<DrawObject>();

            foreach (var item in List)
            {
                if (item.HitTest(point))
                {
                    hitList.Add(item);
                }
            }

            if (hitList.Count == 0)
            {
                if (!hasUnselect)
                {
                    return null;
                }
                return newObj;
            }

            if (hitList.Count == 1)
            {
                hitList[0].Select();
                this.HasSelected = true;
                GlobalParams.HasSelected = true;

                return hitList[0];
            }

            // 命中多于两个
            if (hitList.Count > 2)
            {
                if (!hasUnselect)
                {
                    return null;
                }
                return newObj;
            }

            // 命中了两个,这两都必然是一大一小,且小为大的子集,因此需排除掉大的
            var firstObj = hitList[0];
            var secondObj = hitList[1];

            var firstRect = firstObj.Area;

            // Containment is checked on the image-space Area; with exactly two hits the inner one
            // wins, and if neither contains the other nothing is selected.
            if (firstRect.Contains(secondObj.Area))
            {
                secondObj.Select();
                this.HasSelected = true;
                GlobalParams.HasSelected = true;

                return secondObj;
            }
            else if (secondObj.Area.Contains(firstObj.Area))
            {
                firstObj.Select();
                this.HasSelected = true;
                GlobalParams.HasSelected = true;

                return firstObj;
            }

            if (!hasUnselect)
            {
                return null;
            }
            return newObj;
        }

        public List<DrawObject> GetSelected()
        {
            // Returns a new list of the selected objects; changing it does not change this list.
            return List.FindAll(o => o.Selected);
        }

        public void OnCanvasResize()
        {
            List.ForEach(item => { item.OnCanvasResize(); });
        }
    }
}
