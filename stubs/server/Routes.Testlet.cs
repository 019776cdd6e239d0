// Stand-in for the exam cloud's marking service parts that the testlet window uses: question groups
// with their areas on the card, and the mark areas of single questions. What is posted is stored and
// answered back; the site's _showTestletForm line carries the stored groups.
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    internal partial class Server
    {
        private void MapTestlet()
        {
            Map("GET", "ws/markPapers/questionGroup/aicr/qsmarkarea", (c, m) =>
                c.Json(S.Read(db => db["markAreas"]?[c.Q("examPaperId") ?? ""])));
            Map("POST", "ws/markPapers/questionGroup/aicr/qsmarkarea", (c, m) =>
            {
                var posted = (JObject)c.BodyJson;
                c.Json(S.Write(db => Store.Map(db, "markAreas")[(string)posted["examPaperId"] ?? ""] = posted));
            });
            Map("POST", "ws/markPapers/questionGroup/aicr/([^/]+)/([^/]+)/([^/]+)", SaveGroups);
            Map("POST", "ws/markPapers/questionGroup/customizearea/([^/]+)/([^/]+)", SaveGroups);
        }

        /// <summary>Stores the posted question groups (with their answerCardInfos) of a paper.</summary>
        private void SaveGroups(Ctx c, Match m)
        {
            if (S.Paper(m.Groups[1].Value, m.Groups[2].Value) == null) { c.Fail(404, "no paper"); return; }
            var groups = (JArray)c.BodyJson;
            c.Json(S.Write(db => Store.Map(db, "groups")[m.Groups[2].Value] = groups));
        }
    }
}
