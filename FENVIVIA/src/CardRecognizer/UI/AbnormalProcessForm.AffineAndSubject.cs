/*
 * Runs the correction-mark (affine) step and the subject-box step of abnormal card handling in
 * this form. FillAffineBorder takes the current record's first page and the page after it from the
 * template. It sorts template and recognized marks into quadrant order, sets the six status icons,
 * enables the slots, and draws the template boxes into cutModelTmpl and the matched boxes into
 * cutModel. Redrawing a slot clears its box and waits for CallBackAfterDrawingAffine. Submitting
 * sends the drawn boxes to the server on a worker thread and hands the new record back to the UI
 * thread; skipping rewrites the stored result as abnormal and reprocesses it the same way. The
 * click handlers read frontAffineList, backAffineList, minPageNo and redrawAffineButton, which
 * FillAffineBorder and the redraw click set.
 */
using System;
using System.IO;
using System.Windows.Forms;
using FENVIVIA.Common.Model.Tmpl;
using System.Collections.Generic;
using System.Drawing;
using FENVIVIA.TemplateBuilder.UI;
using System.Linq;
using FENVIVIA.CardRecognizer.UI.Abnormal.Model;
using FENVIVIA.CardRecognizer.Model.ClientRecognize;
using FENVIVIA.CardRecognizer.Util;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Service;
using FENVIVIA.CardRecognizer.UI.Abnormal;
using FENVIVIA.CardRecognizer.Model.ClientRecognize.Result.Model;
using FENVIVIA.TemplateBuilder.UI.Draw;

namespace FENVIVIA.CardRecognizer.UI
{
    public partial class AbnormalProcessForm
    {
        /// <summary>
        /// Builds the affine panel for the current record, treating minPageNo as the front page and
        /// minPageNo + 1 as the back page. Icon colour and slot enabling are decided separately:
        /// icons follow the recognized marks, while enabling and drawing follow the template marks.
        /// </summary>
        private void FillAffineBorder()
        {
            // Kept in the field because the submit and redraw handlers later derive page numbers
            // from it.
            minPageNo = abnormalChain.GetCurrentRecord().FindMinPageNo();
            PageDto frontPage = GlobalParams.tmplDto.Pages.Find(item => item.pageNo == minPageNo);
            PageDto backPage = GlobalParams.tmplDto.Pages.Find(item => item.pageNo == minPageNo + 1);
            //图片路径存在列表GlobalParams.localBlankCards中
            FileStream fs = new FileStream(GlobalParams.localBlankCards[minPageNo], FileMode.Open);
            Image image = Image.FromStream(fs);
            fs.Close();
            // Only the blank card's size is used here. Its midlines decide which quadrant each
            // mark falls in, and the same size is applied to both the front and back pages.
            Size imageSize = image.Size;
            //矫正矩形将模板中矫正矩形按中心点分类/排序。
            frontAffineList = SortAffineListByPosition(frontPage.FuZhuDingWei, imageSize);
            backAffineList = SortAffineListByPosition(backPage.FuZhuDingWei, imageSize);
            RecognizeResult recognizeResult = RecognizeResult.FromJson(abnormalChain.GetCurrentRecord().recognizeResult);
            // Recognized rectangles are looked up by the file name of the real front or back
            // image. They are then sorted with the same quadrant rule so their positions line up
            // with the template list.
            List<RectangleF> frontOkAffineList = recognizeResult.GetAffineRectResult(Path.GetFileName(abnormalChain.GetCurrentRecord().GetRealFrontPath()));
            List<RectangleF> backOkAffineList = recognizeResult.GetAffineRectResult(Path.GetFileName(abnormalChain.GetCurrentRecord().GetRealBackPath()));
            frontOkAffineList = SortAffineListByPosition(frontOkAffineList, imageSize);
            backOkAffineList = SortAffineListByPosition(backOkAffineList, imageSize);
            //将模板中矫正点的信息填充显示在异常矫正界面的左下角。采用图片+文本的形式，红色显示序号。       
            //识别成功的矫正点左侧显示红色序号和绿勾，否则显示红色序号和红叉
            //如果记录的全部成功矫正的点的位置不为空，则表示识别成功的矫正点
            if (frontOkAffineList != null&&frontOkAffineList.Count>0)
            {
                // A whole side switches together: one recognized rectangle on the front is enough
                // to mark slots 1–3 as OK, whatever the count.
                ChangeImageOk(1, this.btnRedrawAffine1); 
                ChangeImageOk(2, this.btnRedrawAffine2);
                ChangeImageOk(3, this.btnRedrawAffine3);
            }
            else
            {
                ChangeImageNoOk(1, this.btnRedrawAffine1);
                ChangeImageNoOk(2, this.btnRedrawAffine2);
                ChangeImageNoOk(3, this.btnRedrawAffine3);
            }
            if (backOkAffineList != null && backOkAffineList.Count > 0)
            {
                ChangeImageOk(4, this.btnRedrawAffine4);
                ChangeImageOk(5, this.btnRedrawAffine5);
                ChangeImageOk(6, this.btnRedrawAffine6);
            }
            else
            {
                ChangeImageNoOk(4, this.btnRedrawAffine4);
                ChangeImageNoOk(5, this.btnRedrawAffine5);
                ChangeImageNoOk(6, this.btnRedrawAffine6);
            }
            //正面部分
            if (frontAffineList == null || frontAffineList.Count == 0)
            {
                // A side with no usable template marks gets its labels disabled and its redraw
                // buttons hidden, so its slots cannot be clicked.
                DisableOneAffine(this.lblAffine1, btnRedrawAffine1);
                DisableOneAffine(this.lblAffine2, btnRedrawAffine2);
                DisableOneAffine(this.lblAffine3, btnRedrawAffine3);
            }
            else
            {
                // Slots 1–3 stay enabled even if the template has fewer marks. The label and
                // redraw click handlers compare the slot number against the list count before
                // indexing.
                ActiveOneAffine(this.lblAffine1, btnRedrawAffine1);
                ActiveOneAffine(this.lblAffine2, btnRedrawAffine2);
                ActiveOneAffine(this.lblAffine3, btnRedrawAffine3);

                //绘制切割模式下的矩形。
                FillAffineBorderForPage(frontAffineList, frontOkAffineList, minPageNo, 1);
            }
            //反面部分
            if (backAffineList == null || backAffineList.Count == 0)
            {
                DisableOneAffine(this.lblAffine4, btnRedrawAffine4);
                DisableOneAffine(this.lblAffine5, btnRedrawAffine5);
                DisableOneAffine(this.lblAffine6, btnRedrawAffine6);
            }
            else
            {
                // seqNo 2 makes FillAffineBorderForPage number these boxes 4–6, matching the
                // back-side buttons and labels.
                ActiveOneAffine(this.lblAffine4, btnRedrawAffine4);
                ActiveOneAffine(this.lblAffine5, btnRedrawAffine5);
                ActiveOneAffine(this.lblAffine6, btnRedrawAffine6);

                //绘制切割模式下的矩形。
                FillAffineBorderForPage(backAffineList, backOkAffineList, minPageNo + 1, 2);
            }
        }

