// Stand-in for System.Data.OleDb.OleDbParameter and OleDbParameterCollection (Jet OLE DB): values
// kept in the order added, since OLE DB binds "?" placeholders by position.
using System.Collections;
using System.Collections.Generic;

namespace System.Data.OleDb
{
    public class OleDbParameter
    {
        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class OleDbParameterCollection : IEnumerable
    {
        private readonly List<OleDbParameter> items = new List<OleDbParameter>();

        public OleDbParameter AddWithValue(string parameterName, object value)
        {
            var p = new OleDbParameter { ParameterName = parameterName, Value = value };
            items.Add(p);
            return p;
        }

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
