// Stand-in for System.Data.OleDb.OleDbDataReader (Jet OLE DB): reads rows of a SQLite reader.
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbDataReader
    {
        private readonly SqliteDataReader inner;

        internal OleDbDataReader(SqliteDataReader inner)
        {
            this.inner = inner;
        }

        public object this[string name] => inner[name];

        public bool Read() => inner.Read();

        public void Close() => inner.Close();
    }
}
