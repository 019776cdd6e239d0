/*
 * Keeps the canvas shapes in a list whose front, index 0, holds the newest: Add inserts there and
 * Draw paints from the back, so the newest shape ends up on top. HitTest first deselects every
 * shape, then selects the one under the point, choosing the inner one when exactly two nested
 * shapes are hit. HasSelected records whether the last Add or HitTest left something selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
namespace FENVIVIA.MainApp.Testlet.UI
{
    public class GraphicsList
    {
        public List<DrawObject> List { get; set; }

        public bool HasSelected { get; set; }

        public GraphicsList()
        {
            List = new List<DrawObject>();
        }

        public void Add(DrawObject obj) {
            this.List.Insert(0, obj);
            this.HasSelected = true;
        }

        public void RemoveObjById(string id) {
            // Removes only the first shape with that Id; returning right after Remove keeps the
            // foreach from advancing over the changed list, which List's enumerator would reject
            // with an exception.
            foreach (var item in List)
            {
                if (String.Equals(item.Id, id)) {
                    this.List.Remove(item);
                    return;
                }
            }
        }

        /// <summary>
        /// Looks only at the front shape: it is removed and returned when it is a DrawingObject,
        /// and null comes back for an empty list or any other type.
        /// </summary>
        public DrawingObject RemoveDrawingObject() {
            if (List.Count == 0) { return null; }
            var item = this.List[0];
            if (item is DrawingObject)
            {
                this.List.RemoveAt(0);
                return item as DrawingObject;
            }
            return null;
        }

        /// <summary>
        /// 获取集合中图形元素的数量
        /// </summary>
        public int Count
        {
            get { return List.Count; }
        }

        public DrawObject this[int index]
        {
            get
            {
                // Out-of-range indexes give null instead of throwing.
                if (index < 0 || index >= List.Count) return null;
                return List[index];
            }
        }

        //列表里图形元素重绘
        public void Draw(Graphics g)
        {
            int len = List.Count;
            for (int i = len - 1; i >= 0; i--)
            {
                DrawObject obj = List[i];
                obj.Draw(g);
            }
        }
        //删除链表中所有图像对象
        public bool Clear()
        {
            // Reports whether anything was removed.
            bool result = this.List.Count > 0;
            List.Clear();
            return result;
        }

        public void UnselectAll()
        {
            foreach (var item in this.List)
            {
                item.UnSelect();
            }
        }
        public DrawObject HitTest(int x, int y)
        {
            // Blank shape returned when the click selects nothing but some selection was cleared,
            // so a non-null result also covers that case.
            DrawObject full = new DrawObject();
            bool fullSelected = false;
            foreach (var item in this.List)
            {
                // Calling UnSelect before the || makes it run for every item even once
                // fullSelected is already true.
                fullSelected = item.UnSelect() || fullSelected;
            }
            this.HasSelected = false;
            PointF point = new PointF(x, y);
            List<DrawObject> temList = new List<DrawObject>();
            foreach (var item in List)
            {
                if (item.HitTest(point))
                {
                    temList.Add(item);
                }
            }

            if (temList.Count == 0)
            {
                return fullSelected ? full : null;
            }
            else if (temList.Count == 1)
            {
                temList[0].Select();
                this.HasSelected = true;
                return temList[0];
            }
            else if (temList.Count > 2)
            {
                // Three or more hits select nothing; exactly two fall through to the nesting check
                // below.
                return fullSelected ? full : null;
            }

            var f1 = temList[0];
            var f2 = temList[1];
            // Of two hits, the contained one wins: outer (0,0,200,200) and inner (50,50,20,20)
            // clicked at (60,60) select the inner, while two shapes that only overlap select
            // neither.
            if (f1.Area.Contains(f2.Area))
            {
                f2.Select();
                this.HasSelected = true;
                return f2;
            }
            else if (f2.Area.Contains(f1.Area))
            {
                f1.Select();
                this.HasSelected = true;
                return f1;
            }
            return fullSelected ? full : null;
        }

        public List<DrawObject> GetSelected() {
            // Returns the selected shapes in list order, newest first.
            return this.List.FindAll((o) => { return o.Selected; });
        }
    }
}
