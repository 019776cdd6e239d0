// Stand-in for the local recognizer service AscClientRecognize.exe: one card image against one
// template page, answered in the shape of the client's SingleRecognizeResult (the same JSON names).
// A box counts as marked by how much darker it is than on the blank card (when the template named
// one), or than white. The positioning marks are found as dark blobs near the template's features.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace AscClientRecognize
{
    static class Recognizer
    {
        const string Success = "SUCCESS", Fail = "FAIL";
        static readonly string[] Letters = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N" };

        internal class Located
        {
            public Affine Map;
            public int Found, DingWeiMissing, FuZhuMissing;
            public List<RectangleF> FuZhu = new List<RectangleF>();
        }

        /// <summary>
        /// Finds the page's positioning marks (DingWei) and correction marks (FuZhuDingWei; those
        /// drawn by hand in manual, when given) and fits the template-to-image map on them. The
        /// search starts from the template scaled to the image size (pageBorder is the blank card's size).
        /// </summary>
        public static Located Locate(Gray img, Page page, CustomPage manual)
        {
            var b = new Affine();
            if (page.PageBorder != null && page.PageBorder.Width > 0 && page.PageBorder.Height > 0)
            {
                b.A = img.W / page.PageBorder.Width;
                b.E = img.H / page.PageBorder.Height;
            }
            var loc = new Located();
            var src = new List<PointF>();
            var dst = new List<PointF>();
            foreach (bool fuZhu in new[] { false, true })
                foreach (Area a in (fuZhu ? page.FuZhuDingWei : page.DingWei) ?? new List<Area>())
                {
                    if (a?.Feature == null) continue;
                    RectangleF t = a.Feature.ToRect(), e = b.Map(t);
                    RectangleF? f = fuZhu && manual?.AffineRect != null ? Nearest(manual.AffineRect, e) : img.FindBlob(e);
                    if (f == null)
                    {
                        if (fuZhu) loc.FuZhuMissing++; else loc.DingWeiMissing++;
                        continue;
                    }
                    loc.Found++;
                    if (fuZhu) loc.FuZhu.Add(f.Value);
                    src.Add(new PointF(t.X + t.Width / 2, t.Y + t.Height / 2));
                    dst.Add(new PointF(f.Value.X + f.Value.Width / 2, f.Value.Y + f.Value.Height / 2));
                }
            loc.Map = Affine.Fit(src, dst, b);
            return loc;
        }

        static RectangleF? Nearest(List<Rect> drawn, RectangleF e)
        {
            RectangleF? best = null;
            double bestD = double.MaxValue;
            foreach (Rect r in drawn.Where(r => r != null && r.Width > 0 && r.Height > 0))
            {
                double d = Math.Abs(r.X + r.Width / 2 - e.X - e.Width / 2) + Math.Abs(r.Y + r.Height / 2 - e.Y - e.Height / 2);
                if (d < bestD) { bestD = d; best = r.ToRect(); }
            }
            return best;
        }

        public static Dictionary<string, object> Page(Gray img, Gray blank, Page page, int pageNo, bool pageGiven, CustomPage manual)
        {
            Page p = page ?? new Page();
            Located loc = Locate(img, p, manual);
            Func<Rect, double> delta = r => img.Fill(loc.Map.Map(r.ToRect())) - (blank == null ? 0 : blank.Fill(r.ToRect()));
            Func<Rect, string> judge = r => { double d = delta(r); return d >= 0.4 ? "Y" : d < 0.2 ? "N" : "U"; };
            Func<Rect, string> shape = r => { double d = delta(r); return d < 0.08 ? "empty" : d < 0.5 ? "line" : "filled"; };
            var r0 = new Dictionary<string, object>();

            bool pageOk = page != null && (pageGiven || loc.DingWeiMissing == 0);
            r0["paper_number"] = img.Ink() < 0.002 ? Mark(Success, "S_1001", "blank card", pageNo)
                : pageOk ? Mark(Success, "S_1000", "page number recognized", pageNo)
                : Mark(Fail, "E_1001", page == null ? "no template page " + pageNo : "positioning marks not found", pageNo);

            bool affineOk = page != null && loc.DingWeiMissing == 0 && loc.FuZhuMissing == 0;
            var kinds = new List<string>();
            if (affineOk)
            {
                kinds.Add("location_point_affine");
                if (Any(p.KeGuanTi)) kinds.Add("objective_question_affine");
                if (Any(p.FuZhuDingWei)) kinds.Add("optional_features_affine");
            }
            r0["affine_result"] = new
            {
                status = affineOk ? Success : Fail,
                code = affineOk ? null : "E_1010",
                msg = affineOk ? "positioned" : "AFFINE_RESULT_LOCATION",
                value = kinds,
                points = loc.FuZhu.Select(f => new { X = (int)f.X, Y = (int)f.Y, Width = (int)f.Width, Height = (int)f.Height }).ToList(),
            };

            r0["subject_mark"] = p.Subject != null ? Mark(Success, "S_8000", "subject area present", new List<string>())
                : Mark(Success, "S_8001", "no subject area", null);
            r0["exam_number"] = p.Barcode != null ? Mark(Fail, "E_2001", "exam number left to the client's barcode reader", null)
                : Mark(Success, "S_2001", "no exam number area", null);

            var objective = new List<object>();
            foreach (Group g in p.KeGuanTi ?? new List<Group>())
                for (int i = 0; g?.Options != null && i < g.Options.Count; i++)
                {
                    var options = new Dictionary<string, string>();
                    for (int j = 0; j < (g.Options[i]?.Count ?? 0); j++)
                        options[g.Options[i][j].Answer ?? Letters[j % Letters.Length]] = judge(g.Options[i][j]);
                    objective.Add(new { q_id = At(g.No, i), q_name = At(g.Name, i) ?? At(g.No, i), q_options = options, abnormal = options.ContainsValue("U"), needSelectCount = 0 });
                }
            r0["objective_question"] = Any(p.KeGuanTi) ? Mark(Success, "S_3000", "objective questions recognized", objective)
                : Mark(Success, "S_3001", "no objective questions", objective);

            var elective = new List<object>();
            foreach (Area x in p.XuanKaoTi ?? new List<Area>())
            {
                if (x?.Options == null) continue;
                var items = x.Options.Select((o, j) => new { question_id = At(x.No, j), judge = judge(o), questionName = (string)null }).ToList();
                elective.Add(new { group_id = x.GroupId, question_list = items, title = x.Title, needSelectCount = 0, abnormal = items.Any(it => it.judge == "U") });
            }
            r0["elective_question"] = Any(p.XuanKaoTi) ? Mark(Success, "S_4000", "elective groups recognized", elective)
                : Mark(Success, "S_4001", "no elective groups", elective);

            List<Rect> absent = p.Absent?.Options ?? (p.QueKao?.Feature != null ? new List<Rect> { p.QueKao.Feature } : null);
            if (absent != null && absent.Count > 0)
            {
                List<string> marks = absent.Select(judge).ToList();
                r0["absent_mark"] = Mark(Success, "S_5000", "absent mark recognized", marks.Contains("Y") ? "Y" : marks.Contains("U") ? "U" : "N");
            }
            else
                r0["absent_mark"] = Mark(Success, "S_5001", "no absent mark", null);

            Area ab = p.AB?.FirstOrDefault(a => a?.A != null && a.B != null);
            List<Rect> abBoxes = p.ABPaper?.Options ?? (ab != null ? new List<Rect> { ab.A, ab.B } : null);
            r0["abpaper_mark"] = abBoxes != null && abBoxes.Count > 0 ? Mark(Success, "S_6000", "AB mark recognized", abBoxes.Select(judge).ToList())
                : Mark(Success, "S_6001", "no AB mark", null);

            var subjective = new List<object>();
            foreach (Group g in p.SubjectiveScore ?? new List<Group>())
                for (int i = 0; g?.Options != null && i < g.Options.Count; i++)
                {
                    var options = new Dictionary<string, string>();
                    for (int j = 0; j < (g.Options[i]?.Count ?? 0); j++)
                        options[g.Options[i][j].Score ?? j.ToString()] = shape(g.Options[i][j]);
                    subjective.Add(new { q_id = At(g.No, i), q_name = At(g.Name, i), q_options = options, title = At(g.Name, i), qsScore = 0.0, abnormal = false });
                }
            r0["subjective_question_score"] = Any(p.SubjectiveScore) ? Mark(Success, "S_7000", "score boxes recognized", subjective)
                : Mark(Success, "S_7001", "no score boxes", subjective);
            return r0;
        }

        static object Mark(string status, string code, string msg, object value) { return new { status, code, msg, value }; }

        static bool Any<T>(List<T> list) { return list != null && list.Count > 0; }

        static string At(List<string> list, int i) { return list != null && i < list.Count ? list[i] : null; }
    }
}
