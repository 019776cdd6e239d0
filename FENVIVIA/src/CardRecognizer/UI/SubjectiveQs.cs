/*
 * Builds a scoring panel for subjective questions: each question gets a clickable label, then a
 * wrapping row of score buttons. The button layout is fixed-width with a running y offset.
 * Selection lives in the SelectButtonModel objects. A score click marks only the chosen model in
 * that question's list, then recolours that question's buttons from the models. A label click asks
 * the owning form to centre that question's area by its QsNo.
 */
using FENVIVIA.Common.Model.DataModel;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 主观题打分：每道题一行分数按钮，每行选一个分数
    /// </summary>
    public class SubjectiveQs : UserControl
    {
        public SubjectiveQsModel subjectiveQsModel;
        private AbnormalProcessForm form;

        public SubjectiveQs(SubjectiveQsModel subjectiveQsModel, AbnormalProcessForm form)
        {
            this.subjectiveQsModel = subjectiveQsModel;
            this.form = form;
            // y is the running top: a label takes 25 px, each wrapped button row 32 px, and each
            // question ends with a 36 px gap.
            int y = 5;
            foreach (SubjectiveQsItemModel item in subjectiveQsModel.SubjectiveQsItemList)
            {
                Label lbl = new Label();
                lbl.AutoSize = false;
                lbl.Size = new Size(300, 22);
                lbl.Location = new Point(5, y);
                lbl.Text = item.QsName + "（" + item.QsScore + "分）";
                lbl.Cursor = Cursors.Hand;
                // The item is kept on the label so lblQs_Click can read its QsNo.
                lbl.Tag = item;
                lbl.Click += new EventHandler(lblQs_Click);
                this.Controls.Add(lbl);
                y += 25;
                int x = 5;
                foreach (SelectButtonModel btnModel in item.SelectButtonModelList)
                {
                    Button btn = new Button();
                    btn.Size = new Size(40, 28);
                    btn.Text = btnModel.text;
                    // btnScore_Click depends on this two-element object[] shape; labels carry a
                    // plain item Tag, so the recolour loop skips them.
                    btn.Tag = new object[] { item, btnModel };
                    btn.BackColor = btnModel.selected ? Color.MediumSeaGreen : Color.White;
                    btn.Click += new EventHandler(btnScore_Click);
                    // Wrap example: buttons start at x = 5, 49, 93, 137, 181 and 225; a seventh
                    // would start at 269, and 269 + 40 = 309 > 300, so it goes to x = 5 one row
                    // lower.
                    if (x + 40 > 300)
                    {
                        x = 5;
                        y += 32;
                    }
                    btn.Location = new Point(x, y);
                    this.Controls.Add(btn);
                    x += 44;
                }
                y += 36;
            }
            // The panel is as tall as the final y, so it grows with the number of questions and
            // wrapped rows.
            this.Size = new Size(310, y);
        }

        private void btnScore_Click(object sender, EventArgs e)
        {
            object[] tag = (object[])((Button)sender).Tag;
            SubjectiveQsItemModel item = (SubjectiveQsItemModel)tag[0];
            SelectButtonModel chosen = (SelectButtonModel)tag[1];
            foreach (SelectButtonModel btnModel in item.SelectButtonModelList)
            {
                // The check is by reference, so exactly the clicked model ends selected; clicking
                // an already selected button leaves it selected.
                btnModel.selected = btnModel == chosen;
            }
            foreach (Control c in this.Controls)
            {
                // The as-cast is null for labels, and t[0] == item filters out the buttons of
                // other questions.
                object[] t = c.Tag as object[];
                if (t != null && t[0] == item)
                {
                    c.BackColor = ((SelectButtonModel)t[1]).selected ? Color.MediumSeaGreen : Color.White;
                }
            }
        }

        private void lblQs_Click(object sender, EventArgs e)
        {
            // Only labels wire this handler, so the sender and its Tag always have these types.
            form.MoveAbnormalAreaToCenter(((SubjectiveQsItemModel)((Label)sender).Tag).QsNo);
        }
    }
}
