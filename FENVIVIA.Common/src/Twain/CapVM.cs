using NTwain;
using NTwain.Data;

namespace FENVIVIA.Common.Twain
{
    /// <summary>
    /// One capability of an open data source, read and set through the source's capability calls.
    /// </summary>
    public class CapVM
    {
        private DataSource _ds;
        private CapabilityId _cap;

        public CapVM(DataSource ds, CapabilityId cap)
        {
            _ds = ds;
            _cap = cap;
        }

        public object GetCurrent()
        {
            return _ds.Capabilities.GetCurrent(_cap);
        }

        public void Set(object value)
        {
            _ds.Capabilities.SetValue(_cap, value);
        }
    }
}
