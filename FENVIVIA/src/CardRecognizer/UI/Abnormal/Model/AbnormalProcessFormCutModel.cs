/*
 * Tracks the drawings placed on a front page and a back page, each tagged with a question id, and
 * handles lookup, removal and page-membership checks by that id. InitModel has to run first: it
 * creates both page models and their empty lists, and every method except the two list getters
 * uses them without a null check. Lookup and removal always search the front page before the back
 * page, so a question id present on both pages resolves to the front.
 */
using System;
using System.Collections.Generic;
using FENVIVIA.TemplateBuilder.UI.Draw;

namespace FENVIVIA.CardRecognizer.UI.Abnormal.Model
{
    public class AbnormalProcessFormCutModel
    {
        /// <summary>
        /// These are shared string tags. Because they are static readonly rather than const,
        /// callers read the value at run time instead of copying it in at compile time.
        /// </summary>
        public static readonly String SUBJECT_TYPE = "Subject";
        public static readonly String AB_TYPE = "AB";
        public static readonly String ABSENT_TYPE = "Absent";
        public static readonly String EXAMNO_TYPE = "ExamNo";
        public static readonly String AFFINE_TYPE = "Affine";

        //用于表单切割的正面切割的页码
        public SingleCutModel FrontCutModel { get; set; }
        //用于表单切割的背面切割的页码
        public SingleCutModel BackCutModel { get; set; }

        /// <summary>
        /// Calling this again replaces both page models and drops every drawing added before. For
        /// example, InitModel(1, 2) makes page 1 the front and page 2 the back.
        /// </summary>
        public void InitModel(int frontPageNo, int backPageNo)
        {
            FrontCutModel = new SingleCutModel();
            BackCutModel = new SingleCutModel();
            FrontCutModel.Init(frontPageNo);
            BackCutModel.Init(backPageNo);
        }

        public DrawObject FindDrawObjectByQsId(String qsId)
        {
            // List.Find returns the first match. If a page holds several drawings for one id, only
            // the earliest added is returned. An entry whose QsId is null throws when it is
            // compared.
            DrawObjectModel frontModel = FrontCutModel.DrawObjectModelList.Find(item =>
            {
                return item.QsId.Equals(qsId);
            });
            if (frontModel != null)
            {

                return frontModel.DrawObject;
            }
            DrawObjectModel backModel = BackCutModel.DrawObjectModelList.Find(item =>
            {
                return item.QsId.Equals(qsId);
            });
            if (backModel != null)
            {
                return backModel.DrawObject;
            }

            // Reached only when neither page holds the id.
            return null;
        }

        public void DeleteDrawObjectByQsId(String qsId)
        {
            DrawObjectModel frontModel = FrontCutModel.DrawObjectModelList.Find(item =>
            {
                return item.QsId.Equals(qsId);
            });
            // The early return means at most one drawing is removed per call, even if the id also
            // appears on the back page or appears more than once.
            if (frontModel != null)
            {
                FrontCutModel.DrawObjectModelList.Remove(frontModel);
                return;
            }
            DrawObjectModel backModel = BackCutModel.DrawObjectModelList.Find(item =>
            {
                return item.QsId.Equals(qsId);
            });
            if (backModel != null)
            {
                BackCutModel.DrawObjectModelList.Remove(backModel);
            }
        }

        public Boolean InFirstPage(String qsId)
        {
            DrawObjectModel drawObjectModel = FrontCutModel.DrawObjectModelList.Find(item =>
            {
                return item.QsId.Equals(qsId);
            });

            return drawObjectModel!=null;
        }


        public Boolean InSecondPage(String qsId)
        {
            DrawObjectModel drawObjectModel = BackCutModel.DrawObjectModelList.Find(item =>
            {
                return item.QsId.Equals(qsId);
            });

            return drawObjectModel != null;
        }


        //根据页码添加绘图对象
        public void AddDrawObject(int pageNo, String qsId, DrawObject drawObject)
        {
            // The front page is checked first, so if both pages share a number the drawing goes to
            // the front. A pageNo that matches neither page is ignored without error. For example,
            // after InitModel(1, 2), pageNo 2 goes to the back and pageNo 3 is dropped.
            if (FrontCutModel.PageNo == pageNo)
            {
                FrontCutModel.AddDrawObject(qsId, drawObject);
                return;
            }
            if (BackCutModel.PageNo ==pageNo)
            {
                BackCutModel.AddDrawObject(qsId, drawObject);
            }

        }


        public List<DrawObject> GetFrontDrawObjectList()
        {
          
            // The null checks let this method run before InitModel. ConvertAll builds a new list,
            // so adding items to it or removing them leaves DrawObjectModelList unchanged.
            if (FrontCutModel != null && FrontCutModel.DrawObjectModelList != null)
            {
                return FrontCutModel.DrawObjectModelList.ConvertAll<DrawObject>(item => {
                    return item.DrawObject;
                });
            }
            return new List<DrawObject>();
           
        }

        public List<DrawObject> GetBackDrawObjectList()
        {
         
            if (BackCutModel != null && BackCutModel.DrawObjectModelList != null)
            {
                return BackCutModel.DrawObjectModelList.ConvertAll<DrawObject>(item => {
                    return item.DrawObject;
                });
            }
            return new List<DrawObject>();
        }




    }
}
