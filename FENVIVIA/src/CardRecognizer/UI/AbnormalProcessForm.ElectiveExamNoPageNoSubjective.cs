/*
 * Lets an operator correct four kinds of failed card recognition for the current record of
 * abnormalChain: elective question groups, the exam number, the page numbers of a card pair, and
 * subjective scores. Each Init method parses the record's recognizeResult JSON, builds the
 * controls for its tab and adds template highlight boxes to cutModel. Most submit handlers check
 * CheckClickRate, validate input, patch the JSON, reprocess and save the record, pass it to
 * father.AbnormalGoOn once it is RecognizedAfterHandle, and refresh that type's abnormal count.
 * The page-number path instead has the server re-recognize the cards on a background thread, then
 * saves on the UI thread.
 */
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service;
using FENVIVIA.CardRecognizer.UI.Abnormal.Model;
using FENVIVIA.CardRecognizer.Util;
using FENVIVIA.Common.Model.DataModel;
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.TemplateBuilder.UI.Draw;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace FENVIVIA.CardRecognizer.UI
{
    public partial class AbnormalProcessForm : Form
    {

        #region 选考题填充
        /// <summary>
        /// Builds the elective tab from the current record and returns the group_id of the first
        /// group after sorting by title; the record must hold at least one abnormal elective group,
        /// since the id is read from index 0.
        /// </summary>
        public string InitElective()
        {
            List<QuestionGroupItem> allAbnormalGroupQs = GetEleList();
            return InitElectiveByRecognizeResult(allAbnormalGroupQs);
        }

        private List<QuestionGroupItem> GetEleList()
        {
            // A fresh RecognizeResult is parsed from the stored JSON, so nothing here changes the
            // record until a submit writes JSON back.
            string recResult = abnormalChain.GetCurrentRecord().recognizeResult;
            RecognizeResult result = RecognizeResult.FromJson(recResult);
            List<QuestionGroupItem> allAbnormalGroupQs = result.FindAllAbnormalElectiveQsGroup();

            // Sorting by title fixes the order in which groups are stacked on the tab and which
            // group id InitElective returns; string.CompareTo compares culture-sensitively.
            allAbnormalGroupQs.Sort((a, b) =>
            {
                return a.title.CompareTo(b.title);
            });

            FillAbnormalEleQsBorder(allAbnormalGroupQs);
            return allAbnormalGroupQs;
        }

        private string InitElectiveByRecognizeResult(List<QuestionGroupItem> allAbnormalElectiveQsGroupList)
        {

            // qsGroupList is rebuilt from scratch because btnSubmitEle_Click validates and writes
            // back exactly the groups in this list.
            qsGroupList = new List<QsGroup>();
            // Clearing the tab also removes gbEleTitle, btnSubmitEle and btnHowTo, which is why
            // they are added back at the end.
            tpElective.Controls.Clear();
            // Groups are stacked downwards from y = 70, under the title box at y = 7, each
            // starting where the previous one ended. With groups 120 and 90 pixels tall they sit
            // at 70 and 190, and the buttons land at 280.
            int subTotalHeight = 70;

            foreach (QuestionGroupItem eachElGroup in allAbnormalElectiveQsGroupList)
            {

                QsGroupModel groupModel = new QsGroupModel();
                groupModel.GroupId = eachElGroup.group_id;
                groupModel.Title = eachElGroup.title;
                groupModel.QsGroupItemList = new List<QsGroupItemModel>();
                foreach (ElectiveItem eachElItem in eachElGroup.question_list)
                {
                    QsGroupItemModel eachItemModel = new QsGroupItemModel();
                    eachItemModel.QsName = eachElItem.questionName;
                    eachItemModel.QsNo = eachElItem.question_id;
                    // An item starts checked only if its recognized judge equals
                    // Constant.OPTION_SELECTED; any other value starts unchecked.
                    eachItemModel.Selected = eachElItem.judge.Equals(Constant.OPTION_SELECTED);
                    groupModel.QsGroupItemList.Add(eachItemModel);
                }
                groupModel.NeedSelectCount = eachElGroup.needSelectCount;
                QsGroup group = new QsGroup(groupModel,this);
                group.Location = new System.Drawing.Point(0, subTotalHeight);
                tpElective.Controls.Add(group);
                qsGroupList.Add(group);
                subTotalHeight += group.Height;
            }
            gbEleTitle.Location = new System.Drawing.Point(2, 7);
            // Both buttons share the y just past the last group, side by side at x = 5 and x = 80.
            btnSubmitEle.Location = new System.Drawing.Point(5, subTotalHeight);
            btnHowTo.Location = new System.Drawing.Point(80, subTotalHeight);
            tpElective.Controls.Add(gbEleTitle);
            tpElective.Controls.Add(btnSubmitEle);
            tpElective.Controls.Add(btnHowTo);
            return allAbnormalElectiveQsGroupList[0].group_id;
        }

        /// <summary>
        /// For each abnormal group, scans every template page's XuanKaoTi entries and draws a
        /// 3-pixel box around each entry with the same GroupId, titled with the template entry's
        /// title. A group placed on several pages gets one box per page, each registered under that
        /// page number and the group id.
        /// </summary>
        private void FillAbnormalEleQsBorder(List<QuestionGroupItem> allAbnormalEleQsList)
        {
            foreach (QuestionGroupItem eachQsList in allAbnormalEleQsList)
            {
                foreach (PageDto eachPageDto in GlobalParams.tmplDto.Pages)
                {
                    if (eachPageDto.XuanKaoTi != null && eachPageDto.XuanKaoTi.Count > 0)
                    {
                        foreach (XuanKaoTiModel eachXuanItem in eachPageDto.XuanKaoTi)
                        {
                            if (eachXuanItem.GroupId.Equals(eachQsList.group_id))
                            {
                                RectangleF area = eachXuanItem.Border.ToRect();
                                DrawObject d = new DrawObject(area, "");
                                d.DefaultStroke();
                                d.StrokeWidth = 3;
                                d.Title = eachXuanItem.Title;

                                cutModel.AddDrawObject(eachPageDto.pageNo, eachXuanItem.GroupId, d);

                            }
                        }
                    }
                }
            }
        }

        private void btnSubmitEle_Click(object sender, EventArgs e)
        {
            // CheckClickRate gates every submit button in this file; when it returns false the
            // click is ignored without a message.
            if (!CheckClickRate())
            {
                return;
            }
            // Validation stops at the first group whose CheckResult fails, so nothing is written
            // unless every group passes.
            foreach (var eachGroup in qsGroupList)
            {
                if (!eachGroup.CheckResult())
                {
                    // The title is cut at the first ASCII or full-width colon for the message, so
                    // a title such as 'Group 2：choose one' is shown as 'Group 2'.
                    string groupName = eachGroup.qsGroupModel.Title.Split(':', '：')[0];
                    MessageBox.Show(groupName+ "选择不正确或未选择完成！");
                    return;
                }
            }
            // The JSON is parsed again rather than reused from GetEleList, so the patch applies to
            // whatever the record holds at submit time.
            string recResult = abnormalChain.GetCurrentRecord().recognizeResult;
            RecognizeResult result = RecognizeResult.FromJson(recResult);

            foreach (QsGroup eachGroup in qsGroupList)
            {
                // The group's page comes from the template, and every per-image result whose
                // paper_number equals that page is patched; a group id absent from the template
                // gives -1.
                int pageNo = FindPageNoFromTmplByGroupId(eachGroup.qsGroupModel.GroupId);
                //组装选考题题目数据
                foreach (KeyValuePair<string, SingleRecognizeResult> rec in result.RecognizeResults)
                {
                    if (rec.Value.paper_number.value == pageNo)
                    {
                        if (rec.Value.elective_question == null)
                        {
                            rec.Value.elective_question = new RecElectiveQuestion();
                        }
                        // The section is marked successful with Constant.S_4000 and its message,
                        // overwriting whatever status the recognizer left.
                        rec.Value.elective_question.code = Constant.S_4000;
                        rec.Value.elective_question.msg = Constant.S_4000_MSG;
                        rec.Value.elective_question.status = Constant.SUCCESS;
                        if (rec.Value.elective_question.value == null)
                        {
                            rec.Value.elective_question.value = new List<QuestionGroupItem>();
                        }
                        // Any existing entry for this group is dropped and a new one built; if
                        // none matched, eleGroup stays null and List.Remove of null finds nothing,
                        // so the new entry is simply appended.
                        QuestionGroupItem eleGroup = null;
                        foreach (QuestionGroupItem eachGroup2 in rec.Value.elective_question.value)
                        {
                            if (eachGroup2.group_id == eachGroup.qsGroupModel.GroupId)
                            {
                                eleGroup = eachGroup2;
                                break;
                            }
                        }
                        rec.Value.elective_question.value.Remove(eleGroup);
                        // The rebuilt entry carries only group_id and the per-question judges;
                        // fields such as title or needSelectCount are not set on it.
                        eleGroup = new QuestionGroupItem();
                        eleGroup.group_id = eachGroup.qsGroupModel.GroupId;
                        eleGroup.question_list = new List<ElectiveItem>();
                        foreach (QsGroupItemModel eachItem in eachGroup.qsGroupModel.QsGroupItemList)
                        {
                            ElectiveItem item = new ElectiveItem();
                            item.question_id = eachItem.QsNo;
                            // Each checkbox state maps back to the same two judge constants used
                            // when the controls were filled.
                            item.judge = eachItem.Selected ? Constant.OPTION_SELECTED : Constant.OPTION_NON_SELECTED;
                            eleGroup.question_list.Add(item);
                        }
                        rec.Value.elective_question.value.Add(eleGroup);
                    }
                }
            }
            // The corrections exist only in result until this line stores them on the current
            // record, which is then processed and saved.
            abnormalChain.GetCurrentRecord().recognizeResult = result.ToJson();
            RecognizeRecord processedRecord = ClientRecognizeService.Instance.ProcessAbnormalResult(abnormalChain.GetCurrentRecord());
            AccessDbHelper.Instance.SaveRecord(processedRecord);
            // Only a record that reaches RecognizedAfterHandle moves on through father; otherwise
            // it is still saved and the count still refreshed.
            if (processedRecord.recognizeStatus == RecognizeStatus.RecognizedAfterHandle)
            {
                father.AbnormalGoOn(processedRecord);
            }
            RefreshAbnormalCount(AbnormalType.ElectiveQuestionUnrecognized, false);
        }

        private void btnHowTo_Click(object sender, EventArgs e)
        {
            // The help dialog is modal, so this handler blocks until it closes and reads nothing
            // back from it.
            HowToProcessEleForm form = new HowToProcessEleForm();
            form.ShowDialog();
        }

        /// <summary>
        /// Returns the pageNo of the first template page, in list order, holding a XuanKaoTi entry
        /// with this group id, or -1 when none does; for strings == compares text just as Equals
        /// does in FillAbnormalEleQsBorder.
        /// </summary>
        private int FindPageNoFromTmplByGroupId(string groupId)
        {
            foreach (PageDto eachPageDto in GlobalParams.tmplDto.Pages)
            {
                if (eachPageDto.XuanKaoTi != null && eachPageDto.XuanKaoTi.Count > 0)
                {
                    foreach (XuanKaoTiModel eachXuanItem in eachPageDto.XuanKaoTi)
                    {
                        if (eachXuanItem.GroupId == groupId)
                        {
                            return eachPageDto.pageNo;
                        }
                    }
                }
            }
            return -1;
        }
        #endregion

        #region 准考证号填充
        /// <summary>
        /// Resets the exam-number tab: both result boxes hidden, the number box emptied, the search
        /// box set to its placeholder and the front page selected, then registers the barcode box.
        /// Returns EXAMNO_TYPE, the key that box is stored under.
        /// </summary>
        private string InitExamNo()
        {
            gbNoResult.Visible = false;
            gbOkResult.Visible = false;
            tbExamNo.Text = "";
            // This placeholder must match the text txtSearchName_MouseClick compares against, or
            // clicking the box will no longer clear it.
            txtSearchName.Text = "输入姓名或考号";
            // Setting index 0 raises cbbExamNoPageNo_SelectedIndexChanged when the index actually
            // changes, which shows the front image.
            cbbExamNoPageNo.SelectedIndex = 0;
            FillExamNoBorder();
            return AbnormalProcessFormCutModel.EXAMNO_TYPE;
        }

        private void FillExamNoBorder()
        {
            // Starts from the record's lowest page number; if the template gives that page no
            // Barcode, the box is taken from the next page instead, so a lowest page 3 without a
            // barcode uses page 4.
            int minPageNo = abnormalChain.GetCurrentRecord().FindMinPageNo();
            int maxPageNo = minPageNo + 1;
            PageDto target = GlobalParams.tmplDto.Pages.Find(item => item.pageNo == minPageNo);
            if (target.Barcode == null)
            {
                target = GlobalParams.tmplDto.Pages.Find(item => item.pageNo == maxPageNo);
            }
            RectangleF area = target.Barcode.Border.ToRect();
            DrawObject d = new DrawObject(area, "");
            d.DefaultStroke();
            d.StrokeWidth = 3;
            d.Title = "二维码识别框";
            // The box can be moved and resized by the operator; btnSubmitExamNo_Click later reads
            // its final Area and stores it as examNumberBorder.
            d.Resizable = true;
            d.Moveable = true;
            // Registered under EXAMNO_TYPE rather than a question id, the same key
            // FindDrawObjectByQsId uses at submit.
            cutModel.AddDrawObject(target.pageNo, AbnormalProcessFormCutModel.EXAMNO_TYPE, d);
        }


        private void txtSearchName_MouseClick(object sender, MouseEventArgs e)
        {
            if (((TextBox)sender).Text.Equals("输入姓名或考号"))
            {
                ((TextBox)sender).Text = string.Empty;
            }
        }

        private void txtSearchName_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter starts the same search as the button, but only when the box is not blank; the
            // handler gets null sender and args, which it does not read.
            if (e.KeyCode == Keys.Enter
                && !((TextBox)sender).Text.Trim().Equals(string.Empty))
            {
                btnNameSearch_Click(null, null);
            }
        }

        private async void btnNameSearch_Click(object sender, EventArgs e)
        {
            // A key that parses as a long is looked up with StudentNumberExisted, anything else,
            // such as a name, with GetStudentByStudentName. Digits like '0012' still count as a
            // number and are sent as typed.
            string key = txtSearchName.Text.Trim();
            long number;
            string json = long.TryParse(key, out number) ? await ServerProxy.StudentNumberExisted(key) : await ServerProxy.GetStudentByStudentName(key);
            // A null response leaves the form unchanged without a message; otherwise the text is
            // read as a JSON array of StudentInfo.
            List<StudentInfo> list = json == null ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<List<StudentInfo>>(json);
            // list is also null when the body is the JSON literal null, which likewise ends
            // quietly.
            if (list == null)
            {
                return;
            }
            if (list.Count == 0)
            {
                MessageBox.Show("未查询到考生！");
                return;
            }
            // Several matches open ExamNoSelectForm modally; closing it without a choice leaves
            // chooseExamNo null and the tab unchanged.
            if(list.Count > 1)
            {
                ExamNoSelectForm dialog = new ExamNoSelectForm(this, list);
                dialog.ShowDialog();
                if (dialog.chooseExamNo == null)
                {
                    return;
                }
                tbExamNo.Text = dialog.chooseExamNo;
                gbNoResult.Visible = false;
                gbOkResult.Visible = true;
            }
            else
            {
                // With exactly one match its details fill the labels and its studentId becomes the
                // exam number; the last visibility settings leave gbOkResult showing.
                StudentInfo info = list[0];
                gbOkResult.Visible = false;
                gbNoResult.Visible = true;
                gbNoResult.Location = new Point(202, 378);
                lbNoExamNo.Text = info.studentId.ToString();
                lbNoXingming.Text = info.name;
                lbNoCourse.Text = currentSubjectName;
                lbNoSchool.Text = info.orgName;
                lbNoBanji.Text = info.className;
                tbExamNo.Text = info.studentId.ToString();
                gbNoResult.Visible = false;
                gbOkResult.Visible = true;
            }
        }

        private void btnSubmitExamNo_Click(object sender, EventArgs e)
        {
            if (!CheckClickRate())
            {
                return;
            }
            // Index 0 means the front image and 1 the back; -1, nothing chosen, is rejected.
            int cardSelIndex = cbbExamNoPageNo.SelectedIndex;
            if (cardSelIndex != 0 && cardSelIndex != 1)
            {
                MessageBox.Show("请选择页号！");
                return;
            }
            if (string.IsNullOrEmpty(tbExamNo.Text.Trim()))
            {
                MessageBox.Show("请查询考生！");
                return;
            }
            // long.Parse throws on any non-digit text. The stored value is the number's text, not
            // the raw box text.
            long examNo = long.Parse(tbExamNo.Text);
            // The chosen side's real path picks the result entry, since RecognizeResults is keyed
            // by the image's file name.
            string targetCardPath = cardSelIndex == 0 ? abnormalChain.GetCurrentRecord().GetRealFrontPath() : abnormalChain.GetCurrentRecord().GetRealBackPath();
            RecognizeResult recResult = RecognizeResult.FromJson(abnormalChain.GetCurrentRecord().recognizeResult);
            SingleRecognizeResult item = recResult.RecognizeResults[Path.GetFileName(targetCardPath)];
            // The exam_number section is marked successful with Constant.S_2000 and its message; a
            // box reading '0042' is stored as '42'.
            item.exam_number.code = Constant.S_2000;
            item.exam_number.msg = Constant.S_2000_MSG;
            item.exam_number.value = examNo.ToString();
            item.exam_number.status = Constant.SUCCESS;
            // The border saved is the box's current Area, including any move or resize made by the
            // operator since FillExamNoBorder drew it.
            DrawObject dExamNo = cutModel.FindDrawObjectByQsId(AbnormalProcessFormCutModel.EXAMNO_TYPE);
            item.exam_number.examNumberBorder = dExamNo.Area;
            abnormalChain.GetCurrentRecord().recognizeResult = recResult.ToJson();
            RecognizeRecord rec = ClientRecognizeService.Instance.ProcessAbnormalResult(abnormalChain.GetCurrentRecord());
            AccessDbHelper.Instance.SaveRecord(rec);
            if (rec.recognizeStatus == RecognizeStatus.RecognizedAfterHandle)
            {
                father.AbnormalGoOn(rec);
            }
            RefreshAbnormalCount(AbnormalType.ExamNoUnrecognized, false);
        }

        private void cbbExamNoPageNo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any index other than 0, including -1, shows the back image.
            if(cbbExamNoPageNo.SelectedIndex == 0)
            {
                ShowFrontImage();
            }
            else
            {
                ShowBackImage();
            }
        }

        #endregion
        #region 页号填充

        /// <summary>
        /// Fills both page boxes with 1 through the template's page count, so an item's index is
        /// its value minus one. Setting the first box to index 0 raises
        /// cbbPageNoFirst_SelectedIndexChanged, which already moves the second box to page 2; the
        /// explicit index 1 agrees and needs at least two pages. Returns null; this tab registers
        /// no draw object.
        /// </summary>
        public string InitPageNo()
        {
            cbbPageNoFirst.Items.Clear();
            cbbPageNoSecond.Items.Clear();
            if (GlobalParams.tmplDto != null)
            {
                for (int i = 1; i < GlobalParams.tmplDto.Pages.Count + 1; i++)
                {
                    cbbPageNoFirst.Items.Add(i);
                    cbbPageNoSecond.Items.Add(i);
                }
                cbbPageNoFirst.SelectedIndex = 0;
                cbbPageNoSecond.SelectedIndex = 1;
            }
            return null;
        }

        private void btnSubmitPageNo_Click(object sender, EventArgs e)
        {
            if (!CheckClickRate())
            {
                return;
            }
            string firstPageNo = cbbPageNoFirst.Text.Trim();
            string secondPageNo = cbbPageNoSecond.Text.Trim();
            if (string.IsNullOrEmpty(firstPageNo) || string.IsNullOrEmpty(secondPageNo))
            {
                MessageBox.Show("请选择页号！");
                return;
            }

            // Three checks together accept only the two pages of one sheet: the numbers differ by
            // one, an odd first page is followed by the next page, and an even first page follows
            // the second. So 3 and 4, or 4 and 3, pass, while 2 and 3 fail the even rule.
            if (Math.Abs(int.Parse(firstPageNo) - int.Parse(secondPageNo)) != 1)
            {
                MessageBox.Show("页号必须连续！");
                return;
            }
            if (int.Parse(firstPageNo) % 2 == 1 && (int.Parse(secondPageNo) - int.Parse(firstPageNo) != 1))
            {
                MessageBox.Show("页号不正确，选择的页号不属于同一张答题卡！");
                return;
            }
            if (int.Parse(firstPageNo) % 2 == 0 && (int.Parse(firstPageNo) - int.Parse(secondPageNo) != 1))
            {
                MessageBox.Show("页号不正确，选择的页号不属于同一张答题卡！");
                return;
            }

            // The lambda converts the page texts to zero-based indexes, so pages 3 and 4 are sent
            // as 2 and 3; it reads the current record when it runs, on the worker thread.
            Func<RecognizeRecord> calculateFunc = () => { return RecognizeCardsAfterPageNoProcessed(
                abnormalChain.GetCurrentRecord().frontPath,
                abnormalChain.GetCurrentRecord().backPath,
                int.Parse(firstPageNo) - 1, int.Parse(secondPageNo) - 1); };
            // The callback runs on the thread-pool thread that ran calculateFunc; EndInvoke
            // returns its record or rethrows its exception, and this.BeginInvoke posts
            // ReRecognizeCardsMehod to the UI thread, which must own all control and dialog work.
            AsyncCallback callback = x =>
            {
                RecognizeRecord recognizeRecord = calculateFunc.EndInvoke(x);
                ReRecognizeCards reRecognizeCardsMethod
                        = new ReRecognizeCards(ReRecognizeCardsMehod);
                this.BeginInvoke(reRecognizeCardsMethod, recognizeRecord);
            };
            // Delegate BeginInvoke starts the work asynchronously and the click handler returns at
            // once; the callback never reads the state string.
            calculateFunc.BeginInvoke(callback, "object vlaue");
        }

        private void ReRecognizeCardsMehod(RecognizeRecord recognizeRecord)
        {
            // Runs on the UI thread; a null record means the server gave nothing usable, so the
            // operator is told to retry or discard the card and nothing is saved.
            if (recognizeRecord == null)
            {
                MessageBox.Show("重新识别仍识别不出结果，请确认此卡是否正确，若不正确请抛弃此卡，若正确请重试！");
                return;
            }
            AccessDbHelper.Instance.SaveRecord(recognizeRecord);
            if (recognizeRecord.recognizeStatus == RecognizeStatus.RecognizedAfterHandle)
            {
                father.AbnormalGoOn(recognizeRecord);
            }
            RefreshAbnormalCount(AbnormalType.PageNoUnrecognized, false);
        }

        private RecognizeRecord RecognizeCardsAfterPageNoProcessed(string aCardPath, string bCardPath, int firstPageNo, int secondPageNo)
        {
            // Runs off the UI thread and touches no controls. Sends both image paths, 2 when
            // GlobalParams.IsXphy is set and 1 otherwise, and the zero-based page indexes to the
            // server.
            ServerProxy serverProxy = new ServerProxy();
            string json = serverProxy.RecognizeStudentCardAfterPageNoProcessed(aCardPath, bCardPath,
                GlobalParams.IsXphy ? 2 : 1, firstPageNo, secondPageNo);
            // An empty reply or the literal text 'null' both count as failure and give null to the
            // caller.
            if (string.IsNullOrEmpty(json) || json == "null")
            {
                return null;
            }
            // The raw reply is stored as the original result for aCardPath before
            // ExamPageProcessor turns it into a record.
            AccessDbHelper.Instance.UpdateOriRecognizeResult(aCardPath, json);
            RecognizeRecord currentRecord = ClientRecognizeService.Instance.Process(aCardPath, bCardPath, RecognizeResult.FromInnerJson(json),
                typeof(ExamPageProcessor), true);

            return currentRecord;
        }

        private void cbbPageNoFirst_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Pairs the second box with the other page of the same sheet, using indexes equal to
            // page minus one: an even page p selects index p - 2, which is page p - 1, and an odd
            // page p selects index p, which is page p + 1. So choosing 4 selects 3, and choosing 3
            // selects 4.
            int currentIndex = int.Parse(cbbPageNoFirst.Text.Trim());
            cbbPageNoSecond.SelectedIndex = currentIndex % 2 == 0 ? currentIndex - 2 : currentIndex;
        }

        #endregion
        #region 主观题填充

        /// <summary>
        /// Builds the subjective tab and returns the q_id of the first abnormal question; the
        /// record must hold at least one.
        /// </summary>
        public string InitSubjective()
        {
            List<SubjectiveQuestionItem> allAbnormalSubjQsList = GetSubjectiveList();
            return InitSubjectiveByRecognizeResult(allAbnormalSubjQsList);
        }

        private void btnSubmitSubjective_Click(object sender, EventArgs e)
        {
            if (!CheckClickRate())
            {
                return;
            }
            // Blocks submission while any question has no selected score button; Find returns the
            // first item whose buttons are all unselected.
            var subjFind = subjectiveQs.subjectiveQsModel.SubjectiveQsItemList.Find(item =>
            {
                return item.SelectButtonModelList.Find(sItem => sItem.selected) == null;
            });
            if (subjFind != null)
            {
                MessageBox.Show("还有未选择分数的主观题，无法提交请确认！");
                return;
            }
            string recResult = abnormalChain.GetCurrentRecord().recognizeResult;
            RecognizeResult result = RecognizeResult.FromJson(recResult);
            foreach(SubjectiveQsItemModel eachQsItem in subjectiveQs.subjectiveQsModel.SubjectiveQsItemList)
            {
                // Each question's page comes from the template by matching its id against
                // subjective-score entries, and every result with that paper_number gets the
                // question replaced.
                int pageNo = FindPageNoFromTmplByObjSubQsId(eachQsItem.QsNo);
                //组装主观题题目数据
                foreach (KeyValuePair<string, SingleRecognizeResult> rec in result.RecognizeResults)
                {
                    if (rec.Value.paper_number.value == pageNo)
                    {
                        if (rec.Value.subjective_question_score == null)
                        {
                            rec.Value.subjective_question_score = new SubjectiveQuestion();
                        }
                        // Marks the section successful with Constant.S_7000 and its message.
                        rec.Value.subjective_question_score.code = Constant.S_7000;
                        rec.Value.subjective_question_score.msg = Constant.S_7000_MSG;
                        rec.Value.subjective_question_score.status = Constant.SUCCESS;
                        if (rec.Value.subjective_question_score.value == null)
                        {
                            rec.Value.subjective_question_score.value = new List<SubjectiveQuestionItem>();
                        }
                        // Same replace pattern as the elective submit: drop any entry with this
                        // q_id, where a null Remove finds nothing, then append a fresh one.
                        SubjectiveQuestionItem qSItem = null;
                        foreach (SubjectiveQuestionItem eachQs in rec.Value.subjective_question_score.value)
                        {
                            if (eachQs.q_id == eachQsItem.QsNo)
                            {
                                qSItem = eachQs;
                                break;
                            }
                        }
                        rec.Value.subjective_question_score.value.Remove(qSItem);
                        qSItem = new SubjectiveQuestionItem();
                        qSItem.q_id = eachQsItem.QsNo;
                        qSItem.q_name = eachQsItem.QsName;
                        // Options are rebuilt from the buttons, each text mapped to the selected
                        // or unselected constant. The texts come from the original q_options keys,
                        // so they are distinct; ToDictionary would throw on a duplicate.
                        qSItem.q_options = eachQsItem.SelectButtonModelList.
                            ToDictionary(subjItem => subjItem.text,
                            subjItem => subjItem.selected ? Constant.OPTION_SELECTED : Constant.OPTION_NON_SELECTED);
                        rec.Value.subjective_question_score.value.Add(qSItem);
                    }
                }
            }
            abnormalChain.GetCurrentRecord().recognizeResult = result.ToJson();
            RecognizeRecord processedRecord = ClientRecognizeService.Instance.ProcessAbnormalResult(abnormalChain.GetCurrentRecord());
            AccessDbHelper.Instance.SaveRecord(processedRecord);
            if (processedRecord.recognizeStatus == RecognizeStatus.RecognizedAfterHandle)
            {
                father.AbnormalGoOn(processedRecord);
            }
            RefreshAbnormalCount(AbnormalType.SubjectiveScoreUnrecognized, false);
        }

        /// <summary>
        /// Returns the pageNo of the first page, in template order, with a SubjectiveScore entry
        /// whose No contains the id, or -1; through Contains one entry may match several question
        /// ids.
        /// </summary>
        private int FindPageNoFromTmplByObjSubQsId(string subQsId)
        {
            foreach (PageDto eachPageDto in GlobalParams.tmplDto.Pages)
            {
                if (eachPageDto.SubjectiveScore != null && eachPageDto.SubjectiveScore.Count > 0)
                {
                    foreach (SubjectiveScoreModel eachSubjItem in eachPageDto.SubjectiveScore)
                    {
                        if (eachSubjItem.No.Contains(subQsId))
                        {
                            return eachPageDto.pageNo;
                        }
                    }
                }
            }
            return -1;
        }

        private List<SubjectiveQuestionItem> GetSubjectiveList()
        {
            string recResult = abnormalChain.GetCurrentRecord().recognizeResult;
            RecognizeResult result = RecognizeResult.FromJson(recResult);
            // FindAllAbnormalSubjQs decides which questions appear; unlike the elective list this
            // one is not sorted, so it keeps the order the result gives.
            List<SubjectiveQuestionItem> allAbnormalSubjQsList = result.FindAllAbnormalSubjQs();
            FillAbnormalQsBorder(allAbnormalSubjQsList);
            return allAbnormalSubjQsList;
        }

        private string InitSubjectiveByRecognizeResult(List<SubjectiveQuestionItem> allAbnormalSubjQsList)
        {
            // Clearing the tab removes gbSubjectiveTitle and btnSubmitSubjective too, so they are
            // added back below.
            tpSubjective.Controls.Clear();
            SubjectiveQsModel subModel = new SubjectiveQsModel();
            subModel.SubjectiveQsItemList = new List<SubjectiveQsItemModel>();
            foreach (SubjectiveQuestionItem eachSubjQs in allAbnormalSubjQsList)
            {
                SubjectiveQsItemModel itemRow = new SubjectiveQsItemModel();
                itemRow.QsName = eachSubjQs.q_name;
                itemRow.QsNo = eachSubjQs.q_id;
                itemRow.QsScore = eachSubjQs.qsScore;
                itemRow.SelectButtonModelList = new List<SelectButtonModel>();
                // One button per option key; the recognized values are not read, so every button
                // starts unselected and the operator must pick a score for each question before
                // submit.
                foreach (KeyValuePair<string, string> kvp in eachSubjQs.q_options)
                {
                    SelectButtonModel btnItem = new SelectButtonModel();
                    btnItem.text = kvp.Key;
                    itemRow.SelectButtonModelList.Add(btnItem);
                }
                subModel.SubjectiveQsItemList.Add(itemRow);
            }
            // All questions share one SubjectiveQs control at y = 70; subjectiveQs is the field
            // btnSubmitSubjective_Click reads.
            subjectiveQs = new SubjectiveQs(subModel,this);
            subjectiveQs.Location = new System.Drawing.Point(0, 70);
            tpSubjective.Controls.Add(subjectiveQs);
            gbSubjectiveTitle.Location = new System.Drawing.Point(2, 7);
            tpSubjective.Controls.Add(gbSubjectiveTitle);
            // The submit button sits at the control's height plus 100, which is 30 pixels below
            // its bottom edge given the y = 70 start.
            btnSubmitSubjective.Location = new System.Drawing.Point(5, subjectiveQs.Height + 100);
            tpSubjective.Controls.Add(btnSubmitSubjective);
            return allAbnormalSubjQsList[0].q_id;
        }

        /// <summary>
        /// Same matching as FindPageNoFromTmplByObjSubQsId but over every page, drawing a 3-pixel
        /// box titled with the question name for each matching entry and registering it under the
        /// page number and q_id.
        /// </summary>
        private void FillAbnormalQsBorder(List<SubjectiveQuestionItem> allAbnormalSubjQsList)
        {
            foreach (SubjectiveQuestionItem eachQs in allAbnormalSubjQsList)
            {
                foreach (PageDto eachPageDto in GlobalParams.tmplDto.Pages)
                {
                    if (eachPageDto.SubjectiveScore != null && eachPageDto.SubjectiveScore.Count > 0)
                    {
                        foreach (SubjectiveScoreModel eachSubjItem in eachPageDto.SubjectiveScore)
                        {
                            if (eachSubjItem.No.Contains(eachQs.q_id))
                            {
                                RectangleF area = eachSubjItem.Border.ToRect();
                                DrawObject d = new DrawObject(area, "");
                                d.DefaultStroke();
                                d.StrokeWidth = 3;
                                d.Title = eachQs.q_name;

                                cutModel.AddDrawObject(eachPageDto.pageNo, eachQs.q_id, d);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
