// Stand-in for the exam cloud's card upload services: student card zips and their records, cards
// sent with client recognition results, the daily practice (Rcl) and homework (Zy) sheet zips, the
// student look-ups of the abnormal card window and the scan control settings.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    internal partial class Server
    {
        /// <summary>
        /// Answers the card upload routes from the seeded store. Zip uploads first look up their
        /// exam paper, daily practice or homework in the seed and give 404 when it is missing.
        /// StoreZip then writes the named multipart part as a blob under a folder built from those
        /// ids. It appends a record of the zip and its entries to a list in the document. Plain
        /// JSON posts are stored with a new id and time. Student look-ups filter the seed's
        /// students and add its organisation, and scan control copies the subject paper's settings
        /// with the query ids.
        /// </summary>
        private void MapUploader()
        {
            Map("POST", "khd-sb/ws/answersheetcloud/stuAsZipUploading", (c, m) =>
            {
                if (S.Paper(c.Q("examPlanId"), c.Q("paperId")) == null) { c.Fail(404, "no paper"); return; }
                StoreZip(c, "fileUpload", "zips/" + c.Q("examPlanId") + "/" + c.Q("paperId"), "zipUploads", new JObject
                {
                    ["examPlanId"] = c.Q("examPlanId"), ["paperId"] = c.Q("paperId"), ["userId"] = c.Q("userId"), ["orgId"] = c.Q("orgId"),
                });
            });
            Map("POST", "khd-sb/ws/answersheetcloud/stuAsZipInfo", (c, m) => c.Json(Record("zipInfos", (JObject)c.BodyJson)));
            Map("POST", "xsk-khdsb/clientstudentcards", (c, m) => c.Json(Record("clientCards", (JObject)c.BodyJson)));
            Map("POST", "answersheets", SheetUpload);
            Map("GET", "ws/examroom/studentIdExist", (c, m) =>
                c.Text(S.Plan(c.Q("examId")) != null && S.Students.Any(s => (string)s["studentId"] == c.Q("studentId")) ? "true" : "false"));
            Map("GET", "syck-sb/aicr/abmansht/student/([^/]+)/([^/]+)", (c, m) => Students(c, m, s => ((string)s["name"]).Contains(c.Q("studentName") ?? "")));
            Map("GET", "syck-sb/aicr/abmansht/student/([^/]+)/([^/]+)/([^/]+)", (c, m) =>
                Students(c, m, s => (string)s["studentNumber"] == m.Groups[3].Value || (string)s["studentId"] == m.Groups[3].Value));
            Map("GET", "gk-zny/aicrcscancontrol", (c, m) =>
            {
                var paper = S.Plan(c.Q("examId"))?["papers"].FirstOrDefault(p => (string)p["subjectId"] == c.Q("subjectId"));
                if (paper == null) { c.Fail(404, "no paper of subject " + c.Q("subjectId")); return; }
                c.Json(new JObject((JObject)paper["scanControl"]) { ["examId"] = c.Q("examId"), ["schoolId"] = c.Q("schoolId"), ["subjectId"] = c.Q("subjectId"), ["subjectTypeId"] = c.Q("subjectTypeId") });
            });
        }

        /// <summary>True while uploads are to be refused (--refuse-uploads N counts down).</summary>
        private bool Refuse() { lock (routes) return RefuseUploads > 0 && RefuseUploads-- > 0; }

        /// <summary>Stores the zip of the named multipart part under dir, keeps a record of it with its
        /// entries, and answers the stored path.</summary>
        private void StoreZip(Ctx c, string partName, string dir, string list, JObject record)
        {
            if (Refuse()) { c.Fail(503, "upload refused (--refuse-uploads)"); return; }
            var part = Formats.Multipart(c.Req.ContentType, c.Body).FirstOrDefault(p => p.Name == partName);
            if (part == null) { c.Fail(400, "no part " + partName); return; }
            string path = S.Write(db =>
            {
                string p = S.PutBlob(dir + "/" + Store.NextId(db) + "_" + part.FileName, part.Data);
                record["path"] = p;
                record["fileName"] = part.FileName;
                record["entries"] = new JArray(Formats.ZipEntries(part.Data));
                record["receivedAt"] = DateTime.UtcNow;
                Store.List(db, list).Add(record);
                return p;
            });
            c.Text(path);
        }

        private JObject Record(string list, JObject posted) => S.Write(db =>
        {
            posted["id"] = Store.NextId(db);
            posted["receivedAt"] = DateTime.UtcNow;
            Store.List(db, list).Add(posted);
            return posted;
        });

        /// <summary>Rcl (dailyPractiseId) and Zy (hwId, classHwId) sheet zips, part "file".</summary>
        private void SheetUpload(Ctx c, Match m)
        {
            var rec = new JObject { ["userId"] = c.Q("userId"), ["count"] = c.Q("count"), ["macAddress"] = c.Q("macAddress") };
            if (c.Q("dailyPractiseId") != null)
            {
                if (S.Rcl(c.Q("dailyPractiseId")) == null) { c.Fail(404, "no daily practice " + c.Q("dailyPractiseId")); return; }
                rec["dailyPractiseId"] = c.Q("dailyPractiseId");
                StoreZip(c, "file", "rcl/" + c.Q("dailyPractiseId"), "rclSheets", rec);
            }
            else
            {
                if (S.Zy(c.Q("hwId"), c.Q("classHwId")) == null) { c.Fail(404, "no homework " + c.Q("hwId") + "/" + c.Q("classHwId")); return; }
                rec["hwId"] = c.Q("hwId");
                rec["classHwId"] = c.Q("classHwId");
                StoreZip(c, "file", "zy/" + c.Q("hwId") + "/" + c.Q("classHwId"), "zySheets", rec);
            }
        }

        /// <summary>The seed's students (StudentInfo) matching, for an existing paper of the exam plan.</summary>
        private void Students(Ctx c, Match m, Func<JObject, bool> match)
        {
            if (S.Paper(m.Groups[1].Value, m.Groups[2].Value) == null) { c.Fail(404, "no paper"); return; }
            c.Json(new JArray(S.Students.Where(match).Select(s => new JObject(s)
            {
                ["orgId"] = S.Seed["org"]["orgId"], ["orgName"] = S.Seed["org"]["orgName"],
            })));
        }
    }
}
