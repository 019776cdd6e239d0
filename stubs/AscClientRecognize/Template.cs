// Stand-in for the local recognizer service AscClientRecognize.exe: the parts of the posted
// template (TmplDto JSON, as RecognizeTemplatePostBody.template_infos) that the recognition reads.
// Own minimal classes: the stand-in does not reference the app's assemblies.
using System.Collections.Generic;
using System.Drawing;
using Newtonsoft.Json;

namespace AscClientRecognize
{
    class Rect
    {
        [JsonProperty("x")] public float X;
        [JsonProperty("y")] public float Y;
        [JsonProperty("width")] public float Width;
        [JsonProperty("height")] public float Height;
        [JsonProperty("answer")] public string Answer;
        [JsonProperty("score")] public string Score;

        public RectangleF ToRect() { return new RectangleF(X, Y, Width, Height); }
    }

    /// <summary>Any template block: border, feature, and list-shaped options (XuanKaoTi, Absent, ABPaper).</summary>
    class Area
    {
        [JsonProperty("border")] public Rect Border;
        [JsonProperty("feature")] public Rect Feature;
        [JsonProperty("options")] public List<Rect> Options;
        [JsonProperty("no")] public List<string> No;
        [JsonProperty("groupId")] public string GroupId;
        [JsonProperty("title")] public string Title;
        [JsonProperty("a")] public Rect A;
        [JsonProperty("b")] public Rect B;
    }

    /// <summary>KeGuanTi and SubjectiveScore: one row of option boxes per question.</summary>
    class Group
    {
        [JsonProperty("options")] public List<List<Rect>> Options;
        [JsonProperty("no")] public List<string> No;
        [JsonProperty("name")] public List<string> Name;
    }

    class Page
    {
        [JsonProperty("pageNo")] public int PageNo;
        [JsonProperty("pageBorder")] public Rect PageBorder;
        [JsonProperty("dingWei")] public List<Area> DingWei;
        [JsonProperty("fuZhuDingWei")] public List<Area> FuZhuDingWei;
        [JsonProperty("subject")] public Area Subject;
        [JsonProperty("barcode")] public Area Barcode;
        [JsonProperty("ab")] public List<Area> AB;
        [JsonProperty("blankFlag")] public Area QueKao;
        [JsonProperty("keGuanTi")] public List<Group> KeGuanTi;
        [JsonProperty("subjectiveScore")] public List<Group> SubjectiveScore;
        [JsonProperty("xuanKaoTi")] public List<Area> XuanKaoTi;
        [JsonProperty("absent")] public Area Absent;
        [JsonProperty("abpaper")] public Area ABPaper;
    }

    class Tmpl
    {
        [JsonProperty("pages")] public List<Page> Pages = new List<Page>();
        /// <summary>Blank card image of each page, in page order (RecognizeTemplatePostBody.template_papers).</summary>
        [JsonIgnore] public List<string> Papers = new List<string>();
    }

    /// <summary>Manual positioning sent with a re-recognition (CustomAffineModel JSON).</summary>
    class CustomAffine
    {
        public List<CustomPage> CustomAffineItem;
    }

    class CustomPage
    {
        public int PageNo;
        public List<Rect> AffineRect;
    }
}
