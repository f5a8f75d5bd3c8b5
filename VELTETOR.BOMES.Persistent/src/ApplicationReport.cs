/*
 * Extends BaseReport with an optional ReportGroup reference, stored in a table of its own. The
 * reference can be set directly or by key through ReportGroupRefId, which resolves the key in the
 * session. RegisterEntity records the same shape for the fluent model, with BaseReport as the
 * parent entity. The lifecycle, calculation and model-check overrides only forward to the base
 * class.
 */
using DevExpress.Xpo;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo.Metadata.Helpers;
using System;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using DevExpress.ExpressApp.Model;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo.Model.Core;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.Xpo.Model;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// OwnTable keeps this class's own columns in a table separate from BaseReport's, and
    /// DeferredDeletion marks rows as deleted rather than removing them.
    /// </summary>
    [System.ComponentModel.DisplayName("")]
    [MapInheritance(MapInheritanceType.OwnTable)]
    [ImageName("BO_Report")]
    [DeferredDeletion(true)]
    [ModelDefault("IsVisibleInDashboards", "True")]
    public sealed class ApplicationReport : BaseReport
    {
        private ReportGroup reportGroup;

        public const string ReportGroupPropertyName = "ReportGroup";

        /// <summary>
        /// ImmediatePostData commits a change of group at once in the UI; the association name is
        /// the same one used in RegisterEntity.
        /// </summary>
        [Association("ApplicationReports-ReportGroup")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public ReportGroup ReportGroup
        {
            get { return reportGroup; }
            set { SetPropertyValue<ReportGroup>(ReportGroupPropertyName, ref reportGroup, value); }
        }

        /// <summary>
        /// Exposes the ReportGroup reference by key and yields null when no group is set; the
        /// PersistentAlias on ReportGroup.Id lets criteria use the same path.
        /// </summary>
        [NonCloneable]
        [PersistentAlias("ReportGroup.Id")]
        [RefId]
        [Browsable(false)]
        public int? ReportGroupRefId
        {
            get { return this.ReportGroup?.Id; }
            set
            {
                // Skipped during loading, so loading an object never triggers a key lookup or
                // replaces the loaded reference.
                if (IsLoading)
                {
                    //assigning the Id of an object is not possible while loading
                    return;
                }
                if (value == null)
                {
                    //if there was no id value assigned, then no reference should exist anymore
                    this.ReportGroup = null;
                    return;
                }
                // Any non-null key is looked up in the session; a key with no matching
                // ReportGroup, such as 42 when no group 42 exists, throws
                // InvalidOperationException naming the key.
                this.ReportGroup = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<ReportGroup>(value.Value) ?? throw new InvalidOperationException($"The record of type 'ReportGroup' with the key '{value}' was not found!");
            }
        }

        public ApplicationReport(Session session) : base(session)
        {
        }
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
        protected override sealed void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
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
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Registers the type under BaseReport with its own table, deferred deletion,
            // optimistic locking, auditing, notification and a fixed TypeId, matching the class
            // attributes.
            var entity = modelBuilder.Entity<ApplicationReport>()
                .Parent(modelBuilder.Entity<BaseReport>())
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("3d5855de-ede8-4fdd-af47-0dc4ab0d225b"));

            entity.Constructor(x => new ApplicationReport(x.Session));

            // ReportGroup is a Standard association, audited and notified on change, with the same
            // association name as the attribute on the property.
            entity.Property<ReportGroup>(ReportGroupPropertyName)
                .MemberType(ElrivioMemberType.PersistentNonCollection)
                .Association("ApplicationReports-ReportGroup", AssociationType.Standard)
                .Getter(x => x.ReportGroup)
                .Setter((obj, value) => obj.ReportGroup = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }
    }
}
