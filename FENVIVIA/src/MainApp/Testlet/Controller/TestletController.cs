/*
 * Loads one marking plan's answer-card pages, question groups and per-question mark areas from the
 * server, lets the UI draw, resize and delete rectangles on those pages, and serializes the result
 * for saving. InitModel runs the load in a fixed order: it parses paper and user info, builds the
 * ServerProxy from their ids, downloads the card images to a temp folder, fetches mark areas, and
 * finally builds the group model. Drawn rectangles arrive in client coordinates and are stored in
 * image-pixel coordinates via ClientToImg, using the ImageSize taken from the first page. Changes
 * are detected by comparing JSON snapshots, and each step is announced to the UI through the
 * events.
 */
using FENVIVIA.MainApp.Testlet.UI;
using FENVIVIA.MainApp.Testlet.Model;
using System;
using System.Threading.Tasks;
using System.Drawing;
using Testlet.Util;
using Newtonsoft.Json.Linq;
using FENVIVIA.BlankCardUploader.Model;
using FENVIVIA.Common.Http;
using System.Collections.Generic;
using System.IO;
using FENVIVIA.Common;
using System.Linq;

namespace FENVIVIA.MainApp.Testlet.Controller
{

    // 这个类相当于原型案例中的 TestletModel。只不过为了要匹配现有 testlet v1 里的框架，在功能代码上有所出入。
    public class TestletController
    {
        /// <summary>
        /// Backing field for Instance; Destroy clears it so the next Instance access builds a fresh
        /// controller.
        /// </summary>
        private static TestletController instance;

        /// <summary>
        /// 本level代表treenode的层级，第一层为item，第二层为task
        /// </summary>
        public int treenodeLevel;

        /// <summary>
        /// Raised through the Fair* methods below, which pass null as sender; only
        /// CoordObjectSelected forwards a real sender.
        /// </summary>
        public event EventHandler<TestletModel> ModelLoaded;
        public event EventHandler<PaperInfoModel> PaperInfoLoaded;
        public event EventHandler<List<string>> PicturesLoaded;
        public event EventHandler<int> CurrentGroupNoChanged;
        public event EventHandler<CoordObject> CoordObjectAdded;
        public event EventHandler<QsMarkArea> MarkObjectAdded;
        public event EventHandler<string> CoordObjectDeleted;
        public event EventHandler<string> CoordObjectSelected;

