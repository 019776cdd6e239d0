/*
 * Left navigation panel on the abnormality form, with a total label and one button per
 * AbnormalType from PageNoUnrecognized to SubjectiveScoreUnrecognized. RefreshCount relabels each
 * button from the chain's record count, disables empty ones and highlights the current type. A
 * click hands the button's type back to the form through RefreshAbnormalCount.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 左侧导航：每种异常一个按钮，显示该异常的卡数，点击切换到该异常
    /// </summary>
    public class NavPanel : Panel
    {
        private AbnormalProcessForm form;
        private Label lblTotal;

        public NavPanel(AbnormalProcessForm form)
        {
            this.form = form;
            this.BackColor = Color.FromArgb(45, 52, 64);
            lblTotal = new Label();
            lblTotal.ForeColor = Color.White;
            lblTotal.Location = new Point(5, 10);
            lblTotal.Size = new Size(150, 24);
            this.Controls.Add(lblTotal);
            // The loop walks the enum's integer values, so every value between the two bounds
            // becomes a button; the Tag carries the type for RefreshCount and for the click
            // handler.
            for (int i = (int)AbnormalType.PageNoUnrecognized; i <= (int)AbnormalType.SubjectiveScoreUnrecognized; i++)
            {
                AbnormalType type = (AbnormalType)i;
                Button btn = new Button();
                btn.Name = "btnNav" + type;
                btn.Tag = type;
                btn.FlatStyle = FlatStyle.Flat;
                btn.ForeColor = Color.White;
                btn.TextAlign = ContentAlignment.MiddleLeft;
                // Position comes from the enum value, not the loop count: a type with value 2 sits
                // at y = 120, 6 px below the 34-px button above it.
                btn.Location = new Point(5, 40 + i * 40);
                btn.Size = new Size(150, 34);
                btn.Click += new EventHandler(btnNav_Click);
                this.Controls.Add(btn);
            }
        }

        private static string Describe(AbnormalType type)
        {
            DescriptionAttribute[] attrs = (DescriptionAttribute[])typeof(AbnormalType).GetField(type.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Uses the enum field's Description attribute, or the plain name when it has none.
            return attrs.Length > 0 ? attrs[0].Description : type.ToString();
        }

        /// <summary>
        /// 刷新各异常的卡数，标出当前处理的异常
        /// </summary>
        public void RefreshCount(AbnormalChain abnormalChain)
        {
            lblTotal.Text = "异常卡总数：" + abnormalChain.abnormalCount;
            foreach (Control c in this.Controls)
            {
                // Only the nav buttons carry an AbnormalType Tag, so the total label is skipped.
                if (c.Tag is AbnormalType)
                {
                    AbnormalType type = (AbnormalType)c.Tag;
                    int count = abnormalChain.GetItemByType(type).abnormalRecords.Count;
                    c.Text = Describe(type) + "（" + count + "）";
                    c.Enabled = count > 0;
                    c.BackColor = type == abnormalChain.currentType ? Color.DarkOrange : Color.Transparent;
                }
            }
        }

        private void btnNav_Click(object sender, EventArgs e)
        {
            form.RefreshAbnormalCount((AbnormalType)((Button)sender).Tag, false);
        }
    }
}