        /// <summary>
        /// Removing a handler that was never attached does nothing, so this is safe to call for a
        /// slot that was never activated. The label needs no unsubscribe because a disabled control
        /// raises no Click.
        /// </summary>
        private void DisableOneAffine(Label lblAffine1, Button btnRedrawAffine1)
        {
            lblAffine1.Enabled = false;
            btnRedrawAffine1.Visible = false;
            btnRedrawAffine1.Click -= new EventHandler(btnRedrawAffine_Click);
        }
        /// <summary>
        /// Unsubscribing before subscribing keeps exactly one handler per control when
        /// FillAffineBorder runs again for the next record. Without it, each record would add
        /// another handler and a click would fire several times.
        /// </summary>
        private void ActiveOneAffine(Label lblAffine1, Button btnRedrawAffine1)
        {
            lblAffine1.Click -= new EventHandler(lblAffine_Click);
            lblAffine1.Click += new EventHandler(lblAffine_Click);
            lblAffine1.BackColor = Color.White;
            btnRedrawAffine1.Visible = true;
            btnRedrawAffine1.Click -= new EventHandler(btnRedrawAffine_Click);
            btnRedrawAffine1.Click += new EventHandler(btnRedrawAffine_Click);
        } 

        /// <summary>
        /// Returns at most four marks in the order left-top, right-top, left-bottom, right-bottom,
        /// keeping only the first match in each quadrant. Null or empty input gives null, which
        /// callers treat the same as "no marks".
        /// </summary>
        private List<FuZhuDingWeiModel> SortAffineListByPosition(List<FuZhuDingWeiModel> affineList, Size imageSize)
        {
            if(affineList == null||affineList.Count == 0)
            {
                return null;
            }
            List<FuZhuDingWeiModel> newAffineList = new List<FuZhuDingWeiModel>();
            // The midlines use integer division. For a 2481×3509 image they are 1240 and 1754, so
            // a mark at X=100, Y=200 is left-top. A mark lying exactly on a midline matches no
            // quadrant and is dropped.
            FuZhuDingWeiModel leftTop = affineList.Find(item => item.Feature.X < imageSize.Width / 2 && item.Feature.Y < imageSize.Height / 2);
            FuZhuDingWeiModel rightTop = affineList.Find(item => item.Feature.X > imageSize.Width / 2 && item.Feature.Y < imageSize.Height / 2);
            FuZhuDingWeiModel leftBottom = affineList.Find(item => item.Feature.X < imageSize.Width / 2 && item.Feature.Y > imageSize.Height / 2);
            FuZhuDingWeiModel rightBottom = affineList.Find(item => item.Feature.X > imageSize.Width / 2 && item.Feature.Y > imageSize.Height / 2);
            //以下的判断是因为定点的值不能为空，所以如果进矫正识别失败了，就会赋值RectModel的空值
            if (leftTop != null && leftTop.Feature.Width != 0)
            {
                newAffineList.Add(leftTop);
            }

            if (rightTop != null && rightTop.Feature.Width != 0)
            {
                newAffineList.Add(rightTop);
            }

            if (leftBottom != null && leftBottom.Feature.Width != 0)
            {
                newAffineList.Add(leftBottom);
            }
            if (rightBottom != null && rightBottom.Feature.Width != 0)
            {
                newAffineList.Add(rightBottom);
            }
            return newAffineList;
        }

