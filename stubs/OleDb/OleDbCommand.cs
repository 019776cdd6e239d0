// Stand-in for System.Data.OleDb.OleDbCommand (Jet OLE DB): runs the command on SQLite, binding the
// Jet "?" placeholders by position and turning Jet's string "+" into SQLite's "||".
using System;
using System.Text;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbCommand
    {
        public string CommandText { get; set; }
        public OleDbConnection Connection { get; set; }
        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public OleDbCommand() { }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public int ExecuteNonQuery()
        {
            using (var cmd = ToSqlite())
                return cmd.ExecuteNonQuery();
        }

        public OleDbDataReader ExecuteReader()
        {
            return new OleDbDataReader(ToSqlite().ExecuteReader());
        }

        internal SqliteCommand ToSqlite()
        {
            if (Connection == null || Connection.Inner == null)
                throw new InvalidOperationException("The command needs an open connection.");
            var cmd = new SqliteCommand(Translate(CommandText), Connection.Inner);
            foreach (OleDbParameter p in Parameters)
                cmd.Parameters.Add(new SqliteParameter { Value = p.Value }); // unnamed: bound to "?" in order
            return cmd;
        }

        /// <summary>Jet concatenates strings with "+"; outside quoted literals it becomes "||".</summary>
        internal static string Translate(string sql)
        {
            var sb = new StringBuilder(sql.Length);
            bool quoted = false;
            foreach (char ch in sql)
            {
                if (ch == '\'')
                    quoted = !quoted;
                if (ch == '+' && !quoted)
                    sb.Append("||");
                else
                    sb.Append(ch);
            }
            return sb.ToString();
        }
    }
}
