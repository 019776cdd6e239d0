/*
 * Subclasses build a dialog by calling AddRow, AddCombo or AddNumber in display order, then
 * AddButtons last. rowTop is the shared layout cursor: each row moves it down 32 px. AddButtons
 * uses rowTop to place the buttons and size the window, so rows added afterwards would sit below
 * the visible area. Range checks the slice of the question list the user picked before it is used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace FENVIVIA.MainApp.TemplateBuilder.UI
{
    /// <summary>
    /// Shared layout of the modal pickers of the template builder: labelled rows, then 确定/取消.
    /// IsOk is true only after 确定.
    /// </summary>
    public class PaperMatcherFormBase : Form
    {
        public bool IsOk { get; set; }

        /// <summary>
        /// Top of the next row; only AddRow advances it.
        /// </summary>
        private int rowTop = 15;

        public PaperMatcherFormBase(string title)
        {
            this.Text = title;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Font = new Font("微软雅黑", 9F);
        }

        protected T AddRow<T>(string label, string name, T control) where T : Control
        {
            // The label is placed 3 px lower so its text lines up with the control's text.
            this.Controls.Add(new Label() { Text = label, Location = new Point(15, rowTop + 3), Size = new Size(110, 22) });
            control.Name = name;
            control.Location = new Point(130, rowTop);
            control.Width = 220;
            this.Controls.Add(control);
            rowTop += 32;
            return control;
        }

        protected ComboBox AddCombo(string label, string name, IEnumerable<string> items)
        {
            ComboBox cmb = AddRow(label, name, new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList });
            // The first item is preselected, so SelectedIndex is 0 rather than -1 unless the list
            // is empty.
            cmb.Items.AddRange(items.ToArray<object>());
            if (cmb.Items.Count > 0)
            {
                cmb.SelectedIndex = 0;
            }
            return cmb;
        }

        protected NumericUpDown AddNumber(string label, string name, int value, int min = 1)
        {
            // Only the lower bound is clamped, so value must not exceed the 999 maximum.
            return AddRow(label, name, new NumericUpDown() { Minimum = min, Maximum = 999, Value = Math.Max(min, value) });
        }

        /// <summary>
        /// Adds the buttons; onOk returns an error message to refuse, or null to close with IsOk.
        /// </summary>
        protected void AddButtons(Func<string> onOk)
        {
            Button btnOk = new Button() { Name = "btnOk", Text = "确定", Location = new Point(130, rowTop + 5), Size = new Size(90, 30) };
            Button btnCancel = new Button() { Name = "btnCancel", Text = "取消", Location = new Point(260, rowTop + 5), Size = new Size(90, 30) };
            btnOk.Click += (s, e) =>
            {
                // onOk both validates and stores the results; the dialog stays open on any
                // message.
                string error = onOk();
                if (error != null)
                {
                    MessageBox.Show(error);
                    return;
                }
                IsOk = true;
                this.Close();
            };
            btnCancel.Click += (s, e) => { IsOk = false; this.Close(); };
            this.Controls.Add(btnOk);
            this.Controls.Add(btnCancel);
            this.AcceptButton = btnOk;
            this.CancelButton = btnCancel;
            // Example: four rows leave rowTop at 15 + 4 × 32 = 143, so the buttons sit at y 148
            // and the client height is 193.
            this.ClientSize = new Size(375, rowTop + 50);
        }

        /// <summary>
        /// count entries of dic starting at index from; null when the paper has fewer.
        /// </summary>
        protected static List<KeyValuePair<string, string>> Range(List<KeyValuePair<string, string>> dic, int from, int count)
        {
            // Example: with 10 entries, from 8 and count 3 gives 11 > 10, so null; a combo with
            // nothing selected passes -1, also null.
            if (from < 0 || from + count > dic.Count)
            {
                return null;
            }
            return dic.GetRange(from, count);
        }
    }
}