        /// <summary>
        /// Same quadrant ordering for recognized rectangles. Here only null input returns null; an
        /// empty list gives an empty list.
        /// </summary>
        private List<RectangleF> SortAffineListByPosition(List<RectangleF> affineList, Size imageSize)
        {
            if (affineList == null)
            {
                return null;
            }
            List<RectangleF> newAffineList = new List<RectangleF>();
            // RectangleF is a struct, so List.Find returns an all-zero rectangle when no item
            // matches. The Width checks below are what drop an empty quadrant.
            RectangleF leftTop = affineList.Find(item => item.X < imageSize.Width / 2 && item.Y < imageSize.Height / 2);
            RectangleF rightTop = affineList.Find(item => item.X > imageSize.Width / 2 && item.Y < imageSize.Height / 2);
            RectangleF leftBottom = affineList.Find(item => item.X < imageSize.Width / 2 && item.Y > imageSize.Height / 2);
            RectangleF rightBottom = affineList.Find(item => item.X > imageSize.Width / 2 && item.Y > imageSize.Height / 2);
            //以下的判断是因为定点的值不能为空，所以如果进矫正识别失败了，就会赋值RectModel的空值
            if (leftTop.Width != 0)
            {
                newAffineList.Add(leftTop);
            }

            if (rightTop.Width != 0)
            {
                newAffineList.Add(rightTop);
            }

            if (leftBottom.Width != 0)
            {
                newAffineList.Add(leftBottom);
            }
            if (rightBottom.Width != 0)
            {
                newAffineList.Add(rightBottom);
            }
            return newAffineList;
        }

