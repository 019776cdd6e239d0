// Stand-in for System.Data.OleDb.OleDbConnection (Jet OLE DB, Windows only): opens the file named by
// "Data Source=" as a SQLite database through Mono.Data.Sqlite. A new file gets its tables from the
// .sql file of the same name beside it (ClientRecognize.mdb -> ClientRecognize.sql).
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal SqliteConnection Inner;
        private readonly string dbPath;

        public OleDbConnection(string connectionString)
        {
            var m = Regex.Match(connectionString, @"Data Source=([^;]*)", RegexOptions.IgnoreCase);
            dbPath = m.Groups[1].Value.Trim();
            if (Path.DirectorySeparatorChar == '/')
                dbPath = dbPath.Replace('\\', '/');
        }

        public void Open()
        {
            if (Inner != null)
                throw new InvalidOperationException("The connection is already open.");
            bool isNew = !File.Exists(dbPath);
            var schema = isNew ? File.ReadAllText(Path.ChangeExtension(dbPath, ".sql")) : null;
            var c = new SqliteConnection("Data Source=" + dbPath + ";Version=3");
            c.Open();
            if (isNew)
            {
                using (var cmd = new SqliteCommand(schema, c))
                    cmd.ExecuteNonQuery();
            }
            Inner = c;
        }

        public void Close()
        {
            if (Inner == null)
                return;
            Inner.Close();
            Inner = null;
        }
    }
}
