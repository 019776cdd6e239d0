/*
 * Looks up students for the abnormal-card form and fills the confirmed-exam-number panel. The
 * click handler hides both result boxes, chooses a name or student-number query from the search
 * text, and deserializes the server's JSON into a StudentInfo list. It then shows the no-result
 * box, takes the single match, or opens ExamNoSelectForm. The chosen student is held in the form's
 * selectedStudent field; that dialog is passed this form.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.TemplateBuilder.UI.Draw;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    public partial class AbnormalProcessForm : Form
    {
        private delegate void AffineGoOn(RecognizeRecord recognizeRecord);

        private delegate void ProcessAbnormalResult(RecognizeRecord recognizeRecord);

        private delegate void ReRecognizeCards(RecognizeRecord recognizeRecord);

        /// <summary>
        /// 查询考生确定考号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnSearchStuSure_Click(object sender, EventArgs e)
        {
            this.gbOkResult.Visible = false;
            this.gbNoResult.Visible = false;

            // Blank or whitespace-only input stops here with a prompt, before any server call.
            if (string.IsNullOrEmpty(this.txtSearchName.Text.Trim()))
            {
                MessageBox.Show("请输入姓名或者考号！");
                return;
            }

            // The flag becomes true only when the text fails to parse as a long, and a true flag
            // selects the name query. For example, "12345" goes to the student-number query, while
            // a name, or digits beyond the long range, go to the name query.
            bool IsStuNumber = false;
            try
            {
                long.Parse(this.txtSearchName.Text);
            }
            catch (Exception)
            {
                IsStuNumber = true;
            }

            List<FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model.StudentInfo> list = new List<FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model.StudentInfo>();
            try
            {
                if (IsStuNumber)
                {
                    string val = await ServerProxy.GetStudentByStudentName(txtSearchName.Text.Trim());

                    list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model.StudentInfo>>(val);
                }
                else
                {
                    string val = await ServerProxy.StudentNumberExisted(txtSearchName.Text.Trim());

                    list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model.StudentInfo>>(val);
                }
            }
            catch (Exception)
            {
                // Any exception from either request or from JSON parsing lands here, and both
                // result boxes stay hidden.
                MessageBox.Show("查询出现网络异常，请重试！");
                return;
            }

            //无搜索结果提示
            if (list.Count == 0)
            {
                this.gbNoResult.Visible = true;
                this.gbOkResult.Visible = false;
                return;
            }
            else if (list.Count == 1)//单个搜索结果
            {
                this.selectedStudent = list[0];
            }
            else//多个搜索结果
            {
                // Cleared before the modal dialog so that a value still null after it closes means
                // no student was picked, and the panel stays hidden.
                this.selectedStudent = null;
                ExamNoSelectForm examNoSelectForm = new ExamNoSelectForm(this, list);
                examNoSelectForm.ShowDialog();
                if (this.selectedStudent == null)
                {
                    return;
                }
            }
            this.lblSearchStuSchool.Text = this.selectedStudent.orgName;
            this.lblSearchStuGrade.Text = this.selectedStudent.gradeName;
            this.lblSearchStuName.Text = this.selectedStudent.name;
            this.lblSearchStuNo.Text = this.selectedStudent.studentNumber;
            this.lblSearchStuClass.Text = this.selectedStudent.className;
            // The exam number box receives the numeric studentId, not the studentNumber shown in
            // the label above.
            this.tbExamNo.Text = this.selectedStudent.studentId.ToString();
            this.gbOkResult.Visible = true;
        }
    }
}