        /// <summary>
        /// Adds one orange box per template mark to cutModelTmpl. It also adds a matching box to
        /// cutModel for each position that has a recognized counterpart, so cutModel starts out
        /// holding the slots that already passed.
        /// </summary>
        private void FillAffineBorderForPage(List<FuZhuDingWeiModel> affineList, List<RectangleF> okAffineList, int pageNo, int seqNo)
        {
            //记录绘制了几个矩形
            int count = 0;
            // count is the 1-based slot on this side. It forms both the box title and the id
            // suffix.
            foreach (FuZhuDingWeiModel item in affineList)
            {
                count++;
                //绘制模板中的纠偏点矩形
                DrawObject doItemReadOnly = new DrawObject(item.Feature.ToRect(), "");
                doItemReadOnly.DefaultStroke();
                doItemReadOnly.StrokeWidth = 2;
                doItemReadOnly.Title = "纠偏点" + count;
                doItemReadOnly.Stroke = Color.Orange;
                if (seqNo == 1)
                {
                    // Front ids are AFFINE_TYPE followed by 1–3. btnRedrawAffine_Click builds the
                    // same string from the button number to find this box again.
                    doItemReadOnly.Id = AbnormalProcessFormCutModel.AFFINE_TYPE + count;
                    this.cutModelTmpl.AddDrawObject(pageNo, AbnormalProcessFormCutModel.AFFINE_TYPE + count, doItemReadOnly);
                }
                else
                {
                    // The parentheses make the number add first, so count 1 gives AFFINE_TYPE +
                    // "4". Without them the string concatenation would give "31".
                    doItemReadOnly.Id = AbnormalProcessFormCutModel.AFFINE_TYPE + (3 + count);
                    this.cutModelTmpl.AddDrawObject(pageNo, AbnormalProcessFormCutModel.AFFINE_TYPE + (3 + count), doItemReadOnly);
                }
                if (okAffineList != null && okAffineList.Count >= count)
                {
                    // Picks the recognized rectangle at the template mark's position. This assumes
                    // both lists were sorted by quadrant. Template marks past the number of
                    // recognized marks are skipped.
                    RectangleF okRec = okAffineList[count - 1];
                    // The box added to cutModel uses the template rectangle. For example, with
                    // three template marks and two recognized ones, cutModelTmpl gets slots 1–3
                    // and cutModel gets slots 1–2, leaving slot 3 to be redrawn.
                    DrawObject doItemReadOnly2 = new DrawObject(item.Feature.ToRect(), "");
                    doItemReadOnly2.DefaultStroke();
                    doItemReadOnly2.StrokeWidth = 2;
                    doItemReadOnly2.Title = "纠偏点" + count;
                    doItemReadOnly2.Stroke = Color.Orange;
                    if (seqNo == 1)
                    {
                        doItemReadOnly2.Id = AbnormalProcessFormCutModel.AFFINE_TYPE + count;
                        this.cutModel.AddDrawObject(pageNo, AbnormalProcessFormCutModel.AFFINE_TYPE + count, doItemReadOnly2);
                    }
                    else
                    {
                        doItemReadOnly2.Id = AbnormalProcessFormCutModel.AFFINE_TYPE + (3 + count);
                        this.cutModel.AddDrawObject(pageNo, AbnormalProcessFormCutModel.AFFINE_TYPE + (3 + count), doItemReadOnly2);
                    }
                }

            }
        } 

        /// <summary>
        /// Submits the redrawn correction marks. The server call runs off the UI thread, so the
        /// form stays responsive while the card is recognized again.
        /// </summary>
        private void btnSubmitAffine_Click(object sender, EventArgs e)
        {
            if (!CheckClickRate())
            {
                return;
            }
            //判断绘制的矩框数量是否定制的异常矩框数量（目前是3个）来确定是否提交处理
            if (frontAffineList != null && frontAffineList.Count == 3)
            {
                // The count check applies only to a side whose template has exactly three marks. A
                // side with another number of template marks is submitted with whatever boxes it
                // holds.
                if (this.cutModel.FrontCutModel.DrawObjectModelList == null || this.cutModel.FrontCutModel.DrawObjectModelList.Count != 3)
                {
                    MessageBox.Show("答题卡正面缺少纠偏点，请补充！");
                    return;
                }
            }
            if (backAffineList != null && backAffineList.Count == 3)
            {
                if (this.cutModel.BackCutModel.DrawObjectModelList == null || this.cutModel.BackCutModel.DrawObjectModelList.Count != 3)
                {
                    MessageBox.Show("答题卡背面缺少纠偏点，请补充！");
                    return;
                }
            }
            // The front item is added before the back item, and each carries its own PageNo.
            CustomAffineModel customeAffinModel = new CustomAffineModel();
            customeAffinModel.CustomAffineItem = new List<CustomAffineItem>();
            customeAffinModel.CustomAffineItem.Add(ConvertPageToCustom(cutModel.FrontCutModel));
            customeAffinModel.CustomAffineItem.Add(ConvertPageToCustom(cutModel.BackCutModel));
            Func<RecognizeRecord> processCallback = () =>
            {
                // When the real front image is the record's frontPath, the page order stays
                // minPageNo, minPageNo + 1. Otherwise the two are swapped, so each image is paired
                // with its template page.
                int firstPageNo = abnormalChain.GetCurrentRecord().GetRealFrontPath().Equals(abnormalChain.GetCurrentRecord().frontPath) ? minPageNo : minPageNo + 1;
                int secondPageNo = abnormalChain.GetCurrentRecord().GetRealFrontPath().Equals(abnormalChain.GetCurrentRecord().frontPath) ? minPageNo + 1 : minPageNo;
                return RecognizeCardsAfterAffineProcessed(abnormalChain.GetCurrentRecord().frontPath, abnormalChain.GetCurrentRecord().backPath, firstPageNo, secondPageNo, customeAffinModel);
            };
            // Runs on a thread-pool thread. EndInvoke collects the result, and Control.BeginInvoke
            // moves the follow-up onto the UI thread, where it may touch controls and message
            // boxes.
            AsyncCallback asyncCallback = x =>
            {
                RecognizeRecord recognizeRecord = processCallback.EndInvoke(x);
                ReRecognizeCards reRecognizeCards = new ReRecognizeCards(ReRecognizeAffineCardsMehod);
                this.BeginInvoke(reRecognizeCards, recognizeRecord);
            };
            // The delegate's BeginInvoke queues processCallback on the thread pool. The state
            // string is never read by the callback.
            processCallback.BeginInvoke(asyncCallback, "object vlaue");
        }