        /// <summary>
        /// Lazily creates the shared controller on first access and returns the same object until
        /// Destroy is called.
        /// </summary>
        public static TestletController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TestletController();
                }
                return instance;
            }
        }

        /// <summary>
        /// 在当前环境下用来调用接口的代理类
        /// </summary>
        public ServerProxy ServerProxy { get; set; }


        /// <summary>
        /// The question-group JSON array exactly as parsed at load time; saving writes answer areas
        /// back into these tokens, so fields the model does not read are sent back unchanged.
        /// </summary>
        public JArray QizGroupDto { get; set; }

        /// <summary>
        /// jsonstring，初次加载时原始数据的json字符串，判断模型是否修改过的依据
        /// </summary>
        public string OriginalModelStr { get; set; }

        /// <summary>
        /// jsonstring，初次加载时原始数据的json字符串，判断模型是否修改过的依据
        /// </summary>
        public string OriginalAreaModelStr { get; set; }

        /// <summary>
        /// 加载后可用的模型类，作为数据源提供各项数据
        /// </summary>
        public TestletModel Model { get; set; }

        /// <summary>
        /// Static, so it is shared by every controller object and is not cleared by Destroy;
        /// InitModel or LoadTestletModel replaces it on each load.
        /// </summary>
        public static QsMarkAreasModel QsMarkAreasModel { get; set; }

        /// <summary>
        /// 当前用户信息, 获取api/userinfo
        /// </summary>
        public UserInfoModel UserModel { get; set; }

        /// <summary>
        /// 当前阅卷计划信息,param里的examinfo
        /// </summary>
        public PaperInfoModel PaperModel { get; set; }

        /// <summary>
        /// 本地各图片的路径集合
        /// </summary>
        public List<string> LocalPicturesPaths { get; set; }

        /// <summary>
        /// 答题卡图片大小，只能在图片展示后才能初始化
        /// </summary>
        public Size ImageSize { get; set; }


        /// <summary>
        /// 当前动作状态
        /// </summary>
        public Constent.ActionType ActionType { get; set; }

        /// <summary>
        /// 当前页数
        /// </summary>
        public int CurrentPageNo { get; set; }

        /// <summary>
        /// 当前题组
        /// </summary>
        public int CurrentGroupID { get; set; }

        /// <summary>
        /// 当前阅卷计划包含的试题
        /// </summary>
        public List<string> SubjectCodesStr { get; set; }

        /// <summary>
        /// 当前试题，当标记题目划定的时候使用的
        /// </summary>
        public QuestionInfo CurrentQsInfo { get; set; }

        public TestletController()
        {
        }

        /// <summary>
        /// 一切静态数据加载的起始步骤
        /// </summary>
        public async void InitModel(string examInfo, string userInfo, Dictionary<string, string> cookies, string questionGroups)
        {
            // PaperModel and UserModel must be parsed first because their ids are baked into the
            // ServerProxy that every later call uses.
            PaperModel = PaperInfoModel.FromJson(examInfo);
            UserModel = UserInfoModel.FromJson(userInfo);
            ServerProxy = new ServerProxy(cookies, PaperModel.ExamPlanId, PaperModel.PaperId, UserModel.UserId, UserModel.OrgId);
            FairPaperInfoLoaded(PaperModel);

            // If the card info response is empty, loading stops here: no mark areas are fetched,
            // Model stays unset and ModelLoaded is never raised.
            bool loadResult = await LoadCardInfo();
            if (!loadResult)
            {
                return;
            }

            var qsMarkAreaModelJsonStr = await ServerProxy.GetQsGroupQsMarkAreaInfo(PaperModel.PaperId);
            // An empty response means no mark areas exist yet, so an empty model bound to this
            // paper is created for new areas to be added to.
            if (string.IsNullOrEmpty(qsMarkAreaModelJsonStr))
            {
                QsMarkAreasModel = new QsMarkAreasModel();
                QsMarkAreasModel.ExamPaperId = PaperModel.PaperId;
                QsMarkAreasModel.QsMarkAreas = new List<QsMarkArea>();

                // Passing null tells LoadTestletModel to keep the empty QsMarkAreasModel just
                // created.
                LoadTestletModel(questionGroups, null);
            }
            else
            {
                LoadTestletModel(questionGroups, qsMarkAreaModelJsonStr);
            }
        }

        /// <summary>
        /// Takes the baseline snapshots that HasModified compares against; calling it again resets
        /// the baseline to the current state.
        /// </summary>
        public void SetOriginalModelStr()
        {
            if (Model != null)
                OriginalModelStr = Model.ToJson();
            if (QsMarkAreasModel != null)
                OriginalAreaModelStr = QsMarkAreasModel.ToJson();
        }

        /// <summary>
        /// 卡片信息中，含有下载图片的服务端路径信息，需要先加载卡首先加载卡片信息才能得到服务端路径信息
        /// </summary>
        /// <returns>是否存在图片需要展示</returns>
        private async Task<bool> LoadCardInfo()
        {
            //创建本地存放图片的临时文件夹
            var tempDirectory = GetTempDirector();

            //创建本地存放图片的路径列表初始化,在获取答题卡数据后根据服务端返回的图片URL为参数初始化图片存储本地路径参数
            var localPaths = new List<string>();

            //根据pubid调用接口获取答题卡数据，接口返回的数据中包含有下载图片的URL
            var json = await ServerProxy.GetBlankCardInfo();
            // Only an exact empty string ends the load; any other text is parsed as card info.
            if (string.Empty.Equals(json))
                return false;
            BlankCardModel model = BlankCardModel.FromJson(json);
            // Each server path becomes one page, downloaded in list order so LocalPicturesPaths[i]
            // matches page i.
            int pageCount = model.ServerPathList.Count;
            for (int i = 0; i < pageCount; i++)
            {
                //依据参数PulbicId调用接口下载答题卡页面图片至全局参数保存的本地链接文件夹
                byte[] bytes = await ServerProxy.GetBlankCardImageByteArray(model.ServerPathList[i]);
                // The local name is derived from the URL, so if two server paths give the same
                // file name the later download overwrites the earlier file and both list entries
                // point to it.
                var filePath = Path.Combine(tempDirectory, model.ServerPathList[i].GetFileNameFromUrl());
                FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
                fs.Write(bytes, 0, bytes.Length);
                fs.Close();
                localPaths.Add(filePath);
            }
            LocalPicturesPaths = localPaths;
            // Only the first page is measured; every later client/image conversion assumes all
            // pages share this size.
            ImageSize = System.Drawing.Image.FromFile(localPaths[0]).Size;
            FairPicturesLoaded(localPaths);
            return true;
        }

        /// <summary>
        /// Builds Model from the group JSON, then, when mark-area JSON is given, parses it and
        /// re-homes each mark area to the group that currently lists its question.
        /// </summary>
        private void LoadTestletModel(string testletInfo, string qsMarkAreasModelJson)
        {
            Model = ResolveModelByJsonStr(testletInfo);
            if (qsMarkAreasModelJson != null)
            {
                QsMarkAreasModel model = QsMarkAreasModel.FromJson(qsMarkAreasModelJson);

                // 校正标记题目所在组信息
                foreach (QuestionGroup group in Model.GroupList)
                {
                    // Example: if question Q is listed under group 7 but its stored mark area says
                    // group 3, the area's QuestionGroupId becomes 7; areas whose question is in no
                    // group keep their old id.
                    foreach (QuestionInfo qs in group.MarkPapersQuestionList)
                    {
                        if (model.GetQsMarkAreaByQsId(qs.testQuestionId) != null)
                            if (group.QuestionGroupId != model.GetQsMarkAreaByQsId(qs.testQuestionId).QuestionGroupId)
                                model.GetQsMarkAreaByQsId(qs.testQuestionId).QuestionGroupId = group.QuestionGroupId;
                    }
                }
                // The static model is replaced only after the group ids are corrected.
                QsMarkAreasModel = model;
            }

            // Snapshots are taken before ModelLoaded fires, so anything a handler changes counts
            // as a modification.
            SetOriginalModelStr();
            FairModelLoaded(Model);
        }

        /// <summary>
        /// 根据json字符串解析出模型，并保存为QizGroupDto
        /// </summary>
        private TestletModel ResolveModelByJsonStr(string testletInfo)
        {
            // Parses the raw array, keeps it in QizGroupDto for saving, and turns each element
            // into a QuestionGroup with its answer areas and mark questions.
            var model = new TestletModel() { GroupList = new List<QuestionGroup>() };
            QizGroupDto = JArray.Parse(testletInfo);

            foreach (JToken data in QizGroupDto)
            {
                var qsGroup = new QuestionGroup();
                // The explicit casts throw if questionGroupId is missing or not an integer, which
                // aborts the whole load.
                int tempGroupId = (int)data.SelectToken("questionGroupId");
                string tempBigQuestionName = (string)data.SelectToken("bigQuestionName");
                qsGroup.QuestionGroupId = tempGroupId;
                qsGroup.AnswerCardInfos = new List<CoordObject>();
                qsGroup.MarkPapersQuestionList = new List<QuestionInfo>();
                qsGroup.BigQuestionName = tempBigQuestionName;

                // 答题区划定结果
                JArray answerCardInfosToken = (JArray)data.SelectToken("answerCardInfos");
                if (answerCardInfosToken != null)
                {
                    foreach (JToken item in answerCardInfosToken)
                    {
                        float tempX = (float)item.SelectToken("rectangle").SelectToken("x");
                        float tempY = (float)item.SelectToken("rectangle").SelectToken("y");
                        float tempWidth = (float)item.SelectToken("rectangle").SelectToken("width");
                        float tempHeight = (float)item.SelectToken("rectangle").SelectToken("height");
                        // Stored coordinates are scaled by Constent.CONVERT_RATE on load; page
                        // order is read from the same rectangle object.
                        var tempRectangle = new RectangleF(tempX * Constent.CONVERT_RATE, tempY * Constent.CONVERT_RATE, tempWidth * Constent.CONVERT_RATE, tempHeight * Constent.CONVERT_RATE);
                        int tempPageIndex = (int)item.SelectToken("rectangle").SelectToken("answerSheetPageOrder");
                        var tempOrderId = (int)item.SelectToken("rectangle").SelectToken("answerSheetPageOrder");
                        CoordObject coord = new CoordObject()
                        {
                            Rectangle = tempRectangle,
                            AnswerSheetPageOrder = tempPageIndex,
                            GroupId = tempGroupId,
                            Title = Constent.QUIZ_GROUP + tempGroupId + Constent.SPLIT_SIGN + Constent.AREA
                        };
                        qsGroup.AnswerCardInfos.Add(coord);
                    }
                }
                // 标记题目信息
                JArray markPapersQuestionList = (JArray)data.SelectToken("markPapersQuestionList");
                if (markPapersQuestionList != null)
                {
                    foreach (JToken q in markPapersQuestionList)
                    {
                        // Only the question id and name are kept; other fields of each question
                        // entry stay in QizGroupDto.
                        string qId = (string)q.SelectToken("testQuestionId");
                        string qName = (string)q.SelectToken("questionName");
                        QuestionInfo qInfo = new QuestionInfo();
                        qInfo.testQuestionId = qId;
                        qInfo.questionName = qName;
                        qsGroup.MarkPapersQuestionList.Add(qInfo);
                    }
                }
                model.GroupList.Add(qsGroup);
            }
            return model;
        }

        public void ChangeActionType(Constent.ActionType type)
        {
            ActionType = type;
        }

        /// <summary>
        /// Converts the drawn client rectangle into image pixels and files it under the current
        /// group and page. It relies on CurrentGroupID naming a group present in Model.
        /// </summary>
        public void NewCoordObject(Size clientSize, RectangleF ps)
        {
            CoordObject coord = new CoordObject()
            {
                Title = Constent.QUIZ_GROUP + CurrentGroupID + Constent.SPLIT_SIGN + Constent.AREA,
                AnswerSheetPageOrder = CurrentPageNo
            };

            RectangleF imgRect = ClientToImg(clientSize, ps);
            coord.Rectangle = imgRect;
            coord.GroupId = CurrentGroupID;

            AddNewCoordToModel(coord);

            // Drawing mode ends after one shape; the tool falls back to selection.
            ChangeActionType(Constent.ActionType.Select);

            FairCoordObjectAdded(coord);
        }

        public void NewMarkObject(Size clientSize, RectangleF ps)
        {
            // Question data comes from CurrentQsInfo on the shared Instance, which
            // ChangeCurrentQsID must have set beforehand.
            QsMarkArea markArea = new QsMarkArea()
            {
                QuestionId = Instance.CurrentQsInfo.testQuestionId,
                QuestionName = Instance.CurrentQsInfo.questionName,
                QuestionGroupId = CurrentGroupID,
            };
            var imgRect = ClientToImg(clientSize, ps);
            // Unlike answer areas, the mark area's page is stored inside the DTO together with the
            // rectangle.
            CoordObjectDto dto = new CoordObjectDto(imgRect.X, imgRect.Y, imgRect.Width, imgRect.Height, CurrentPageNo);
            markArea.MarkArea = dto;

            // Appended to the static list, so it becomes part of what HasModified compares and
            // what SaveTestletArea sees.
            QsMarkAreasModel.QsMarkAreas.Add(markArea);

            ChangeActionType(Constent.ActionType.Select);

            FairMarkObjectAdded(markArea);
        }

        public RectangleF ClientToImg(Size clientSize, RectangleF ps)
        {
            // 放大倍率，客户端坐标to答题卡像素坐标
            // 多少客户端单位像素 = 一个答题卡单位像素
            Size s = ImageSize;
            // Example: ImageSize 2000x3000 shown in a 500x750 client gives rates 4 and 4, so a
            // client rect (10,20,50,25) becomes (40,80,200,100) in image pixels.
            float xrate = (float)s.Width / (float)clientSize.Width;
            float yrate = (float)ImageSize.Height / (float)clientSize.Height;

            float x = ps.X * xrate;
            float y = ps.Y * yrate;
            float w = ps.Width * xrate;
            float h = ps.Height * yrate;

            RectangleF result = new RectangleF(x, y, w, h);
            return result;
        }

        // 传入的point是基于原始答题卡的大小。需要根据客户端变化的size计算出在客户端的point
        public RectangleF ImgToClient(Size clientSize, RectangleF ps)
        {
            // 放大倍率，客户端坐标-答题卡像素坐标
            // 一个客户端答题卡单位像素 = 多少答题卡单位像素
            float xrate = (float)clientSize.Width / (float)ImageSize.Width;
            // Inverse of ClientToImg: with the same sizes the rates are 0.25, turning
            // (40,80,200,100) back into (10,20,50,25).
            float yrate = (float)clientSize.Height / (float)ImageSize.Height;

            float x = ps.X * xrate;
            float y = ps.Y * yrate;
            float w = ps.Width * xrate;
            float h = ps.Height * yrate;

            RectangleF result = new RectangleF(x, y, w, h);
            return result;
        }

        /// <summary>
        /// Looks up the resized shape by id, first among answer areas and then among mark areas,
        /// and returns after the first match.
        /// </summary>
        public void ResizeTestletArea(DrawObject drawObject, Size clientSize, RectangleF rect)
        {
            var r = ClientToImg(clientSize, rect);
            foreach (QuestionGroup group in Model.GroupList)
            {
                foreach (var coord in group.AnswerCardInfos)
                {
                    // Answer areas are matched by their own Id, while mark areas below are matched
                    // by QuestionId.
                    if (string.Equals(coord.Id, drawObject.Id))
                    {
                        // A rejected size leaves the model untouched and asks the drawn shape to
                        // restore its previous bounds.
                        if (coord.ValidateArea(ImageSize, r))
                        {
                            coord.Rectangle = r;
                        }
                        else
                        {
                            drawObject.RevertArea();
                        }
                        return;
                    }
                }
                // Mark areas are updated without validation, and their page number is left as it
                // was.
                foreach (QsMarkArea markArea in QsMarkAreasModel.QsMarkAreas)
                {
                    if (string.Equals(markArea.QuestionId, drawObject.Id))
                    {
                        markArea.MarkArea.X = r.X;
                        markArea.MarkArea.Y = r.Y;
                        markArea.MarkArea.Width = r.Width;
                        markArea.MarkArea.Height = r.Height;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Both save methods send the same group array built by ModifyDtoByModel, only to different
        /// server calls.
        /// </summary>
        public async Task<string> SaveTestlet()
        {
            var result = await ServerProxy.SaveTestletInfo(ModifyDtoByModel().ToString());
            return result;
        }

        public async Task<string> SaveTestletArea()
        {
            var result = await ServerProxy.SaveTestletAreaInfo(ModifyDtoByModel().ToString());
            return result;
        }

        /// <summary>
        /// 根据Model，更新Dto
        /// </summary>
        private JArray ModifyDtoByModel()
        {
            // Areas are sorted by page first, so the arrays written back list the lowest page
            // first within each group.
            SetOrderredModel();
            foreach (JToken data in QizGroupDto)
            {
                foreach (QuestionGroup group in Model.GroupList)
                {
                    // Each DTO element is paired with the model group that has the same
                    // questionGroupId; elements with no matching group are sent unchanged.
                    int tempGroupId = (int)data.SelectToken("questionGroupId");
                    int modelGroupId = group.QuestionGroupId;
                    if (tempGroupId == modelGroupId)
                    {
                        var tempList = new JArray();
                        foreach (var coord in group.AnswerCardInfos)
                        {
                            tempList.Add(JToken.Parse(coord.ToJson()));
                        }
                        // The existing array is emptied and refilled in place so the token keeps
                        // its position in the element.
                        JArray jToken = (JArray)data.SelectToken("answerCardInfos");
                        if (jToken != null)
                        {
                            jToken.Clear();
                            foreach (var token in tempList)
                            {
                                jToken.Add(token);
                            }
                        }
                        else
                        {
                            // With no answerCardInfos property yet, the new array is appended
                            // after the element's last property.
                            data.Last.AddAfterSelf(new JProperty("answerCardInfos", tempList));
                        }
                    }
                }
            }
            // The same QizGroupDto instance is returned, so the stored DTO itself now holds the
            // current areas.
            return QizGroupDto;
        }

        /// <summary>
        /// 根据页码序号重新排序保存，服务端只用第一个进行算法算分
        /// </summary>
        private void SetOrderredModel()
        {
            foreach (var group in Model.GroupList)
            {
                var models = group.AnswerCardInfos;
                // OrderBy is a stable sort, so areas on the same page keep their drawing order.
                var orders = models.OrderBy(a => a.AnswerSheetPageOrder).ToList();
                group.AnswerCardInfos = orders;
            }
        }

        private string GetTempDirector()
        {
            // 生成临时文件目录
            var filePath = Path.Combine(
                Path.GetTempPath(),
                "FENVIVIATestlet",
                Path.GetRandomFileName());

            // The random final segment gives each load its own folder under the temp path.
            Directory.CreateDirectory(filePath);

            return filePath;
        }

        public void ChangeCurrentPageNo(int pageNo)
        {
            CurrentPageNo = pageNo;
        }

        public void ChangeCurrentGroupID(int groupID)
        {
            CurrentGroupID = groupID;
            // Unlike the page and question setters, a group change raises CurrentGroupNoChanged.
            FairCurrentGroupNoChanged(groupID);
        }

        public void ChangeCurrentQsID(QuestionInfo qsInfo)
        {
            CurrentQsInfo = qsInfo;
        }

        private void AddNewCoordToModel(CoordObject cardInfo)
        {
            // GetCurrentGroup returns null when no group has CurrentGroupID.
            QuestionGroup group = GetCurrentGroup();
            group.AnswerCardInfos.Add(cardInfo);
        }

        /// <summary>
        /// 根据当前的组 ID，得到当前的组
        /// </summary>
        private QuestionGroup GetCurrentGroup()
        {
            // Linear search by id; the first group with a matching id wins.
            foreach (QuestionGroup group in Model.GroupList)
            {
                if (group.QuestionGroupId == CurrentGroupID)
                    return group;
            }
            return null;
        }

        public void RemoveCoordAreaById(string guid)
        {
            // Answer areas are searched first; only if no area has this id is it treated as a mark
            // area's question id.
            var coord = FindeCoordObjByCoordObjId(guid);
            if (coord != null)
            {
                // The area is removed from the group whose list holds it.
                Model.GroupList.First(g => g.AnswerCardInfos.Contains(coord)).AnswerCardInfos.Remove(coord);
                FairCoordObjectDeleted(guid);
            }
            else
            {
                // Nothing is raised when neither kind of area matches.
                QsMarkArea markArea = QsMarkAreasModel.GetQsMarkAreaByQsId(guid);
                if (markArea != null)
                {
                    QsMarkAreasModel.QsMarkAreas.Remove(markArea);
                    FairCoordObjectDeleted(guid);
                }
            }
        }

        /// <summary>
        /// Searches every group in order and returns the first area with this Id, or null.
        /// </summary>
        public CoordObject FindeCoordObjByCoordObjId(string guid)
        {
            foreach (QuestionGroup group in Model.GroupList)
            {
                foreach (CoordObject coord in group.AnswerCardInfos)
                {
                    if (string.Equals(guid, coord.Id))
                        return coord;
                }
            }
            return null;
        }

        public void Destroy()
        {
            // Only the singleton reference is dropped; the static QsMarkAreasModel and any
            // handlers held by the old object stay as they were.
            instance = null;
        }

        public bool HasModified()
        {
            // Compares current JSON with the snapshots from SetOriginalModelStr; a change in
            // either the groups or the mark areas counts.
            bool isAreaModified = !string.Equals(OriginalModelStr, Model.ToJson());
            return isAreaModified || !string.Equals(OriginalAreaModelStr, QsMarkAreasModel.ToJson());
        }

        #region 事件拉动代理
        /// <summary>
        /// Each Fair* method raises its event only when a handler is attached.
        /// </summary>
        public void FairModelLoaded(TestletModel model)
        {
            if (ModelLoaded != null)
                ModelLoaded(null, model);
        }

        public void FairPaperInfoLoaded(PaperInfoModel model)
        {
            if (PaperInfoLoaded != null)
                PaperInfoLoaded(null, model);
        }

        public void FairPicturesLoaded(List<string> pathList)
        {
            if (PicturesLoaded != null)
                PicturesLoaded(null, pathList);
        }

        public void FairCurrentGroupNoChanged(int no)
        {
            if (CurrentGroupNoChanged != null)
                CurrentGroupNoChanged(null, no);
        }

        public void FairCoordObjectAdded(CoordObject coordObject)
        {
            if (CoordObjectAdded != null)
                CoordObjectAdded(null, coordObject);
        }

        public void FairMarkObjectAdded(QsMarkArea qsMarkArea)
        {
            if (MarkObjectAdded != null)
                MarkObjectAdded(null, qsMarkArea);
        }

        public void FairCoordObjectDeleted(string guid)
        {
            if (CoordObjectDeleted != null)
                CoordObjectDeleted(null, guid);
        }

        /// <summary>
        /// Forwards the caller's sender, unlike the other raisers.
        /// </summary>
        public void FairCoordObjectSelected(object sender, string guid)
        {
            if (CoordObjectSelected != null)
                CoordObjectSelected(sender, guid);
        }
        #endregion
    }

}
