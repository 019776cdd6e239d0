// Stand-in for the exam web site and its login, the session keep-alive calls, the version file and
// installer of the updater, and the local recognizer offer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    internal partial class Server
    {
        private void MapSite()
        {
            Map("GET", "^/$", StartPage, true);
            Map("GET", "srs(?:/index)?", StartPage, true);
            Map("GET", "(?:rz-pt/)?login", Login, true);
            Map("GET", "khd-sb/ws/answersheetcloud/session", (c, m) => c.Redirect(c.Q("back") ?? "/"), true);
            Map("GET", "khd-sb/ws/answersheetcloud/keepSession", (c, m) =>
                c.Json(new JObject { ["timestep"] = c.Q("timestep"), ["login"] = S.Read(db => db["tokens"][c.Cookie("AUTHTOKEN")]) }));
            Map("GET", "ws/orguser/([^/]+)/adminlist", (c, m) => c.Json(new JArray(new JObject
            {
                ["userId"] = S.Seed["user"]["userId"], ["userName"] = S.Seed["user"]["userName"],
                ["orgId"] = S.Seed["org"]["orgId"], ["timestep"] = m.Groups[1].Value,
            })));
            Map("GET", "version\\.xml", VersionFile, true);
            Map("GET", "FENVIVIA-Setup-[^/]+\\.exe", (c, m) => ServeFile(c, InstallerPath), true);
            Map("GET", "recognizer/offer\\.json", RecognizerOffer, true);
            Map("GET", "recognizer/AscClientRecognize\\.exe", (c, m) => ServeFile(c, RecognizerPath), true);
        }

        private string Version => VersionOverride ?? (string)S.Seed["version"];

        /// <summary>The parent domain of a host name, e.g. ".area1.com" for www.area1.com; null for a bare name.</summary>
        private static string ParentDomain(string host) =>
            host.Count(ch => ch == '.') >= 2 && !Regex.IsMatch(host, "^[0-9.]+$") ? host.Substring(host.IndexOf('.')) : null;

        /// <summary>Login: a valid user gets a new AUTHTOKEN cookie for the whole area, then goes back
        /// (through the API host, so the client sees the cookie on a SERVER_DOMAIN request).</summary>
        private void Login(Ctx c, Match m)
        {
            string user = c.Q("user");
            if (user == null || user != (string)S.Seed["user"]["login"]) { c.Fail(401, "unknown user: " + user); return; }
            string token = Guid.NewGuid().ToString("N");
            S.Write(db => Store.Map(db, "tokens")[token] = user);
            string parent = ParentDomain(c.Host);
            c.SetCookies.Add("AUTHTOKEN=" + token + "; Path=/" + (parent != null ? "; Domain=" + parent : ""));
            string back = c.Q("back");
            if (back == null) c.Text("logged in as " + user);
            else if (parent == null) c.Redirect(back);
            else c.Redirect("http://" + S.Seed["apiHost"] + parent + "/khd-sb/ws/answersheetcloud/session?back=" + Uri.EscapeDataString(back));
        }

        /// <summary>The site's page: one call into the program a line, its arguments built from the stored
        /// exam plans. Without a valid cookie it logs the seed's user in first.</summary>
        private void StartPage(Ctx c, Match m)
        {
            if (!ValidToken(c.Cookie("AUTHTOKEN")))
            {
                string self = "http://" + c.Host + c.Req.RawUrl;
                c.Redirect("http://" + c.Host + "/rz-pt/login?user=" + Uri.EscapeDataString((string)S.Seed["user"]["login"]) + "&back=" + Uri.EscapeDataString(self));
                return;
            }
            var lines = new List<string>();
            void Call(string name, params JToken[] args) =>
                lines.Add(name + "(" + string.Join(", ", args.Select(a => a.ToString(Formatting.None))) + ")");
            var user = UserInfo();
            S.Read(db =>
            {
                foreach (var plan in S.Plans)
                    foreach (JObject paper in plan["papers"])
                    {
                        string key = plan["examPlanId"] + "/" + paper["paperId"];
                        var info = new JObject
                        {
                            ["examPlanId"] = plan["examPlanId"], ["examPlanName"] = plan["examPlanName"],
                            ["subjectName"] = paper["subjectName"], ["paperId"] = paper["paperId"],
                        };
                        var dated = new JObject(info) { ["paperUpdateDate"] = paper["paperUpdateDate"] };
                        var tmpl = new JObject(dated) { ["subjectMarkMode"] = paper["subjectMarkMode"] };
                        if (db["templates"]?[key] != null) tmpl["templateId"] = db["templates"][key]["templateId"];
                        Call("_showBlankCardForm", dated, user);
                        Call("_showTemplateBuilderForm", tmpl, user);
                        Call("_showCardUploaderForm", info, user, "", "online");
                        Call("_showCardUploaderForm", info, user, "", "offline");
                        Call("_showTestletForm", info, user, "", db["groups"]?[(string)paper["paperId"]] ?? SeedGroups(paper));
                        Call("_printBarCode", "barcode/exam/" + key + ".tif");
                    }
                foreach (JObject rcl in S.Seed["rcl"])
                {
                    Call("_printRclBarCode", "barcode/rcl/" + rcl["rclId"] + ".tif", 2);
                    Call("_printRclPaper", rcl["paperId"], rcl["paperFileName"]);
                    Call("_printRclCard", rcl["rclId"], rcl["cardFileName"]);
                    Call("_showRclCardUploaderForm", new JObject
                    {
                        ["rclId"] = rcl["rclId"], ["rclName"] = rcl["rclName"], ["courseId"] = rcl["courseId"], ["courseName"] = rcl["courseName"],
                        ["userId"] = S.Seed["user"]["userId"], ["userName"] = S.Seed["user"]["userName"],
                    });
                }
                foreach (JObject zy in S.Seed["zy"])
                {
                    Call("_printZyBarCode", "barcode/zy/" + zy["homeworkId"] + ".tif", 1);
                    Call("_showZyCardUploaderForm", new JObject
                    {
                        ["zyId"] = zy["zyId"], ["homeworkId"] = zy["homeworkId"], ["zyName"] = zy["zyName"], ["courseId"] = zy["courseId"],
                        ["courseName"] = zy["courseName"], ["userId"] = S.Seed["user"]["userId"], ["userName"] = S.Seed["user"]["userName"],
                    });
                }
                return 0;
            });
            Call("_startSessionTimer");
            Call("_switchArea", Regex.IsMatch(c.Host, "\\.area1\\.com$") ? ".area2.com" : ".area1.com");
            c.Text(string.Join("\n", lines) + "\n", "text/html; charset=utf-8");
        }

        /// <summary>The seed's question groups of a paper in the shape the testlet window reads.</summary>
        private static JArray SeedGroups(JObject paper) => new JArray(paper["questionGroups"].Select(g => new JObject
        {
            ["questionGroupId"] = g["questionGroupId"], ["bigQuestionName"] = g["bigQuestionName"],
            ["markPapersQuestionList"] = new JArray(g["questions"].Select(id => new JObject
            {
                ["testQuestionId"] = id, ["questionName"] = Store.Question(paper, (string)id)?["name"],
            })),
        }));

        private void VersionFile(Ctx c, Match m)
        {
            string v = System.Security.SecurityElement.Escape(Version);
            c.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<VersionInfo>\n  <Version>" + v + "</Version>\n  <UpdateDate>"
                + DateTime.Today.ToString("yyyy-MM-dd") + "</UpdateDate>\n  <Changes>Version " + v + "</Changes>\n  <DownloadFile>FENVIVIA-Setup-"
                + v + ".exe</DownloadFile>\n</VersionInfo>\n", "text/xml; charset=utf-8");
        }

        private void RecognizerOffer(Ctx c, Match m)
        {
            if (!File.Exists(RecognizerPath)) { c.Fail(404, "no recognizer at " + RecognizerPath); return; }
            c.Json(new JObject
            {
                ["version"] = RecognizerVersion ?? System.Diagnostics.FileVersionInfo.GetVersionInfo(RecognizerPath).FileVersion,
                ["file"] = "AscClientRecognize.exe",
            });
        }

        private static void ServeFile(Ctx c, string path)
        {
            if (!File.Exists(path)) { c.Fail(404, "not built: " + path); return; }
            c.Bytes(File.ReadAllBytes(path), "application/octet-stream");
        }
    }
}