        /// <summary>
        /// Copies one side's drawn boxes into the request model. A side with no boxes yields an
        /// item with its page number and an empty rectangle list.
        /// </summary>
        private FENVIVIA.CardRecognizer.UI.Abnormal.Model.CustomAffineItem ConvertPageToCustom(SingleCutModel cutModel)
        {
            FENVIVIA.CardRecognizer.UI.Abnormal.Model.CustomAffineItem customAffineItem = new FENVIVIA.CardRecognizer.UI.Abnormal.Model.CustomAffineItem();
            customAffineItem.PageNo = cutModel.PageNo;
            customAffineItem.AffineRect = new List<FENVIVIA.CardRecognizer.UI.Abnormal.Model.CustomAffineRect>();
            if (cutModel.DrawObjectModelList != null)
            {
                foreach (DrawObjectModel model in cutModel.DrawObjectModelList)
                {
                    // The casts truncate toward zero, so a box at X=12.7 is sent as 12.
                    customAffineItem.AffineRect.Add(new FENVIVIA.CardRecognizer.UI.Abnormal.Model.CustomAffineRect((int)model.DrawObject.Area.X, (int)model.DrawObject.Area.Y, (int)model.DrawObject.Area.Width, (int)model.DrawObject.Area.Height));
                }
            }
            return customAffineItem;
        }

        /// <summary>
        /// Runs on the worker thread. It updates the current record's stored result before handing
        /// the record to the shared abnormal-result processing.
        /// </summary>
        private RecognizeRecord RecognizeCardsAfterAffineProcessed(string aCardPath, string bCardPath, int firstPageNo, int secondPageNo, CustomAffineModel customeAffinModel)
        {
            // The recognition mode is 2 in Xphy mode and 1 otherwise.
            string firstCardRecData = new ServerProxy().RecognizeStudentCardAfterAffineProcessed(aCardPath, bCardPath, GlobalParams.IsXphy ? 2 : 1, firstPageNo, secondPageNo, customeAffinModel);
            // An empty reply or the literal text "null" means recognition failed. The method
            // returns null, and the UI callback reports it.
            if (String.IsNullOrEmpty(firstCardRecData) || "null" == firstCardRecData)
            {
                return null;
            }
            //存储该卡第一次识别出来的结果
            AccessDbHelper.Instance.UpdateOriRecognizeResult(aCardPath, firstCardRecData);
            //保存覆盖覆盖云端识别的的结果，并且对识别结果数据进行区分
            abnormalChain.GetCurrentRecord().recognizeResult = RecognizeResult.FromInnerJson(firstCardRecData).ToJson();
            //进行识别结果的处理工作
            return ClientRecognizeService.Instance.ProcessAbnormalResult(abnormalChain.GetCurrentRecord());

        }

        /// <summary>
        /// Runs on the UI thread with the worker's result. A null record or one still marked
        /// AffineUnrecognized is left unsaved, so the user can redraw and submit again.
        /// </summary>
        private void ReRecognizeAffineCardsMehod(RecognizeRecord recognizeRecord)
        {
            if (recognizeRecord == null || recognizeRecord.abnormalType == AbnormalType.AffineUnrecognized)
            {
                MessageBox.Show("识别失败，请重画纠偏点或者选择不处理，进入其他异常继续处理！");
                return;
            }
            // The record is saved before the chain continues and before the count refresh. This
            // way both see the updated state.
            AccessDbHelper.Instance.SaveRecord(recognizeRecord);
            //变更当前异常的数量
            if (recognizeRecord.recognizeStatus == RecognizeStatus.RecognizedAfterHandle)
            {
                //继续原异常链
                father.AbnormalGoOn(recognizeRecord);
            }
            // The affine abnormal count is refreshed whether or not the record left the abnormal
            // state.
            RefreshAbnormalCount(AbnormalType.AffineUnrecognized, false);
        }

