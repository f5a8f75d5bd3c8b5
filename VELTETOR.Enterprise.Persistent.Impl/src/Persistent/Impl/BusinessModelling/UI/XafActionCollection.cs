/*
 * Binds a list of XafAction items to an owner's pipe-delimited action-id string and writes back
 * each item's ActionId. AllowNew is false, so the binding list cannot create new rows.
 */
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;

public class XafActionCollection : ObjectInStringCollection<XafAction>
{
    public XafActionCollection(object owner, ElrivioMemberInfo sourceMember) :
        base(owner, sourceMember)
    {
        ElrivioArgumentException.ThrowIfNull(owner, nameof(owner));
        ElrivioArgumentException.ThrowIfNull(sourceMember, nameof(sourceMember));
        AllowNew = false;
    }

    protected override IEnumerable<string> GetCurrentObjectIds()
    {
        // Select is lazy, so the ids are read only when ToStorageValue enumerates them.
        return this.Select(x => x.ActionId);
    }
}
