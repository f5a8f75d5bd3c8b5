// Stands in for DevExpress.Xpo.Metadata.Helpers (the service members XPO adds to persistent classes), written from this project's callers.
using System;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo.Metadata.Helpers
{
    /// <summary>A member XPO adds to the root class of a persistent hierarchy; its value is kept with the object.</summary>
    public abstract class ServiceField : XPCustomMemberInfo
    {
        protected ServiceField(XPClassInfo owner, string name, Type memberType, XPClassInfo referenceType)
            : base(owner, name, memberType, referenceType, false, true, new PersistentAttribute(name), new MemberDesignTimeVisibilityAttribute(false))
        {
        }

        public override bool IsService => true;
    }

    /// <summary>Marks a record as deleted when deletion is deferred; null while the record is live.</summary>
    public class GCRecordField : ServiceField
    {
        public const string StaticName = "GCRecord";

        public GCRecordField(XPClassInfo owner)
            : base(owner, StaticName, typeof(int), null)
        {
            AddAttribute(new IndexedAttribute());
        }
    }

    /// <summary>Counts the updates of a record; an update based on an older count is refused.</summary>
    public class OptimisticLockingField : ServiceField
    {
        public const string StaticName = "OptimisticLockField";

        public OptimisticLockingField(XPClassInfo owner)
            : base(owner, StaticName, typeof(int), null)
        {
        }
    }

    /// <summary>Refers to the <see cref="XPObjectType"/> record naming the class of the record.</summary>
    public class ObjectTypeField : ServiceField
    {
        public const string StaticName = "ObjectType";

        public ObjectTypeField(XPClassInfo owner)
            : base(owner, StaticName, typeof(XPObjectType), null)
        {
        }
    }
}
