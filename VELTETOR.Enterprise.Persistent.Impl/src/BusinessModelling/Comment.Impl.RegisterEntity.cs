/*
 * Builds the persistence metadata for the abstract Comment type and registers it through the
 * supplied ModelBuilder. The entity-level settings come first (inheritance mapping, deletion and
 * locking modes, auditing, notification and a fixed type id). Then each member is declared with
 * its member kind, accessors, converter, size, key flag, alias expressions or association name.
 * These settings mirror the attributes and constants on the Comment class, so a change to one side
 * should be matched on the other.
 */
using System;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;

// ReSharper disable RedundantExplicitArrayCreation
// ReSharper disable RedundantArrayCreationExpression
// ReSharper disable RedundantCast
// ReSharper disable InconsistentNaming
namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <inheritdoc />
    /// <content>
    /// Enthält die registrierte Typinformation für diesen Datenbank-Persistierungs-Typ.
    /// </content>
    public partial class Comment
    {
        /// <summary>
        /// Registriert den Typ 'Comment' mit allen Meta-Informationen in der Datenbank.
        /// </summary>
        /// <param name="modelBuilder">
        /// Der Builder, mit dem die benötigten Meta-Informationen aufgebaut und registriert werden.
        /// </param>
        public static new void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Deferred deletion and optimistic locking are switched off here, matching the
            // DeferredDeletion(false) and OptimisticLocking(false) attributes on the class. The
            // fixed Guid identifies the type and must not change once data exists. The method is
            // static new, so it hides a RegisterEntity of the base type instead of overriding it.
            var entityBuilder = modelBuilder.Entity<Comment>()
                                            .MapInheritance(MapInheritanceType.ParentTable)
                                            .DeferredDeletion(false)
                                            .OptimisticLocking(false)
                                            .IsAuditable(false)
                                            .IsNotifiable(false)
                                            .TypeId(new Guid("7725d592-b058-4bf8-9666-cf7a08c4f2f4"));

            // Comment is abstract, so concrete subclasses must supply GetOwner and
            // GetOwnerPropertyName.
            entityBuilder.IsAbstract(true);
            entityBuilder.ModelSource(XpoModelSource.BuiltIn);

            // No setter is registered because DateInsert is read-only. OnSavingInternal writes its
            // private field through SetPropertyValue only while the object is new.
            entityBuilder.Property<DateTime>(nameof(Comment.DateInsert))
                         .MemberType(ElrivioMemberType.Property)
                         .Getter(x => x.DateInsert)
                         .ValueConverter(typeof(GeneralDateTimeConverter))
                         .NonCloneable(true)
                         .IsAuditable(false)
                         .IsNotifiable(false);

            // AfterConstructionInternal seeds this with DateTimeProvider.Now. OnSavingCore
            // overwrites it with the current time on the first save, so the stored value reflects
            // the save, not the construction.
            entityBuilder.Property<DateTime?>(nameof(Comment.DateOccured))
                         .MemberType(ElrivioMemberType.Persistent)
                         .Getter(x => x.DateOccured)
                         .Setter((obj, value) => obj.DateOccured = value)
                         .ValueConverter(typeof(GeneralDateTimeConverter))
                         .IsAuditable(false)
                         .IsNotifiable(false);

            // Read-only like DateInsert, but OnSavingInternal refreshes it on every save, new or
            // existing.
            entityBuilder.Property<DateTime>(nameof(Comment.DateUpdate))
                         .MemberType(ElrivioMemberType.Property)
                         .Getter(x => x.DateUpdate)
                         .ValueConverter(typeof(GeneralDateTimeConverter))
                         .NonCloneable(true)
                         .IsAuditable(false)
                         .IsNotifiable(false);

            // Taken from ElrivioObjectMetadata.SessionIdentificator in AfterConstructionInternal.
            // It is indexed as unique on the class and is excluded from cloning.
            entityBuilder.Property<Guid>(nameof(Comment.Guid))
                         .MemberType(ElrivioMemberType.Persistent)
                         .Getter(x => x.Guid)
                         .Setter((obj, value) => obj.Guid = value)
                         .NonCloneable(true)
                         .IsAuditable(false)
                         .IsNotifiable(false);

            // This is the numeric key; its class setter assigns the field directly, bypassing
            // change tracking.
            entityBuilder.Property<int>(nameof(Comment.Id))
                         .MemberType(ElrivioMemberType.Persistent)
                         .Getter(x => x.Id)
                         .Setter((obj, value) => obj.Id = value)
                         .Key(true)
                         .IsAuditable(false)
                         .IsNotifiable(false);

            // The size of 255 comes from IdOriginalPropertySize. The setter trims input, and
            // saving refills a blank value with Guid.ToString().
            entityBuilder.Property<string>(nameof(Comment.IdOriginal))
                         .MemberType(ElrivioMemberType.Persistent)
                         .Getter(x => x.IdOriginal)
                         .Setter((obj, value) => obj.IdOriginal = value)
                         .Size(Comment.IdOriginalPropertySize)
                         .NonCloneable(true)
                         .IsAuditable(false)
                         .IsNotifiable(false);

            // Computed from "LastModificationDate IS NOT NULL", so it turns true only after an
            // existing comment is saved again, because OnSavingCore sets LastModificationDate only
            // for objects that are not new.
            entityBuilder.Property<bool>(nameof(Comment.IsModified))
                         .MemberType(ElrivioMemberType.Alias)
                         .Getter(x => x.IsModified)
                         .PersistentAlias(Comment.IsModifiedAliasExpression, Comment.IsModifiedAliasExpressionInMemory)
                         .IsAuditable(false)
                         .IsNotifiable(false);

            entityBuilder.Property<DateTime?>(nameof(Comment.LastModificationDate))
                         .MemberType(ElrivioMemberType.Persistent)
                         .Getter(x => x.LastModificationDate)
                         .Setter((obj, value) => obj.LastModificationDate = value)
                         .ValueConverter(typeof(GeneralDateTimeConverter))
                         .IsAuditable(false)
                         .IsNotifiable(false);

            // MessagePropertySize is -1, the same value as SizeAttribute.Unlimited, so the column
            // has no length limit. A save-context rule requires the value to be non-empty.
            entityBuilder.Property<string>(nameof(Comment.Message))
                         .MemberType(ElrivioMemberType.Persistent)
                         .Getter(x => x.Message)
                         .Setter((obj, value) => obj.Message = value)
                         .Size(Comment.MessagePropertySize)
                         .IsAuditable(false)
                         .IsNotifiable(false);

            entityBuilder.Property<Guid?>(nameof(Comment.OriginObjectId))
                         .MemberType(ElrivioMemberType.Persistent)
                         .Getter(x => x.OriginObjectId)
                         .Setter((obj, value) => obj.OriginObjectId = value)
                         .IsAuditable(false)
                         .IsNotifiable(false);

            // BusinessModelTypeValueConverter translates the value between the object and its
            // stored form.
            entityBuilder.Property<BusinessModelType>(nameof(Comment.OriginObjectType))
                         .MemberType(ElrivioMemberType.Persistent)
                         .Getter(x => x.OriginObjectType)
                         .Setter((obj, value) => obj.OriginObjectType = value)
                         .ValueConverter(typeof(BusinessModelTypeValueConverter))
                         .IsAuditable(false)
                         .IsNotifiable(false);

            // The alias looks up the TypeObject whose Id equals this comment's OriginObjectType
            // and yields its FullName. In code, the getter calls OriginObjectType.GetFullName()
            // instead.
            entityBuilder.Property<string>(nameof(Comment.OriginObjectTypeFullName))
                         .MemberType(ElrivioMemberType.Alias)
                         .Getter(x => x.OriginObjectTypeFullName)
                         .PersistentAlias(Comment.OriginObjectTypeFullNameAliasExpression, Comment.OriginObjectTypeFullNameAliasExpressionInMemory)
                         .IsAuditable(false)
                         .IsNotifiable(false);

            // The association name must be identical to the one on the CreatedBy property and on
            // the user side. A save fills CreatedBy from the current auditable user when it is
            // still null.
            entityBuilder.Property<PermissionPolicyUser>(nameof(Comment.CreatedBy))
                         .MemberType(ElrivioMemberType.Persistent)
                         .Association("CreatedComments-CreatedBy", AssociationType.Default)
                         .Getter(x => x.CreatedBy)
                         .Setter((obj, value) => obj.CreatedBy = value)
                         .IsAuditable(false)
                         .IsNotifiable(false);

            // OnSavingCore sets this together with LastModificationDate on each save of an
            // existing comment.
            entityBuilder.Property<PermissionPolicyUser>(nameof(Comment.LastModifiedBy))
                         .MemberType(ElrivioMemberType.Persistent)
                         .Association("LastModifiedComments-LastModifiedBy", AssociationType.Default)
                         .Getter(x => x.LastModifiedBy)
                         .Setter((obj, value) => obj.LastModifiedBy = value)
                         .IsAuditable(false)
                         .IsNotifiable(false);
        }
    }
}
