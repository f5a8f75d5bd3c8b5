/*
 * Describes ExecutionRecurrence's storage and behaviour to the model builder: entity-level flags
 * first, then the session-bound factory, then one registration per property. Each registration has
 * a getter and usually a setter that delegates to the class property, so model-level reads and
 * writes go through the same trimming and change tracking. Sizes reuse the class constants, and
 * audit and notify flags set which fields are logged and broadcast.
 */
using System;
using System.Collections.Generic;

using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;

using DevExpress.ExpressApp.Model;

using VELTETOR.BOMES.Persistent;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;

using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.BOMES.Persistent
{
    public sealed partial class ExecutionRecurrence
    {
        /// <summary>
        /// The method is static, so it must be called on ExecutionRecurrence itself. The new
        /// modifier means that calling it through a base type reaches a different member.
        /// </summary>
        new public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Registers the entity with its own table, deferred deletion and optimistic locking.
            // The TypeId Guid identifies this entity type and must stay stable once data exists.
            EntityBuilder<ExecutionRecurrence> builder = modelBuilder.Entity<ExecutionRecurrence>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("becf0790-efdb-431c-89a0-27a466bdb14e"))
            ;

            // Gives the model a way to create instances through the only constructor the class
            // declares, which binds each object to a session.
            builder.Constructor(x => new ExecutionRecurrence(x.Session));

            // Because the model setter assigns through CronExpression, values written by the model
            // are trimmed too. Validation still happens only on save.
            builder.Property<string>(CronExpressionPropertyName)
    .MemberType(ElrivioMemberType.Regular)
    .Getter(x => x.CronExpression)
    .Setter((obj, value) => obj.CronExpression = value)
    .Size(CronExpressionPropertySize)
    .IsAuditable(true)
    .IsNotifiable(true)
            ;

            // DateInsert and DateUpdate are registered getter-only; with no Setter, model-level
            // writes cannot touch them, matching the read-only properties.
            builder.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false)
            ;

            // DateUpdate is not audited or notified. OnSavingInternal moves it on every save, so
            // auditing it would record a change each time.
            builder.Property<DateTime>(DateUpdatePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false)
            ;

            // This is the only free-text field that is audited and notified without a required
            // rule. An empty description is stored as an empty string, not null.
            builder.Property<string>(DescriptionPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Description)
                .Setter((obj, value) => obj.Description = value)
                .Size(DescriptionPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true)
            ;

            // The Guid is audited but raises no notifications. Being non-cloneable, a copy keeps
            // the Guid it was seeded with at construction instead of taking the source's, which
            // keeps the unique Guid index satisfied.
            builder.Property<Guid>(GuidPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false)
            ;

            // The smallint mapping limits the key to the Int16 range, consistent with the class
            // implementing IInt16ApplicationObject.
            builder.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                .DbType("smallint")
            ;

            // A 255-character limit is more than enough for the 36-character text that
            // Guid.ToString produces when IdOriginal is seeded or restored.
            builder.Property<string>(IdOriginalPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(false)
            ;

            // Name is required by the class's save rule and excluded from cloning, so a copy
            // starts with an empty name and must be given one before it can be saved.
            builder.Property<string>(NamePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true)
            ;

            // Owner and last-editor fields are excluded from audit and notification because
            // OnSavingInternal rewrites the editor name on every save, which would otherwise log a
            // change each time.
            builder.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false)
            ;

            // The nullable int type matches the field. Null is the value stored when no auditable
            // user existed at construction.
            builder.Property<int?>(ObjectOwnerIdPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false)
            ;

            // ObjectOwnerName pairs with ObjectOwnerId. Both are set together in
            // AfterConstructionInternal and are not audited.
            builder.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false)
            ;

            // OrderIndex has no size or database-type override, so it keeps the default int
            // mapping. Unlike Id, it is not narrowed to smallint.
            builder.Property<int>(OrderIndexPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.OrderIndex)
                .Setter((obj, value) => obj.OrderIndex = value)
                .IsAuditable(true)
                .IsNotifiable(true)
            ;

            // The association name must match the one on the ExecutionRecurrence.ExecutableNodes
            // property and on the ExecutableNode side, or the relation will not pair up.
            builder.Property<XPCollection<ExecutableNode>>(ExecutableNodesPropertyName)
                .Association("ExecutableNodes-ExecutionRecurrence", AssociationType.List)
                .Getter(x => x.ExecutableNodes)
            ;

            // QuartzInterval is audited and notified, matching its ImmediatePostData use in the
            // UI. It has no Size or DbType, so its column follows the default mapping for its
            // type.
            builder.Property<QuartzInterval>(QuartzIntervalPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.QuartzInterval)
                .Setter((obj, value) => obj.QuartzInterval = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }
    }
}
