/*
 * Defines a persistent log entry: one row per logged event, holding application, host, IP address,
 * logger, section, level, message and the time it occurred. Each property only reads or writes its
 * backing field. Column sizes and property names come from shared public constants. RegisterEntity
 * describes the same properties a second time for the framework's model builder, routing every
 * getter and setter through the public properties, so attributes and builder calls must be kept in
 * step by hand. The lifecycle overrides only forward to the base class.
 */
using System;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using DevExpress.ExpressApp.DC;
using VELTETOR.Enterprise.Xpo.Base;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;


namespace VELTETOR.Enterprise.BusinessModelling {
    /// <summary>
    /// AllowEdit False makes generated views read-only by default. OptimisticLocking(false) means
    /// XPO keeps no lock column. DeferredDeletion(false) means deletes remove rows physically
    /// instead of marking them. RegisterEntity repeats both settings.
    /// </summary>
    [ModelDefault("AllowEdit", "False")]
    [DeleteByDirectSqlEnabled(true)]
	[ModelDefault("IsVisibleInDashboards", "True")]
	[OptimisticLocking(false)]
	[DeferredDeletion(false)]
    public sealed class SystemLog : ElrivioBaseObject, IInt64IdentifiedObject
    {
        /// <summary>
        /// String fields start as String.Empty, so a fresh entry reads as empty text rather than
        /// null until a value is assigned.
        /// </summary>
        private string applicationName = String.Empty;

        private DateTime dateOccurred;

        private string hostName = String.Empty;

        private long id;
        /// <summary>
        /// RegisterEntity registers the key by this string, so it must equal the property name
        /// exactly.
        /// </summary>
        public const string IdPropertyName = "Id";

        private string ipAddress = String.Empty;

        private SystemLogLevel level;

        private string loggerName = String.Empty;

        private string message = String.Empty;

        private string section = String.Empty;
        /// <summary>
        /// Each size constant feeds both a [Size] attribute and the matching .Size call in
        /// RegisterEntity. Changing one value changes both, keeping the column width and model
        /// metadata aligned.
        /// </summary>
        public const int ApplicationNamePropertySize = 255;
        public const int HostNamePropertySize = 255;
        public const int IpAddressPropertySize = 255;
        public const int LoggerNamePropertySize = 100;
        public const int MessagePropertySize = 15000;
        public const int SectionPropertySize = 255;
        /// <summary>
        /// These strings are the property names passed to RegisterEntity. A renamed property needs
        /// its constant renamed too, or the builder registers a name that does not exist.
        /// </summary>
        public const string ApplicationNamePropertyName = "ApplicationName";
        public const string DateOccurredPropertyName = "DateOccurred";
        public const string HostNamePropertyName = "HostName";
        public const string IpAddressPropertyName = "IpAddress";
        public const string LevelPropertyName = "Level";
        public const string LoggerNamePropertyName = "LoggerName";
        public const string MessagePropertyName = "Message";
        public const string SectionPropertyName = "Section";

        /// <summary>
        /// The constructor is internal, so outside code gets instances through the constructor
        /// delegate that RegisterEntity hands to the builder.
        /// </summary>
        internal SystemLog(Session session) : base(session) {}

        /// <summary>
        /// Like every property here, the setter only stores the field and raises no change
        /// notification itself.
        /// </summary>
        [Size(ApplicationNamePropertySize)]
        public string ApplicationName
        {
            get
            {
                return applicationName;
            }

            set
            {
                applicationName = value;
            }
        }

