/*
 * Links one Document to the visibility mechanism inherited from VisibilityLink. The link stores
 * its row in the parent VisibilityLink table and holds a single required reference to a Document.
 * GetSourceObject returns that Document as the object whose visibility the link governs.
 * DocumentRefId offers the same reference as a bare key: reading gives the Document's Id, and
 * writing looks the Document up in the session. RegisterEntity registers the same mapping, locking
 * and deletion settings in the ModelBuilder that the attributes declare.
 */
namespace VELTETOR.Enterprise.BusinessModelling
{
    using System;
    using System.ComponentModel;
    using DevExpress.ExpressApp.Model;
    using DevExpress.Persistent.Base;
    using DevExpress.Persistent.Validation;
    using DevExpress.Xpo;
    using DevExpress.Xpo.DB;
    using DevExpress.Xpo.Metadata;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Enterprise.Xpo.Model;
    using VELTETOR.Enterprise.Xpo.Model.Core;
    using VELTETOR.Utils;

    /// <summary>
    /// ParentTable mapping keeps these links in the VisibilityLink table rather than a table of
    /// their own; optimistic locking and deferred deletion are both switched off, so deleting a
    /// link removes its row.
    /// </summary>
    [ModelDefault("IsVisibleInDashboards", "True")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [OptimisticLocking(false)]
    [DeferredDeletion(false)]
    public sealed class DocumentToVisibilityLink : VisibilityLink
    {
        #region members

        #region Document (reference 0..1)

        public const string DocumentPropertyName = nameof(Document);

        /// <summary>
        /// Backing field for the Document reference. It is null until a Document is assigned or
        /// loaded.
        /// </summary>
        private Document document;
        /// <summary>
        /// The association name must match the one on the Document side and the one in
        /// RegisterEntity. The rule rejects a save while Document is null.
        /// </summary>
        [Association("Document-VisibilityLinks")]
        [RuleRequiredField(
            "VR_DocumentToVisibilityLink_Document_RequiredField",
            "Save",
            ResultType = ValidationResultType.Error,
            InvertResult = false,
            SkipNullOrEmptyValues = false,
            Name = "RequiredField - aggregated composite",
            CustomMessageTemplate = "")]
        public Document Document
        {
            get
            {
                return document;
            }
            set
            {
                SetPropertyValue<Document>(DocumentPropertyName, ref document, value);
            }
        }

        /// <summary>
        /// Exposes the reference as a nullable key for callers that work with ids. The persistent
        /// alias lets queries on this property filter by Document.Id.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("Document.Id")]
        [BusinessModelling.Attributes.RefId]
        public int? DocumentRefId
        {
            get
            {
                return Document?.Id;
            }
            set
            {
                // While the object loads from the database the value comes from Document itself,
                // so any write is ignored.
                if (IsLoading) { return; }

                // A null key clears the reference, and the Required rule will then reject the next
                // save.
                if (!value.HasValue)
                {
                    Document = null;
                    return;
                }

                // An Id with no matching Document throws instead of silently leaving the old
                // reference in place; for example, assigning 42 with no Document 42 raises "key
                // '42' was not found".
                var refObject = ElrivioSession.GetObjectByKey<Document>(
                    value.Value,
                    false) ??
                    throw new InvalidOperationException($"The record of type 'Document' with the key '{value}' was not found!");

                Document = refObject;
            }
        }

        #endregion

        #endregion

        #region ctor

        public DocumentToVisibilityLink(Session session) : base(session)
        {
        }

        #endregion

        #region methods

        #region general

        #region lifecycle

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

        #endregion

        #region property changes

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        #endregion

        #region persistence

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

        #endregion

        #region calculated property

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        #endregion

        #region validation

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #endregion

        #endregion

        #region IVisibilityLink

        /// <summary>
        /// Returns null while no Document is assigned.
        /// </summary>
        public override IVisibilitySupported GetSourceObject()
        {
            return Document;
        }

        #endregion

        #region model registration

        /// <summary>
        /// Entity metadata built in code; every setting here must stay consistent with the class
        /// attributes, including the association name "Document-VisibilityLinks".
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entity = modelBuilder.Entity<DocumentToVisibilityLink>()
                .Parent(modelBuilder.Entity<VisibilityLink>())
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(false)
                .OptimisticLocking(false)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("00016928-1979-4d80-bc12-9aa950b27122"));

            entity.Constructor(x => new DocumentToVisibilityLink(x.Session));
            entity.ModelSource(XpoModelSource.Code);

            entity.Property<Document>(DocumentPropertyName)
                .MemberType(ElrivioMemberType.Property)
                .Association("Document-VisibilityLinks", AssociationType.Reference)
                .Getter(x => x.Document)
                .Setter((obj, value) => obj.Document = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }

        #endregion

        #endregion
    }
}
