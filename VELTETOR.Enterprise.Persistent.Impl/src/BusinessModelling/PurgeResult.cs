/*
 * Defines a stored record of one purge run: when it started and finished, how many objects were
 * processed, how many were purged or not, and how many were still referenced by objects that were
 * not deleted. The mapping is given twice, once through attributes on the class and its properties
 * and once through the builder calls in RegisterEntity, so both must be kept in step. Every
 * counter and date setter goes through SetPropertyValue for change tracking, while the key Id is a
 * plain field. All lifecycle overrides only forward to the base class.
 */
#region Using Directives

using System;

// Other framework namespaces.
using DevExpress.Xpo;

// Modelling.
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;

// Attributes.
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using DevExpress.ExpressApp.Model;

using VELTETOR.Enterprise.Xpo.ValueConverters;

#endregion

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// In XPO these switch off the concurrency-check field and soft deletion, so a deleted record's
    /// row is removed rather than marked. The model defaults make the record view-only in the
    /// application UI. RegisterEntity repeats the locking and deletion settings.
    /// </summary>
    [OptimisticLocking(false)]
    [DeferredDeletion(false)]
    [ModelDefault("AllowNew", "False")]
    [ModelDefault("AllowEdit", "False")]
    public sealed class PurgeResult : ElrivioBaseObject, IIntIdentifiedObject
    {
        #region Fields And Property Names

        /// <summary>
        /// Each backing field is paired with a name constant used as the SetPropertyValue key.
        /// RegisterEntity passes the same names as string literals, so renaming a property means
        /// changing both places.
        /// </summary>
        private DateTime datePurgeFinished;
        public const string DatePurgeFinishedPropertyName = "DatePurgeFinished";

        private DateTime datePurgeStarted;
        public const string DatePurgeStartedPropertyName = "DatePurgeStarted";

        private int id;
        public const string IdPropertyName = "Id";

        private int nonPurged;
        public const string NonPurgedPropertyName = "NonPurged";

        private int processed;
        public const string ProcessedPropertyName = "Processed";

        private int purged;
        public const string PurgedPropertyName = "Purged";

        private int referencedByNonDeletedObjects;
        public const string ReferencedByNonDeletedObjectsPropertyName = "ReferencedByNonDeletedObjects";

        #endregion

        #region Properties

        /// <summary>
        /// Format "G" is the .NET general date and time pattern: the short date followed by the
        /// long time. The converter is also named in RegisterEntity.
        /// </summary>
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime DatePurgeFinished
        {
            get { return datePurgeFinished; }
            set { SetPropertyValue(DatePurgeFinishedPropertyName, ref datePurgeFinished, value); }
        }

        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime DatePurgeStarted
        {
            get { return datePurgeStarted; }
            set { SetPropertyValue(DatePurgeStartedPropertyName, ref datePurgeStarted, value); }
        }

        /// <summary>
        /// With XPO's Key(true), the persistence layer generates the key value. The Elrivio
        /// attributes hide it from detail, list and lookup views.
        /// </summary>
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get { return id; }
            // This assigns the field directly rather than through SetPropertyValue, so a change to
            // Id raises no property-change notification.
            set { id = value; }
        }

        /// <summary>
        /// "#,0.##" adds group separators, and for an int no decimals appear, so 12345 shows as
        /// "12,345". An empty EditMask applies no input mask.
        /// </summary>
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int NonPurged
        {
            get { return nonPurged; }
            set { SetPropertyValue(NonPurgedPropertyName, ref nonPurged, value); }
        }

        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int Processed
        {
            get { return processed; }
            set { SetPropertyValue(ProcessedPropertyName, ref processed, value); }
        }

        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int Purged
        {
            get { return purged; }
            set { SetPropertyValue(PurgedPropertyName, ref purged, value); }
        }

        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int ReferencedByNonDeletedObjects
        {
            get { return referencedByNonDeletedObjects; }
            set { SetPropertyValue(ReferencedByNonDeletedObjectsPropertyName, ref referencedByNonDeletedObjects, value); }
        }

        #endregion

        #region Static Members

        /// <summary>
        /// Builds the code-side entity definition: its own table for inheritance, no soft deletion,
        /// no optimistic locking, no auditing or notification, a fixed type id, a factory and code
        /// as the model source. It then registers each persisted property.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            EntityBuilder<PurgeResult> entityBuilder = modelBuilder.Entity<PurgeResult>();
            // OwnTable stores this class in its own table rather than in a base class's table.
            _ = entityBuilder.MapInheritance(MapInheritanceType.OwnTable);
            _ = entityBuilder.DeferredDeletion(false);
            _ = entityBuilder.OptimisticLocking(false);
            _ = entityBuilder.IsAuditable(false);
            _ = entityBuilder.IsNotifiable(false);
            // This Guid literal is the entity's type id, so it stays the same across runs. Do not
            // regenerate it.
            _ = entityBuilder.TypeId(new Guid("def6d66e-8c33-4b94-8d2a-4a65f1ee5139"));
            // The factory receives the builder's session object and passes its Session on to the
            // public constructor.
            _ = entityBuilder.Constructor(session => new PurgeResult(session.Session));
            _ = entityBuilder.ModelSource(XpoModelSource.Code);

            // The getter and setter lambdas go through the public properties. Writes made by the
            // builder therefore use SetPropertyValue, except for Id.
            _ = entityBuilder.Property<DateTime>("DatePurgeFinished")
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DatePurgeFinished)
                .Setter((obj, value) => obj.DatePurgeFinished = value)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .IsAuditable(false)
                .IsNotifiable(false);

            _ = entityBuilder.Property<DateTime>("DatePurgeStarted")
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DatePurgeStarted)
                .Setter((obj, value) => obj.DatePurgeStarted = value)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .IsAuditable(false)
                .IsNotifiable(false);

            // Key(true) here matches the Key attribute on the property. The setter reaches the
            // plain field assignment.
            _ = entityBuilder.Property<int>("Id")
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            _ = entityBuilder.Property<int>("NonPurged")
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.NonPurged)
                .Setter((obj, value) => obj.NonPurged = value)
                .IsAuditable(false)
                .IsNotifiable(false);

            _ = entityBuilder.Property<int>("Processed")
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Processed)
                .Setter((obj, value) => obj.Processed = value)
                .IsAuditable(false)
                .IsNotifiable(false);

            _ = entityBuilder.Property<int>("Purged")
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Purged)
                .Setter((obj, value) => obj.Purged = value)
                .IsAuditable(false)
                .IsNotifiable(false);

            _ = entityBuilder.Property<int>("ReferencedByNonDeletedObjects")
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ReferencedByNonDeletedObjects)
                .Setter((obj, value) => obj.ReferencedByNonDeletedObjects = value)
                .IsAuditable(false)
                .IsNotifiable(false);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// XPO needs a Session-taking constructor to create and load instances. The factory in
        /// RegisterEntity calls this one.
        /// </summary>
        public PurgeResult(Session session) : base(session) { }

        #endregion

        #region Executed On Plugin Members

        #region AfterConstruction

        /// <summary>
        /// Each lifecycle override from here on only calls its base implementation, so
        /// construction, loading, change, save and delete behaviour all come from the base class.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
        }

        #endregion

        #region OnLoading/OnLoaded

        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        #endregion

        #region OnChanged

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        #endregion

        #region OnSaving/OnSaved

        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
        }

        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        #endregion

        #region OnDeleting/OnDeleted

        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        #endregion

        #region InitializePropertyCalculations

        /// <summary>
        /// No extra persistent calculations are set up, and the call is handed straight to the
        /// base.
        /// </summary>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        #endregion

        #region Stock

        /// <summary>
        /// Model checking is left entirely to the base class.
        /// </summary>
        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #endregion

        #endregion
    }
}
