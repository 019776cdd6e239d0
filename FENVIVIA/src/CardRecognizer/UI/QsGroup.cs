/*
 * One optional-question group: a title showing how many questions to pick and a toggle button per
 * question, wrapped in rows. Toggling writes Selected back into the item model, and clicking the
 * title asks the form to move that group's area into view. CheckResult reports whether the
 * selected count matches NeedSelectCount.
 */
using FENVIVIA.Common.Model.DataModel;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 一个选考题组：标题和可勾选的题目按钮
    /// </summary>
    public class QsGroup : UserControl
    {
        public QsGroupModel qsGroupModel;
        private AbnormalProcessForm form;

        public QsGroup(QsGroupModel qsGroupModel, AbnormalProcessForm form)
        {
            this.qsGroupModel = qsGroupModel;
            this.form = form;
            Label lblTitle = new Label();
            lblTitle.AutoSize = false;
            lblTitle.Size = new Size(300, 22);
            lblTitle.Location = new Point(5, 5);
            lblTitle.Text = qsGroupModel.Title + "（选" + qsGroupModel.NeedSelectCount + "题）";
            lblTitle.Cursor = Cursors.Hand;
            lblTitle.Click += new EventHandler(lblTitle_Click);
            this.Controls.Add(lblTitle);
            int x = 5;
            int y = 30;
            foreach (QsGroupItemModel item in qsGroupModel.QsGroupItemList)
            {
                CheckBox cb = new CheckBox();
                cb.Appearance = Appearance.Button;
                cb.TextAlign = ContentAlignment.MiddleCenter;
                cb.Size = new Size(60, 28);
                cb.Text = item.QsName;
                cb.Tag = item;
                // Checked is set before the handler is attached, so the initial state is not
                // written back.
                cb.Checked = item.Selected;
                cb.BackColor = item.Selected ? Color.MediumSeaGreen : Color.White;
                cb.CheckedChanged += new EventHandler(cbItem_CheckedChanged);
                // Buttons step 64 px from x = 5, so x runs 5, 69, 133, 197; a fifth would end at
                // 261 + 60 = 321 > 300, so it wraps to a new row 32 px lower, giving four buttons
                // per row.
                if (x + 60 > 300)
                {
                    x = 5;
                    y += 32;
                }
                cb.Location = new Point(x, y);
                this.Controls.Add(cb);
                x += 64;
            }
            this.Size = new Size(310, y + 40);
        }

        private void cbItem_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            ((QsGroupItemModel)cb.Tag).Selected = cb.Checked;
            cb.BackColor = cb.Checked ? Color.MediumSeaGreen : Color.White;
        }

        private void lblTitle_Click(object sender, EventArgs e)
        {
            form.MoveAbnormalAreaToCenter(qsGroupModel.GroupId);
        }

        /// <summary>
        /// 选中的题数等于需要选择的题数时才正确
        /// </summary>
        public bool CheckResult()
        {
            // Only an exact match passes: with NeedSelectCount 2, picking one or three fails.
            return qsGroupModel.QsGroupItemList.FindAll(item => item.Selected).Count == qsGroupModel.NeedSelectCount;
        }
    }
}
