/*
 * Binds each new Tag to the XPO session passed to the base class.
 */
using DevExpress.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling;

public sealed partial class Tag
{
    #region Constructors

    public Tag(Session session) : base(session)
    {
    }

    #endregion Constructors
}
