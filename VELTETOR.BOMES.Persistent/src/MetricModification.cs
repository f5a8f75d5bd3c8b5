/*
 * Defines a persistent entity that records one change to a Metric: an insert time, a timestamp, a
 * modification type, a numeric value, and the Metric and User it belongs to. It also owns an
 * aggregated collection of SignalStoragePushRequest records. Each property is described twice,
 * once through attributes on the class members and once in RegisterEntity, which registers
 * getters, setters, converters and association names with a ModelBuilder. Both descriptions use
 * the same name constants and should be kept in agreement. MetricRefId and UserRefId let callers
 * set a reference by integer key instead of by object.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// Represents the modification information of an instance of type
    /// <see cref="Metric"/>.
    /// </summary>
    [ModelDefault(name: "AllowNew", value: "False")]
    [ModelDefault(name: "AllowEdit", value: "False")]
    [ModelDefault(name: "IsVisibleInDashboards", value: "True")]
    [OptimisticLocking(false)]
    [DeferredDeletion(true)]
    public sealed class MetricModification : ElrivioBaseObject
    {
        #region Property DateInsert.

        /// <summary>
        /// The name constants are used by the property setters and by RegisterEntity, so a property
        /// rename through nameof updates both places at once.
        /// </summary>
        public const string DateInsertPropertyName = nameof(DateInsert);

        private DateTime dateInsert;

        /// <summary>
        /// Gets or sets the date and time the record was inserted in the
        /// database.
        /// </summary>
        [ModelDefault(name: "DisplayFormat", value: "G")]
        [ModelDefault(name: "EditMask", value: "G")]
        [Indexed(Unique = false)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime DateInsert
        {
            get => this.dateInsert;

            // The incoming value passes through FloorToSecond before SetPropertyValue compares it
            // with the field and stores it. The stored value and the change notification therefore
            // carry the adjusted value, not the raw input.
            set => this.SetPropertyValue(
                DateInsertPropertyName,
                ref this.dateInsert,
                value.FloorToSecond());
        }

        #endregion

        #region Property Id.

        public const string IdPropertyName = nameof(Id);

        /// <summary>
        /// Key(autoGenerate: true) on the property lets XPO assign this value when the object is
        /// first saved, so a new, unsaved object reads 0 here.
        /// </summary>
        private long id;

        /// <summary>
        /// Gets or sets the unique record identifier.
        /// </summary>
        [Key(autoGenerate: true)]
        [ModelDefault(name: "DisplayFormat", value: "#,0.##")]
        [ModelDefault(name: "EditMask", value: ADConstants.ElrivioNumericEditMask)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public long Id
        {
            get => this.id;
            // This setter uses nameof(Id) rather than IdPropertyName; both evaluate to "Id", so
            // either form reports the same property name.
            set => this.SetPropertyValue(nameof(Id), ref this.id, value);
        }

        #endregion

        #region Property Timestamp.

        public const string TimestampPropertyName = nameof(Timestamp);

        private DateTime timestamp;

        /// <summary>
        /// Gets or sets the timestamp.
        /// </summary>
        [ModelDefault(name: "DisplayFormat", value: "G")]
        [ModelDefault(name: "EditMask", value: "G")]
        [Indexed(Unique = false)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime Timestamp
        {
            get => this.timestamp;

            // Same adjustment as DateInsert: the value is passed through FloorToSecond before it
            // is stored and compared.
            set => this.SetPropertyValue(
                TimestampPropertyName,
                ref this.timestamp,
                value.FloorToSecond());
        }

        #endregion

        #region Property Type.

        public const string TypePropertyName = nameof(Type);

        private MetricModificationType type;

        /// <summary>
        /// ImmediatePostData makes XAF write an edited value to the object as soon as the editor
        /// changes, so views that depend on Type refresh at once.
        /// </summary>
        [ImmediatePostData]
        public MetricModificationType Type
        {
            get => this.type;
            set => this.SetPropertyValue(TypePropertyName, ref this.type, value);
        }

        #endregion

        #region Property Value.

        public const string ValuePropertyName = nameof(Value);

        private double value;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [ModelDefault(name: "DisplayFormat", value: "#,0.##")]
        [ModelDefault(name: "EditMask", value: ADConstants.ElrivioNumericEditMask)]
        public double Value
        {
            get => this.value;
            // Inside this setter, this.value is the backing field and bare value is the setter
            // argument; removing "this." would make both sides refer to the argument.
            set => this.SetPropertyValue(nameof(Value), ref this.value, value);
        }

        #endregion

        #region Assocation Metric.

        public const string MetricPropertyName = nameof(Metric);

        private Metric metric;

        /// <summary>
        /// Gets or sets the value of the field reference <see cref="Metric"/>.
        /// </summary>
        [RuleRequiredField(
            "VR_MetricModification_Metric_RequiredField",
            DefaultContexts.Save)]
        [ImmediatePostData]
        [Association("MetricModifications-Metric")]
        public Metric Metric
        {
            get => this.metric;
            set => this.SetPropertyValue(MetricPropertyName, ref this.metric, value);
        }

        /// <summary>
        /// Gets or sets the ID of the associated object of type <see cref="Metric"/>.
        /// </summary>
        [PersistentAlias("Metric.Id")]
        [RefId]
        [Browsable(false)]
        [NonCloneable]
        public int? MetricRefId
        {
            // Reads through the current reference and returns null when no Metric is set; the
            // PersistentAlias lets queries filter on Metric.Id directly.
            get => this.Metric?.Id;

            set
            {
                // Assignments made while the object is loading are ignored, so loading never
                // triggers a session lookup or changes Metric.
                if (this.IsLoading)
                {
                    return;
                }

                // A null key clears the reference instead of looking anything up.
                if (value == null)
                {
                    this.Metric = null;
                    return;
                }

                // For example, MetricRefId = 5 looks up the Metric with key 5 in the session. If
                // it is found, it becomes Metric. If not, the throw expression runs before the
                // assignment, so an InvalidOperationException naming key 5 is raised and Metric
                // keeps its previous value.
                var reference = ((IElrivioDataAccessor)this.ElrivioSession).GetObjectByKey<Metric>(value.Value, false);
                this.Metric = reference ?? throw new InvalidOperationException(
                            $"The record of type 'Metric' with the key '{value}' was not found!");
            }
        }

        #endregion

        #region Assocation SignalStoragePushRequests.

        public const string SignalStoragePushRequestsPropertyName =
            nameof(SignalStoragePushRequests);

        /// <summary>
        /// Gets all objects of type
        /// <see cref="SignalStoragePushRequest"/> that are associated to this object.
        /// </summary>
        [ModelDefault(name: "AllowEdit", value: "False")]
        [Association("SignalStoragePushRequests-MetricModification")]
        [Aggregated]
        public XPCollection<SignalStoragePushRequest> SignalStoragePushRequests =>
            this.GetCollection<SignalStoragePushRequest>(SignalStoragePushRequestsPropertyName);

        #endregion

        #region Assocation User.

        public const string UserPropertyName = nameof(User);

        /// <summary>
        /// The User reference is optional: unlike Metric, it has no required-field rule.
        /// </summary>
        private User user;

        /// <summary>
        /// Gets or sets the value of the field reference <see cref="User"/>.
        /// </summary>
        [ImmediatePostData]
        [ModelDefault(name: "AllowEdit", value: "False")]
        [Association("MetricModifications-User")]
        public User User
        {
            get => this.user;
            set => this.SetPropertyValue(UserPropertyName, ref this.user, value);
        }

        /// <summary>
        /// Gets or sets the ID of the associated object of type <see cref="User"/>.
        /// </summary>
        [PersistentAlias("User.Id")]
        [RefId]
        [Browsable(false)]
        [NonCloneable]
        public int? UserRefId
        {
            // Returns null when no User is set; queries can filter on User.Id through the alias.
            get => this.User?.Id;

            set
            {
                // As with MetricRefId, assignments during loading are ignored.
                if (this.IsLoading)
                {
                    return;
                }

                if (value == null)
                {
                    this.User = null;
                    return;
                }

                // Same lookup as MetricRefId. A missing key throws and leaves User unchanged; a
                // found object replaces the current User.
                var reference = ((IElrivioDataAccessor)this.ElrivioSession).GetObjectByKey<User>(value.Value, false);
                this.User = reference ?? throw new InvalidOperationException(
                            $"The record of type 'User' with the key '{value}' was not found!");
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the class
        /// <see cref="MetricModification"/>.
        /// </summary>
        /// <param name="session">
        /// The session.
        /// </param>
        public MetricModification(Session session) : base(session) { }

        /// <summary>
        /// These overrides only call the base implementation and add no behaviour, so base-class
        /// construction, loading, change, save and delete handling run unchanged.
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

        protected override void OnChangedInternal(
            ElrivioMemberInfo memberInfo,
            string propertyName,
            object oldValue,
            object newValue)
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

        /// <summary>
        /// Adds no calculations of its own; the base implementation decides how the given property
        /// is set up.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(
            CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        /// <summary>
        /// Registers the entity with the runtime model. It maps the entity into its parent table,
        /// turns on deferred deletion, turns off optimistic locking, and excludes it from auditing
        /// and notification. A fixed TypeId Guid identifies the entity type. DeferredDeletion and
        /// OptimisticLocking repeat the class attributes; a change to one should be made in both.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            EntityBuilder<MetricModification> builder = modelBuilder
                .Entity<MetricModification>()
                    .MapInheritance(MapInheritanceType.ParentTable)
                    .DeferredDeletion(true)
                    .OptimisticLocking(false)
                    .IsAuditable(false)
                    .IsNotifiable(false)
                    .TypeId(new Guid("a5520abc-67e5-4f0d-a81d-8b64d5cf659c"));

            // The constructor delegate is how the model creates instances from a session, and it
            // goes through the same session constructor as XPO.
            builder.Constructor(x => new MetricModification(x.Session));

            // The registered setter goes through the public DateInsert property, so the
            // FloorToSecond adjustment applies to values set through the model too. The converter
            // matches the attribute on the property.
            builder.Property<DateTime>(DateInsertPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(x => x.DateInsert)
                .Setter((obj, value) => obj.DateInsert = value)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .IsAuditable(false)
                .IsNotifiable(false);

            builder.Property<long>(IdPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            builder.Property<DateTime>(TimestampPropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(x => x.Timestamp)
                .Setter((obj, value) => obj.Timestamp = value)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .IsAuditable(false)
                .IsNotifiable(false);

            builder.Property<double>(ValuePropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(x => x.Value)
                .Setter((obj, value) => obj.Value = value)
                .IsAuditable(false)
                .IsNotifiable(false);

            // The association name must match the Association attribute on Metric character for
            // character, or the two descriptions refer to different relations.
            builder
                .Property<Metric>(MetricPropertyName)
                    .MemberType(ElrivioMemberType.Default)
                    .Association("MetricModifications-Metric", AssociationType.Distinct)
                    .Getter(x => x.Metric)
                    .Setter((obj, value) => obj.Metric = value)
                    .IsAuditable(false)
                    .IsNotifiable(false);

            // Only a getter is registered because the collection comes from GetCollection and has
            // no setter. The association name and Aggregated flag repeat the attributes on
            // SignalStoragePushRequests.
            builder
                .Property<XPCollection<SignalStoragePushRequest>>(
                    SignalStoragePushRequestsPropertyName)
                    .Association("SignalStoragePushRequests-MetricModification", AssociationType.Aggregated)
                    .Aggregated(true)
                    .Getter(
                        x => x.SignalStoragePushRequests);

            // Type is registered without any converter, using the enum type MetricModificationType
            // as declared on the property.
            builder.Property<MetricModificationType>(TypePropertyName)
                .MemberType(ElrivioMemberType.Default)
                .Getter(x => x.Type)
                .Setter((obj, value) => obj.Type = value)
                .IsAuditable(false)
                .IsNotifiable(false);

            // The association name must match the Association attribute on User exactly. Unlike
            // Metric, no required-field rule applies, so a null User is allowed at save time.
            builder
                .Property<User>(UserPropertyName)
                    .MemberType(ElrivioMemberType.Default)
                    .Association("MetricModifications-User", AssociationType.Distinct)
                    .Getter(x => x.User)
                    .Setter((obj, value) => obj.User = value)
                    .IsAuditable(false)
                    .IsNotifiable(false);
        }
    }
}
