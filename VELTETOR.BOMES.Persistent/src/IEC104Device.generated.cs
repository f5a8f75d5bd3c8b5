/*
 * Describes IEC104Device to the model builder as its own-table child of DataSource, with its
 * persisted properties and associations. Each property is read and written through the class's
 * public properties, so their SetPropertyValue calls run for builder-driven access too.
 */
namespace VELTETOR.BOMES.Persistent;

using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo;

public partial class IEC104Device
{
    /// <summary>
    /// These strings equal the nameof results used in the class and in RegisterEntity, so they must
    /// be renamed together with the properties.
    /// </summary>
    public const string AddressPropertyName = "Address";
    public const string HostPropertyName = "Host";
    /// <summary>
    /// Used by both the Size attribute on Host and the model, so the column width and the model agree.
    /// </summary>
    public const int HostPropertySize = 255;
    public const string KPropertyName = "K";
    public const string PortPropertyName = "Port";
    public const string T1PropertyName = "T1";
    public const string T2PropertyName = "T2";
    public const string T3PropertyName = "T3";
    public const string WPropertyName = "W";
    public const string IEC104ListenerPropertyName = "IEC104Listener";
    public const string TimeZonePropertyName = "TimeZone";

    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        // MapInheritance and DeferredDeletion repeat the class attributes and must stay in step
        // with them; optimistic locking, auditing and notification are set only here.
        var eib = modelBuilder.Entity<IEC104Device>()
            .Parent(modelBuilder.Entity<DataSource>())
            .MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new System.Guid("7eca2947-65de-4b10-ada8-18266f28b657"));

        // Uses the Session constructor, which does no initialization, so the defaults from
        // AfterConstructionInternal are not set by this factory itself.
        eib.Constructor(x => new IEC104Device(x.Session));

        eib.Property<ushort>(nameof(Address))
            .MemberType(ElrivioMemberType.Property)
            .Getter(x => x.Address)
            .Setter((obj, value) => obj.Address = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        // The setter goes through Host, so its TrimToEmptyString call applies; the size reuses
        // HostPropertySize like the Size attribute does.
        eib.Property<string>(nameof(Host))
            .MemberType(ElrivioMemberType.Property)
            .Getter(x => x.Host)
            .Setter((obj, value) => obj.Host = value)
            .Size(HostPropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(true);
        eib.Property<ushort>(nameof(K))
            .MemberType(ElrivioMemberType.Property)
            .Getter(x => x.K)
            .Setter((obj, value) => obj.K = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        eib.Property<int>(nameof(Port))
            .MemberType(ElrivioMemberType.Property)
            .Getter(x => x.Port)
            .Setter((obj, value) => obj.Port = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        eib.Property<uint>(nameof(T1))
            .MemberType(ElrivioMemberType.Property)
            .Getter(x => x.T1)
            .Setter((obj, value) => obj.T1 = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        eib.Property<uint>(nameof(T2))
            .MemberType(ElrivioMemberType.Property)
            .Getter(x => x.T2)
            .Setter((obj, value) => obj.T2 = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        eib.Property<uint>(nameof(T3))
            .MemberType(ElrivioMemberType.Property)
            .Getter(x => x.T3)
            .Setter((obj, value) => obj.T3 = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        eib.Property<ushort>(nameof(W))
            .MemberType(ElrivioMemberType.Property)
            .Getter(x => x.W)
            .Setter((obj, value) => obj.W = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        // The collection is read-only here, with no setter or member type, and the association
        // name must match the one on the IEC104Listener property.
        eib.Property<XPCollection<IEC104Listener>>(nameof(IEC104Listener))
            .Association("IEC104Listener-IEC104Device", AssociationType.List)
            .Getter(x => x.IEC104Listener);
        // The reference association name must match the attribute on TimeZone; TimeZoneRefId, a
        // persistent alias of TimeZone.Id, is not registered.
        eib.Property<TimeZone>(nameof(TimeZone))
            .MemberType(ElrivioMemberType.Property)
            .Association("IEC104Device-TimeZone", AssociationType.Reference)
            .Getter(x => x.TimeZone)
            .Setter((obj, value) => obj.TimeZone = value)
            .IsAuditable(true)
            .IsNotifiable(true);
    }
}