        /// <summary>
        /// DisplayFormat and EditMask "G" show date plus long time. The non-unique index supports
        /// sorting and filtering entries by time. Stored values pass through
        /// GeneralDateTimeConverter, which RegisterEntity also declares.
        /// </summary>
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [Indexed(Unique = false)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime DateOccurred
        {
            get
            {
                return dateOccurred;
            }

            set
            {
                dateOccurred = value;
            }
        }

        [Size(HostNamePropertySize)]
        public string HostName
        {
            get
            {
                return hostName;
            }

            set
            {
                hostName = value;
            }
        }

        [Key(AutoGenerate = true)]
		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		[ElrivioVisibleInLookupListView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInDetailView(false)]
        public long Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        [Size(IpAddressPropertySize)]
        public string IpAddress
        {
            get
            {
                return ipAddress;
            }

            set
            {
                ipAddress = value;
            }
        }

        /// <summary>
        /// ImmediatePostData makes an XAF editor commit a new level as soon as it changes instead
        /// of waiting for focus to leave. The non-unique index serves filtering by level.
        /// </summary>
        [ImmediatePostData]
        [Indexed(Unique = false)]
        public SystemLogLevel Level
        {
            get
            {
                return level;
            }

            set
            {
                level = value;
            }
        }

        [Size(LoggerNamePropertySize)]
        public string LoggerName
        {
            get
            {
                return loggerName;
            }

            set
            {
                loggerName = value;
            }
        }

        /// <summary>
        /// Message is the widest column at 15000 characters, far above the other fields' 255 or
        /// 100.
        /// </summary>
        [Size(MessagePropertySize)]
        public string Message
        {
            get
            {
                return message;
            }

            set
            {
                message = value;
            }
        }

        /// <summary>
        /// Section carries the only non-unique index among the string properties, so filters on it
        /// can use the index.
        /// </summary>
        [Indexed(Unique = false)]
        [Size(SectionPropertySize)]
        public string Section
        {
            get
            {
                return section;
            }

            set
            {
                section = value;
            }
        }

        /// <summary>
        /// This and the following overrides add nothing to the base behaviour. They are hooks where
        /// entry-specific logic would go.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
        }

        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        protected override void OnSavingInternal()
        {
			base.OnSavingInternal();
        }

        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        /// <summary>
        /// Registers the entity with the model builder. The entity maps into its parent's table,
        /// with deferred deletion, optimistic locking, auditing and notification all off. The Guid
        /// is a fixed type identifier and must not change once data exists.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            EntityBuilder<SystemLog> e = modelBuilder
                .Entity<SystemLog>()
                    .MapInheritance(MapInheritanceType.ParentTable)
                    .DeferredDeletion(false)
                    .OptimisticLocking(false)
                    .IsAuditable(false)
                    .IsNotifiable(false)
                    .TypeId(new Guid("c9f7b7d6-92b5-4f04-99cb-762bf9270e3b"));
            // Gives the builder a way to create instances through the internal constructor, using
            // the session it supplies.
            e.Constructor(x => new SystemLog(x.Session));
            // Declares where the builder takes this entity's model description from.
            e.ModelSource(XpoModelSource.ConfigurationModel);
            // Each registration pairs a name constant with delegates over the public property. For
            // string properties it adds the same size constant the attribute uses. Auditing and
            // notification are turned off per property as well as for the entity.
            e.Property<string>(ApplicationNamePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.ApplicationName)
                .Setter((obj, value) => obj.ApplicationName = value)
                .Size(ApplicationNamePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);
            // DateOccurred has no size but repeats the attribute's value converter, so both
            // descriptions convert values the same way.
            e.Property<System.DateTime>(DateOccurredPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.DateOccurred)
                .Setter((obj, value) => obj.DateOccurred = value)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .IsAuditable(false)
                .IsNotifiable(false);
            e.Property<string>(HostNamePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.HostName)
                .Setter((obj, value) => obj.HostName = value)
                .Size(HostNamePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);
            // Marks Id as the key in the builder model, matching the [Key] attribute on the
            // property.
            e.Property<long>(IdPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            e.Property<string>(IpAddressPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.IpAddress)
                .Setter((obj, value) => obj.IpAddress = value)
                .Size(IpAddressPropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);
            e.Property<string>(LoggerNamePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.LoggerName)
                .Setter((obj, value) => obj.LoggerName = value)
                .Size(LoggerNamePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);
            e.Property<string>(MessagePropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Message)
                .Setter((obj, value) => obj.Message = value)
                .Size(MessagePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);
            e.Property<string>(SectionPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Section)
                .Setter((obj, value) => obj.Section = value)
                .Size(SectionPropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);
            // Level is registered last and has no size because it is an enum value, not text.
            e.Property<SystemLogLevel>(LevelPropertyName)
                .MemberType(ElrivioMemberType.Regular)
                .Getter(x => x.Level)
                .Setter((obj, value) => obj.Level = value)
                .IsAuditable(false)
                .IsNotifiable(false);
        }
	}
}
