/*
 * Lets the user pick one student when a lookup returned several. The list fills a single-select
 * table in list order, and both OK and a double-click go through btnOk_Click to Choose. Choose
 * writes the pick straight into the parent form's selectedStudent and into chooseExamNo, then
 * closes with DialogResult.OK. Cancel or Escape closes with DialogResult.Cancel and leaves both
 * untouched.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 查询到多个考生时选择其中一个
    /// </summary>
    public class ExamNoSelectForm : Form
    {
        private AbnormalProcessForm father;
        private List<StudentInfo> list;
        private ListView lvStudents;
        //选中考生的考号，未选择时为null
        public string chooseExamNo;

        public ExamNoSelectForm(AbnormalProcessForm father, List<StudentInfo> list)
        {
            this.father = father;
            this.list = list;
            this.Text = "选择考生";
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(560, 300);
            lvStudents = new ListView();
            lvStudents.View = View.Details;
            lvStudents.FullRowSelect = true;
            lvStudents.MultiSelect = false;
            lvStudents.Location = new Point(10, 10);
            lvStudents.Size = new Size(540, 240);
            lvStudents.Columns.Add("姓名", 90);
            lvStudents.Columns.Add("考号", 90);
            lvStudents.Columns.Add("学号", 100);
            lvStudents.Columns.Add("学校", 110);
            lvStudents.Columns.Add("年级", 70);
            lvStudents.Columns.Add("班级", 70);
            foreach (StudentInfo stu in list)
            {
                // Items are added in list order and the view is not sorted, so a row index is also
                // an index into list; the 考号 column shows studentId.
                lvStudents.Items.Add(new ListViewItem(new string[] { stu.name, stu.studentId.ToString(), stu.studentNumber, stu.orgName, stu.gradeName, stu.className }));
            }
            // A double-click uses the same handler as OK, so it also needs a selected row.
            lvStudents.DoubleClick += new EventHandler(btnOk_Click);
            this.Controls.Add(lvStudents);
            Button btnOk = new Button();
            btnOk.Text = "确定";
            btnOk.Location = new Point(390, 262);
            btnOk.Click += new EventHandler(btnOk_Click);
            this.Controls.Add(btnOk);
            Button btnCancel = new Button();
            btnCancel.Text = "取消";
            btnCancel.Location = new Point(475, 262);
            btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.Add(btnCancel);
            this.CancelButton = btnCancel;
        }

        /// <summary>
        /// 选中第index个考生并关闭
        /// </summary>
        private void Choose(int index)
        {
            StudentInfo stu = list[index];
            father.selectedStudent = stu;
            // chooseExamNo holds studentId as text, so 1024 becomes "1024", the same value the 考号
            // column shows.
            chooseExamNo = stu.studentId.ToString();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // With nothing selected, a prompt appears and the dialog stays open.
            if (lvStudents.SelectedIndices.Count == 0)
            {
                MessageBox.Show("请选择考生！");
                return;
            }
            // MultiSelect is off, so index 0 is the only selected row.
            Choose(lvStudents.SelectedIndices[0]);
        }
    }
}
