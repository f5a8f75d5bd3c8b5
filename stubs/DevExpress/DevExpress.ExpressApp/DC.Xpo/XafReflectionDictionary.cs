// Stands in for DevExpress.ExpressApp.DC.Xpo.XafReflectionDictionary (the XPO dictionary of XAF applications),
// written from this project's callers.
using DevExpress.Xpo.Metadata;

namespace DevExpress.ExpressApp.DC.Xpo
{
    /// <summary>The reflection dictionary XAF applications use for their XPO classes.</summary>
    public class XafReflectionDictionary : ReflectionDictionary
    {
        public XafReflectionDictionary()
            : base()
        {
        }
    }
}
