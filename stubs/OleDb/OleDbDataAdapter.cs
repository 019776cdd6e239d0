// Stand-in for System.Data.OleDb.OleDbDataAdapter (Jet OLE DB): fills a DataTable from the select
// command run on SQLite.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbDataAdapter
    {
        public OleDbCommand SelectCommand { get; set; }

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public int Fill(DataTable dataTable)
        {
            using (var cmd = SelectCommand.ToSqlite())
            using (var adapter = new SqliteDataAdapter(cmd))
                return adapter.Fill(dataTable);
        }
    }
}
