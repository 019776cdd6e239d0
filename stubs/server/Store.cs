// Stand-in for the exam cloud servers' storage: one JSON document (db.json) in the data folder,
// seeded from seed.json on first run, plus posted files under blobs/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    internal class Store
    {
        public readonly string Dir;
        private readonly string dbPath;
        private readonly object gate = new object();
        private readonly JObject db;

        public Store(string dir, string seedPath)
        {
            Dir = Path.GetFullPath(dir);
            Directory.CreateDirectory(Path.Combine(Dir, "blobs"));
            dbPath = Path.Combine(Dir, "db.json");
            db = File.Exists(dbPath) ? JObject.Parse(File.ReadAllText(dbPath))
                : new JObject { ["seed"] = JObject.Parse(File.ReadAllText(seedPath)), ["counter"] = 0 };
            Save();
        }

        public JObject Seed => (JObject)db["seed"];

        public T Read<T>(Func<JObject, T> f) { lock (gate) return f(db); }

        /// <summary>Changes the document under the lock and writes it out.</summary>
        public T Write<T>(Func<JObject, T> f)
        {
            lock (gate) { var r = f(db); Save(); return r; }
        }

        private void Save()
        {
            File.WriteAllText(dbPath + ".tmp", db.ToString(Formatting.Indented));
            if (File.Exists(dbPath)) File.Delete(dbPath);
            File.Move(dbPath + ".tmp", dbPath);
        }

        /// <summary>A keyed collection of the document, created when first used (call under the lock).</summary>
        public static JObject Map(JObject db, string name) => (JObject)(db[name] ?? (db[name] = new JObject()));
        public static JArray List(JObject db, string name) => (JArray)(db[name] ?? (db[name] = new JArray()));
        public static long NextId(JObject db) { long n = (long)db["counter"] + 1; db["counter"] = n; return n; }

        public string PutBlob(string rel, byte[] data)
        {
            string full = Path.Combine(Dir, "blobs", rel);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllBytes(full, data);
            return rel;
        }

        public byte[] GetBlob(string rel)
        {
            string full = Path.Combine(Dir, "blobs", rel ?? "");
            return File.Exists(full) ? File.ReadAllBytes(full) : null;
        }

        // --- seed look-ups (call under the lock or on data that does not change: the seed) ---
        public IEnumerable<JObject> Plans => Seed["examPlans"].Cast<JObject>();
        public JObject Plan(string examPlanId) => Plans.FirstOrDefault(p => (string)p["examPlanId"] == examPlanId);
        public JObject Paper(string examPlanId, string paperId) =>
            Plan(examPlanId)?["papers"].Cast<JObject>().FirstOrDefault(p => (string)p["paperId"] == paperId);
        /// <summary>The exam plan and paper that hold a paper id.</summary>
        public (JObject plan, JObject paper) PaperById(string paperId) =>
            Plans.SelectMany(pl => pl["papers"].Cast<JObject>().Select(pa => (pl, pa)))
                 .FirstOrDefault(x => (string)x.pa["paperId"] == paperId);
        public IEnumerable<JObject> Students => Seed["students"].Cast<JObject>();
        public JObject Rcl(string id) => Seed["rcl"].Cast<JObject>().FirstOrDefault(r => (string)r["rclId"] == id);
        public JObject Zy(string homeworkId, string zyId) => Seed["zy"].Cast<JObject>()
            .FirstOrDefault(z => (string)z["homeworkId"] == homeworkId && (string)z["zyId"] == zyId);

        /// <summary>All questions of a paper by id, objective and subjective.</summary>
        public static IEnumerable<JObject> Questions(JObject paper) =>
            paper["objectiveQuestions"].Cast<JObject>().Concat(paper["subjectiveQuestions"].Cast<JObject>());
        public static JObject Question(JObject paper, string id) => Questions(paper).FirstOrDefault(q => (string)q["id"] == id);
    }
}
