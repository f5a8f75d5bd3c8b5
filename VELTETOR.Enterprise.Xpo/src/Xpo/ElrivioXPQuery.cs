/*
 * Lets XPO LINQ queries be built from the session wrapper by passing its inner Session to XPQuery;
 * a null wrapper is passed on as null.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Utils;
using DevExpress.Data.Filtering;

namespace VELTETOR.Enterprise.Xpo
{
    public class ElrivioXPQuery<T> : XPQuery<T>
    {
        public ElrivioXPQuery(IElrivioSession session)
            : base(session == null ? null : session.Session)
        {
        }

        public ElrivioXPQuery(IElrivioSession session, bool inTransaction)
            : base(session == null ? null : session.Session, inTransaction)
        {
        }
    }
}
