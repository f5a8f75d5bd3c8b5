using System.ComponentModel;
using System.Diagnostics;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.BusinessModelling;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using ExceptionExtension = VELTETOR.Utils.ExceptionExtension;
using LogSections = VELTETOR.BOMES.LogSections;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Enterprise.Xpo.Model.Core;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// Last measured value of the corresponding metric - persists separately from the parent MetricValue type as it offers different appeal
    /// Moreover, we can fill direct Data reference to the class - probably tpt design could allow this but currently not used by other metrics and would break the existing design
    /// This is just for extension column reference in FilterableLookupPropertyEditor that needs an aggregated composite filtering - because variables depends on either Metric.Id, Metric.DotNetType or Metric.Metric:
    /// { "referenceFilter": "RefObjectId.DotNetType = '<DotNetType>' || Metric.DotNetType = '<DotNetType>'", "referencePermissionPolicy": "", "isNewObject": true, "ignoreNulls": true, "variables": { "Metric.Metric": "String" } }
    /// </summary>
    /// Unused, but please keep for possible future usage.
    [DebuggerDisplay("{Value} ({Timestamp})")]
    [ModelDefault(name: "AllowNew", value: "False")]
    [ModelDefault(name: "AllowEdit", value: "False")][ModelDefault(name:"IsVisibleInDashboards", value: "True")]
    [OptimisticLocking(false)][DeferredDeletion(true)]
    public sealed class LastMetricValue : BaseMetricValue, IBaseSafeDeleting, IBaseMetricValue, IMetricsProvider {
        #region ELRIVIO records cleaning
        public const string DateSafelyDeletedPropertyName = nameof(DateSafelyDeleted); // I cannot use metric.DateSafelyDeleted so I need to aggregate metric for being safely deleted
        /// <summary>
        /// The deletion date comes from the Metric, so this record counts as safely deleted exactly
        /// when its Metric is.
        /// </summary>
        public const string DateSafelyDeletedAliasExpression = $"{nameof(Metric)}.{DateSafelyDeletedPropertyName}";
        public const string DateSafelyDeletedAliasExpressionInMemory = $"{nameof(Metric)}.{DateSafelyDeletedPropertyName}";

        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [PersistentAlias(DateSafelyDeletedAliasExpression)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime? DateSafelyDeleted => (DateTime?)Evaluate(DateSafelyDeletedAliasExpression);
        #endregion

        private Metric metric;
        public const string MetricPropertyName = "Metric";

        /// <summary>
        /// The wanted IMetric implementation for this particular value.
        /// </summary>
        [DevExpress.Persistent.Validation.RuleRequiredField("VR_LastMetricValue_Metric_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
        [ModelDefault(name: "AllowEdit", value: "False")]
        [EditorAlias("ObjectProperty")][ImmediatePostData][NonCloneable]
        [OneToOneAssociation("LastMetricValue-Metric")]
        [ExpandObjectMembers(ExpandObjectMembers.Always)]
        public Metric Metric {
            get => metric;
            set {
                // During loading only the field is set, so the back-reference on the Metric is not
                // touched and no change is recorded.
                if(IsLoading) {
                    metric = value;
                    return;
                }
                if(metric != value) {
                    var oldValue = metric;
                    metric = value;
                    // The old Metric is detached only if it still points to this record, so a
                    // Metric already taken over by another value is not cleared.
                    if((oldValue?.LastMetricValue == this)) oldValue!.LastMetricValue = null;
                    // Sets the reverse side so both ends of the one-to-one association agree
                    // before saving.
                    if(metric != null) metric.LastMetricValue = this;
                    // The change is reported by hand because this setter bypasses
                    // SetPropertyValue.
                    OnChanged(nameof(Metric), oldValue, metric); // Keep the unmapped property change track
                }
            }
        }

        /// <summary>
        /// Provides the real Id of the mapped parent (TPT or TPC) object that is not known here directly (when the mapping is defined later)
        /// </summary>
        [Browsable(false)][NonCloneable]
        [PersistentAlias($"{nameof(Metric)}.Id")]
        [RefId]
        public int? MetricRefId {
            get => Metric?.Id;
            set {
                // Ignored while loading, because the Metric field is filled by the association.
                if(IsLoading) return;
                if(value == null) Metric = null;
                else Metric = ElrivioSession.GetObjectByKey<Metric>(value.Value) ?? throw new InvalidOperationException($"The record of type '{nameof(Metric)}' with the key '{value}' was not found!");
            }
        }

        #region IMetricsProvider implementation
        /// <summary>
        /// Yields a single element, which is null when no Metric is set.
        /// </summary>
        IEnumerable<Metric> IMetricsProvider.Metrics => new[] { Metric };
        #endregion

        #region ELRIVIO basic class build with xpo compliant usage (because after Dx Dispose session this is not accessible)
        public LastMetricValue(Session session) : base(session) { }
        protected override void AfterConstructionInternal() {
            base.AfterConstructionInternal();
        }
        protected override void OnLoading() {
            base.OnLoading();
        }
        protected override void OnLoaded() {
            base.OnLoaded();
        }
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string? propertyName, object? oldValue, object? newValue) {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }
        protected override void OnSavingInternal() {
            base.OnSavingInternal();
        }
        protected override void OnSavedInternal() {
            // Always at the end of method
            base.OnSavedInternal();
        }
        protected override void OnDeletingInternal() {
            base.OnDeletingInternal();
        }
        protected override void OnDeletedInternal() {
            base.OnDeletedInternal();

            // Clearing Metric after deletion also releases the Metric's LastMetricValue
            // back-reference through the setter.
            Metric = null;
        }
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
            base.InitializePersistentPropertyCalculations(property); // Always first
        }
        protected override void CheckModel() {
            base.CheckModel();
        }
        #endregion

        public static void RegisterEntity(ModelBuilder modelBuilder) {
            EntityBuilder<LastMetricValue> entity = modelBuilder.Entity<LastMetricValue>()
                .Parent(modelBuilder.Entity<BaseMetricValue>())
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(false)
                .IsAuditable(false)
                .IsNotifiable(false)
                .TypeId(new Guid("82a43c26-74bb-457c-981a-5a26aac4d231"));
            entity.Constructor((IElrivioSession x) => new LastMetricValue(x.Session));
            entity.Property<DateTime?>(DateSafelyDeletedPropertyName)
                .MemberType(ElrivioMemberType.PersistentAlias)
                .Getter(x => x.DateSafelyDeleted)
                .PersistentAlias(DateSafelyDeletedAliasExpression, DateSafelyDeletedAliasExpressionInMemory)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .IsAuditable(false)
                .IsNotifiable(false);
            entity.Property<Metric>(MetricPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Association("LastMetricValue-Metric", AssociationType.OneToOne)
                .Getter(x => x.Metric)
                .Setter((obj, value) => obj.Metric = value)
                .IsAuditable(false)
                .IsNotifiable(false);
        }
    }
}
