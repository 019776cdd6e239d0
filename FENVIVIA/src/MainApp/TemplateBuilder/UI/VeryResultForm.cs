/*
 * A fixed dialog shows a heading and six caption/value rows, one for each verified part of a
 * template. Public setters change a row's text, mark it red and bold, or reset every row, and they
 * swap the heading between the in-progress and done messages. Every change goes through OnUi,
 * which posts it to the window's thread when called from another thread after the handle exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.MainApp.UI
{
    /// <summary>
    /// 模板校验结果: one row per verified part. The setters may be called from the controller's
    /// timer thread, so they pass to the window's thread once it has a handle.
    /// </summary>
    public class VeryResultForm : Form
    {
        /// <summary>
        /// The heading is set only through displayText and showText.
        /// </summary>
        private Label lblTitle;
        /// <summary>
        /// Value labels, created in the constructor in this order and filled through the
        /// set*Content methods.
        /// </summary>
        private Label lblPageNo, lblObjective, lblElective, lblAbsent, lblABPaper, lblSubjectiveScore;

        public VeryResultForm()
        {
            this.Text = "模板校验";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Font = new Font("微软雅黑", 10.5F);
            // Six rows start at 50 and step 32, so top ends at 242; the close button at 247 with
            // height 30 reaches 277, inside the height of 290.
            this.ClientSize = new Size(460, 290);
            lblTitle = new Label() { Name = "lblTitle", Location = new Point(20, 15), Size = new Size(420, 25) };
            this.Controls.Add(lblTitle);
            int top = 50;
            lblPageNo = AddRow("页号识别点:", "lblPageNo", ref top);
            lblObjective = AddRow("客观题:", "lblObjective", ref top);
            lblElective = AddRow("选考题:", "lblElective", ref top);
            lblAbsent = AddRow("缺考标识:", "lblAbsent", ref top);
            lblABPaper = AddRow("AB卷标识:", "lblABPaper", ref top);
            lblSubjectiveScore = AddRow("主观题分数:", "lblSubjectiveScore", ref top);
            Button btnClose = new Button() { Text = "关闭", Location = new Point(185, top + 5), Size = new Size(90, 30) };
            btnClose.Click += (s, e) => this.Close();
            this.Controls.Add(btnClose);
        }

        /// <summary>
        /// Adds a caption at x 20 (110 wide) and a value label at x 130 (310 wide), then moves top
        /// down 32 for the next row; the value label is returned.
        /// </summary>
        private Label AddRow(string caption, string name, ref int top)
        {
            this.Controls.Add(new Label() { Text = caption, Location = new Point(20, top), Size = new Size(110, 25) });
            Label value = new Label() { Name = name, Location = new Point(130, top), Size = new Size(310, 25) };
            this.Controls.Add(value);
            top += 32;
            return value;
        }

        /// <summary>
        /// BeginInvoke queues the action and returns without waiting. Before the handle exists, or
        /// on the UI thread itself, the action runs at once on the caller's thread.
        /// </summary>
        private void OnUi(Action action)
        {
            if (this.IsHandleCreated && this.InvokeRequired)
                this.BeginInvoke(action);
            else
                action();
        }

        /// <summary>
        /// The label is captured in the closure, so the text is applied when the queued action
        /// runs.
        /// </summary>
        private void SetContent(Label label, string text) { OnUi(() => label.Text = text); }

        private void SetErrorFont(Label label)
        {
            // A new bold font is built from the form font on each call.
            OnUi(() => { label.ForeColor = Color.Red; label.Font = new Font(this.Font, FontStyle.Bold); });
        }

        /// <summary>
        /// Each public setter names one row; the content and error-font pairs point at the same
        /// label.
        /// </summary>
        public void setPageNoContent(string text) { SetContent(lblPageNo, text); }
        public void setObjectiveContent(string text) { SetContent(lblObjective, text); }
        public void setElectiveContent(string text) { SetContent(lblElective, text); }
        public void setAbsentContent(string text) { SetContent(lblAbsent, text); }
        public void setABPaperContent(string text) { SetContent(lblABPaper, text); }
        public void setSubjectiveScoreContent(string text) { SetContent(lblSubjectiveScore, text); }

        public void setPageNoErrorFont() { SetErrorFont(lblPageNo); }
        public void setObjectiveErrorFont() { SetErrorFont(lblObjective); }
        public void setElectiveErrorFont() { SetErrorFont(lblElective); }
        public void setAbsentErrorFont() { SetErrorFont(lblAbsent); }
        public void setABPaperErrorFont() { SetErrorFont(lblABPaper); }
        public void setSubjectiveScoreErrorFont() { SetErrorFont(lblSubjectiveScore); }

        /// <summary>
        /// Every row back to the normal colour and font, before a new verification.
        /// </summary>
        public void initFontColor()
        {
            // All six rows are reset in one queued action, so no row is left half reset while
            // others are updated.
            OnUi(() =>
            {
                foreach (Label label in new[] { lblPageNo, lblObjective, lblElective, lblAbsent, lblABPaper, lblSubjectiveScore })
                {
                    label.ForeColor = Color.Black;
                    label.Font = this.Font;
                }
            });
        }

        /// <summary>
        /// Heading while the server is still verifying.
        /// </summary>
        public void displayText() { OnUi(() => lblTitle.Text = "模板已保存，正在校验..."); }

        /// <summary>
        /// Heading once the results are in.
        /// </summary>
        public void showText() { OnUi(() => lblTitle.Text = "模板校验结果:"); }
    }
}
