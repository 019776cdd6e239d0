// Stand-in for the exam cloud's blank card service: blank card pages per exam paper, their image
// bytes, the count of uploaded student cards and the subject list of an exam plan.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    internal partial class Server
    {
        private void MapBlankCard()
        {
            Map("GET", "khd-sb/ws/answersheetcloud/blankcard", (c, m) =>
                c.Json(S.Read(db => db["blankCards"]?[c.Q("examPlanId") + "/" + c.Q("paperId")])));
            Map("POST", "khd-sb/ws/answersheetcloud/blankcard", SaveBlankCard);
            Map("GET", "khd-sb/ws/answersheetcloud/blankcardFileByte", BlankCardFile);
            Map("GET", "khd-sb/ws/answersheetcloud/stuAsCount", (c, m) =>
                c.Json(new JObject { ["count"] = CardCount(c.Q("examPlanId"), c.Q("paperId")) }));
            Map("GET", "ws/examplan/subjectClassificationExamList", (c, m) =>
                c.Json(new JArray((S.Plan(c.Q("examId"))?["papers"] ?? new JArray()).Select(p => new JObject
                {
                    ["paperId"] = p["paperId"], ["subjectName"] = p["subjectName"], ["subjectExamStateName"] = p["subjectExamStateName"],
                }))));
        }

        /// <summary>Stores the posted pages (one fileUpload part a page, in order) under a new blank card
        /// id; the paper's template goes, since it was drawn on the old pages.</summary>
        private void SaveBlankCard(Ctx c, Match m)
        {
            var parts = Formats.Multipart(c.Req.ContentType, c.Body);
            var info = JObject.Parse(parts.First(p => p.Name == "examInfo").Text);
            string planId = (string)info["examPlanId"], paperId = (string)info["paperId"];
            var plan = S.Plan(planId);
            var paper = S.Paper(planId, paperId);
            if (paper == null) { c.Fail(404, "no paper " + planId + "/" + paperId); return; }
            var model = S.Write(db =>
            {
                string key = planId + "/" + paperId;
                string id = "bc" + Store.NextId(db);
                var pages = parts.Where(p => p.Name == "fileUpload").Select((p, i) =>
                    S.PutBlob("blankcard/" + key + "/" + id + "/p" + (i + 1) + Path.GetExtension(p.FileName ?? ".png").ToLowerInvariant(), p.Data));
                var old = db["blankCards"]?[key];
                var bc = new JObject
                {
                    ["blankCardId"] = id, ["examPlanId"] = planId, ["examPlanName"] = plan["examPlanName"],
                    ["subjectName"] = paper["subjectName"], ["paperId"] = paperId, ["paperUpdateDate"] = paper["paperUpdateDate"],
                    ["serverPathList"] = new JArray(pages), ["version"] = ((int?)old?["version"] ?? 0) + 1 + "",
                };
                Store.Map(db, "blankCards")[key] = bc;
                Store.Map(db, "templates").Remove(key);
                return bc;
            });
            c.Json(model);
        }

        private void BlankCardFile(Ctx c, Match m)
        {
            string path = c.Q("imgServerPath");
            if (path != null && path.StartsWith("barcode/")) { BarcodeSheet(c, path); return; }
            byte[] data = S.GetBlob(path);
            if (data == null) c.Fail(404, "no image " + path);
            else c.Bytes(data, path.EndsWith(".png") ? "image/png" : path.EndsWith(".jpg") ? "image/jpeg" : "image/tiff");
        }

        /// <summary>Student cards uploaded for a paper: the card counts of the zip records plus the
        /// cards sent with client recognition.</summary>
        private int CardCount(string planId, string paperId) => S.Read(db =>
            Store.List(db, "zipInfos").Where(z => (string)z["examPlanId"] == planId && (string)z["paperId"] == paperId)
                .Sum(z => (int?)z["cardCount"] ?? 0)
            + Store.List(db, "clientCards").Count(z => (string)z["examPlanId"] == planId && (string)z["paperId"] == paperId));
    }
}
