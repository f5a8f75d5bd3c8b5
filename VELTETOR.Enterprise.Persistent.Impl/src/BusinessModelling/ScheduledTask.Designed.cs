/*
 * Registers TaskJobTrigger with the model builder: its own table under inheritance mapping, a
 * fixed type id, Name as the default property, deferred deletion, optimistic locking, auditing and
 * notification. It then registers each member with its member kind, accessors, size and per-member
 * audit and notify flags. Names and sizes come from the constants on the TaskJobTrigger class, so
 * the registration and the persistent class read the same values. Most members get both a getter
 * and a setter, but Code, DateInsert and DateUpdate get only getters, and the links collection is
 * registered as an aggregated association.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;

using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;

using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo;

using VELTETOR.Enterprise.BusinessModelling.Attributes;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public sealed partial class TaskJobTrigger
    {
        #region [entity] registration

        /// <summary>
        /// Builds the whole registration from one chained call, then adds every member through the
        /// same entityBuilder. The class-level settings here mirror the XafDefaultProperty and
        /// DeferredDeletion attributes declared on the class.
        /// </summary>
        public static void RegisterEntity( ModelBuilder modelBuilder )
        {
            EntityBuilder<TaskJobTrigger> entityBuilder =
                modelBuilder.Entity<TaskJobTrigger>()
                            .MapInheritance( MapInheritanceType.OwnTable )
                            .TypeId( new Guid( "4e4cd25b-ba0d-4352-89f0-a3bc82f379cf" ) )
                            .XafDefaultProperty( TaskJobTrigger.NamePropertyName )
                            .DeferredDeletion( true )
                            .OptimisticLocking( true )
                            .IsAuditable( true )
                            .IsNotifiable( true );

            // The constructor delegate creates instances through the Session-taking constructor,
            // which is the only constructor the class declares.
            entityBuilder.ModelSource( XpoModelSource.Assembly );
            entityBuilder.Constructor( x => new TaskJobTrigger( x.Session ) );

            // Code is Custom and has no setter, because its value is computed by the class's
            // calculated-property logic. Its size is CodePropertySize, which is 104.
            entityBuilder.Property<string>( TaskJobTrigger.CodePropertyName ).MemberType( ElrivioMemberType.Custom ).Getter( x => x.Code ).Size( TaskJobTrigger.CodePropertySize ).IsAuditable( true ).IsNotifiable( true );

            // The cron expression is persistent and editable, and it is both audited and notified
            // like the other user-facing fields.
            entityBuilder.Property<string>( TaskJobTrigger.CronExpressionPropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.CronExpression ).Setter( (obj, value) => obj.CronExpression = value ).Size( TaskJobTrigger.CronExpressionPropertySize ).IsAuditable( true ).IsNotifiable( true );
            // DateInsert and DateUpdate are Volatile and getter-only because the class stamps them
            // itself during saving. They use the same converter that the backing fields declare,
            // and they are excluded from cloning, auditing and notification.
            entityBuilder.Property<DateTime>( TaskJobTrigger.DateInsertPropertyName ).MemberType( ElrivioMemberType.Volatile ).Getter( x => x.DateInsert ).ValueConverter( typeof(ValueConverters.GeneralDateTimeConverter) ).NonCloneable( true ).IsAuditable( false ).IsNotifiable( false );
            entityBuilder.Property<DateTime>( TaskJobTrigger.DateUpdatePropertyName ).MemberType( ElrivioMemberType.Volatile ).Getter( x => x.DateUpdate ).ValueConverter( typeof(ValueConverters.GeneralDateTimeConverter) ).NonCloneable( true ).IsAuditable( false ).IsNotifiable( false );
            entityBuilder.Property<string>( TaskJobTrigger.DescriptionPropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.Description ).Setter( (obj, value) => obj.Description = value ).Size( TaskJobTrigger.DescriptionPropertySize ).IsAuditable( true ).IsNotifiable( true );
            // Guid is audited but not notified, and it is not cloned, so a copy keeps the Guid it
            // was given at construction.
            entityBuilder.Property<Guid>( TaskJobTrigger.GuidPropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.Guid ).Setter( (obj, value) => obj.Guid = value ).NonCloneable( true ).IsAuditable( true ).IsNotifiable( false );
            // Id is the key and the only member marked Key here. It is neither audited nor
            // notified.
            entityBuilder.Property<int>( TaskJobTrigger.IdPropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.Id ).Setter( (obj, value) => obj.Id = value ).Key( true ).IsAuditable( false ).IsNotifiable( false );
            entityBuilder.Property<string>( TaskJobTrigger.IdOriginalPropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.IdOriginal ).Setter( (obj, value) => obj.IdOriginal = value ).Size( TaskJobTrigger.IdOriginalPropertySize ).NonCloneable( true ).IsAuditable( true ).IsNotifiable( false );
            entityBuilder.Property<bool>( TaskJobTrigger.IsEnabledPropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.IsEnabled ).Setter( (obj, value) => obj.IsEnabled = value ).IsAuditable( true ).IsNotifiable( true );
            entityBuilder.Property<bool>( TaskJobTrigger.IsSystemObjectPropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.IsSystemObject ).Setter( (obj, value) => obj.IsSystemObject = value ).NonCloneable( true ).IsAuditable( true ).IsNotifiable( true );
            entityBuilder.Property<string>( TaskJobTrigger.NamePropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.Name ).Setter( (obj, value) => obj.Name = value ).Size( TaskJobTrigger.NamePropertySize ).IsAuditable( true ).IsNotifiable( true );
            entityBuilder.Property<string>( TaskJobTrigger.ObjectLastUpdateAuthorNamePropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.ObjectLastUpdateAuthorName ).Setter( (obj, value) => obj.ObjectLastUpdateAuthorName = value ).Size( TaskJobTrigger.ObjectLastUpdateAuthorNamePropertySize ).NonCloneable( true ).IsAuditable( false ).IsNotifiable( false );
            // The owner id is an int? because the class leaves it null when no current user exists
            // at construction.
            entityBuilder.Property<int?>( TaskJobTrigger.ObjectOwnerIdPropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.ObjectOwnerId ).Setter( (obj, value) => obj.ObjectOwnerId = value ).NonCloneable( true ).IsAuditable( false ).IsNotifiable( false );
            entityBuilder.Property<string>( TaskJobTrigger.ObjectOwnerNamePropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.ObjectOwnerName ).Setter( (obj, value) => obj.ObjectOwnerName = value ).Size( TaskJobTrigger.ObjectOwnerNamePropertySize ).NonCloneable( true ).IsAuditable( false ).IsNotifiable( false );
            entityBuilder.Property<int>( TaskJobTrigger.RepeatCountPropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.RepeatCount ).Setter( (obj, value) => obj.RepeatCount = value ).IsAuditable( true ).IsNotifiable( true );
            // RepeatInterval is registered as a double because the class stores the interval as a
            // number of hours.
            entityBuilder.Property<double>( TaskJobTrigger.RepeatIntervalPropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.RepeatInterval ).Setter( (obj, value) => obj.RepeatInterval = value ).IsAuditable( true ).IsNotifiable( true );
            // The association name matches the string on the class's Association attribute. The
            // collection is aggregated, so its links belong to the trigger.
            entityBuilder.Property<XPCollection<TaskJobToTriggerLink>>( TaskJobTrigger.TaskJobToTriggerLinksPropertyName ).Getter( x => x.TaskJobToTriggerLinks ).Association( "TaskJobToTriggerLinks-Trigger", AssociationType.ManyToOneCollection ).Aggregated( true );
            entityBuilder.Property<TaskJobTriggerType>( TaskJobTrigger.TypePropertyName ).MemberType( ElrivioMemberType.Persistent ).Getter( x => x.Type ).Setter( (obj, value) => obj.Type = value ).IsAuditable( true ).IsNotifiable( true );
        }

        #endregion ~ [entity] registration
    }
}
