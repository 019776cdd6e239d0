/*
 * Modal dialog that lists scanner names and stores the user's pick in SelectedScanner. TwainHelper
 * fills ScannerList before showing it and reads SelectedScanner and DialogResult afterwards,
 * reusing one form so the last choice persists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FENVIVIA.Common.Properties;

namespace FENVIVIA.Common.Twain
{
    public class TwainSourceSelectionForm : Form
    {
        public String SelectedScanner { get; set; }

        /// <summary>
        /// Setter only: binds the list and preselects SelectedScanner when the new list contains
        /// it, otherwise clears the selection; a failed preselect also clears it.
        /// </summary>
        public List<String> ScannerList
        {
            set
            {
                this.lb_scanner.DataSource = value;

                if (SelectedScanner != null && value.Contains(SelectedScanner))
                {
                    try
                    {
                        lb_scanner.SelectedItem = SelectedScanner;
                    }
                    catch (Exception)
                    {
                        lb_scanner.SelectedIndex = -1;
                    }
                }
                else
                {
                    lb_scanner.SelectedIndex = -1;
                }
            }
        }

        public TwainSourceSelectionForm()
        {
            InitializeComponent();

            // Starts bound to an empty list, which also clears the selection.
            this.ScannerList = new List<string>();
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            // With nothing highlighted SelectedItem is null, so OK stores null and TwainHelper
            // treats it as no choice.
            SelectedScanner = lb_scanner.SelectedItem as string;
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btn_cancel_Click(object sender, EventArgs e)
        {
            // The button's designer DialogResult of Cancel is what the caller sees.
            this.Close();
        }

        private void lb_scanner_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only a double click on an item picks it; empty space gives NoMatches and does
            // nothing.
            int index = this.lb_scanner.IndexFromPoint(e.Location);
            if (index != System.Windows.Forms.ListBox.NoMatches)
            {
                SelectedScanner = lb_scanner.Items[index].ToString();
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        IContainer components = null;
        private ListBox lb_scanner;
        private Button btn_ok;
        private Button btn_cancel;
        private Label label1;
        private PictureBox pictureBox1;

        /// <summary>
        /// Enter and Esc map to the select and cancel buttons through AcceptButton and
        /// CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.lb_scanner = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lb_scanner
            // 
            this.lb_scanner.Font = new System.Drawing.Font("宋体", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lb_scanner.FormattingEnabled = true;
            this.lb_scanner.ItemHeight = 19;
            this.lb_scanner.Location = new System.Drawing.Point(20, 50);
            this.lb_scanner.Name = "lb_scanner";
            this.lb_scanner.Size = new System.Drawing.Size(350, 175);
            this.lb_scanner.TabIndex = 0;
            this.lb_scanner.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lb_scanner_MouseDoubleClick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(16, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(142, 19);
            this.label1.TabIndex = 1;
            this.label1.Text = "可用扫描仪一览";
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(391, 158);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 2;
            this.btn_ok.Text = "选  择";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(391, 202);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 3;
            this.btn_cancel.Text = "取  消";
            this.btn_cancel.UseVisualStyleBackColor = true;
            this.btn_cancel.Click += new System.EventHandler(this.btn_cancel_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::FENVIVIA.Common.Properties.Resources.Scanner1;
            this.pictureBox1.Location = new System.Drawing.Point(391, 50);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(75, 90);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // TwainSourceSelectionForm
            // 
            this.AcceptButton = this.btn_ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_cancel;
            this.ClientSize = new System.Drawing.Size(484, 242);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lb_scanner);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TwainSourceSelectionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "扫描仪选择";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
