/*
 * Contract for a persisted comment that can report the object owning it and the name of the owner
 * property that holds it.
 */
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface IComment : IXpoPersistentObject, IPersistentObjectBase, IDateInsertUpdate, IDateInsert, IDateUpdate,
        IGuidIdentifiedEditableObject, IGuidIdentifiedObject, IIdOriginalSupported, IInt32IdentifiedObject, IIntIdentifiedObject
    {
        string GetOwnerPropertyName();

        ICommentsSupported GetOwner();
    }
}
