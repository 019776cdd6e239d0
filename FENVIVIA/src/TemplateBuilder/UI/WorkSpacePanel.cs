/*
 * Shows one page of a multi-page template at a time. Each page has a picture box that holds the
 * page image and a transparent drawing canvas parented to that picture box. When the controller
 * reports that all pages are loaded, both lists are rebuilt in page order and each canvas is
 * filled with the draw objects of that page's templates. The panel then resizes itself and shows
 * page 0. On a page change it clears its child controls, re-adds the stored pair for that index
 * and hands the canvas to the controller, so the two lists must stay index-aligned.
 */
using FENVIVIA.TemplateBuilder.Controller;
using FENVIVIA.TemplateBuilder.UI.Draw;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using FENVIVIA.TemplateBuilder.Model;
namespace FENVIVIA.TemplateBuilder.UI
{
    class WorkSpacePanel : Panel
    {
        /// <summary>
        /// Shared controller instance: its events drive loading and page switching, and it receives
        /// the active canvas in SetInfoForSwich.
        /// </summary>
        private TmplBuilderController controller = TmplBuilderController.Instance;
        /// <summary>
        /// 存储当前页对应的画布
        /// </summary>
        public DrawArea DrawArea { get; private set; }

        /// <summary>
        /// 存储所有页的画布
        /// </summary>
        private List<DrawArea> _drawAreaList = new List<DrawArea>();

        /// <summary>
        /// 存储当前页的图片框
        /// </summary>
        private PictureBox picBox;

        /// <summary>
        /// 存储所有页的图片框
        /// </summary>
        private List<PictureBox> picBoxList = new List<PictureBox>();


        public WorkSpacePanel()
        {
            controller.PageIndexChanged += PageIndexChanged;
            controller.AllPageLoaded += (sender, PageList) =>
            {
                // A null list is ignored, so the previously loaded pages stay in place.
                if (PageList == null)
                    return;

                DrawArea = null;

                picBox = null;

                // New lists are built so that index i in both lists matches PageList[i].
                _drawAreaList = new List<DrawArea>();

                picBoxList = new List<PictureBox>();

                //加载每一页的图片、信息
                if (PageList.Count > 0)
                {
                    for (int i = 0, count = PageList.Count; i < count; i++)
                    {
                        // CreateNewInfo points picBox and DrawArea at a new pair and appends it to
                        // both lists, so the next lines fill page i.
                        CreateNewInfo();

                        this.picBox.Image = PageList[i].CardImage;

                        List<DrawObject> ObjectList = new List<DrawObject>();

                        foreach (BaseTmpl tmpl in PageList[i].TmplList)
                        {
                            var objL = tmpl.DrawObjects();
                            ObjectList.AddRange(objL);
                        }

                        // The canvas's object list is replaced by the objects of every template on
                        // this page, in template order.
                        DrawArea.GraphicsList.List = ObjectList;
                    }
                }

                this.Size = GetPreferredSize(this.Size);

                // Showing page 0 also clears the controls that CreateNewInfo added for every page.
                PageIndexChanged(null, 0);
            };
        }

        /// <summary>
        /// Keeps the page image's aspect ratio and clamps the width. For an image of 1000x1400:
        /// proposed width 1200 gives 1000x1400, 300 gives 500x700, and 800 gives 800x1120. A zero
        /// image width returns the proposal unchanged, which avoids dividing by zero.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size getSize = controller.CurrentPage.ImageSize;

            if (getSize.Width == 0)
                return proposedSize;

            int w;

            if (proposedSize.Width > getSize.Width)
            {
                w = getSize.Width;
            }
            else if (proposedSize.Width < 500)
            {
                w = 500;
            }
            else
            {
                w = proposedSize.Width;
            }

            // Integer math: multiplying before dividing keeps precision, and the result is
            // truncated.
            int h = getSize.Height * w / getSize.Width;

            Size retSize = new Size(w, h);

            return retSize;
        }

        private void PageIndexChanged(object sender, int index)
        {
            ClearCurrentInfo();

            SetInfoForSwich(index);
            
            Refresh();
        }

        /// <summary>
        /// Clear only detaches the controls; they stay referenced in the lists for later reuse.
        /// </summary>
        private void ClearCurrentInfo()
        {
            this.Controls.Clear();
        }
        /// <summary>
        /// 创建一个新的试卷，相应的画布、图片都会被创建
        /// </summary>
        private void CreateNewInfo()
        {
            picBox = new PictureBox();
            picBox.Dock = DockStyle.Fill;
            picBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.Controls.Add(picBox);

            DrawArea = new DrawArea();
            DrawArea.Dock = DockStyle.Fill;
            // Transparent canvas over the image: once parented to the picture box, the page image
            // shows through beneath the drawn objects.
            DrawArea.BackColor = Color.Transparent;
            this.Controls.Add(DrawArea);
            // Reparenting moves the canvas from the panel's controls into the picture box.
            DrawArea.Parent = this.picBox;

            //将当前画布添加到List中
            this._drawAreaList.Add(DrawArea);

            //将当前图片框添加到List中
            this.picBoxList.Add(picBox);
        }

        /// <summary>
        /// e[0] is the source index and e[1] the target, applied identically to both lists. With
        /// [A,B,C,D] and {0,2}, A is inserted at 3 and index 0 is removed, giving [B,C,A,D]. With
        /// {2,0}, C is inserted at 0 and index 3 is removed, giving [C,A,B,D].
        /// </summary>
        private void ExchangeListInfo(List<int> e)
        {
            if (e[0] < e[1])
            {
                this._drawAreaList.Insert(e[1] + 1, this._drawAreaList[e[0]]);
                this._drawAreaList.RemoveAt(e[0]);

                this.picBoxList.Insert(e[1] + 1, this.picBoxList[e[0]]);
                this.picBoxList.RemoveAt(e[0]);
            }
            else
            {
                this._drawAreaList.Insert(e[1], this._drawAreaList[e[0]]);
                this._drawAreaList.RemoveAt(e[0] + 1);

                this.picBoxList.Insert(e[1], this.picBoxList[e[0]]);
                this.picBoxList.RemoveAt(e[0] + 1);
            }
        }

        /// <summary>
        /// 在翻页的时候设置当前页需要的画布、图片等信息
        /// </summary>
        private void SetInfoForSwich(int index)
        {
            this.DrawArea = this._drawAreaList[index];
            // The canvas is resized before it is shown again.
            this.DrawArea.GraphicsList.OnCanvasResize();//添加该方法来解决画布大小问题
            this.Controls.Add(this.DrawArea);

            picBox = picBoxList[index];
            this.Controls.Add(picBox);
            // The canvas is reparented onto the picture box, as in CreateNewInfo, so it overlays
            // this page's image.
            this.DrawArea.Parent = picBox;

            // Clears any selection left from when this page was last shown.
            this.DrawArea.GraphicsList.UnselectAll();

            controller.DrawAreaView = this.DrawArea;
        }

    }
}