        /// <summary>
        /// Skips affine handling. The stored result is rewritten as abnormal and reprocessed, so
        /// the card moves on to the other abnormal types.
        /// </summary>
        private void btnPassAffine_Click(object sender, EventArgs e)
        {
            if (!CheckClickRate())
            {
                return;
            }
            //不处理弹出框
            DialogResult dr = MessageBox.Show("不处理，则该答题卡会依次进入其他类型的异常卡中，确定不处理吗？", "跳过处理确认框", MessageBoxButtons.OKCancel);
            if (dr == DialogResult.Cancel)
            {
                return;
            }
            // This runs synchronously on the UI thread before the worker starts.
            // ProcessAbnormalResult therefore reads the already rewritten recognizeResult.
            CheckAffineResult(abnormalChain.GetCurrentRecord());
            Func<RecognizeRecord> processCallback = () =>
            {
                return ClientRecognizeService.Instance.ProcessAbnormalResult(abnormalChain.GetCurrentRecord());
            };
            AsyncCallback asyncCallback = x =>
            {
                RecognizeRecord recognizeRecord = processCallback.EndInvoke(x);
                AffineGoOn affineGoOn = new AffineGoOn(GoOnCallback);
                this.BeginInvoke(affineGoOn, recognizeRecord);
            };
            processCallback.BeginInvoke(asyncCallback, "object vlaue");
        }

        /// <summary>
        /// The skip path's UI-thread follow-up. Unlike the submit path, it saves whatever record
        /// the processing returned, with no failure check.
        /// </summary>
        private void GoOnCallback(RecognizeRecord recognizeRecord)
        {
            AccessDbHelper.Instance.SaveRecord(recognizeRecord);
            //变更当前异常的数量
            if (recognizeRecord.recognizeStatus == RecognizeStatus.RecognizedAfterHandle)
            {
                //继续原异常链
                father.AbnormalGoOn(recognizeRecord); 
            }
            RefreshAbnormalCount(FENVIVIA.CardRecognizer.Model.ClientRecognize.AbnormalType.AffineUnrecognized, false);
        }

        /// <summary>
        /// Marks every page result that lacks all three location markers as a correction failure.
        /// It then writes the changed object back to the record; without the final ToJson the edits
        /// would be lost.
        /// </summary>
        private void CheckAffineResult(RecognizeRecord record)
        {
            RecognizeResult result = RecognizeResult.FromJson(record.recognizeResult);
            //处理传统模式的卡片种的矫正异常纠错
            bool hasLocationMarker;
            foreach (KeyValuePair<string, SingleRecognizeResult> item in result.RecognizeResults)
            {
                // 无效卡的判断
                if (item.Value.paper_number.code.Equals(Constant.S_1001))
                {
                    continue;
                }
                // A page counts as located if its affine value contains any one of the three
                // marker constants. Only pages where all three are missing are downgraded.
                hasLocationMarker = item.Value.affine_result.value.Contains(Constant.AFFINE_RESULT_LOCATION) || item.Value.affine_result.value.Contains(Constant.AFFINE_RESULT_OBJ) || item.Value.affine_result.value.Contains(Constant.AFFINE_RESULT_OPT);
                if (!hasLocationMarker)
                {
                    //不属于超过2处未识别到异常校正区域
                    ProcessNormalToAbnormal(item.Value);
                }
            }
            //处理完成，将记录的识别结果进行覆盖
            record.recognizeResult = result.ToJson();
        }

        /// <summary>
        /// Changes the page's affine code to S_9999 and turns each success code it covers into its
        /// error counterpart. Only sections that exist and carry the success code are touched.
        /// </summary>
        private void ProcessNormalToAbnormal(SingleRecognizeResult itemValue)
        {
            //统一改成矫正异常
            itemValue.affine_result.code = Constant.S_9999;
            //主观题
            if (itemValue.subject_mark != null && itemValue.subject_mark.code.Equals(Constant.S_8000))
            {
                itemValue.subject_mark.code = Constant.E_8001;
            }
            //缺考／违纪／作废
            if (itemValue.absent_mark != null && itemValue.absent_mark.code.Equals(Constant.S_5000))
            {
                itemValue.absent_mark.code = Constant.E_5001;
            }
            if (itemValue.abpaper_mark != null && itemValue.abpaper_mark.code.Equals(Constant.S_6000))
            {
                itemValue.abpaper_mark.code = Constant.E_6001;
            }
            //客观题选择题，刷掉原异常列表
            if (itemValue.objective_question != null && itemValue.objective_question.code.Equals(Constant.S_3000))
            {
                // Only the value list is reset here; the objective and elective codes keep their
                // success values.
                itemValue.objective_question.value = new List<ObjQuestionItem>();
            }
            //主观题选择题，刷掉原异常列表
            if (itemValue.elective_question != null && itemValue.elective_question.code.Equals(Constant.S_4000))
            {
                itemValue.elective_question.value = new List<QuestionGroupItem>();
            }
            //有效考生号码，不考虑了，这次可以识别了

            //xphy模式下的主观题情况
            if (GlobalParams.IsXphy)
            {
                // Subjective scores are cleared only in Xphy mode, and only when their code is
                // S_7000.
                if (itemValue.subjective_question_score != null && itemValue.subjective_question_score.code.Equals(Constant.S_7000))
                {
                    itemValue.subjective_question_score.value = new List<SubjectiveQuestionItem>();
                }
            }
        }

