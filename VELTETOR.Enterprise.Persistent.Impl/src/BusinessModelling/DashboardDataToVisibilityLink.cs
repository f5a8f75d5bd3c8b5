/*
 * A persistent XPO link object ties one DashboardData record into the visibility-link hierarchy
 * and is stored in its parent VisibilityLink table. Its only own state is the DashboardData
 * association. DashboardDataRefId exposes that association's key as a nullable integer and turns a
 * key back into an object through the session. GetSourceObject hands the linked record to the base
 * visibility logic. RegisterEntity repeats the attribute settings in the model builder and adds a
 * fixed type id.
 */
namespace VELTETOR.Enterprise.BusinessModelling
{
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.Validation;
    using DevExpress.Xpo;
    using VELTETOR.Enterprise.BusinessModelling.Attributes;
    using VELTETOR.Enterprise.BusinessModelling.General;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Enterprise.Xpo.Model;
    using VELTETOR.Enterprise.Xpo.Model.Core;
    using VELTETOR.Utils.Metadata;
    using System;
    using System.ComponentModel;

    /// <summary>
    /// These attributes match RegisterEntity's parent-table mapping and its disabled deferred
    /// deletion and optimistic locking, so a change to one should be mirrored in the other.
    /// </summary>
    [MapInheritance(MapInheritanceType.ParentTable)]
    [OptimisticLocking(false)]
    [DeferredDeletion(false)]
    [DevExpress.ExpressApp.Model.ModelDefault("IsVisibleInDashboards", "True")]
    public sealed class DashboardDataToVisibilityLink : VisibilityLink, IVisibilityLink, IXpoPersistentObject, IPersistentObjectBase, IElrivioUnitOfWorkProvider, IXPClassInfoProvider, IXPDictionaryProvider, IChangedProperties, ISessionProvider, IObjectLayerProvider, IDataLayerProvider, IElrivioObject, IElrivioSessionProvider, ICustomMetadataProvider
    {
        /// <summary>
        /// The same name is used by SetPropertyValue and by the model-builder property, so change
        /// notification and metadata share one key.
        /// </summary>
        public const string DashboardDataPropertyName = "DashboardData";

        private DashboardData dashboardData;

        /// <summary>
        /// The persistent alias makes queries read this value as DashboardData.Id, so it has no
        /// backing field of its own.
        /// </summary>
        [RefId]
        [PersistentAlias("DashboardData.Id")]
        [Browsable(false)]
        [NonCloneable]
        public int? DashboardDataRefId
        {
            get 
            {
                return this.DashboardData?.Id;
            }

            set 
            {
                // Assignments are ignored while the object loads, so no session lookup runs then
                // and the getter reads through DashboardData.
                if (this.IsLoading)
                {
                    return;
                }

                // A null key clears the association.
                if (!value.HasValue)
                {
                    this.DashboardData = null;
                    return;
                }

                // An unknown key such as 42 throws InvalidOperationException naming 42, and
                // DashboardData keeps its old value.
                this.DashboardData = ((IElrivioDataAccessor)this.ElrivioSession).GetObjectByKey<DashboardData>(value.Value, false) ?? throw new InvalidOperationException($"The record of type 'DashboardData' with the key '{value}' was not found!");
            }
        }

        /// <summary>
        /// A link saved without DashboardData fails validation with an error, and the association
        /// name must equal the one given in RegisterEntity.
        /// </summary>
        [RuleRequiredField("VR_DashboardDataToVisibilityLink_DashboardData_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
        [Association("DashboardData-VisibilityLinks")]
        public DashboardData DashboardData
        {
            get 
            {
                return this.dashboardData;
            }

            set 
            {
                // SetPropertyValue stores the new value and raises a change notification under
                // DashboardDataPropertyName.
                this.SetPropertyValue(DashboardDataPropertyName, ref this.dashboardData, value);
            }
        }

        public DashboardDataToVisibilityLink(Session session) : 
                base(session)
        {
        }

        /// <summary>
        /// This and the following lifecycle overrides only forward to VisibilityLink, so all their
        /// behaviour comes from the base class.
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
        /// Returns the linked dashboard data, or null when none is set.
        /// </summary>
        public override IVisibilitySupported GetSourceObject()
        {
            return this.DashboardData;
        }

        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Registers the entity under VisibilityLink with auditing and notification switched on
            // and a fixed TypeId Guid.
            var builder = modelBuilder.Entity<DashboardDataToVisibilityLink>()
                            .Parent(modelBuilder.Entity<VisibilityLink>())
                            .MapInheritance(MapInheritanceType.ParentTable)
                            .DeferredDeletion(false)
                            .OptimisticLocking(false)
                            .IsAuditable(true)
                            .IsNotifiable(true)
                            .TypeId(new Guid("0001d440-8b9f-4891-909c-ba374f49a2c5"));
            builder.Constructor(x => new DashboardDataToVisibilityLink(x.Session));
            builder.ModelSource(XpoModelSource.Generated);

            // The association is declared as a fixed DependentList link. It is audited but not
            // notifiable, unlike the entity itself.
            builder.Property<DashboardData>(DashboardDataPropertyName)
                    .MemberType(ElrivioMemberType.FixedAssociation)
                    .Association("DashboardData-VisibilityLinks", AssociationType.DependentList)
                    .Getter(x => x.DashboardData)
                    .Setter((obj, value) => obj.DashboardData = value)
                    .IsAuditable(true)
                    .IsNotifiable(false);
        }
    }
}
