// Stand-in for the exam cloud's paper structure, template and template verification services, and
// the exam paper service (kssj-kw). The verification is worked out from the stored template
// (TmplDto JSON) against the seed's paper structure.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    internal partial class Server
    {
        /// <summary>How long after a save the verification reports "0" (still running).</summary>
        private static readonly TimeSpan VerifyDelay = TimeSpan.FromSeconds(2);

        private void MapTemplate()
        {
            Map("GET", "khd-sb/ws/answersheetcloud/paper/examPlan/([^/]+)/paper/([^/]+)", PaperStructure);
            Map("GET", "khd-sb/ws/answersheetcloud/template/examPlan/([^/]+)/paper/([^/]+)", (c, m) =>
                c.Json(S.Read(db => db["templates"]?[m.Groups[1].Value + "/" + m.Groups[2].Value])));
            Map("POST", "khd-sb/ws/answersheetcloud/template", (c, m) => SaveTemplate(c, false));
            Map("PUT", "khd-sb/ws/answersheetcloud/template", (c, m) => SaveTemplate(c, true));
            Map("GET", "aicr/recognition/template/([^/]+)/templateVeryResult", VerifyTemplate);
            Map("GET", "kssj-kw/ws/paper/([^/]+)", ExamPaper);
        }

        private static JObject QuestionRef(JObject paper, string id) => new JObject
        {
            ["questionId"] = id, ["testQuestionId"] = id, ["questionName"] = Store.Question(paper, id)?["name"],
        };

        /// <summary>The paper structure (QuizConsModel) the template builder reads.</summary>
        private void PaperStructure(Ctx c, Match m)
        {
            var paper = S.Paper(m.Groups[1].Value, m.Groups[2].Value);
            if (paper == null) { c.Fail(404, "no paper"); return; }
            c.Json(new JObject
            {
                ["examPaperId"] = paper["paperId"],
                ["abPaperType"] = paper["abPaperType"],
                ["objectiveQuestions"] = new JArray(paper["objectiveQuestions"].Select(q =>
                    new JObject(QuestionRef(paper, (string)q["id"])) { ["selectAnswerNums"] = q["options"].ToString() })),
                ["subjectiveQuestions"] = new JArray(paper["subjectiveQuestions"].Select(q => new JObject
                {
                    ["questionId"] = q["id"], ["questionName"] = q["name"], ["score"] = q["score"].ToString(),
                })),
                ["electiveQuestions"] = new JArray(paper["electiveGroups"].Select(g => new JObject
                {
                    ["electiveGroupId"] = g["id"], ["electiveType"] = g["electiveType"], ["electiveQuestionType"] = g["electiveQuestionType"],
                    [(string)g["electiveType"] == "UNITQUESTIONS" ? "unitQuestions" : "bigQuestions"] =
                        new JArray(g["questions"].Select(id => QuestionRef(paper, (string)id))),
                })),
            });
        }

        /// <summary>The exam paper (ExamPaper) the client recognition reads: every question with its
        /// mode, option count, answer count and score, and the elective groups.</summary>
        private void ExamPaper(Ctx c, Match m)
        {
            var (plan, paper) = S.PaperById(m.Groups[1].Value);
            if (paper == null) { c.Fail(404, "no paper"); return; }
            var electiveIds = new HashSet<string>(paper["electiveGroups"].SelectMany(g => g["questions"]).Select(t => (string)t));
            JObject Q(JToken q, bool objective) => new JObject
            {
                ["depthLevel"] = 1, ["testQuestionId"] = q["id"], ["questionName"] = q["name"],
                ["questionMode"] = objective ? "OBJECTIVE" : electiveIds.Contains((string)q["id"]) ? "SELECTIVE" : "SUBJECTIVE",
                ["objectiveQuestionAnswerCount"] = objective ? q["answerCount"] : 0,
                ["selectAnswerNums"] = objective ? q["options"] : 0,
                ["totalScore"] = q["score"], ["subQuestionList"] = new JArray(),
            };
            c.Json(new JObject
            {
                ["examId"] = plan["examPlanId"], ["examPaperId"] = paper["paperId"],
                ["subQuestionList"] = new JArray(paper["objectiveQuestions"].Select(q => Q(q, true))
                    .Concat(paper["subjectiveQuestions"].Select(q => Q(q, false)))),
                ["electiveQuetionGroups"] = new JArray(paper["electiveGroups"].Select(g => new JObject
                {
                    ["electiveGroupId"] = g["id"], ["electiveQuestionType"] = g["electiveQuestionType"],
                    [(string)g["electiveType"] == "UNITQUESTIONS" ? "unitQuestions" : "bigQuestions"] =
                        new JArray(g["questions"].Select(id => Q(Store.Question(paper, (string)id), false))),
                })),
            });
        }

        /// <summary>POST stores a new template, PUT the next version of the stored one; both answer the
        /// stored model (HttpModel) with its templateId.</summary>
        private void SaveTemplate(Ctx c, bool modify)
        {
            var posted = (JObject)c.BodyJson;
            string planId = (string)posted["examPlanId"], paperId = (string)posted["paperId"];
            var plan = S.Plan(planId);
            var paper = S.Paper(planId, paperId);
            if (paper == null) { c.Fail(404, "no paper " + planId + "/" + paperId); return; }
            if (string.IsNullOrEmpty((string)posted["tmplContent"])) { c.Fail(400, "no tmplContent"); return; }
            c.Json(S.Write(db =>
            {
                var templates = Store.Map(db, "templates");
                string key = planId + "/" + paperId;
                var old = templates[key];
                var t = new JObject
                {
                    ["templateId"] = modify && old != null ? old["templateId"] : "t" + Store.NextId(db),
                    ["version"] = (modify && old != null ? (int)old["version"] + 1 : 1) + "",
                    ["examPlanId"] = planId, ["examPlanName"] = plan["examPlanName"], ["subjectName"] = paper["subjectName"],
                    ["paperId"] = paperId, ["paperUpdateDate"] = paper["paperUpdateDate"],
                    ["subjectMarkMode"] = posted["subjectMarkMode"] ?? paper["subjectMarkMode"],
                    ["tmplContent"] = posted["tmplContent"], ["savedAt"] = DateTime.UtcNow,
                };
                templates[key] = t;
                return t;
            }));
        }

        private void VerifyTemplate(Ctx c, Match m)
        {
            var (plan, paper) = S.PaperById(m.Groups[1].Value);
            if (paper == null) { c.Fail(404, "no paper"); return; }
            string key = plan["examPlanId"] + "/" + paper["paperId"];
            var (tmpl, blank) = S.Read(db => ((JObject)db["templates"]?[key]?.DeepClone(), db["blankCards"]?[key]?.DeepClone()));
            Dictionary<string, (string code, string reason)> result;
            if (tmpl == null)
                result = Parts.ToDictionary(p => p, p => ("2", "模板不存在"));
            else if (DateTime.UtcNow - (DateTime)tmpl["savedAt"] < VerifyDelay)
                result = Parts.ToDictionary(p => p, p => ("0", "校验中"));
            else
                result = Verify(JObject.Parse((string)tmpl["tmplContent"]), paper, blank, (string)tmpl["subjectMarkMode"]);
            var map = new JObject();
            foreach (var p in Parts) map[p] = new JObject { ["resultCode"] = result[p].code, ["reason"] = result[p].reason };
            c.Json(new JObject { ["paperId"] = paper["paperId"], ["veryResultMap"] = map });
        }

        private static readonly string[] Parts = { "PageNo", "Objective", "Elective", "Absent", "ABPaper", "SubjectiveScore" };

        /// <summary>Each part "1" when the template covers it completely, else "2" with the first fault.</summary>
        private static Dictionary<string, (string, string)> Verify(JObject tmpl, JObject paper, JToken blank, string markMode)
        {
            var pages = (tmpl["pages"] as JArray ?? new JArray()).Cast<JObject>().ToList();
            IEnumerable<JObject> All(string section) => pages.SelectMany(p =>
                p[section] is JArray a ? a.Cast<JObject>() : p[section] is JObject o ? new[] { o } : Enumerable.Empty<JObject>());
            int Count(JToken options) => options is JArray a ? a.Count : 0;
            var r = new Dictionary<string, (string, string)>();

            // PageNo: one template page a blank card page, numbered in order, each with its page mark.
            int blankPages = (blank?["serverPathList"] as JArray)?.Count ?? pages.Count;
            string fault = pages.Count != blankPages ? $"模板有{pages.Count}页, 空白卡有{blankPages}页" : null;
            for (int i = 0; i < pages.Count && fault == null; i++)
            {
                if ((int?)pages[i]["pageNo"] != i) fault = $"第{i + 1}页页号为{pages[i]["pageNo"]}";
                else if (pages[i]["blankFlag"] == null && Count(pages[i]["dingWei"]) == 0) fault = $"第{i + 1}页缺少页号识别点";
            }
            r["PageNo"] = fault == null ? ("1", "") : ("2", fault);

            // Objective: every objective question marked once, with the paper's option count.
            var marked = new Dictionary<string, int>();
            fault = null;
            foreach (var k in All("keGuanTi"))
            {
                var nos = (k["no"] as JArray ?? new JArray()).Select(t => (string)t).ToList();
                for (int i = 0; i < nos.Count && fault == null; i++)
                {
                    if (marked.ContainsKey(nos[i])) fault = $"客观题{nos[i]}重复标记";
                    marked[nos[i]] = Count(k["options"]?[i]);
                }
            }
            foreach (var q in paper["objectiveQuestions"])
            {
                if (fault != null) break;
                if (!marked.TryGetValue((string)q["id"], out int n)) fault = $"客观题{q["name"]}未标记";
                else if (n != (int)q["options"]) fault = $"客观题{q["name"]}有{q["options"]}个选项, 模板标记{n}个";
            }
            fault = fault ?? marked.Keys.Where(id => paper["objectiveQuestions"].All(q => (string)q["id"] != id))
                .Select(id => $"客观题{id}不在卷结构中").FirstOrDefault();
            r["Objective"] = fault == null ? ("1", "") : ("2", fault);

            // Elective: every elective group marked once, with one option a question of the group.
            var xk = All("xuanKaoTi").ToList();
            fault = null;
            foreach (var g in paper["electiveGroups"])
            {
                var found = xk.Where(x => (string)x["groupId"] == (string)g["id"]).ToList();
                if (found.Count != 1) fault = $"选考题组{g["id"]}标记了{found.Count}次";
                else if (Count(found[0]["options"]) != g["questions"].Count()) fault = $"选考题组{g["id"]}应有{g["questions"].Count()}个选项, 模板标记{Count(found[0]["options"])}个";
                if (fault != null) break;
            }
            fault = fault ?? xk.Where(x => paper["electiveGroups"].All(g => (string)g["id"] != (string)x["groupId"]))
                .Select(x => $"选考题组{x["groupId"]}不在卷结构中").FirstOrDefault();
            r["Elective"] = fault == null ? ("1", "") : ("2", fault);

            // Absent: optional; when marked, once and with its box.
            var absent = All("absent").ToList();
            r["Absent"] = absent.Count > 1 ? ("2", "缺考标识标记了" + absent.Count + "次")
                : absent.Count == 1 && Count(absent[0]["options"]) == 0 ? ("2", "缺考标识没有填涂框") : ("1", "");

            // ABPaper: an AB paper needs one mark with its A and B boxes; a single paper none.
            var ab = All("abpaper").ToList();
            r["ABPaper"] = (string)paper["abPaperType"] == "AB"
                ? (ab.Count != 1 ? ("2", "AB卷标识标记了" + ab.Count + "次") : Count(ab[0]["options"]) != 2 ? ("2", "AB卷标识应有2个填涂框") : ("1", ""))
                : (ab.Count > 0 ? ("2", "单卷不应标记AB卷标识") : ("1", ""));

            // SubjectiveScore: not used when marked online; else every subjective question once, with boxes.
            fault = null;
            if (markMode != "online")
            {
                var scored = new Dictionary<string, int>();
                foreach (var s in All("subjectiveScore"))
                {
                    var nos = (s["no"] as JArray ?? new JArray()).Select(t => (string)t).ToList();
                    for (int i = 0; i < nos.Count && fault == null; i++)
                    {
                        if (scored.ContainsKey(nos[i])) fault = $"主观题{nos[i]}重复标记";
                        scored[nos[i]] = Count(s["options"]?[i]);
                    }
                }
                foreach (var q in paper["subjectiveQuestions"])
                {
                    if (fault != null) break;
                    if (!scored.TryGetValue((string)q["id"], out int n)) fault = $"主观题{q["name"]}未标记打分框";
                    else if (n == 0) fault = $"主观题{q["name"]}没有打分框";
                }
            }
            r["SubjectiveScore"] = fault == null ? ("1", "") : ("2", fault);
            return r;
        }
    }
}