        /// <summary>
        /// The slot number is the last character of the label name, so labels lblAffine1 to
        /// lblAffine6 map to 1–6. Slots 1–3 read frontAffineList and slots 4–6 read backAffineList.
        /// </summary>
        private void lblAffine_Click(object sender, EventArgs e)
        {
            //获取矫正框的名字，并将对应区域移动到显示中心处
            string lblName = ((Label)sender).Name;
            //在lblAffine1-lblAffine6中获取序号，从1编号进行处理
            int index = Int32.Parse(lblName.Substring(lblName.Length - 1));
            // (index - 1) % 3 is the position within the side. For example, slot 5 gives position
            // 1, so it needs at least two back marks. A slot with no template mark does nothing.
            if ((index <= 3 ? frontAffineList : backAffineList).Count <= (index - 1) % 3)
            {
                return;
            }
            if (index <= 3)
            {
                FuZhuDingWeiModel fuZhuDingWeiModel = frontAffineList[index - 1];
                RectModel rectModel = fuZhuDingWeiModel.Feature;
                MoveAffineAbnormalAreaToCenter(true, rectModel.ToRect());
            }
            else
            {
                FuZhuDingWeiModel fuZhuDingWeiModel = backAffineList[index - 4];
                RectModel rectModel = fuZhuDingWeiModel.Feature;
                MoveAffineAbnormalAreaToCenter(false, rectModel.ToRect());
            }
        }

        /// <summary>
        /// Starts redrawing one slot. It stores the button in redrawAffineButton, because
        /// CallBackAfterDrawingAffine reads the slot number from it.
        /// </summary>
        private void btnRedrawAffine_Click(object sender, EventArgs e)
        {
            //每次绘制之前对变量进行赋值
            redrawAffineButton = (Button)sender;
            string name = redrawAffineButton.Name;
            int index = Int32.Parse(name.Substring(name.Length - 1));
            if ((index <= 3 ? frontAffineList : backAffineList).Count <= (index - 1) % 3)
            {
                return;
            }
            // The slot is shown as not OK until a new box is accepted.
            ChangeImageNoOk(index, redrawAffineButton);
            // This id equals the one FillAffineBorderForPage gave the slot, so the old box is the
            // one removed from cutModel and from the view.
            string specId = AbnormalProcessFormCutModel.AFFINE_TYPE + index;
            //进入切割状态
            if (index <= 3)
            {
                FuZhuDingWeiModel fuZhuDingWeiModel = frontAffineList[index - 1];
                RectModel rectModel = fuZhuDingWeiModel.Feature;
                MoveAffineAbnormalAreaToCenter(true, rectModel.ToRect());
                //清除qsId下相同的画框；改为删除qsId前缀下相同的所有画框
                this.cutModel.DeleteDrawObjectByQsId(specId);
                DeleteDrawObjectByQsId(true, specId);
                DrawingQsId = specId;
                // The front branch always sets minPageNo here, and the back branch sets minPageNo
                // + 1. DrawNewAffine uses this page and DrawingQsId.
                DrawingPageNo = index > 3 ? minPageNo + 1 : minPageNo;
            }
            else
            {
                FuZhuDingWeiModel fuZhuDingWeiModel = backAffineList[index - 4];
                RectModel rectModel = fuZhuDingWeiModel.Feature;
                MoveAffineAbnormalAreaToCenter(false, rectModel.ToRect());
                //清除qsId下相同的画框；改为删除qsId前缀下相同的所有画框
                this.cutModel.DeleteDrawObjectByQsId(specId);
                DeleteDrawObjectByQsId(false, specId);
                DrawingQsId = specId;
                DrawingPageNo = index > 3 ? minPageNo + 1 : minPageNo;
            }
            //开始绘制
            GlobalParams.HasSelected = true;
        }

