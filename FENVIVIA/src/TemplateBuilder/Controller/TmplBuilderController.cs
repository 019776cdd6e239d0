/*
 * Drives a multi-page answer-card template editor and its round trip to the server. Loading
 * fetches the paper structure into the Paper* lists, then either rebuilds pages from a saved
 * template or creates empty pages from blank card images, filling PageList and making its first
 * entry CurrentPage. Drawing actions pass through WantAction and ValidateTmplActionType, and
 * NewTemplate turns a canvas rectangle into template objects placed in CurrentPage.TmplList and
 * DrawAreaView.GraphicsList, with events telling the UI what changed. Saving serializes every page
 * to a TmplDto, refreshes the structure, runs ValidateTmpl, sends the JSON, then polls
 * verification on a timer while a modal result form is open. HttpModel and UserModel must be set
 * before InitServerProxy, and CanvasSize and DrawAreaView before any drawing action.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using FENVIVIA.Common.Http;
using FENVIVIA.Common.Model.Tmpl;
using FENVIVIA.MainApp.TemplateBuilder.Model;
using FENVIVIA.MainApp.TemplateBuilder.UI;
using FENVIVIA.MainApp.UI;
using FENVIVIA.TemplateBuilder.CV;
using FENVIVIA.TemplateBuilder.Model;
using FENVIVIA.TemplateBuilder.UI;
using FENVIVIA.TemplateBuilder.UI.Draw;
using FENVIVIA.BlankCardUploader.Model;
using TemplateBuilder.Util;

namespace FENVIVIA.TemplateBuilder.Controller
{
    /// <summary>
    /// Singleton controller for the template builder. It holds all pages, runs the drawing actions,
    /// validates and saves the template, and polls the server for verification.
    /// </summary>
    public class TmplBuilderController
    {
        /// <summary>
        /// Backing field for Instance. It is null until the first access and again after
        /// DisposeResource.
        /// </summary>
        private static TmplBuilderController instance;

        /// <summary>
        /// Created by InitServerProxy. Every load, save and verification request goes through it,
        /// so none of those paths can work before it is set.
        /// </summary>
        public ServerProxy ServerProxy { get; set; }

        /// <summary>
        /// Size of the drawing canvas in client units. ClientToImg divides the image size by it,
        /// and WantAction uses it to size the blank page mark.
        /// </summary>
        public Size CanvasSize { get; set; }

        /// <summary>
        /// Canvas whose GraphicsList receives the draw objects of each new template. NewTemplate
        /// and WantAction use it without a null check, so it must be assigned before any drawing
        /// action.
        /// </summary>
        public DrawArea DrawAreaView { get; set; }

        /// <summary>
        /// One entry per card side, in the order used for saving. GetTmpl writes each entry's index
        /// as its page number, and ValidateTmpl treats entries 2k and 2k+1 as the front and back of
        /// one sheet.
        /// </summary>
        public List<TmplBuilderModel> PageList = new List<TmplBuilderModel>();

        /// <summary>
        /// Page that drawing, selection, deletion and action checks act on. It starts as a
        /// standalone model that is not in PageList and is replaced by PageList[0] after loading
        /// and by SwitchPage.
        /// </summary>
        public TmplBuilderModel CurrentPage = new TmplBuilderModel();

        /// <summary>
        /// Polling timer for server verification. SaveTmplInfoToDB assigns a new one on every save,
        /// and asyncGetVeryResult compares the event source with this field to drop ticks from
        /// older timers.
        /// </summary>
        private System.Timers.Timer getTmplVeryResultTimer;
        /// <summary>
        /// Times measured from the Unix epoch. tsStart is set when a save finishes and tsEnd on
        /// each waiting poll, and their difference is compared with the 60 second limit.
        /// </summary>
        private TimeSpan tsStart;
        private TimeSpan tsEnd;
        /// <summary>
        /// Poll counter since the last reset. It sets how many dots the waiting text shows, and
        /// while it is below 3 a poll only animates and ignores the result codes.
        /// </summary>
        private int waitCheckNum;
        /// <summary>
        /// One result form is reused for every save and reset before each poll.
        /// </summary>
        private VeryResultForm veryResultForm = new VeryResultForm();

        /// <summary>
        /// Absent mark state read by SaveTmplInfoToDB when validation reports only a missing absent
        /// mark. It is 0 until a load or a save sets it.
        /// </summary>
        private int absentStatus;

        /// <summary>
        /// Backing field for TempDir. A null value makes the next access create a new directory.
        /// </summary>
        private string tempDir;

        /// <summary>
        /// Raw paper structure JSON from the last fetch that stores it.
        /// GetPaperKeguantiOptionsCount and checkPaperKeguantiOptions parse it during validation
        /// instead of requesting the structure again.
        /// </summary>
        private string paperConstruction;
        /// <summary>
        /// AB paper type from the paper structure. ValidateTmpl requires an AB paper mark when it
        /// is "AB", and ValidateTmplActionType refuses that mark when it is "Single".
        /// </summary>
        public string abPaperType;
        public string subjectMarkMode;

        /// <summary>
        /// Objective questions as (QuestionName, QuestionId) pairs. ValidateTmpl uses only the
        /// number of entries, which must equal the number of distinct question ids marked on the
        /// template.
        /// </summary>
        public List<KeyValuePair<string, string>> PaperKeguantiDic = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Objective questions as (QuestionId, SelectAnswerNums) pairs. It is filled during loading
        /// only, and a save does not refresh it.
        /// </summary>
        public List<KeyValuePair<string, string>> PaperKeguantiOptionDic = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Elective groups as built by GetXuankaotiDic. ValidateTmpl compares their count with the
        /// distinct elective group ids found on the template.
        /// </summary>
        public List<KeyValuePair<string, string>> PaperXuankaotiDic = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Subjective questions as (QuestionName, QuestionId) pairs. Its count is compared with the
        /// marked subjective question ids unless the mark mode is "online".
        /// </summary>
        public List<KeyValuePair<string, string>> PaperSubjectiveDic = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Maps subjective QuestionId to full score. Filled during load and save and read by
        /// ValidateTmpl.
        /// </summary>
        public Dictionary<string, string> PaperSubjectiveScoreDic = new Dictionary<string, string>();

        /// <summary>
        /// Returns the shared controller and creates it on first access. After DisposeResource the
        /// next access creates a fresh one with no pages and empty structure lists.
        /// </summary>
        public static TmplBuilderController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TmplBuilderController();
                }
                return instance;
            }
        }

        /// <summary>
        /// Public, so a controller can also be created apart from Instance. ValidateTmpl reads the
        /// subjective score map through Instance, not through the object it runs on.
        /// </summary>
        public TmplBuilderController()
        {
        }

        /// <summary>
        /// Raised by OpenNewImageFile with the page whose image was replaced. Like every event of
        /// this class it is raised with a null sender.
        /// </summary>
        public event EventHandler<TmplBuilderModel> CardImageChanged;

        /// <summary>
        /// Raised by WantAction with the action type that was requested, whatever the check
        /// decided.
        /// </summary>
        public event EventHandler<string> WantActionChanged;

        /// <summary>
        /// Raised once for each template that NewTemplate adds, including every block of a batch or
        /// of a score-box set, after its draw objects are on the canvas.
        /// </summary>
        public event EventHandler<BaseTmpl> TmplAdded;

        /// <summary>
        /// Raised by DeleteSelected once for each template that a delete handler removed from the
        /// current page.
        /// </summary>
        public event EventHandler<BaseTmpl> TmplDeleted;

        /// <summary>
        /// Raised by SelectTmpl with the template that owns the clicked draw object.
        /// </summary>
        public event EventHandler<BaseTmpl> TmplSelected;

        /// <summary>
        /// Raised by SwitchPage with the new index after CurrentPage has already changed.
        /// </summary>
        public event EventHandler<int> PageIndexChanged;

        /// <summary>
        /// Raised when loading ends. The argument is PageList when at least one page loaded, and
        /// null when none did or loading failed.
        /// </summary>
        public event EventHandler<List<TmplBuilderModel>> AllPageLoaded;

        /// <summary>
        /// Maps a draw object to the template on the current page that owns it and raises
        /// TmplSelected with that template. An object owned by no template raises nothing.
        /// </summary>
        public void SelectTmpl(DrawObject obj)
        {
            BaseTmpl tmpl = GetTmplByDrawObject(obj);
            if (tmpl != null)
            {
                if (TmplSelected != null)
                {
                    TmplSelected(null, tmpl);
                }
            }
        }

        /// <summary>
        /// Replaces the current page's image with a corrected copy of the chosen file and tells
        /// listeners. The bitmap comes from Image.FromFile, which keeps its file open while the
        /// bitmap exists.
        /// </summary>
        public void OpenNewImageFile(string filename)
        {
            CurrentPage.CardPath = CvUtil.ZCorrection(filename);
            // The page now points at the corrected file that ZCorrection returns, not at the file
            // that was chosen.
            CurrentPage.CardImage = Image.FromFile(CurrentPage.CardPath) as Bitmap;
            // ImageSize feeds ClientToImg and the saved page border, so it has to follow every
            // change of the image.
            CurrentPage.ImageSize = CurrentPage.CardImage.Size;
            if (CardImageChanged != null)
            {
                CardImageChanged(null, CurrentPage);
            }
        }

        public void OpenTmplFile(string filename)
        {
            string text = File.ReadAllText(filename);
        }

        /// <summary>
        /// Starts a drawing action on the current page. The requested type is checked first, and a
        /// refusal leaves the action at "Select" and may hand back an existing template, which is
        /// then selected on the canvas so the user sees where it is.
        /// </summary>
        public void WantAction(string type)
        {
            BaseTmpl tmpl;
            // ValidateTmplActionType may show a message box, and it returns null for an unknown
            // type, which leaves the page with no action at all.
            CurrentPage.ActionType = ValidateTmplActionType(type, out tmpl);

            if (CurrentPage.ActionType == "QueKao")
            {
                RectangleF rect;
                if (CanvasSize.Width > 200 && CanvasSize.Height > 200)
                {
                    // A blank page mark covers the canvas inset by 100 on each side, for example
                    // (100,100,600,400) on an 800×600 canvas. On a canvas 200 or smaller in either
                    // dimension it covers the whole canvas.
                    rect = new RectangleF(100, 100, CanvasSize.Width - 200, CanvasSize.Height - 200);
                }
                else
                {
                    rect = new RectangleF(0, 0, CanvasSize.Width, CanvasSize.Height);
                }
                // NewTemplate reads CurrentPage.ActionType, which is still "QueKao" at this point,
                // so creating the mark must happen before the action is reset.
                NewTemplate(rect);
                // The blank page mark is created immediately, without drawing, and the tool goes
                // back to selection.
                CurrentPage.ActionType = "Select";
                DrawAreaView.Refresh();
            }
            else if (tmpl != null)
            {
                // Clears any other selection first so that only the first draw object of the
                // existing template ends up selected.
                this.DrawAreaView.GraphicsList.UnselectAll();
                if (tmpl.DrawObjects().Count > 0)
                    tmpl.DrawObjects()[0].Select();
                this.DrawAreaView.Refresh();
            }

            // Listeners get the requested type, even when it was replaced by "Select" or null.
            if (WantActionChanged != null)
            {
                WantActionChanged(null, type);
            }
        }

        /// <summary>
        /// Turns a rectangle drawn on the canvas into one or more templates of the kind named by
        /// CurrentPage.ActionType. Each template class analyses that area of CurrentPage.CardImage.
        /// A failing case shows a message and returns with nothing added. Single templates go
        /// through the shared tail at the end of the method, while the batch and score-box cases
        /// add their own templates and return early.
        /// </summary>
        public void NewTemplate(RectangleF ps)
        {
            BaseTmpl tmpl = null;
            // Every template is built from image coordinates, and the canvas rectangle itself is
            // not kept.
            RectangleF imgP = ClientToImg(ps);

            switch (CurrentPage.ActionType)
            {
                case "ShiBie":
                    // Page number point, barcode, AB, blank page, watermark and positioning line
                    // templates are accepted without any success check.
                    tmpl = new ShiBieTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);
                    break;
                case "FuZhuDingWei":
                    tmpl = new FuZhuDingWeiTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);
                    // A blank area is rejected before the success flag is checked, so it gets its
                    // own message.
                    if (((FuZhuDingWeiTmpl)tmpl).IsBlankArea)
                    {
                        MessageBox.Show("绘制区域无内容，请重新绘制！");
                        return;
                    }
                    if (!tmpl.IsCreatedSuccessful)
                    {
                        MessageBox.Show("绘制区域不利于识别，请重新绘制！");
                        return;
                    }
                    break;
                case "KeGuanTi":
                    tmpl = new KeGuanTiTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);
                    if (!tmpl.IsCreatedSuccessful)
                    {
                        MessageBox.Show("客观题绘制失败！");
                        return;
                    }
                    break;
                case "KeGuanTiBatch":
                    try {
                        // The batch object only splits the drawn area into blocks. It is never
                        // added to the page itself.
                        KeGuanTiBatchTmpl batchTmpl = new KeGuanTiBatchTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);

                        if (batchTmpl.IsCreatedSuccessful == false)
                        {
                            MessageBox.Show("客观题绘制失败！");
                            return;
                        }

                        // Each block carries its own rectangle, question count, question numbers
                        // and names, while orientation and options per question come from the
                        // batch as a whole.
                        List<KeGuanTiBatchBlock> blocks = batchTmpl.BlockModelList;

                        List<BaseTmpl> kgTmpls = new List<BaseTmpl>();

                        foreach (KeGuanTiBatchBlock blockModel in blocks)
                        {
                            // Each block becomes its own objective template. The option count is
                            // options per question times questions in the block, for example 4 × 5
                            // = 20.
                            BaseTmpl subTmpl = new KeGuanTiTmpl(CurrentPage.CardImage, blockModel.BlockRect.X, blockModel.BlockRect.Y,
                                blockModel.BlockRect.Width, blockModel.BlockRect.Height, batchTmpl.QsOrientation,
                                blockModel.QsCount, blockModel.QuestionNos, blockModel.QuestionNames,
                                batchTmpl.OptionsCount * blockModel.QsCount, (int)OptionIdentType.Rectangle);
                            kgTmpls.Add(subTmpl);
                        }

                        // All blocks are built before any is added, so a constructor that throws
                        // leaves the page unchanged. Once adding starts, each block is placed by
                        // AddNewTmpl, put on the canvas and announced in turn.
                        foreach (BaseTmpl kgTmpl in kgTmpls)
                        {
                            AddNewTmpl(kgTmpl);
                            List<DrawObject> subDoList = kgTmpl.DrawObjects();
                            if (subDoList != null)
                            {
                                foreach (DrawObject subDo in subDoList)
                                    DrawAreaView.GraphicsList.Add(subDo);
                            }

                            if (TmplAdded != null)
                            {
                                TmplAdded(null, kgTmpl);
                            }
                        }

                        // The new blocks are left unselected after being added.
                        DrawAreaView.GraphicsList.UnselectAll();

                    }
                    catch (Exception) {
                        // Any exception from building or adding blocks ends here with a message.
                        // Blocks that were added before the exception stay on the page.
                        MessageBox.Show("客观题绘制失败！请检查各项参数是否设置正确；或者请一块一块绘制！");
                    }
                    // The batch added its templates itself, so the shared tail below is skipped.
                    return;
                case "Barcode":
                    tmpl = new BarcodeTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);
                    break;
                case "AB":
                    tmpl = new ABTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);
                    break;
                case "QueKao":
                    tmpl = new QueKaoTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);
                    break;
                case "XuanKaoTi":
                    tmpl = new XuanKaoTiTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);
                    if (!tmpl.IsCreatedSuccessful)
                    {
                        MessageBox.Show("选考题绘制失败！");
                        return;
                    }
                    break;
                case "Watermark":
                    tmpl = new WatermarkTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);
                    break;
                case "ShiBieLine":
                    tmpl = new ShiBieLineTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);
                    break;
                case "Absent":
                    tmpl = new AbsentTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);
                    if (!tmpl.IsCreatedSuccessful)
                    {
                        MessageBox.Show("缺考标识绘制不规范，请重新绘制！");
                        return;
                    }
                    break;
                case "ABPaper":
                    // Unlike the other checked kinds, an AB paper mark that fails its check is
                    // still added after the warning, so the user can move it into place
                    // afterwards.
                    tmpl = new ABPaperTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);
                    if (!tmpl.IsCreatedSuccessful)
                    {
                        MessageBox.Show("如果AB卷的标识区域没有画准，请自行调整一下AB卷标识区域的位置。");
                    }
                    break;
                case "SubjectiveScore":
                    tmpl = new SubjectiveScoreTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);

                    if (!tmpl.IsCreatedSuccessful)
                    {
                        SubjectiveScoreTmpl t = (SubjectiveScoreTmpl)tmpl;
                        // The negative codes match the shape checks repeated in ValidateTmpl: -1
                        // overlap, -2 unequal shapes, -3 more than one row, -4 wrong number of
                        // boxes.
                        if (t.createResultRet == -1)
                        {
                            MessageBox.Show("主观题绘制失败，分数点有重叠区域！");
                        }
                        else if (t.createResultRet == -2) {
                            MessageBox.Show("主观题绘制失败，各分数点区域形状相差较大");
                        }
                        else if (t.createResultRet == -3)
                        {
                            MessageBox.Show("主观题绘制失败，分数点区域不支持多行");
                        }
                        else if (t.createResultRet == -4)
                        {
                            MessageBox.Show("主观题绘制失败，您绘制的分数点区域个数与应有的分数点数不符");
                        }
                        else { 
                            MessageBox.Show("主观题绘制失败！");
                        }
                        return;
                    }
                    break;
                case "SubjectiveBorder":
                    // SubjectiveBorder detects score boxes inside the drawn area. On success the
                    // three output lists are index-aligned, so entry i of each belongs to the same
                    // question.
                    List<OpenCvSharp.Rect> subjectiveRectList = new List<OpenCvSharp.Rect>();
                    List<OpenCvSharp.Rect> minRectList = new List<OpenCvSharp.Rect>();
                    List<OpenCvSharp.Rect> maxRectList = new List<OpenCvSharp.Rect>();
                    bool b = SubjectiveScoreTmpl.CreateSubjectivScoreTmpls(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height, true, out minRectList,out maxRectList,out subjectiveRectList);
                    if (!b)
                    {
                        MessageBox.Show("主观题绘制失败！");
                        return;
                    }
                    else
                    {
                        List<BaseTmpl> scoreList = new List<BaseTmpl>();
                        // One score template is built per detected entry, from the detected
                        // rectangles rather than the drawn one, and i is passed as the template's
                        // index.
                        for (int i = 0; i < minRectList.Count; i++)
                        {
                            // The question for box i is taken from the matcher form's combo values
                            // by the same index. The value is used as a key into
                            // PaperSubjectiveScoreDic, which is keyed by QuestionId, and a missing
                            // key throws.
                            string questionName = PaperSubjectiveBorderMatcherForm.ComBoxValueList[i];
                            string question = PaperSubjectiveScoreDic[questionName];
                            BaseTmpl newTmpl = new SubjectiveScoreTmpl((float)subjectiveRectList[i].X, (float)subjectiveRectList[i].Y,
                            (float)subjectiveRectList[i].Width, (float)subjectiveRectList[i].Height, minRectList[i], maxRectList[i], subjectiveRectList[i], i, question);
                            scoreList.Add(newTmpl);
                        }

                        // Adding follows the same steps as the batch case: model list first, then
                        // canvas, then TmplAdded.
                        foreach (BaseTmpl kgTmpl in scoreList)
                        {
                            AddNewTmpl(kgTmpl);
                            List<DrawObject> subDoList = kgTmpl.DrawObjects();
                            if (subDoList != null)
                            {
                                foreach (DrawObject subDo in subDoList)
                                    DrawAreaView.GraphicsList.Add(subDo);
                            }

                            if (TmplAdded != null)
                            {
                                TmplAdded(null, kgTmpl);
                            }
                        }

                        DrawAreaView.GraphicsList.UnselectAll();
                    }
                    // Returns for both outcomes, so the shared tail never runs with tmpl still
                    // null.
                    return;
                case "Subject":
                    tmpl = new SubjectTmpl(CurrentPage.CardImage, imgP.X, imgP.Y, imgP.Width, imgP.Height);
                    // Only a blank area rejects a subject mark. IsCreatedSuccessful is not checked
                    // for this kind.
                    if (((SubjectTmpl)tmpl).IsBlankArea)
                    {
                        MessageBox.Show("绘制区域无内容，请重新绘制！");
                        return;
                    }
                    break;
                default:
                    break;
            }

            // The template joins TmplList before its draw objects reach the canvas, so
            // GetTmplByDrawObject can find it as soon as it is shown and TmplAdded listeners see
            // it already in the list.
            AddNewTmpl(tmpl);
            List<DrawObject> doList = tmpl.DrawObjects();
            if (doList != null)
            {
                foreach (DrawObject italic in doList)
                    DrawAreaView.GraphicsList.Add(italic);
            }

            if (TmplAdded != null)
            {
                TmplAdded(null, tmpl);
            }
        }

        /// <summary>
        /// Keeps templates of one type next to each other in the list. It walks backwards from the
        /// end. A type without IQuestionNo goes right after the last item of its type. A type with
        /// IQuestionNo goes after the last item of its type whose first question number is not
        /// greater than its own. If every item of that type has a greater number, it goes before
        /// the first of them. Example: existing blocks start at 1, 11 and 21. A new block starting
        /// at 15 lands between 11 and 21, and one starting at 11 lands after the existing 11. A
        /// type that is not yet in the list is appended at the end.
        /// </summary>
        private void AddNewTmpl(BaseTmpl tmpl)
        {
            // i starts at Count and is decremented before each pass, so the loop visits indexes
            // Count-1 down to 0.
            int i = CurrentPage.TmplList.Count;
            bool passedLargerOfSameType = false;

            while (i-- > 0)
            {
                BaseTmpl item = CurrentPage.TmplList[i];
                if (tmpl.GetTmplType().Equals(item.GetTmplType()))
                {
                    // 针对客观题做特殊处理，插入列表时根据题号顺序，保证随后判卷时能正确找到题目
                    if (tmpl is IQuestionNo)
                    {
                        // This records that a same-type item with a larger first number has been
                        // passed. If the scan then reaches an item of another type, the new
                        // template goes just after that item, ahead of the run of its own type.
                        passedLargerOfSameType = true;

                        // The existing item is of the same template type, so it also implements
                        // IQuestionNo and the cast yields a value.
                        int unit = (tmpl as IQuestionNo).GetFirstQuestionNo();
                        int search = (item as IQuestionNo).GetFirstQuestionNo();
                        if (unit >= search)
                        {
                            CurrentPage.TmplList.Insert(i + 1, tmpl);
                            passedLargerOfSameType = false;
                            return;
                        }
                        else if (i == 0) {
                            CurrentPage.TmplList.Insert(i, tmpl);
                            return;
                        }
                    }
                    else
                    {
                        CurrentPage.TmplList.Insert(i + 1, tmpl);
                        return;
                    }
                }
                else if (passedLargerOfSameType)
                {
                    CurrentPage.TmplList.Insert(i + 1, tmpl);
                    return;
                }
              
            }
            // Reached only when the list holds no template of this type, including an empty list.
            CurrentPage.TmplList.Add(tmpl);
            return;
        }

        /// <summary>
        /// Delete handlers may remove templates from the page list. Comparing snapshots taken
        /// before and after finds what was removed, and TmplDeleted is raised in the original
        /// order.
        /// </summary>
        internal void DeleteSelected(GraphicsList graphicsList)
        {
            List<BaseTmpl> tmpls = new List<BaseTmpl>(CurrentPage.TmplList);

            foreach (DrawObject drawObject in graphicsList.GetSelected())
            {
                // Each selected draw object runs its own delete handler with both the template
                // list and the canvas list, and that handler decides what to remove from them.
                drawObject.FireDeleteEvent(CurrentPage.TmplList, graphicsList.List);
            }

            List<BaseTmpl> tmpls2 = new List<BaseTmpl>(CurrentPage.TmplList);
            // Removed templates are reported in their former list order, each one once.
            foreach (BaseTmpl orgTmpl in tmpls)
            {
                if (!tmpls2.Contains(orgTmpl))
                {
                    if (TmplDeleted != null)
                    {
                        TmplDeleted(null, orgTmpl);
                    }
                }
            }
        }
        /// <summary>
        /// Finding a match also sets the page action to "Select", so calling this only as a check
        /// still changes the current action.
        /// </summary>
        public BaseTmpl GetExsitedItem(Constent.TmplType itemType)
        {
            // Scans the current page only and returns the first template of that type in list
            // order.
            foreach (BaseTmpl t in CurrentPage.TmplList)
            {
                if (itemType == t.GetTmplType())
                {
                    CurrentPage.ActionType = "Select";
                    return t;
                }
            }
            return null;
        }
        /// <summary>
        /// Selects only the first draw object of the first matching template and does not unselect
        /// others.
        /// </summary>
        public void SynSelectStateToDrawArea(string guid)
        {
            // The guid is compared with each template's GetId. A null guid throws, and an unknown
            // guid changes nothing.
            foreach (BaseTmpl t in CurrentPage.TmplList)
            {
                if (guid.Equals(t.GetId()))
                {
                    if (t.DrawObjects().Count > 0)
                        t.DrawObjects()[0].Select();
                    break;
                }
            }

        }

        /// <summary>
        /// Draw objects are matched by reference. The first template on the current page that holds
        /// the object wins, and null means no template owns it.
        /// </summary>
        private BaseTmpl GetTmplByDrawObject(DrawObject dObject)
        {
            foreach (BaseTmpl tmpl in CurrentPage.TmplList)
            {
                List<DrawObject> ilist = tmpl.DrawObjects();
                foreach (DrawObject item in ilist)
                {
                    if (item == dObject)
                    {
                        return tmpl;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The resize is applied only if the template accepts the new area. Only the first template
        /// with that id is considered.
        /// </summary>
        public void ResizeTemplate(string parentId, string id, RectangleF rect)
        {
            // parentId picks the template on the current page, and id is passed through to that
            // template's own ValidateArea and Resize.
            foreach (BaseTmpl tmpl in CurrentPage.TmplList)
            {
                if (tmpl.GetId() == parentId)
                {
                    if (tmpl.ValidateArea(id, rect))
                    {
                        tmpl.Resize(id, rect);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Later Instance calls build a new controller. References already held to this one stay
        /// valid.
        /// </summary>
        public void DisposeResource()
        {
            instance = null;
        }


        public String TempDir
        {
            get
            {
                if (tempDir == null)
                {
                    // Creates a new random folder under the system temp path on first use, and
                    // again after the field is cleared.
                    tempDir = Path.Combine(Path.GetTempPath(), "FENVIVIATemplate", Path.GetRandomFileName());
                    Directory.CreateDirectory(tempDir);
                }
                return tempDir;
            }
            set { tempDir = value; }
        }

        /// <summary>
        /// Holds the paper, exam plan, template id, template content and mark mode. InitServerProxy
        /// and loading read it, and each save replaces it with the server reply.
        /// </summary>
        public HttpModel HttpModel { get; set; }

        /// <summary>
        /// User whose ids InitServerProxy passes to ServerProxy.
        /// </summary>
        public UserInfoModel UserModel { get; set; }


        /// <summary>
        /// Creates the proxy from the session cookies and the ids in HttpModel and UserModel, then
        /// starts loading. TryToLoadTemplate is async void, so this returns before loading ends,
        /// and listeners learn the outcome from AllPageLoaded.
        /// </summary>
        public void InitServerProxy(Dictionary<string, string> cookieInfo)
        {
            ServerProxy = new ServerProxy(cookieInfo, HttpModel.ExamPlanId, HttpModel.PaperId, UserModel.UserId, UserModel.OrgId);
            TryToLoadTemplate();
        }

        /// <summary>
        /// Loads the paper structure, then the pages. Each structure helper requests the paper
        /// construction again. An existing template rebuilds its pages from the saved JSON, with
        /// images downloaded from their card URLs; otherwise the blank card record supplies the
        /// images for empty pages. New pages are appended to PageList, which is not cleared here.
        /// Any exception shows a message and raises AllPageLoaded with null.
        /// </summary>
        public async void TryToLoadTemplate()
        {
            try
            {
                //一开始加载试卷构成
                PaperKeguantiDic = await GetKeguantiDic();
                // Each awaited helper finishes before the next starts, so the structure lists are
                // filled one after another.
                PaperKeguantiOptionDic = await GetKeguantiOptionDic();
                PaperXuankaotiDic = await GetXuankaotiDic();
                // PaperSubjectiveScoreDic is passed in and filled in place, while the returned
                // list replaces PaperSubjectiveDic.
                PaperSubjectiveDic = await GetPaperSubjectiveScoreDic(this.PaperSubjectiveScoreDic);
                abPaperType = await GetABPaperType();
                List<KeyValuePair<string, string>> l = await GetKeguantiDicCount();
                string templateStr = await ServerProxy.GetTmpl();
                CvUtil.stadenosieLevel = 0;


                // An empty reply means the server holds no template for this paper.
                if (!string.Empty.Equals(templateStr))
                {
                    //存在模板
                    HttpModel httpModel = HttpModel.FromJson(templateStr);
                    // Only the template fields are copied onto the existing HttpModel. PaperId,
                    // ExamPlanId and SubjectMarkMode stay as they were set before loading.
                    HttpModel.TemplateId = httpModel.TemplateId;
                    HttpModel.TmplContent = httpModel.TmplContent;
                    HttpModel.Version = httpModel.Version;
                    //缺考标识
                    TmplDto tmplDto = TmplDto.FromJson(HttpModel.TmplContent);
                    // absentStatus is 2 for a template loaded without an absent mark, 1 if any
                    // page has one, and 0 when the server holds no template.
                    absentStatus = 2;
                    // Pages are created in the order stored in the template, each from its saved
                    // blocks, so block order within a page follows PageToTmplList rather than
                    // AddNewTmpl.
                    for (int i = 0; i < tmplDto.Pages.Count; i++)
                    {
                        PageDto page = tmplDto.Pages[i];
                        List<BaseTmpl> tmplList = PageToTmplList(page);
                        TmplBuilderModel tbm = new TmplBuilderModel();
                        tbm.TmplList = tmplList;

                        //从服务器装载图片到客户端
                        byte[] bytes = await ServerProxy.GetBlankCardImageByteArray(page.CardUrl);
                        string tempFile = GetTempFileByName(page.CardUrl.GetFileNameFromUrl());
                        FileStream fs = new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.None);
                        fs.Write(bytes, 0, bytes.Length);
                        fs.Close();

                        // CardPath keeps the server URL, not the local temp file, so the saved
                        // template points back to the server image.
                        tbm.CardPath = page.CardUrl;
                        // Image.FromFile keeps the file open while the bitmap lives, so the temp
                        // file stays locked.
                        tbm.CardImage = Image.FromFile(tempFile) as Bitmap;
                        tbm.ImageSize = tbm.CardImage.Size;
                        tbm.PageNo = page.pageNo;


                        //设置缺考标识
                        BaseTmpl btmpl = null;
                        // Any page holding an absent block sets absentStatus to 1, and later pages
                        // never set it back.
                        for (int j = 0; j < tmplList.Count; j++)
                        {
                            btmpl = tmplList[j];
                            if (btmpl.GetTmplType() == Constent.TmplType.Absent)
                            {
                                absentStatus = 1;
                                continue;
                            }
                        }
                        PageList.Add(tbm);
                    }
                }
                else
                {
                    absentStatus = 0;
                    string blankCardInfo = await ServerProxy.GetBlankCardInfo();

                    // An empty blank card reply means there is nothing to build on. The check
                    // dialog is shown and null is passed to AllPageLoaded to signal that no pages
                    // were loaded.
                    if (string.Empty.Equals(blankCardInfo))
                    {
                        //弹出窗口进入白卷校验
                        BlankCardCheckMessageBox blankCardCheckMessageBox = new BlankCardCheckMessageBox();
                        blankCardCheckMessageBox.ShowDialog();
                        AllPageLoaded(null, null);
                        return;
                    }
                    else
                    {
                        // One page is created per server path, in the order of the list.
                        BlankCardModel bcm = BlankCardModel.FromJson(blankCardInfo);
                        int length = bcm.ServerPathList.Count;
                        for (int i = 0; i < length; i++)
                        {

                            byte[] bytes = await ServerProxy.GetBlankCardImageByteArray(bcm.ServerPathList[i]);
                            string tempFile = GetTempFileByName(bcm.ServerPathList[i].GetFileNameFromUrl());


                            FileStream fs = new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.None);
                            fs.Write(bytes, 0, bytes.Length);
                            fs.Close();
                            TmplBuilderModel tbm = new TmplBuilderModel();
                            tbm.CardPath = bcm.ServerPathList[i];
                            tbm.CardImage = Image.FromFile(tempFile) as Bitmap;
                            tbm.ImageSize = tbm.CardImage.Size;
                            // New cards are numbered by their position in the server path list,
                            // starting at 0.
                            tbm.PageNo = i;
                            PageList.Add(tbm);
                        }
                    }
                }
                // Clearing the field makes the next TempDir access create a new random directory.
                // Files of the pages just loaded stay where they are.
                tempDir = null;
                if (PageList.Count > 0)
                {
                    this.CurrentPage = PageList[0];
                    if (AllPageLoaded != null)
                    {
                        AllPageLoaded(null, PageList);
                    }
                }
                else
                {
                    // Listeners get null instead of an empty list whenever loading produced no
                    // pages or failed.
                    AllPageLoaded(null, null);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("装载模板出错!");
                AllPageLoaded(null, null);
            }
        }
        /// <summary>
        /// Returns the AB paper type from a freshly fetched paper structure.
        /// </summary>
        private async Task<string> GetABPaperType()
        {
            // paperConstruction is overwritten by every method that fetches it.
            // GetPaperKeguantiOptionsCount and checkPaperKeguantiOptions parse whatever was stored
            // last, which in both the load and the save sequence is this call.
            this.paperConstruction = await ServerProxy.GetPaperConstruction();
            QuizConsModel qc = FENVIVIA.MainApp.TemplateBuilder.Model.QuizConsModel.FromJson(this.paperConstruction);
            return qc.abPaperType;
        }
        //搜索该试卷的题结构客观题，生成客观题名称列表，准备做客观题选项卡供用户选择
        private async Task<List<KeyValuePair<string, string>>> GetKeguantiDic()
        {
            // Keeps the raw JSON in paperConstruction as well as parsing it. Objective questions
            // are listed in structure order as (name, id) pairs, and a structure without objective
            // questions gives an empty list.
            this.paperConstruction = await ServerProxy.GetPaperConstruction();
            QuizConsModel qc = FENVIVIA.MainApp.TemplateBuilder.Model.QuizConsModel.FromJson(this.paperConstruction);

            List<KeyValuePair<string, string>> kvList = new List<KeyValuePair<string, string>>();
            if (qc.ObjectiveQuestions != null && qc.ObjectiveQuestions.Count > 0)
                foreach (FENVIVIA.MainApp.TemplateBuilder.Model.Question each in qc.ObjectiveQuestions)
                    kvList.Add(new KeyValuePair<string, string>(each.QuestionName, each.QuestionId));
            return kvList;
        }
        /// <summary>
        /// Returns the same pairs as GetKeguantiDicCount. The difference is that this one also
        /// stores the fetched JSON in paperConstruction.
        /// </summary>
        private async Task<List<KeyValuePair<string, string>>> GetKeguantiOptionDic()
        {
            this.paperConstruction = await ServerProxy.GetPaperConstruction();
            QuizConsModel qc = FENVIVIA.MainApp.TemplateBuilder.Model.QuizConsModel.FromJson(this.paperConstruction);

            List<KeyValuePair<string, string>> kvList = new List<KeyValuePair<string, string>>();
            if (qc.ObjectiveQuestions != null && qc.ObjectiveQuestions.Count > 0)
                foreach (FENVIVIA.MainApp.TemplateBuilder.Model.Question each in qc.ObjectiveQuestions)
                    kvList.Add(new KeyValuePair<string, string>(each.QuestionId, each.SelectAnswerNums));
            return kvList;
        }

        /// <summary>
        /// Fills two outputs from the subjective questions: the returned (name, id) list and the
        /// score map passed in, keyed by question id. The parameter has the same name as the field,
        /// and callers pass the field itself.
        /// </summary>
        private async Task<List<KeyValuePair<string, string>>> GetPaperSubjectiveScoreDic(Dictionary<string, string> PaperSubjectiveScoreDic)
        {
            this.paperConstruction = await ServerProxy.GetPaperConstruction();
            QuizConsModel qc = FENVIVIA.MainApp.TemplateBuilder.Model.QuizConsModel.FromJson(this.paperConstruction);

            List<KeyValuePair<string, string>> kvList = new List<KeyValuePair<string, string>>();
            if (qc.SubjectiveQuestions != null && qc.SubjectiveQuestions.Count > 0)
            {
                foreach (FENVIVIA.MainApp.TemplateBuilder.Model.SubjectiveQuestion each in qc.SubjectiveQuestions)
                {
                    kvList.Add(new KeyValuePair<string, string>(each.QuestionName, each.QuestionId));
                    // Dictionary.Add throws on a QuestionId already present. The caller's
                    // dictionary must be empty or free of these ids.
                    PaperSubjectiveScoreDic.Add(each.QuestionId, each.Score);
                }
            }
            return kvList;
        }

        /// <summary>
        /// Public variant that does not store the JSON in paperConstruction. It returns
        /// (QuestionId, SelectAnswerNums) pairs in structure order.
        /// </summary>
        public async Task<List<KeyValuePair<string, string>>> GetKeguantiDicCount()
        {
            string paperConstructionStr = await ServerProxy.GetPaperConstruction();
            QuizConsModel qc = FENVIVIA.MainApp.TemplateBuilder.Model.QuizConsModel.FromJson(paperConstructionStr);

            List<KeyValuePair<string, string>> kvList = new List<KeyValuePair<string, string>>();
            if (qc.ObjectiveQuestions != null && qc.ObjectiveQuestions.Count > 0)
                foreach (FENVIVIA.MainApp.TemplateBuilder.Model.Question each in qc.ObjectiveQuestions)
                    kvList.Add(new KeyValuePair<string, string>(each.QuestionId, each.SelectAnswerNums));
            return kvList;
        }
        //计算卷结构中的客观题选项总数
        private int? GetPaperKeguantiOptionsCount()
        {
            int cnt = 0;
            QuizConsModel qc = null;
            try                                                                                             // 这里要捕获异常，防止由于某些客观题没有那么多部分题号导致程序退出
            {
                qc = FENVIVIA.MainApp.TemplateBuilder.Model.QuizConsModel.FromJson(this.paperConstruction);
                if (qc.ObjectiveQuestions != null && qc.ObjectiveQuestions.Count > 0)
                    foreach (FENVIVIA.MainApp.TemplateBuilder.Model.Question each in qc.ObjectiveQuestions)
                        cnt += int.Parse(each.SelectAnswerNums);

            }
            catch (Exception)
            {
                // 获取试题构成中客观题选项总数失败，返回一个异常值
                return null;
            }
            return cnt;
        }

        //对整份模板中客观题做检查，检查客观题标记的选项个数是否和题构成中同样题标记的选项个数相符
        //比如：对客观题A，题构成中应该有2560个选项
        //而客观题A的标记中标记了640个选项块，且每个块有4个选项
        //这时结果是不相符的
        private string checkPaperKeguantiOptions(List<BaseTmpl> objQiuzList)
        {
            // Maps each objective QuestionId to its expected option count. Add throws on a
            // repeated id, and that exception, like a number that does not parse, makes the method
            // return null.
            Dictionary<string, int> ansCntDict = new Dictionary<string, int>();

            QuizConsModel qc = null;

            try                                                                                             // 这里要捕获异常，防止由于某些客观题没有那么多部分题号导致程序退出
            {
                qc = FENVIVIA.MainApp.TemplateBuilder.Model.QuizConsModel.FromJson(this.paperConstruction);
                if (qc.ObjectiveQuestions != null && qc.ObjectiveQuestions.Count > 0)
                    foreach (FENVIVIA.MainApp.TemplateBuilder.Model.Question each in qc.ObjectiveQuestions)
                        ansCntDict.Add(each.QuestionId, int.Parse(each.SelectAnswerNums));

            }
            catch (Exception)
            {
                // 获取试题构成中客观题选项总数失败，返回一个异常值
                return null;
            }
            // Blocks are checked in page order, and the first message that is not "OK" is returned
            // unchanged.
            foreach (BaseTmpl tmpl in objQiuzList)
            {
                KeGuanTiTmpl keGuanTiTmpl = tmpl as KeGuanTiTmpl;
                string ret = checkPaperKeguantiobjQiuz(keGuanTiTmpl, ansCntDict);
                if (!String.Equals(ret, "OK"))
                {
                    return ret;
                }
            }

            return "OK";
        }
        /// <summary>
        /// Checks one objective block against the structure and returns "OK" or a message naming
        /// the block or the question. Options holds one list per question of the block, so
        /// Options[i].Count is the number of options marked for QuestionNoList[i].
        /// </summary>
        private string checkPaperKeguantiobjQiuz(KeGuanTiTmpl keguantiTmpl, Dictionary<string, int> optionCntDict)
        {
            string tmplQsNames = "客观题 " + String.Join(",", keguantiTmpl.QuestionNameList.ToArray<string>());

            // Options is aligned with QuestionNoList by index, so their counts must match before
            // per-question counts are compared.
            if (keguantiTmpl.Options.Count != keguantiTmpl.QuestionNoList.Count)
            {
                return String.Format("{0}区域，识别出{1}道题，请重新标记该区域", tmplQsNames, keguantiTmpl.Options.Count);
            }
            else
            {
                if (keguantiTmpl.Options != null && keguantiTmpl.Options.Count > 0)
                { 
                    List<string> tpQsNoList = keguantiTmpl.QuestionNoList;
                    for (int i = 0; i < tpQsNoList.Count; i++)
                    {
                        Int32 answerCnt;
                        // A question id missing from the structure leaves answerCnt at 0, so any
                        // marked options for it are reported as a mismatch.
                        optionCntDict.TryGetValue(tpQsNoList[i], out answerCnt);
                        // Example: if the structure gives a question four options and the block
                        // marks five for it, the message reports 4 and then 5.
                        if (keguantiTmpl.Options[i].Count != answerCnt)
                        {
                            return String.Format("卷上{0}题有{1}个选项，模板标记该题标记出{2}个选项",
                                keguantiTmpl.QuestionNameList[i], answerCnt, keguantiTmpl.Options[i].Count);
                        }
                    }
                }
            }
            return "OK";
        }

        /// <summary>
        /// Builds one entry per elective group, numbering the groups from 1 in structure order. The
        /// fetched JSON is not stored in paperConstruction.
        /// </summary>
        private async Task<List<KeyValuePair<string, string>>> GetXuankaotiDic()
        {
            string paperConstructionStr = await ServerProxy.GetPaperConstruction();
            QuizConsModel qc = FENVIVIA.MainApp.TemplateBuilder.Model.QuizConsModel.FromJson(paperConstructionStr);

            List<KeyValuePair<string, string>> kvList = new List<KeyValuePair<string, string>>();
            if (qc.ElectiveQuestions != null && qc.ElectiveQuestions.Count > 0)
            {
                int _ecount = qc.ElectiveQuestions.Count;
                for (int ec = 0; ec < _ecount; ec++)
                {
                    ElectiveQuestion electiveQuestion = qc.ElectiveQuestions[ec];
                    List<string> names = new List<string>();
                    List<string> testQuestionIds = new List<string>();
                    List<FENVIVIA.MainApp.TemplateBuilder.Model.Question> questions;
                    // "UNITQUESTIONS" groups list their questions under UnitQuestions. Every other
                    // elective type uses BigQuestions.
                    if (electiveQuestion.ElectiveType.Equals("UNITQUESTIONS"))
                    {
                        questions = electiveQuestion.UnitQuestions;
                    }
                    else
                    {
                        questions = electiveQuestion.BigQuestions;
                    }
                    // names and testQuestionIds stay index-aligned, one entry per question of the
                    // group.
                    foreach (FENVIVIA.MainApp.TemplateBuilder.Model.Question question in questions)
                    {
                        names.Add(question.QuestionName);
                        testQuestionIds.Add(question.TestQuestionId);
                    }
                    // The key is the display text, for example "选考题组2: 22,23" for the second
                    // group. The value is the group id, a colon, then the test question ids joined
                    // with commas. Validation compares only the number of keys.
                    string key_str = string.Format("选考题组{0}: {1}", ec + 1, string.Join(",", names.ToArray()));
                    string val_str = electiveQuestion.ElectiveGroupId + ":" + string.Join(",", testQuestionIds.ToArray());
                    kvList.Add(new KeyValuePair<string, string>(key_str, val_str));
                }
            }
            return kvList;
        }

        /// <summary>
        /// Serializes the whole template, as GetTmpl builds it, to JSON.
        /// </summary>
        public string GetTmplAsString()
        {
            return GetTmpl().ToJson();
        }

        /// <summary>
        /// Builds the saved form of every page in PageList. Each template converts itself through
        /// SaveTmpl, and the result is sorted into the page's fields by its model class.
        /// </summary>
        public TmplDto GetTmpl()
        {
            TmplDto tmplDto = new TmplDto();
            tmplDto.PaperId = HttpModel.PaperId;
            for (int i = 0; i < PageList.Count; i++)
            {
                TmplBuilderModel pageModel = PageList[i];
                PageDto page = new PageDto();
                page.CardUrl = pageModel.CardPath;
                // The page border is always the full image size.
                page.PageBorder = RectModel.FromRect(new RectangleF(0, 0, pageModel.ImageSize.Width, pageModel.ImageSize.Height));
                foreach (BaseTmpl tmpl in pageModel.TmplList)
                {
                    Object obj = tmpl.SaveTmpl();
                    GetTmpl(page, obj);
                }
                // pageNo is always rewritten to the list index. Page numbers in a loaded template
                // are replaced by the page order on the next save.
                page.pageNo = i;
                tmplDto.Pages.Add(page);
            }
            return tmplDto;
        }

        /// <summary>
        /// Routes one saved model into the matching field of the page. List fields are created on
        /// first use and grow by one with each model.
        /// </summary>
        private void GetTmpl(PageDto page, Object tmpl)
        {
            // Dispatch is on the runtime class name. A model whose class name is not listed falls
            // to the default case and is not saved. For Barcode, QueKao, Subject, Absent and
            // ABPaper the page keeps only the last one seen.
            switch (tmpl.GetType().Name)
            {
                case "ABModel":
                    {
                        if (page.AB == null)
                        {
                            page.AB = new List<ABModel>();
                        }
                        page.AB.Add(tmpl as ABModel);
                        break;
                    }
                case "BarcodeModel":
                    {
                        page.Barcode = tmpl as BarcodeModel;
                        break;
                    }
                case "WatermarkModel":
                    {
                        if (page.Watermark == null)
                        {
                            page.Watermark = new List<WatermarkModel>();
                        }
                        page.Watermark.Add(tmpl as WatermarkModel);
                        break;
                    }
                case "KeGuanTiModel":
                    {
                        if (page.KeGuanTi == null)
                        {
                            page.KeGuanTi = new List<KeGuanTiModel>();
                        }
                        page.KeGuanTi.Add(tmpl as KeGuanTiModel);
                        break;
                    }
                case "QueKaoModel":
                    {
                        page.QueKao = tmpl as QueKaoModel;
                        // A QueKao block marks the whole page as blank in the saved form.
                        page.BlankPage = 1;
                        break;
                    }
                case "ShiBieModel":
                    {
                        if (page.DingWei == null)
                        {
                            page.DingWei = new List<ShiBieModel>();
                        }
                        page.DingWei.Add(tmpl as ShiBieModel);
                        break;
                    }
                case "FuZhuDingWeiModel":
                    {
                        if (page.FuZhuDingWei == null)
                        {
                            page.FuZhuDingWei = new List<FuZhuDingWeiModel>();
                        }
                        page.FuZhuDingWei.Add(tmpl as FuZhuDingWeiModel);
                        break;
                    }
                case "SubjectModel":
                    {
                        if (page.Subject == null)
                        {
                            page.Subject = new SubjectModel();
                        }
                        page.Subject = tmpl as SubjectModel;
                        break;
                    }
                case "ShiBieLineModel":
                    {
                        if (page.DingWeiLine == null)
                        {
                            page.DingWeiLine = new List<ShiBieLineModel>();
                        }
                        page.DingWeiLine.Add(tmpl as ShiBieLineModel);
                        break;
                    }
                case "XuanKaoTiModel":
                    {
                        if (page.XuanKaoTi == null)
                        {
                            page.XuanKaoTi = new List<XuanKaoTiModel>();
                        }
                        page.XuanKaoTi.Add(tmpl as XuanKaoTiModel);
                        break;
                    }
                case "ZhuGuanTiModel":
                    {
                        if (page.ZhuGuanTi == null)
                        {
                            page.ZhuGuanTi = new List<ZhuGuanTiModel>();
                        }
                        page.ZhuGuanTi.Add(tmpl as ZhuGuanTiModel);
                        break;
                    }
                case "AbsentModel":
                    {
                        if (page.Absent == null)
                        {
                            page.Absent = new AbsentModel();
                        }
                        page.Absent = tmpl as AbsentModel;
                        break;
                    }
                case "ABPaperModel":
                    {
                        if (page.ABPaper == null)
                        {
                            page.ABPaper = new ABPaperModel();
                        }
                        page.ABPaper = tmpl as ABPaperModel;
                        break;
                    }
                case "SubjectiveScoreModel":
                    {
                        if (page.SubjectiveScore == null)
                        {
                            page.SubjectiveScore = new List<SubjectiveScoreModel>();
                        }
                        page.SubjectiveScore.Add(tmpl as SubjectiveScoreModel);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds a page's templates in a fixed type order, not the saved order. Objective blocks
        /// keep their stored order because AddNewTmpl is not used here.
        /// </summary>
        public List<BaseTmpl> PageToTmplList(PageDto page)
        {
            // Each type is rebuilt by calling LoadTmpl on a new, empty template object, and the
            // object that LoadTmpl returns is what the list keeps.
            List<BaseTmpl> tmplList = new List<BaseTmpl>();
            if (page.AB != null)
            {
                foreach (ABModel model in page.AB)
                {
                    tmplList.Add(new ABTmpl().LoadTmpl(model));
                }
            }

            if (page.KeGuanTi != null)
            {
                foreach (KeGuanTiModel model in page.KeGuanTi)
                {
                    tmplList.Add(new KeGuanTiTmpl().LoadTmpl(model));
                }
            }

            if (page.SubjectiveScore != null)
            {
                foreach (SubjectiveScoreModel model in page.SubjectiveScore)
                {
                    tmplList.Add(new SubjectiveScoreTmpl().LoadTmpl(model));
                }
            }
            if (page.DingWei != null)
            {
                foreach (ShiBieModel model in page.DingWei)
                {
                    tmplList.Add(new ShiBieTmpl().LoadTmpl(model));
                }
            }
            if (page.FuZhuDingWei != null)
            {
                foreach (FuZhuDingWeiModel model in page.FuZhuDingWei)
                {
                    tmplList.Add(new FuZhuDingWeiTmpl().LoadTmpl(model));
                }
            }
            if (page.DingWeiLine != null)
            {
                foreach (ShiBieLineModel model in page.DingWeiLine)
                {
                    tmplList.Add(new ShiBieLineTmpl().LoadTmpl(model));
                }
            }

            if (page.XuanKaoTi != null)
            {
                foreach (XuanKaoTiModel model in page.XuanKaoTi)
                {
                    tmplList.Add(new XuanKaoTiTmpl().LoadTmpl(model));
                }
            }

            // Single-valued fields add at most one template each, while list fields add one per
            // stored model.
            if (page.Barcode != null)
            {
                tmplList.Add(new BarcodeTmpl().LoadTmpl(page.Barcode));
            }

            if (page.QueKao != null)
            {
                tmplList.Add(new QueKaoTmpl().LoadTmpl(page.QueKao));
            }

            if (page.Watermark != null)
            {
                foreach (WatermarkModel model in page.Watermark)
                {
                    tmplList.Add(new WatermarkTmpl().LoadTmpl(model));
                }
            }
            if (page.Absent != null)
            {
                tmplList.Add(new AbsentTmpl().LoadTmpl(page.Absent));
            }
            if (page.ABPaper != null)
            {
                tmplList.Add(new ABPaperTmpl().LoadTmpl(page.ABPaper));
            }

            if (page.Subject != null) {
                tmplList.Add(new SubjectTmpl().LoadTmpl(page.Subject));
            }
            return tmplList;
        }

        /// <summary>
        /// Checks the whole template before saving. Per-page block checks run first, then
        /// paper-wide counts, correction points and option totals, and the first failure returns
        /// false with its message. A template that passes everything but has no absent mark also
        /// returns false, with "AbsentNone" as the message.
        /// </summary>
        private bool ValidateTmpl(out string message)
        {
            // Objective question ids, elective group ids and subjective question ids collected
            // across all pages, later compared with the counts from the paper structure.
            List<string> choiceList = new List<string>();
            List<string> elecList = new List<string>();
            List<string> subjectiveScoreList = new List<string>();
            bool hasBarcode = false, hasSubject = false;
            string leftOrRight = String.Empty;
            // Pages are handled as front/back pairs, so an odd page count is rejected. Page index
            // i belongs to sheet (i + 1) / 2. Example: index 3 is page 4 on sheet 2.
            if (this.PageList.Count % 2 == 1)
            {
                message = String.Format("必须双面数据!");
                return false;
            }
            // Set by any valid absent block on any page and read only at the very end.
            bool hasAbsent = false;
            int abExist = 0;//统计AB卷标识个数
            for (int i = 0; i < this.PageList.Count; i++)
            {//循环每一页
                // At the first page of each sheet the barcode and subject flags are reset. They
                // are checked after the sheet's second page, so each sheet needs one barcode and
                // one subject mark on either side.
                if ((i + 1) % 2 != 0)
                {
                    hasBarcode = false;
                    hasSubject = false;
                }
                TmplBuilderModel tbm = this.PageList[i];
                // Reset on every page, so each page needs its own page number point and
                // positioning line unless it carries a blank page mark.
                bool hasDingWei = false, hasShiBie = false, hasQueKao = false;
                for (int j = 0; j < tbm.TmplList.Count; j++)
                {//循环每一个模板块
                    BaseTmpl tmplItem = tbm.TmplList[j];
                    // Block checks report failures as negative codes, and any other value lets the
                    // block pass.
                    int resultNum = 0;
                    switch (tmplItem.GetTmplType())
                    {
                        case Constent.TmplType.Default: break;
                        case Constent.TmplType.ABPaper:
                            // Counted across the whole paper, not per page. A second AB paper mark
                            // anywhere is rejected.
                            abExist++;
                            if (abExist > 1)
                            {
                                message = String.Format("全卷只能有一个AB卷标识");
                                return false;
                            }
                            else
                            {
                                ABPaperTmpl pb = tmplItem as ABPaperTmpl;
                                // The AB paper mark adds two codes of its own: -5 for a wrong
                                // number of option areas and -6 for overlapping ones. Codes -1 to
                                // -4 carry the same meaning as for the other blocks.
                                resultNum = pb.checkBlankRect(tbm.CardImage);
                                if (resultNum == -5)
                                {
                                    message = String.Format("AB卷的选项区域应该是2个，请重新标记!");
                                    return false;
                                }
                                else if (resultNum == -6)
                                {
                                    message = String.Format("AB卷的选项区域重叠，请调整!");
                                    return false;
                                }
                                else if (resultNum == -1)
                                {
                                    message = String.Format("AB卷的定位区域太小,请放大!");
                                    return false;
                                }
                                else if (resultNum == -2)
                                {
                                    message = String.Format("AB卷的定位区域空白区域太大,请调整!");
                                    return false;
                                }
                                else if (resultNum == -3)
                                {
                                    message = String.Format("AB卷的选项区域太小,请放大!");
                                    return false;
                                }
                                else if (resultNum == -4)
                                {
                                    message = String.Format("AB卷的选项区域空白区域太大,请调整!");
                                    return false;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        case Constent.TmplType.Absent:
                            AbsentTmpl p = tmplItem as AbsentTmpl;
                            // hasAbsent is paper-wide, so one valid absent block on any page is
                            // enough.
                            resultNum = p.checkBlankRect(tbm.CardImage);
                            if (resultNum == -1)
                            {
                                message = String.Format("缺考标识的定位区域太小,请放大!");
                                return false;
                            }
                            else if (resultNum == -2)
                            {
                                message = String.Format("缺考标识的定位区域空白区域太大,请调整!");
                                return false;
                            }
                            else if (resultNum == -3)
                            {
                                message = String.Format("缺考标识的选项区域太小,请放大!");
                                return false;
                            }
                            else if (resultNum == -4)
                            {
                                message = String.Format("缺考标识的选项区域空白区域太大,请调整!");
                                return false;
                            }
                            else
                                hasAbsent = true;
                            continue;
                        case Constent.TmplType.ShiBie:
                            hasShiBie = true;
                            continue;
                        case Constent.TmplType.ShiBieLine:
                            // Only the direction of the positioning line is checked here, and no
                            // blank-area check runs for it.
                            if (!(tmplItem as ShiBieLineTmpl).ValidateDirection())
                            {
                                message = String.Format("第{0}页答题卡的识别线非横向,请确认!", (i + 1).ToString());
                                return false;
                            }
                            else
                                hasDingWei = true;
                            continue;
                        case Constent.TmplType.KeGuanTi:
                            // Every question id of a valid block is collected, so a question
                            // covered by two blocks shows up later as a repeat.
                            KeGuanTiTmpl b = tmplItem as KeGuanTiTmpl;
                            resultNum = b.checkBlankRect(tbm.CardImage);
                            if (resultNum == -1)
                            {
                                message = String.Format("客观题的定位区域太小,请放大!");
                                return false;
                            }
                            else if (resultNum == -2)
                            {
                                message = String.Format("客观题的定位区域空白区域太大,请调整!");
                                return false;
                            }
                            else if (resultNum == -3)
                            {
                                message = String.Format("客观题的选项区域太小,请放大!");
                                return false;
                            }
                            else if (resultNum == -4)
                            {
                                message = String.Format("客观题的选项区域空白区域太大,请调整!");
                                return false;
                            }
                            else
                                choiceList.AddRange(b.QuestionNoList);
                            continue;
                        case Constent.TmplType.SubjectiveScore:
                            SubjectiveScoreTmpl s = tmplItem as SubjectiveScoreTmpl;
                            //验证标记区域中识别出的分数和试题构成中该题的分数是否相符
                            float maxForThisScoreRect = 0;
                            // Scores are parsed as float, and a score text that does not parse
                            // throws out of validation. The maximum is taken before the shape
                            // check so it is ready for the full-score comparison.
                            foreach (string str in s.scoreList)
                            {
                                if (float.Parse(str) > maxForThisScoreRect)
                                    maxForThisScoreRect = float.Parse(str);
                            }
                            int rectRet = s.checkRect();
                            if (s.QuestionNameList.Count <= 0 || s.QuestionNoList.Count <= 0)
                            {
                                message = String.Format("主观题绘制失败，请重新标记!");
                                return false;
                            }
                            else if (rectRet < 0)
                            {
                                if (rectRet == -1)
                                {
                                    message = String.Format("主观题{0}绘制失败，分数点有重叠区域，请重新标记该题!", s.QuestionNameList[0]);
                                    return false;
                                }
                                else if (rectRet == -2)
                                {
                                    message = String.Format("主观题{0}绘制失败，各分数点区域形状相差较大，请重新标记该题!", s.QuestionNameList[0]);
                                    return false;
                                }
                                else if (rectRet == -3)
                                {
                                    message = String.Format("主观题{0}绘制失败，分数点区域不支持多行，请重新标记该题!", s.QuestionNameList[0]);
                                    return false;
                                }
                                else if (rectRet == -4)
                                {
                                    message = String.Format("主观题{0}绘制失败，您绘制的分数点区域个数与应有的分数点数不符，请重新标记该题!", s.QuestionNameList[0]);
                                    return false;
                                }
                                else {
                                    message = String.Format("主观题{0}绘制失败，请重新标记该题!", s.QuestionNameList[0]);
                                    return false;
                                }
                            }
                            else
                            {
                                Dictionary<string, string> dict = Instance.PaperSubjectiveScoreDic;
                                // A question id missing from the map throws KeyNotFoundException,
                                // which the catch in SaveTmplInfoToDB turns into a false return
                                // without a message.
                                string actualScore = dict[s.QuestionNoList[0]];
                                float actualScoreInt = float.Parse(actualScore);
                                // The largest score found in the marked boxes must equal the full
                                // score from the paper structure, or the full score rounded down
                                // to a multiple of ten. The cast binds before the division, so a
                                // full score of 15 accepts 15 or 10, and 15.5 accepts only 10.
                                // Only the first question number of the block is looked up.
                                if (maxForThisScoreRect != actualScoreInt &&
                                    maxForThisScoreRect != (int)actualScoreInt / 10 * 10)
                                {
                                    message = String.Format("主观题{0}的分数已经变化，请重新标记该题!", s.QuestionNameList[0]);
                                    return false;
                                }
                                else
                                {
                                    resultNum = s.checkBlankRect(tbm.CardImage);
                                    if (resultNum == -1)
                                    {
                                        message = String.Format("主观题{0}的定位区域太小,请放大!", s.QuestionNameList[0]);
                                        return false;
                                    }
                                    else if (resultNum == -2)
                                    {
                                        message = String.Format("主观题{0}的定位区域空白区域太大,请调整!", s.QuestionNameList[0]);
                                        return false;
                                    }
                                    else if (resultNum == -3)
                                    {
                                        message = String.Format("主观题{0}的选项区域太小,请放大!", s.QuestionNameList[0]);
                                        return false;
                                    }
                                    else if (resultNum == -4)
                                    {
                                        message = String.Format("主观题{0}的选项区域空白区域太大,请调整!", s.QuestionNameList[0]);
                                        return false;
                                    }
                                    else
                                        subjectiveScoreList.AddRange(s.QuestionNoList);
                                }
                            }
                            continue;
                        case Constent.TmplType.XuanKaoTi:
                            // Each valid elective block adds its GroupId, and one block per group
                            // is expected.
                            XuanKaoTiTmpl x = tmplItem as XuanKaoTiTmpl;
                            resultNum = x.checkBlankRect(tbm.CardImage);
                            if (resultNum == -1)
                            {
                                message = String.Format("选考题的定位区域太小,请放大!");
                                return false;
                            }
                            else if (resultNum == -2)
                            {
                                message = String.Format("选考题的定位区域空白区域太大,请调整!");
                                return false;
                            }
                            else if (resultNum == -3)
                            {
                                message = String.Format("选考题的选项区域太小,请放大!");
                                return false;
                            }
                            else if (resultNum == -4)
                            {
                                message = String.Format("选考题的选项区域空白区域太大,请调整!");
                                return false;
                            }
                            else
                                elecList.Add(x.GroupId);
                            continue;
                        case Constent.TmplType.QueKao:
                            hasQueKao = true;
                            continue;
                        case Constent.TmplType.Barcode:
                            {
                                // A barcode found on a sheet's second page while the first page
                                // already had one means two barcodes on that sheet.
                                if ((i + 1) % 2 == 0)
                                {
                                    if (hasBarcode)
                                    {
                                        message = String.Format("第{0}张试卷有两个二维码,请删除一个!", ((i + 1) / 2).ToString());
                                        return false;
                                    }
                                }
                                hasBarcode = true;
                                // The side is fixed by the first sheet: page 0 sets "A", page 1
                                // sets "B". Every later sheet must carry its barcode on the same
                                // side. Sheet 1 must have a barcode, so leftOrRight is set before
                                // any later sheet is checked.
                                if ((i + 1) % 2 != 0)
                                {
                                    if (i == 0)
                                        leftOrRight = "A";
                                    if (!String.Equals("A", leftOrRight))
                                    {
                                        message = "二维码请统一贴在正面或者统一贴在反面!";
                                        return false;
                                    }
                                }
                                else
                                {
                                    if (i == 1)
                                        leftOrRight = "B";
                                    if (!String.Equals("B", leftOrRight))
                                    {
                                        message = "二维码请统一贴在正面或者统一贴在反面!";
                                        return false;
                                    }
                                }
                                continue;
                            }
                        // A subject mark on either side of the sheet satisfies the per-sheet
                        // check.
                        case Constent.TmplType.Subject:
                            hasSubject = true;
                                 continue;
                    }
                }

                // A page marked as blank (QueKao) needs neither the page number point nor the
                // positioning line.
                if (!hasQueKao && !hasShiBie)
                {
                    message = String.Format("第{0}页试卷缺少页号识别点!", (i + 1).ToString());
                    return false;
                }
                if (!hasQueKao && !hasDingWei)
                {
                    message = String.Format("第{0}页试卷缺少定位线!", (i + 1).ToString());
                    return false;
                }
                if ((i + 1) % 2 == 0)
                {
                    if (!hasBarcode)
                    {
                        message = String.Format("第{0}张试卷缺少二维码信息!", ((i + 1) / 2).ToString());
                        return false;
                    }
                    if (!hasSubject)
                    {
                        message = String.Format("第{0}张试卷缺少学科标识!", ((i + 1) / 2).ToString());
                        return false;
                    }
                }
            }
            // Runs after all pages are checked: a paper of type "AB" needs an AB paper mark
            // somewhere on it.
            if (this.abPaperType == "AB" && abExist == 0)
            {
                message = String.Format("您没有标记AB卷标识");
                return false;
            }
            List<string> template_choice_list = new List<string>();
            List<string> template_elective_list = new List<string>();
            List<string> template_subjectiveScore_list = new List<string>();
            // The keys are question names, and only how many there are matters below. Example:
            // with three objective questions in the structure, marked ids {1,2,2} fail as a repeat
            // and {1,2} fail as incomplete.
            foreach (var each in this.PaperKeguantiDic)
            {
                template_choice_list.Add(each.Key);
            }
            // Only counts are compared. Distinct question ids marked on the template must equal
            // the number of objective questions in the structure, and a repeated id is rejected
            // first. Electives and subjective scores follow the same rule with GroupId and
            // question ids.
            var pageobjQiuzSet = new HashSet<string>(choiceList);
            //验证是否完整
            if (pageobjQiuzSet.Count != choiceList.Count)
            {
                message = "有重复选择的客观题,请重新选择!";
                return false;
            }
            else if (pageobjQiuzSet.Count != template_choice_list.Count)
            {
                message = "有未选择的客观题,请选择完整!";
                return false;
            }
            foreach (var each in this.PaperXuankaotiDic)
            {
                template_elective_list.Add(each.Key);
            }
            var pageElecSet = new HashSet<string>(elecList);
            //验证是否完整
            if (pageElecSet.Count != elecList.Count)
            {
                message = "有重复选择的选考题,请重新选择!";
                return false;
            }
            else if (pageElecSet.Count != template_elective_list.Count)
            {
                message = "有未选择的选考题,请选择完整!";
                return false;
            }
            // In "online" mode subjective score blocks are not required, and the SubjectiveScore
            // and SubjectiveBorder actions are refused elsewhere.
            if (HttpModel.SubjectMarkMode != "online")
            {
                // Skipped entirely in "online" mode, so subjective blocks are neither required nor
                // counted there.
                foreach (var each in this.PaperSubjectiveDic)
                {
                    template_subjectiveScore_list.Add(each.Key);
                }
                var pageSubjectiveScoreSet = new HashSet<string>(subjectiveScoreList);
                //验证是否完整
                if (pageSubjectiveScoreSet.Count != subjectiveScoreList.Count)
                {
                    message = "有重复选择的主观题,请重新选择!";
                    return false;
                }
                else if (pageSubjectiveScoreSet.Count != template_subjectiveScore_list.Count)
                {
                    message = "有未选择的主观题,请选择完整!";
                    return false;
                }
            }
            //验证纠偏点单独判断
            bool anyPageHasFuZhuDingWei = false;
            // First pass over all pages, noting whether any page has a correction point, which the
            // "online" rule below depends on.
            foreach (TmplBuilderModel tmplModel in this.PageList)
            {
                List<BaseTmpl> FuZhuDingWei = tmplModel.TmplList.FindAll(delegate(BaseTmpl item)
                {
                    return item.GetTmplType().Equals(Constent.TmplType.FuZhuDingWei);
                });
                if (FuZhuDingWei.Count != 0)
                {
                    anyPageHasFuZhuDingWei = true;
                }
            }
            //每一页检查一次
            foreach (TmplBuilderModel tmplModel in this.PageList)
            {
                //在一页无纠偏点的条件下检查有无标记是有问题的
                if (tmplModel.IsBlankPage())
                    continue;
                // Reached only for pages that IsBlankPage does not report as blank; blank pages
                // skip every correction point check.
                List<BaseTmpl> FuZhuDingWei = tmplModel.TmplList.FindAll(delegate(BaseTmpl item)
                {
                    return item.GetTmplType().Equals(Constent.TmplType.FuZhuDingWei);
                });
                List<BaseTmpl> ABPaper = tmplModel.TmplList.FindAll(delegate(BaseTmpl item)
                {
                    return item.GetTmplType().Equals(Constent.TmplType.ABPaper);
                });
                List<BaseTmpl> Absent = tmplModel.TmplList.FindAll(delegate(BaseTmpl item)
                {
                    return item.GetTmplType().Equals(Constent.TmplType.Absent);
                });
                List<BaseTmpl> keGuanTi = tmplModel.TmplList.FindAll(delegate(BaseTmpl item)
                {
                    return item.GetTmplType().Equals(Constent.TmplType.KeGuanTi);
                });
                List<BaseTmpl> xuanKaoTi = tmplModel.TmplList.FindAll(delegate(BaseTmpl item)
                {
                    return item.GetTmplType().Equals(Constent.TmplType.XuanKaoTi);
                });
                // Subjective blocks count towards needing correction points only outside "online"
                // mode.
                List<BaseTmpl> zhuGuanTi = tmplModel.TmplList.FindAll(delegate(BaseTmpl item)
                {
                    return item.GetTmplType().Equals(Constent.TmplType.ZhuGuanTi);
                });
                List<BaseTmpl> subjectiveScore = tmplModel.TmplList.FindAll(delegate(BaseTmpl item)
                {
                    return item.GetTmplType().Equals(Constent.TmplType.SubjectiveScore);
                });
                List<BaseTmpl> subject = tmplModel.TmplList.FindAll(delegate(BaseTmpl item)
                {
                    return item.GetTmplType().Equals(Constent.TmplType.Subject);
                });
                // True when the page holds blocks that require correction points.
                bool flagAnswer = false;
                // In "online" mode a page needs correction points only if some page has them and
                // this page has an AB paper, absent, objective, elective or subject block.
                // Otherwise subjective and score blocks also count.
                if (this.HttpModel.SubjectMarkMode.Equals("online"))
                {
                    if (anyPageHasFuZhuDingWei == false)
                    {
                        flagAnswer = false;
                    }
                    else if (ABPaper.Count > 0 || Absent.Count > 0 || keGuanTi.Count > 0 || xuanKaoTi.Count > 0 || subject.Count > 0)
                    {
                        flagAnswer = true;
                    }
                }
                else
                {
                    if (ABPaper.Count > 0 || Absent.Count > 0 || keGuanTi.Count > 0 || xuanKaoTi.Count > 0 || zhuGuanTi.Count > 0 || subject.Count > 0 || subjectiveScore.Count > 0)
                    {
                        flagAnswer = true;
                    }
                }
                // A page needs either no correction points or exactly three. Each must have enough
                // content, and together they must lie in three corners of the card.
                if (flagAnswer && FuZhuDingWei.Count == 0)
                {
                    // Page numbers in these messages come from PageNo + 1, not from the position
                    // in PageList.
                    message = "模板中第" + (tmplModel.PageNo + 1) + "页没有标记纠偏点，请去标记。";
                    return false;
                }
                else if (FuZhuDingWei.Count != 0 && FuZhuDingWei.Count != 3)
                {
                    message = "模板中第" + (tmplModel.PageNo + 1) + "页纠偏点标识不足三个，请补充！";
                    return false;
                }
                if (FuZhuDingWei.Count > 0)
                {
                    foreach (BaseTmpl tmpl in FuZhuDingWei)
                    {
                        FuZhuDingWeiTmpl fuzhu = (FuZhuDingWeiTmpl)tmpl;

                        if (!(fuzhu.CheckInnerContent(tmplModel.CardImage)))
                        {
                            message = "模板中第" + (tmplModel.PageNo + 1) + "页标记的纠偏点空白区域太大，请调整！";
                            return false;
                        }
                    }
                    // CheckPosition receives all three points of the page together with the page
                    // image.
                    if (!FuZhuDingWeiTmpl.CheckPosition(tmplModel.CardImage, FuZhuDingWei))
                    {
                        message = "模板中第" + (tmplModel.PageNo + 1) + "页标记的纠偏点位置未分散在答题卡的三个角落里，请调整！";
                        return false;
                    }
                }
            }

            //重新组织objQiuzList
            List<BaseTmpl> objQiuzList = new List<BaseTmpl>();
            // Collects objective blocks from all pages, in page order, for the two option checks
            // that follow.
            foreach (var page in this.PageList)
                objQiuzList.AddRange(page.TmplList.FindAll(s => s.GetTmplType() == Constent.TmplType.KeGuanTi));

            // null means the paper structure could not be parsed or had a repeated objective
            // question id. Any other non-"OK" string is the first mismatch found.
            string ret = checkPaperKeguantiOptions(objQiuzList);
            if (ret == null)
            {
                message = "获取题结构客观题总数时出现异常,请重试!";
                return false;
            }                

            if (!String.Equals(ret, "OK"))
            {
                message = ret;
                return false;
            }

            // Total options marked: questions per block times the option count of the block's
            // first question, summed over blocks. Example: a block of 5 questions with 4 options
            // each adds 20. The per-question check above has already matched each question's count
            // with the structure.
            int tmplOptCnt = 0;
            foreach (var keguantiTmpl in objQiuzList)
            {
                var k = keguantiTmpl as KeGuanTiTmpl;
                if (k.Options != null && k.Options.Count > 0)
                    tmplOptCnt += k.Options.Count * k.Options[0].Count;
            }
            

            // The total must equal the structure total from GetPaperKeguantiOptionsCount, parsed
            // from the same paperConstruction JSON.
            int? paperOptCount = GetPaperKeguantiOptionsCount();
            if (!paperOptCount.HasValue)
            {
                message = "获取题结构客观题总数时出现异常,请重试!";
                return false;
            }
            else if (tmplOptCnt != paperOptCount.Value)
            {
                message = "客观题选项数与题结构中选项数不一致,请确认!";
                return false;
            }

            message = "信息完整!";
            // Checked last on purpose, so that SaveTmplInfoToDB can tell a template lacking only
            // an absent mark from one that failed another check.
            if (!hasAbsent)
            {
                message = "AbsentNone";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns "Select" when the action is refused, the action itself when allowed, and null
        /// for an unknown action.
        /// </summary>
        public string ValidateTmplActionType(String actionType, out FENVIVIA.TemplateBuilder.Model.BaseTmpl selectTmpl)
        {
            selectTmpl = null;
            string actionResult = null;
            //已经标识为空白页,不能画其他元素!
            if (!"Select".Equals(actionType))
            {
                // Any action other than "Select" is refused on a page that already has a blank
                // page mark. GetExsitedItem sets the page action to "Select" when it finds a
                // match, and it is called a second time to fetch the template it found.
                if (this.GetExsitedItem(Constent.TmplType.QueKao) != null)
                {
                    MessageBox.Show("已经标识为空白页!");
                    selectTmpl = this.GetExsitedItem(Constent.TmplType.QueKao);
                    //重置为Select
                    actionResult = "Select";
                    return actionResult;
                }
            }
            switch (actionType)
            {
                case "Select":
                    {
                        actionResult = actionType;
                        break;
                    }
                case "ShiBie":
                    {
                        // Page number point, positioning line, barcode, absent mark, AB paper mark
                        // and subject mark are limited to one per page by this same pattern, and
                        // the existing one is handed back for selection.
                        if (this.GetExsitedItem(Constent.TmplType.ShiBie) != null)
                        {
                            MessageBox.Show("页号识别点已经标识!");
                            selectTmpl = this.GetExsitedItem(Constent.TmplType.ShiBie);
                            //重置为Select
                            actionResult = "Select";
                        }
                        else
                            actionResult = actionType;
                        break;
                    }
                case "ShiBieLine":
                    {
                        if (this.GetExsitedItem(Constent.TmplType.ShiBieLine) != null)
                        {
                            MessageBox.Show("定位线已经标识!");
                            selectTmpl = this.GetExsitedItem(Constent.TmplType.ShiBieLine);
                            //重置为Select
                            actionResult = "Select";
                        }
                        else
                            actionResult = actionType;
                        break;
                    }
                // Objective, batch, watermark, elective and correction point blocks may be drawn
                // any number of times on a page.
                case "KeGuanTi":
                    {
                        actionResult = actionType;
                        break;
                    }
                case "KeGuanTiBatch":
                    {
                        actionResult = actionType;
                        break;
                    }
                case "SubjectiveScore":
                    {
                        // Compares HttpModel.SubjectMarkMode, which SaveTmplInfoToDB copies back
                        // after each save.
                        if (this.HttpModel.SubjectMarkMode == "online")
                        {
                            MessageBox.Show("该试卷类型不是先批后阅，不需要标记主观题分数");
                            //重置为Select
                            actionResult = "Select";
                        }
                        else
                            actionResult = actionType;
                        break;
                    }
                case "SubjectiveBorder":
                    {
                        if (this.HttpModel.SubjectMarkMode == "online")
                        {
                            MessageBox.Show("该试卷类型不是先批后阅，不需要标记主观题分数");
                            //重置为Select
                            actionResult = "Select";
                        }
                        else
                            actionResult = actionType;
                        break;
                    }
                case "Barcode":
                    {
                        if (this.GetExsitedItem(Constent.TmplType.Barcode) != null)
                        {
                            MessageBox.Show("二维码已经标识!");
                            selectTmpl = this.GetExsitedItem(Constent.TmplType.Barcode);
                            //重置为Select
                            actionResult = "Select";
                        }
                        else
                            actionResult = actionType;
                        break;
                    }
                // A blank page mark is allowed only on a page that holds no templates at all.
                case "QueKao":
                    {
                        //已经画其他元素,不能标识为空白页!
                        if (this.CurrentPage.TmplList.Count > 0)
                        {
                            MessageBox.Show("此页已经画其他元素,不能标识为空白页!");
                            //重置为Select
                            actionResult = "Select";
                        }
                        else
                            actionResult = actionType;
                        break;
                    }
                case "Watermark":
                    {
                        actionResult = actionType;
                        break;
                    }
                case "XuanKaoTi":
                    {
                        actionResult = actionType;
                        break;
                    }
                case "Absent":
                    {
                        if (this.GetExsitedItem(Constent.TmplType.Absent) != null)
                        {
                            MessageBox.Show("缺考标识已经标记!");
                            selectTmpl = this.GetExsitedItem(Constent.TmplType.Absent);
                            //重置为Select
                            actionResult = "Select";
                        }
                        else
                            actionResult = actionType;
                        break;
                    }
                case "ABPaper":
                    {
                        // Only "Single" blocks the AB paper mark. Any other paper type allows one
                        // per page, and validation limits it to one per paper.
                        if (this.abPaperType == "Single")
                        {
                            MessageBox.Show("该试卷类型不是AB卷，不需要标记AB卷标识");
                            //重置为Select
                            actionResult = "Select";
                        }
                        else if (this.GetExsitedItem(Constent.TmplType.ABPaper) != null)
                        {
                            MessageBox.Show("AB卷已经标记!");
                            selectTmpl = this.GetExsitedItem(Constent.TmplType.ABPaper);
                            //重置为Select
                            actionResult = "Select";
                        }
                        else
                            actionResult = actionType;
                        break;
                    }
                case "FuZhuDingWei":
                    {
                        actionResult = actionType;
                        break;
                    }
                case "Subject":
                    {
                        if (this.GetExsitedItem(Constent.TmplType.Subject) != null)
                        {
                            MessageBox.Show("学科已经标记!");
                            selectTmpl = this.GetExsitedItem(Constent.TmplType.Subject);
                            //重置为Select
                            actionResult = "Select";
                        }
                        else
                            actionResult = actionType;
                        break;
                    }
                // An unknown action returns null and shows no message.
                default:
                    break;
            }
            return actionResult;
        }

        /// <summary>
        /// Changes the page that drawing and checks act on, then notifies listeners. The canvas is
        /// not redrawn by this method.
        /// </summary>
        public void SwitchPage(int index)
        {
            // index must be within PageList, or the list indexer throws.
            this.CurrentPage = PageList[index];
            if (this.PageIndexChanged != null)
            {
                this.PageIndexChanged(null, index);
            }
        }

        /// <summary>
        /// Canvas to image coordinates, scaled per axis. Example: image 2480×3508 on a 620×877
        /// canvas gives a factor of 4, so (10,20,30,40) becomes (40,80,120,160). A zero canvas size
        /// gives infinite or NaN values rather than an exception.
        /// </summary>
        public RectangleF ClientToImg(RectangleF ps)
        {
            // Each axis has its own factor, so a canvas with a different aspect ratio from the
            // image stretches the rectangle unevenly.
            float scaleW = (float)this.CurrentPage.ImageSize.Width / (float)CanvasSize.Width;
            float scaleH = (float)this.CurrentPage.ImageSize.Height / (float)CanvasSize.Height;

            float x = ps.X * scaleW;
            float y = ps.Y * scaleH;
            float width = ps.Width * scaleW;
            float height = ps.Height * scaleH;

            return new RectangleF(x, y, width, height);
        }

        /// <summary>
        /// Files go into the current TempDir, whose getter creates a new directory when none is
        /// set.
        /// </summary>
        private string GetTempFileByName(string fileName)
        {
            return Path.Combine(this.TempDir, fileName);
        }

        //保存模板信息到数据库中
        public async Task<bool> SaveTmplInfoToDB()
        {
            // Returns false when validation, the request or the reply fails, and true once the
            // verification form is closed or when the absent dialog ends the save early.
            // Exceptions anywhere in the save steps return false without a message.
            try
            {
                // The template is serialized before the paper structure is reloaded and validated.
                // What gets sent is the template as it stood when the save began.
                string data = GetTmplAsString();
                // abPaperTypeTemp holds SubjectMarkMode, not the AB paper type.
                string abPaperTypeTemp = this.HttpModel.SubjectMarkMode;

                //模板绘制完毕，读下最新的试卷结构信息
                this.PaperSubjectiveScoreDic.Clear();
                // The score map is cleared first because GetPaperSubjectiveScoreDic adds ids with
                // Dictionary.Add, which throws on an id left from loading. The structure is
                // fetched again so validation compares the drawn template with the latest version
                // on the server.
                this.PaperKeguantiDic = await this.GetKeguantiDic();
                this.PaperXuankaotiDic = await this.GetXuankaotiDic();
                PaperSubjectiveDic = await GetPaperSubjectiveScoreDic(this.PaperSubjectiveScoreDic);
                this.abPaperType = await GetABPaperType();

                string message;
                //validate
                if (!ValidateTmpl(out message))
                {
                    // "AbsentNone" is returned only after every other check has passed, so
                    // reaching this branch means the template lacks only an absent mark. With
                    // absentStatus 1 the loaded or last saved template had one, and saving is
                    // refused. With 0 (no template existed on the server) the user is asked.
                    // Answer 0 sets absentStatus to 3 and returns true without saving. Any other
                    // answer falls through and saves. With 2 or 3 the template is saved without an
                    // absent mark.
                    if (String.Equals(message, "AbsentNone"))
                    {
                        if (this.absentStatus == 1)
                        {
                            MessageBox.Show("缺考标识已经存在,请不要删除!");
                            return false;
                        }
                        else if (this.absentStatus == 0)
                        {
                            AbsentMessageBox a = new AbsentMessageBox();
                            a.ShowDialog();
                            if (a.result == 0)
                            {
                                this.absentStatus = 3;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(message);
                        return false;
                    }
                }

                HttpModel.TmplContent = data;
                string result;
                // A non-empty TemplateId means the template already exists on the server, so it is
                // modified. A first save needs the blank card record to exist, and an empty reply
                // stops the save.
                if (this.HttpModel.TemplateId != null && !String.Empty.Equals(this.HttpModel.TemplateId))
                {
                    result = await ServerProxy.ModifyTmpl(HttpModel.ToJson());
                }
                else
                {
                    string blankCardInfo = await ServerProxy.GetBlankCardInfo();

                    if (string.Empty.Equals(blankCardInfo))
                    {

                        MessageBox.Show("空白卡已经被删除, 可能有人更改了卷结构, 模板已失效, 请确认!");
                        return false;
                    }
                    result = await ServerProxy.SaveTmpl(HttpModel.ToJson());
                }

                // The reply becomes the new HttpModel, so its TemplateId decides later saves: once
                // one is set, the next save modifies the template instead of creating it.
                this.HttpModel = HttpModel.FromJson(result);
                // The server reply replaces HttpModel as a whole. SubjectMarkMode is copied back
                // from the value taken before the request, because the later validation and action
                // checks compare it with "online".
                this.HttpModel.SubjectMarkMode = abPaperTypeTemp;

                // An empty TemplateId in the reply counts as a failed save, and polling for
                // verification does not start.
                if (HttpModel.TemplateId == null || String.Equals(HttpModel.TemplateId, String.Empty))
                {
                    return false;
                }
                // absentStatus is recomputed from the saved pages: 1 if any page holds an absent
                // mark, otherwise 2. This feeds the "AbsentNone" handling on the next save.
                this.absentStatus = 2;
                for (int i = 0; i < this.PageList.Count; i++)
                {//循环每一页
                    TmplBuilderModel tbm = this.PageList[i];
                    for (int j = 0; j < tbm.TmplList.Count; j++)
                    {//循环每一个模板块
                        BaseTmpl tmplItem = tbm.TmplList[j];
                        if (tmplItem.GetTmplType() == Constent.TmplType.Absent)
                        {
                            this.absentStatus = 1;
                            continue;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Errors here are silent, and only the false return reports them.
                return false;
            }

            // Only the difference between this value and the one taken in asyncGetVeryResult is
            // used, for the 60 second limit. Both are measured from the same epoch.
            TimeSpan ts = new TimeSpan(DateTime.UtcNow.Ticks - new DateTime(1970, 1, 1, 0, 0, 0, 0).Ticks);
            this.tsStart = ts;
            this.waitCheckNum = 0;
            string m = "校验中";
            this.veryResultForm.setPageNoContent(m);
            this.veryResultForm.setObjectiveContent(m);
            this.veryResultForm.setElectiveContent(m);
            this.veryResultForm.setAbsentContent(m);
            this.veryResultForm.setABPaperContent(m);
            this.veryResultForm.setSubjectiveScoreContent(m);
            this.veryResultForm.initFontColor();
            this.veryResultForm.displayText();
            // Polls every 300 ms on a timer thread until one of the outcomes in asyncGetVeryResult
            // disables it or the result form is closed. A new timer is created on every save.
            this.getTmplVeryResultTimer = new System.Timers.Timer(300);
            // Elapsed runs on a thread-pool thread, and asyncGetVeryResult returns at its first
            // await, so a new tick can start before the previous request has returned.
            this.getTmplVeryResultTimer.Elapsed += new ElapsedEventHandler(this.asyncGetVeryResult);
            this.getTmplVeryResultTimer.AutoReset = true;
            this.getTmplVeryResultTimer.Enabled = true;
            // Blocks until the user closes the result form. The timer keeps polling and updating
            // the form while it is open.
            this.veryResultForm.ShowDialog();
            // Stopping the timer here also covers a form closed by the user before any outcome
            // arrived.
            this.getTmplVeryResultTimer.Enabled = false;
            this.getTmplVeryResultTimer.Close();
            return true;
        }

        //获取校验结果
        public async void asyncGetVeryResult(object source, ElapsedEventArgs e)
        {
            // Handles one timer tick: requests verification, reads six result items and updates
            // the result form. Each item carries a resultCode and a reason. A tick either animates
            // the waiting text, shows success, shows the failed items, or marks everything failed
            // after the time limit or an error, and the last three outcomes stop the timer.
            try
            {
                string forVery = await ServerProxy.VerifyIdentPoint(this.HttpModel.PaperId);
                // Checked after the request returns, so a tick from a timer that a later save has
                // replaced is dropped without touching the form.
                if (source != this.getTmplVeryResultTimer)
                {
                    return;
                }
                string resultVeryForm = forVery;
                // Each of the six items must be present with resultCode and reason. A missing one
                // yields a null token, and the exception that follows lands in the catch, which
                // marks every item failed.
                JToken veryResult = JToken.Parse(resultVeryForm);

                JToken veryResultMap = veryResult.SelectToken("veryResultMap");
                JToken objective = veryResultMap.SelectToken("Objective");
                string objectiveResultCode = objective.SelectToken("resultCode").ToString();
                string objectiveReason = objective.SelectToken("reason").ToString();
                JToken pageNo = veryResultMap.SelectToken("PageNo");
                string pageNoResultCode = pageNo.SelectToken("resultCode").ToString();
                string pageNoReason = pageNo.SelectToken("reason").ToString();
                JToken elective = veryResultMap.SelectToken("Elective");
                string electiveResultCode = elective.SelectToken("resultCode").ToString();
                string electiveReason = elective.SelectToken("reason").ToString();
                JToken byAbsent= veryResultMap.SelectToken("Absent");
                string absentResultCode = byAbsent.SelectToken("resultCode").ToString();
                string absentReason = byAbsent.SelectToken("reason").ToString();
                JToken byABPaper = veryResultMap.SelectToken("ABPaper");
                string abPaperResultCode = byABPaper.SelectToken("resultCode").ToString();
                string abPaperReason = byABPaper.SelectToken("reason").ToString();
                JToken bySubjectiveScore = veryResultMap.SelectToken("SubjectiveScore");
                string subjectiveScoreResultCode = bySubjectiveScore.SelectToken("resultCode").ToString();
                string subjectiveScoreReason = bySubjectiveScore.SelectToken("reason").ToString();

                // Example: the first three ticks after a save, and again after each reset of the
                // counter, show one, two and three dots without looking at the codes.
                if (this.waitCheckNum < 3)
                {
                    this.waitCheckNum++;
                    string m = "校验中";
                    for (int i = 0; i < this.waitCheckNum; i++)
                    {
                        m = m + ".";
                    }
                    this.veryResultForm.setPageNoContent(m); this.veryResultForm.setObjectiveContent(m); this.veryResultForm.setElectiveContent(m); this.veryResultForm.setAbsentContent(m); this.veryResultForm.setABPaperContent(m);
                    this.veryResultForm.setSubjectiveScoreContent(m);
                }
                else
                {
                    // Code "0" on any item means verification is still running. It keeps polling
                    // until 60000 ms have passed since the save, then marks every item as failed
                    // and stops.
                    if (String.Equals(objectiveResultCode, "0") || String.Equals(pageNoResultCode, "0") || String.Equals(electiveResultCode, "0") || String.Equals(absentResultCode, "0") || String.Equals(abPaperResultCode, "0") || String.Equals(subjectiveScoreResultCode, "0"))
                    {
                        TimeSpan ts = DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
                        this.tsEnd = ts;
                        double disMili = this.tsEnd.TotalMilliseconds - this.tsStart.TotalMilliseconds;
                        if (disMili > 60000)
                        {
                            this.veryResultForm.showText();
                            this.veryResultForm.setPageNoErrorFont();
                            this.veryResultForm.setObjectiveErrorFont();
                            this.veryResultForm.setElectiveErrorFont();
                            this.veryResultForm.setAbsentErrorFont();
                            this.veryResultForm.setABPaperErrorFont();
                            this.veryResultForm.setSubjectiveScoreErrorFont();
                            this.veryResultForm.setPageNoContent("失败"); this.veryResultForm.setObjectiveContent("失败"); this.veryResultForm.setElectiveContent("失败"); this.veryResultForm.setAbsentContent("失败"); this.veryResultForm.setABPaperContent("失败");
                            this.veryResultForm.setSubjectiveScoreContent("失败");
                            // The timer is stopped from inside its own callback, while ShowDialog
                            // in SaveTmplInfoToDB keeps waiting until the user closes the form.
                            this.getTmplVeryResultTimer.Enabled = false;
                            this.getTmplVeryResultTimer.Close();
                        }
                        else
                        {
                            this.waitCheckNum++;
                            string m = "校验中";
                            for (int i = 0; i < this.waitCheckNum; i++)
                            {
                                m = m + ".";
                            }
                            // While waiting the dot count runs from 4 up to 9. The reset to 0
                            // sends the next tick back through the first branch, so the display
                            // cycles through 1 to 9 dots.
                            if (this.waitCheckNum == 9)
                            {
                                this.waitCheckNum = 0;
                            }
                            this.veryResultForm.setPageNoContent(m); this.veryResultForm.setObjectiveContent(m); this.veryResultForm.setElectiveContent(m); this.veryResultForm.setAbsentContent(m); this.veryResultForm.setABPaperContent(m);
                            this.veryResultForm.setSubjectiveScoreContent(m);
                        }
                    }
                    else if (String.Equals(objectiveResultCode, "1") && String.Equals(pageNoResultCode, "1") && String.Equals(electiveResultCode, "1") && String.Equals(absentResultCode, "1") && String.Equals(abPaperResultCode, "1") && String.Equals(subjectiveScoreResultCode, "1"))
                    {
                        // Code "1" on every item, with none at "0", is full success.
                        this.veryResultForm.showText();
                        this.veryResultForm.setPageNoContent("成功"); this.veryResultForm.setObjectiveContent("成功"); this.veryResultForm.setElectiveContent("成功"); this.veryResultForm.setAbsentContent("成功"); this.veryResultForm.setABPaperContent("成功");
                        this.veryResultForm.setSubjectiveScoreContent("成功"); 
                        this.getTmplVeryResultTimer.Enabled = false;
                        this.getTmplVeryResultTimer.Close();
                    }
                    else if (String.Equals(objectiveResultCode, "2") || String.Equals(pageNoResultCode, "2") || String.Equals(electiveResultCode, "2") || String.Equals(absentResultCode, "2") || String.Equals(abPaperResultCode, "2") || String.Equals(subjectiveScoreResultCode, "2"))
                    {
                        // Code "2" marks a failed item, which shows the server's reason in error
                        // font while the other items show success. Codes that match none of these
                        // branches change nothing, and the next tick polls again.
                        this.veryResultForm.showText();
                        if (String.Equals(objectiveResultCode, "2"))
                        {
                            this.veryResultForm.setObjectiveContent(objectiveReason); this.veryResultForm.setObjectiveErrorFont();
                        }
                        else
                        {
                            this.veryResultForm.setObjectiveContent("成功");
                        }
                        if (String.Equals(pageNoResultCode, "2"))
                        {
                            this.veryResultForm.setPageNoErrorFont();
                            this.veryResultForm.setPageNoContent(pageNoReason);
                        }
                        else
                        {
                            this.veryResultForm.setPageNoContent("成功");
                        }
                        if (String.Equals(electiveResultCode, "2"))
                        {
                            this.veryResultForm.setElectiveErrorFont(); this.veryResultForm.setElectiveContent(electiveReason);
                        }
                        else
                        {
                            this.veryResultForm.setElectiveContent("成功");
                        }
                        if (String.Equals(absentResultCode, "2"))
                        {
                            this.veryResultForm.setAbsentErrorFont(); this.veryResultForm.setAbsentContent(absentReason);
                        }
                        else
                        {
                            this.veryResultForm.setAbsentContent("成功");
                        }
                        if (String.Equals(abPaperResultCode, "2"))
                        {
                            this.veryResultForm.setABPaperErrorFont(); this.veryResultForm.setABPaperContent(abPaperReason);
                        }
                        else
                        {
                            this.veryResultForm.setABPaperContent("成功");
                        }
                        if (String.Equals(subjectiveScoreResultCode, "2"))
                        {
                            this.veryResultForm.setSubjectiveScoreErrorFont(); this.veryResultForm.setSubjectiveScoreContent(subjectiveScoreReason);
                        }
                        else
                        {
                            this.veryResultForm.setSubjectiveScoreContent("成功");
                        }
                        this.getTmplVeryResultTimer.Enabled = false;
                        this.getTmplVeryResultTimer.Close();
                    }
                    
                }
            }
            catch (Exception)
            {
                // Any exception, including a failed request or a reply of unexpected shape, ends
                // polling with every item shown as failed.
                this.veryResultForm.showText();
                this.veryResultForm.setPageNoErrorFont();
                this.veryResultForm.setObjectiveErrorFont();
                this.veryResultForm.setElectiveErrorFont();
                this.veryResultForm.setAbsentErrorFont();
                this.veryResultForm.setABPaperErrorFont();
                this.veryResultForm.setSubjectiveScoreErrorFont();
                this.veryResultForm.setPageNoContent("失败"); this.veryResultForm.setObjectiveContent("失败"); this.veryResultForm.setElectiveContent("失败"); this.veryResultForm.setAbsentContent("失败"); this.veryResultForm.setABPaperContent("失败");
                this.veryResultForm.setSubjectiveScoreContent("失败");
                this.getTmplVeryResultTimer.Enabled = false;
                this.getTmplVeryResultTimer.Close();
            }

        }

    }
}
