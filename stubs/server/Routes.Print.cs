// Stand-in for the exam cloud's printable files: barcode sheets (one label a student, frames of a
// TIFF) for an exam paper, a daily practice or a homework, the daily practice paper (.doc) and its
// answer card (PDF). Made from the seed when asked for.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    internal partial class Server
    {
        private void MapPrint()
        {
            Map("GET", "examineebarcodefile/file", (c, m) => BarcodeSheet(c, c.Q("fileName")));
            Map("GET", "papers/([^/]+)/paperfile", RclPaper);
            Map("GET", "answercards/file", RclCard);
        }

        /// <summary>barcode/exam/{examPlanId}/{paperId}.tif, barcode/rcl/{rclId}.tif, barcode/zy/{homeworkId}.tif:
        /// a TIFF frame for each student, its barcode holding the student id.</summary>
        private void BarcodeSheet(Ctx c, string path)
        {
            var m = Regex.Match(path ?? "", "^barcode/(exam/([^/]+)/([^/]+)|rcl/([^/]+)|zy/([^/]+))\\.tif$");
            string title = null;
            if (m.Groups[2].Success && S.Paper(m.Groups[2].Value, m.Groups[3].Value) is JObject paper)
                title = S.Plan(m.Groups[2].Value)["examPlanName"] + " " + paper["subjectName"];
            else if (m.Groups[4].Success && S.Rcl(m.Groups[4].Value) is JObject rcl)
                title = (string)rcl["rclName"];
            else if (m.Groups[5].Success && S.Seed["zy"].FirstOrDefault(z => (string)z["homeworkId"] == m.Groups[5].Value) is JObject zy)
                title = (string)zy["zyName"];
            if (title == null) { c.Fail(404, "no barcode sheet " + path); return; }
            var labels = S.Students.Select(s => Formats.BarcodeLabel((string)s["studentId"],
                s["name"] + "  " + s["studentNumber"] + "  " + s["className"], title)).ToList();
            c.Bytes(Formats.Tiff(labels), "image/tiff");
            labels.ForEach(l => l.Dispose());
        }

        private JObject RclByPaper(string paperId) => S.Seed["rcl"].Cast<JObject>().FirstOrDefault(r => (string)r["paperId"] == paperId);

        /// <summary>The daily practice paper: its title and one line a question with its options.</summary>
        private void RclPaper(Ctx c, Match m)
        {
            var rcl = RclByPaper(m.Groups[1].Value);
            if (rcl == null) { c.Fail(404, "no practice paper " + m.Groups[1].Value); return; }
            var lines = new List<string> { (string)rcl["rclName"], rcl["courseName"] + " (" + c.Q("fileName") + ")" };
            for (int q = 1; q <= (int)rcl["questions"]; q++)
                lines.Add(q + ". ( )  " + string.Join("   ", Enumerable.Range(0, (int)rcl["options"]).Select(o => (char)('A' + o) + ".")));
            c.Bytes(Formats.Docx(lines), "application/msword");
        }

        /// <summary>The daily practice answer card: a row of option boxes a question.</summary>
        private void RclCard(Ctx c, Match m)
        {
            var rcl = S.Rcl(c.Q("dlyptId"));
            if (rcl == null) { c.Fail(404, "no daily practice " + c.Q("dlyptId")); return; }
            string Ascii(string s) => new string(s.Select(ch => ch < 128 ? ch : '?').ToArray());
            int n = (int)rcl["questions"], options = (int)rcl["options"];
            var lines = new List<string> { Ascii("Answer card: " + rcl["rclName"] + " (" + rcl["courseName"] + ")"), "Name: ____________   Number: ____________", "" };
            var boxes = new List<RectangleF>();
            for (int q = 0; q < n; q++)
            {
                lines.Add((q + 1) + ".  " + string.Join("    ", Enumerable.Range(0, options).Select(o => (char)('A' + o))));
                for (int o = 0; o < options; o++) boxes.Add(new RectangleF(72 + o * 24.5f, 88 + q * 16, 14, 11));
            }
            c.Bytes(Formats.Pdf(lines, boxes), "application/pdf");
        }
    }
}