        //绘制结束，回调
        public void CallBackAfterDrawingAffine(RectangleF rect)
        {
            // This relies on the redrawAffineButton field set by the last redraw click, and has no other
            // record of which slot is being drawn.
            string name = redrawAffineButton.Name;
            // The slot number is read from the same last-character rule as the redraw button name.
            int index = Int32.Parse(name.Substring(name.Length - 1));
            //因为不能涂改框让他没过就没过
            if (DrawNewAffine(rect, index, DrawingQsId, DrawingPageNo, cutModel))
            {
                ChangeImageOk(index, redrawAffineButton);
                // HasSelected is cleared only when the box is accepted. After a rejected box it
                // stays true, so the user can draw again.
                GlobalParams.HasSelected = false;
            }
            else
            {
                MessageBox.Show("绘制区域不对，绘制失败！");
            }
        }

        /// <summary>
        /// Slots 1–6 swap their icon to the OK image. Any other index only recolours the button.
        /// </summary>
        private void ChangeImageOk(int index, Button button)
        {
            if (index == 1)
            {
                affinePic1.Image = global::FENVIVIA.MainApp.Properties.Resources.ing;
            }
            if (index == 2)
            {
                affinePic2.Image = global::FENVIVIA.MainApp.Properties.Resources.ing;
            }
            if (index == 3)
            {
                affinePic3.Image = global::FENVIVIA.MainApp.Properties.Resources.ing;
            }
            if (index == 4)
            {
                affinePic4.Image = global::FENVIVIA.MainApp.Properties.Resources.ing;
            }
            if (index == 5)
            {
                affinePic5.Image = global::FENVIVIA.MainApp.Properties.Resources.ing;
            }
            if (index == 6)
            {
                affinePic6.Image = global::FENVIVIA.MainApp.Properties.Resources.ing;
            }
            // Green marks the slot as passed; ChangeImageNoOk sets the failing colour.
            button.BackColor = System.Drawing.Color.MediumSeaGreen;
        }

        /// <summary>
        /// Mirror of ChangeImageOk: it shows the failure icon for slots 1–6 and recolours the
        /// button.
        /// </summary>
        private void ChangeImageNoOk(int index, Button button)
        {
            if (index == 1)
            {
                affinePic1.Image = global::FENVIVIA.MainApp.Properties.Resources.noOk;
            }
            if (index == 2)
            {
                affinePic2.Image = global::FENVIVIA.MainApp.Properties.Resources.noOk;
            }
            if (index == 3)
            {
                affinePic3.Image = global::FENVIVIA.MainApp.Properties.Resources.noOk;
            }
            if (index == 4)
            {
                affinePic4.Image = global::FENVIVIA.MainApp.Properties.Resources.noOk;
            }
            if (index == 5)
            {
                affinePic5.Image = global::FENVIVIA.MainApp.Properties.Resources.noOk;
            }
            if (index == 6)
            {
                affinePic6.Image = global::FENVIVIA.MainApp.Properties.Resources.noOk;
            }
            button.BackColor = System.Drawing.Color.SandyBrown;
        }

        /// <summary>
        /// Resets the subject panel to its first page choice and shows the current subject name. It
        /// draws the subject box and returns the cut type that identifies this step.
        /// </summary>
        private string InitSubject()
        {
            cbbSubjectSelectPage.SelectedIndex = 0;
            lblSubjectName.Text = currentSubjectName;
            FillSubjectBorder();
            return AbnormalProcessFormCutModel.SUBJECT_TYPE;
        }

        /// <summary>
        /// Adds the template's subject box to cutModel. It uses the first page's subject if that
        /// page has one, otherwise the next page's.
        /// </summary>
        private void FillSubjectBorder()
        {
            //填充最小页码的Subject，若没有，则填充最大页的subject
            int minPageNo = abnormalChain.GetCurrentRecord().FindMinPageNo();
            // This local minPageNo hides the field of the same name, so the field set by
            // FillAffineBorder is left unchanged.
            int maxPageNo = minPageNo + 1;
            PageDto page = GlobalParams.tmplDto.Pages.Find(item => item.pageNo == minPageNo);
            if (page.Subject == null)
            {
                page = GlobalParams.tmplDto.Pages.Find(item => item.pageNo == maxPageNo);
            }
            //绘制切割模式下的矩形。
            DrawObject doSubject = new DrawObject(page.Subject.Border.ToRect(), "");
            doSubject.DefaultStroke();
            doSubject.StrokeWidth = 3;
            doSubject.Title = "学科标识框";
            // The box is registered under the page that actually holds the subject. If the first
            // page has no subject, that is minPageNo + 1.
            this.cutModel.AddDrawObject(page.pageNo, AbnormalProcessFormCutModel.SUBJECT_TYPE, doSubject);
        }
    }
}
