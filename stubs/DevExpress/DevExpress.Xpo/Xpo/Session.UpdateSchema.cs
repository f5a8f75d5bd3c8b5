// Stands in for DevExpress.Xpo.Session.UpdateSchema (creating and extending the tables of the session's classes),
// written from this project's callers.
using System.Linq;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    public partial class Session
    {
        /// <summary>Creates or extends the tables of all persistent classes of the session's dictionary.</summary>
        public void UpdateSchema()
        {
            dataLayer?.UpdateSchema(false, dictionary.Classes.OfType<XPClassInfo>().Where(c => c.IsPersistent).ToArray());
        }
    }
}
