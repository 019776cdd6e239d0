/*
 * Builds one row per abnormal objective question: a name label and a toggle button per option key.
 * Each button's Tag is its question and its Text is the option key, so the change handler writes
 * the new state straight back into that question's q_options and recolors the button. Nothing here
 * limits how many options of one question may be on.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 客观题异常的题目
    /// </summary>
    public class ObjectiveQsModel
    {
        public List<ObjQuestionItem> ObjQuestionItemList { get; set; }
    }

    /// <summary>
    /// 客观题修正：每道异常题一行选项按钮，勾选即改写该题的选项
    /// </summary>
    public class ObjectiveQs : UserControl
    {
        public ObjectiveQsModel objectiveQsModel;

        public ObjectiveQs(ObjectiveQsModel objectiveQsModel)
        {
            this.objectiveQsModel = objectiveQsModel;
            int y = 5;
            foreach (ObjQuestionItem item in objectiveQsModel.ObjQuestionItemList)
            {
                Label lbl = new Label();
                lbl.AutoSize = false;
                lbl.Size = new Size(60, 28);
                lbl.TextAlign = ContentAlignment.MiddleLeft;
                lbl.Location = new Point(5, y);
                lbl.Text = item.q_name;
                this.Controls.Add(lbl);
                int x = 65;
                foreach (string option in new List<string>(item.q_options.Keys))
                {
                    CheckBox cb = new CheckBox();
                    cb.Appearance = Appearance.Button;
                    cb.TextAlign = ContentAlignment.MiddleCenter;
                    cb.Size = new Size(32, 28);
                    cb.Location = new Point(x, y);
                    cb.Text = option;
                    cb.Tag = item;
                    // Checked is set before the handler is attached, so building the rows writes
                    // nothing back.
                    cb.Checked = Constant.OPTION_SELECTED.Equals(item.q_options[option]);
                    cb.BackColor = cb.Checked ? Color.MediumSeaGreen : Color.White;
                    cb.CheckedChanged += new EventHandler(cbOption_CheckedChanged);
                    this.Controls.Add(cb);
                    // Buttons step 35 px from x = 65, so within the 310-px width seven options
                    // fit, and an eighth would start at x = 310.
                    x += 35;
                }
                y += 32;
            }
            // Height grows 32 px per question: three questions give y = 5 + 3 × 32 = 101.
            this.Size = new Size(310, y);
        }

        private void cbOption_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            ((ObjQuestionItem)cb.Tag).q_options[cb.Text] = cb.Checked ? Constant.OPTION_SELECTED : Constant.OPTION_NON_SELECTED;
            cb.BackColor = cb.Checked ? Color.MediumSeaGreen : Color.White;
        }
    }
}
