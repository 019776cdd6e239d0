/*
 * Models the rectangles drawn on answer-sheet page images and the per-question mark areas
 * exchanged as JSON. CoordObject holds a rectangle in image units plus its page order, and only
 * its "rectangle" view is serialized, scaled down by CONVERT_RATE into a CoordObjectDto.
 * QsMarkAreasModel wraps the list of QsMarkArea entries for one exam paper and answers lookups by
 * question id or group id. Every ToJson here writes compact JSON and drops null properties.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FENVIVIA.MainApp.Testlet.Model
{
    public class CoordObject
    {
        /// <summary>
        /// Each instance gets a fresh GUID string as Id; Id is excluded from JSON, so it identifies
        /// the object only inside the program.
        /// </summary>
        public CoordObject() {
            this.Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Every property up to Rectangle is excluded from JSON, so the serialized form of a
        /// CoordObject is only the "rectangle" object built by ToCoordObjectDto.
        /// </summary>
        [JsonIgnore]
        public string Id { get; set; }
        [JsonIgnore]
        public int GroupId { get; set; }
        [JsonIgnore]
        public string Title { get; set; }
        [JsonIgnore]
        public int AnswerSheetPageOrder { get; set; }

        [JsonIgnore]
        public System.Drawing.RectangleF Rectangle { get; set; }

        [JsonProperty("rectangle")]
        public CoordObjectDto ToCoordObjectDto
        {
            get {
                // Builds a new DTO on every read, so changing the returned object never changes
                // Rectangle. The server keeps the site's units, which loading multiplies by
                // CONVERT_RATE, so saving divides by it.
                return new CoordObjectDto(this.Rectangle.X / Constent.CONVERT_RATE, this.Rectangle.Y / Constent.CONVERT_RATE, this.Rectangle.Width / Constent.CONVERT_RATE, this.Rectangle.Height / Constent.CONVERT_RATE, this.AnswerSheetPageOrder);
            }
        }
        /// <summary>
        /// Because of the JsonIgnore attributes the output holds one key, shaped like
        /// {"rectangle":{"x":..,"y":..,"width":..,"height":..,"answerSheetPageOrder":..}}.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None,
                   new JsonSerializerSettings
                   {
                       NullValueHandling = NullValueHandling.Ignore
                   });
        }

        /// <summary>
        /// Checks rect against imageSize only; this object's own Rectangle is not read. A valid
        /// area is at least 100 wide and 10 high and keeps a 10-unit margin on every side. Example
        /// with an 800x600 image: (10,10,100,10) passes with right 110 and bottom 20, while
        /// (700,10,100,10) fails because its right edge 800 is past 790.
        /// </summary>
        public bool ValidateArea(System.Drawing.Size imageSize, System.Drawing.RectangleF rect)
        {
            if (
                rect.Width < 100 ||
                rect.Height < 10 ||
                rect.Left < 10 ||
                rect.Top < 10 ||
                rect.Right > (imageSize.Width - 10)  ||
                rect.Bottom > (imageSize.Height - 10)
               )
            {
                return false;
            }

 
            return true;
        }
    }

    [Serializable]
    public class CoordObjectDto
    {
        public CoordObjectDto(float x, float y, float width, float height,int order)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
            this.AnswerSheetPageOrder = order;
        }

        [JsonProperty("x")]
        public float X { get; set; }
        [JsonProperty("y")]
        public float Y { get; set; }

        [JsonProperty("width")]
        public float Width { get; set; }

        [JsonProperty("height")]
        public float Height { get; set; }
        [JsonProperty("answerSheetPageOrder")]
        public int AnswerSheetPageOrder { get; set; }
    }

    public class QsMarkAreasModel
    {
        /// <summary>
        /// 考试ID
        /// </summary>
        [JsonProperty("examPaperId")]
        public string ExamPaperId { get; set; }
        /// <summary>
        /// 试题阅卷区域
        /// </summary>
        [JsonProperty("qsMarkAreas")]
        public List<QsMarkArea> QsMarkAreas { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None,
                   new JsonSerializerSettings
                   {
                       NullValueHandling = NullValueHandling.Ignore
                   });
        }

        public static QsMarkAreasModel FromJson(string jsonString) {
            return JsonConvert.DeserializeObject<QsMarkAreasModel>(jsonString);
        }

        /// <summary>
        /// Returns the first entry whose QuestionId equals qsId, or null when none does; qsId and
        /// QsMarkAreas must not be null.
        /// </summary>
        public QsMarkArea GetQsMarkAreaByQsId(string qsId) {
            return QsMarkAreas.Find((item) => { return qsId.Equals(item.QuestionId); });
        }
        /// <summary>
        /// Returns every entry of the group, or an empty list when none match.
        /// </summary>
        public List<QsMarkArea> GetQsMarkAreaByGroupId(int groupId)
        {
            return QsMarkAreas.FindAll((item) => { return groupId == item.QuestionGroupId; });
        }

        /// <summary>
        /// True when no entry has this QuestionId; TestletModel.IsMarkAreaValidated calls it before
        /// looking areas up.
        /// </summary>
        public bool NonExistedQs(string qsId) {
            return QsMarkAreas.Exists((item) => { return qsId.Equals(item.QuestionId); }) == false;
        }
    }

    /// <summary>
    /// 阅卷区域模型
    /// </summary>
    public class QsMarkArea
    {
        /// <summary>
        /// 大题编号
        /// </summary>
        [JsonProperty("questionGroupId")]
        public int QuestionGroupId { get; set; }
        /// <summary>
        /// 试题ID
        /// </summary>
        [JsonProperty("questionId")]
        public string QuestionId { get; set; }
        /// <summary>
        /// 试题名称
        /// </summary>
        [JsonProperty("questionName")]
        public string QuestionName { get; set; }
        /// <summary>
        /// 试题区域坐标
        /// </summary>
        [JsonProperty("markArea")]
        public CoordObjectDto MarkArea { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None,
                   new JsonSerializerSettings
                   {
                       NullValueHandling = NullValueHandling.Ignore
                   });
        }
    }
}
