/*
 * Builds the model metadata for MonitoringBoardInstanceInfo by chaining calls on one ModelBuilder
 * entity builder. It sets entity-level options and a constructor factory, then registers each
 * member with one Property call. Each call gives the member type, a getter, and a setter only for
 * writable members, plus any converter, size, key and flag settings. Every member, like the entity
 * itself, is registered with IsAuditable(false).
 */
namespace VELTETOR.BOMES.Persistent;

using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;

public sealed partial class MonitoringBoardInstanceInfo {
  /// <summary>
  /// Declares the same metadata as the attributes on the class. Keep both in sync when adding or
  /// changing a property.
  /// </summary>
  public static void RegisterEntity(ModelBuilder modelBuilder) {
    // The entity-level chain has IsNotifiable(true), yet each property sets its own IsNotifiable
    // value. Only IsDiagnosticEnabled, LastHealthCheck, LastStatusChange, MonitoringBoardStatus
    // and the MonitoringBoardInstance association pass true. The TypeId is a fixed literal, so it
    // stays the same every time this method runs.
    var entityBuilder = modelBuilder.Entity<MonitoringBoardInstanceInfo>()
      .MapInheritance(DevExpress.Xpo.MapInheritanceType.ParentTable)
      .DeferredDeletion(true)
      .OptimisticLocking(false)
      .IsAuditable(false)
      .IsNotifiable(true)
      .IsInfoExtender(true)
      .TypeId(new Guid("ed267201-2f94-484f-9733-bd4a0d6b7bb0"));
    // The factory lambda receives a wrapper, takes its Session property and passes it to the
    // class's session constructor.
    entityBuilder
      .Constructor((session) => new MonitoringBoardInstanceInfo(session.Session));
    #region Properties

    // Registered getter-only, since the value is written only in OnSavingInternal.
    entityBuilder.Property<DateTime>(DateInsertPropertyName)
      .MemberType(ElrivioMemberType.ReadOnlyPersistent)
      .Getter((x) => x.DateInsert)
      .ValueConverter(typeof(GeneralDateTimeConverter))
      .NonCloneable()
      .IsAuditable(false)
      .IsNotifiable(false);

    // Getter-only for the same reason as DateInsert.
    entityBuilder.Property<DateTime>(DateUpdatePropertyName)
      .MemberType(ElrivioMemberType.ReadOnlyPersistent)
      .Getter((x) => x.DateUpdate)
      .ValueConverter(typeof(GeneralDateTimeConverter))
      .NonCloneable()
      .IsAuditable(false)
      .IsNotifiable(false);

    // A calculated member, registered with the query expression and the in-memory expression as a
    // pair.
    entityBuilder.Property<double>(DownTimePropertyName)
      .MemberType(ElrivioMemberType.PersistentCalculation)
      .Getter((x) => x.DownTime)
      .PersistentAlias(DownTimeAliasExpression, DownTimeAliasExpressionInMemory)
      .IsAuditable(false)
      .IsNotifiable(false);

    // Guid is writable but NonCloneable. So are DateInsert, DateUpdate, IdOriginal and the three
    // owner and author members. Id, the key, is registered without NonCloneable.
    entityBuilder.Property<System.Guid>(GuidPropertyName)
      .MemberType(ElrivioMemberType.Persistent)
      .Getter((x) => x.Guid)
      .Setter((obj, value) => obj.Guid = value)
      .NonCloneable()
      .IsAuditable(false)
      .IsNotifiable(false);

    // The key member, matching Key(true) on Id.
    entityBuilder.Property<int>(IdPropertyName)
      .MemberType(ElrivioMemberType.Persistent)
      .Getter((x) => x.Id)
      .Setter((obj, value) => obj.Id = value)
      .Key()
      .IsAuditable(false)
      .IsNotifiable(false);

    // Each string member takes its length from its own class constant through Size. A new string
    // property needs a matching constant.
    entityBuilder.Property<string>(IdOriginalPropertyName)
      .MemberType(ElrivioMemberType.Persistent)
      .Getter((x) => x.IdOriginal)
      .Setter((obj, value) => obj.IdOriginal = value)
      .Size(IdOriginalPropertySize)
      .NonCloneable()
      .IsAuditable(false)
      .IsNotifiable(false);

    // This is the first writable member that passes IsNotifiable(true). It has no converter or
    // size because it is a bool.
    entityBuilder.Property<bool>(IsDiagnosticEnabledPropertyName)
      .MemberType(ElrivioMemberType.Persistent)
      .Getter((x) => x.IsDiagnosticEnabled)
      .Setter((obj, value) => obj.IsDiagnosticEnabled = value)
      .IsAuditable(false)
      .IsNotifiable(true);

    // Every DateTime member in this method uses GeneralDateTimeConverter: DateInsert, DateUpdate,
    // this one and LastStatusChange. Unlike the first two, this one has a setter and is
    // notifiable.
    entityBuilder.Property<DateTime>(LastHealthCheckPropertyName)
      .MemberType(ElrivioMemberType.Persistent)
      .Getter((x) => x.LastHealthCheck)
      .Setter((obj, value) => obj.LastHealthCheck = value)
      .ValueConverter(typeof(GeneralDateTimeConverter))
      .IsAuditable(false)
      .IsNotifiable(true);

    // This member is registered the same way as LastHealthCheck: settable, converted by
    // GeneralDateTimeConverter, notifiable and not NonCloneable.
    entityBuilder.Property<DateTime>(LastStatusChangePropertyName)
      .MemberType(ElrivioMemberType.Persistent)
      .Getter((x) => x.LastStatusChange)
      .Setter((obj, value) => obj.LastStatusChange = value)
      .ValueConverter(typeof(GeneralDateTimeConverter))
      .IsAuditable(false)
      .IsNotifiable(true);

    // A string member that is both size-limited and NonCloneable, with notifications off, like
    // IdOriginal and ObjectOwnerName.
    entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
      .MemberType(ElrivioMemberType.Persistent)
      .Getter((x) => x.ObjectLastUpdateAuthorName)
      .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
      .Size(ObjectLastUpdateAuthorNamePropertySize)
      .NonCloneable()
      .IsAuditable(false)
      .IsNotifiable(false);

    // The type is int?, so a missing owner is stored as null instead of a number. No Size is given
    // because it is not a string.
    entityBuilder.Property<int?>(ObjectOwnerIdPropertyName)
      .MemberType(ElrivioMemberType.Persistent)
      .Getter((x) => x.ObjectOwnerId)
      .Setter((obj, value) => obj.ObjectOwnerId = value)
      .NonCloneable()
      .IsAuditable(false)
      .IsNotifiable(false);

    // The owner name is registered apart from ObjectOwnerId with its own size constant. Nothing
    // here ties the two values together.
    entityBuilder.Property<string>(ObjectOwnerNamePropertyName)
      .MemberType(ElrivioMemberType.Persistent)
      .Getter((x) => x.ObjectOwnerName)
      .Setter((obj, value) => obj.ObjectOwnerName = value)
      .Size(ObjectOwnerNamePropertySize)
      .NonCloneable()
      .IsAuditable(false)
      .IsNotifiable(false);

    // Calculated like DownTime. It has no setter.
    entityBuilder.Property<double>(SilentTimePropertyName)
      .MemberType(ElrivioMemberType.PersistentCalculation)
      .Getter((x) => x.SilentTime)
      .PersistentAlias(SilentTimeAliasExpression, SilentTimeAliasExpressionInMemory)
      .IsAuditable(false)
      .IsNotifiable(false);

    // Calculated like DownTime. It has no setter.
    entityBuilder.Property<double>(UpTimePropertyName)
      .MemberType(ElrivioMemberType.PersistentCalculation)
      .Getter((x) => x.UpTime)
      .PersistentAlias(UpTimeAliasExpression, UpTimeAliasExpressionInMemory)
      .IsAuditable(false)
      .IsNotifiable(false);
    
    #endregion
    #region Associations
    
    // Marks the MonitoringBoardInstance side as the owner that this info extender belongs to. It
    // pairs with IsInfoExtender(true) above.
    entityBuilder.Property<MonitoringBoardInstance>(MonitoringBoardInstancePropertyName)
      .MemberType(ElrivioMemberType.Persistent)
      .Association("MonitoringBoardInstance-MonitoringBoardInstanceInfo", AssociationType.OneToOne)
      .Getter((x) => x.MonitoringBoardInstance)
      .Setter((obj, value) => obj.MonitoringBoardInstance = value)
      .IsInfoExtenderOwner(true)
      .IsAuditable(false)
      .IsNotifiable(true)
      .ExplicitLoading(-1);
    #endregion

    #region Enums
    
    // The status is stored, and UpTime and DownTime test it by its name 'Started'. Renaming that
    // enum member breaks both expressions.
    entityBuilder.Property<MonitoringBoardStatus>(MonitoringBoardStatusPropertyName)
      .MemberType(ElrivioMemberType.Persistent)
      .Getter((x) => x.MonitoringBoardStatus)
      .Setter((obj, value) => obj.MonitoringBoardStatus = value)
      .IsAuditable(false)
      .IsNotifiable(true);
    
    #endregion
  }
}
