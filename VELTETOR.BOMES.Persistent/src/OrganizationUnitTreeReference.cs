/*
 * Stores one link between two OrganizationUnit records, a child and its parent, as its own entity
 * that the UI can show but not create, edit or delete. Child and Parent hold the two object
 * references. ChildRefId and ParentRefId expose the same links as nullable integer keys and turn
 * an assigned key back into an object through the session. The explicit ITreeReference members let
 * generic hierarchy code read and set both ends. RegisterEntity describes the same key and both
 * associations to a ModelBuilder, matching the attribute settings on the class.
 */
using System;
using System.ComponentModel;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

namespace VELTETOR.BOMES.Persistent
{
    [ModelDefault("IsVisibleInDashboards", "True")]
    [ModelDefault("AllowNew", "False")]
    [ModelDefault("AllowDelete", "False")]
    [ModelDefault("AllowEdit", "False")]
    [OptimisticLocking(false)]
    [DeferredDeletion(false)]
    public sealed class OrganizationUnitTreeReference : ElrivioBaseObject, IIntIdentifiedObject, ITreeReference
    {
        int id;
        public const string IdPropertyName = "Id";
        /// <summary>
        /// Key(true) makes the key generated by the persistence layer. The setter is a plain field
        /// write without change notification.
        /// </summary>
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id { get { return id; } set { id = value; } }

        OrganizationUnit child;
        public const string ChildPropertyName = "Child";
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Association("Child-AllParentReferences")]
        [RuleRequiredField("VR_OrganizationUnitTreeReference_Child_RequiredField", "Save", SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
        public OrganizationUnit Child
        {
            get { return child; }
            // SetPropertyValue raises change notification for "Child", so the association
            // "Child-AllParentReferences" sees the new OrganizationUnit.
            set { SetPropertyValue(ChildPropertyName, ref child, value); }
        }

        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("Child.Id")]
        [RefId]
        public int? ChildRefId
        {
            get { return Child?.Id; }
            set
            {
                // While the object is being materialized, assignments are ignored and the value
                // comes from Child, so loading never triggers a key lookup or an exception.
                if (IsLoading) { return; }

                if (value == null)
                {
                    Child = null;
                    return;
                }

                // GetObjectByKey may return an instance already in the session. For example,
                // ChildRefId = 42 with no OrganizationUnit 42 throws InvalidOperationException,
                // and Child keeps its previous value.
                Child = ElrivioSession.GetObjectByKey<OrganizationUnit>(value.Value, false) ?? throw new InvalidOperationException($"The record of type 'OrganizationUnit' with the key '{value}' was not found!");
            }
        }

        OrganizationUnit parent;
        public const string ParentPropertyName = "Parent";
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [Association("Parent-AllChildReferences")]
        [RuleRequiredField("VR_OrganizationUnitTreeReference_Parent_RequiredField", "Save", SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
        [Indexed(nameof(Child), Unique = true)]
        public OrganizationUnit Parent
        {
            get { return parent; }
            set { SetPropertyValue(ParentPropertyName, ref parent, value); }
        }

        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("Parent.Id")]
        [RefId]
        public int? ParentRefId
        {
            get { return Parent?.Id; }
            set
            {
                // Same loading guard as ChildRefId, so stored rows never trigger a lookup of
                // Parent.
                if (IsLoading) { return; }

                if (value == null)
                {
                    Parent = null;
                    return;
                }

                // An unknown key throws and leaves Parent unchanged. Null clears the reference
                // instead of throwing.
                Parent = ElrivioSession.GetObjectByKey<OrganizationUnit>(value.Value, false) ?? throw new InvalidOperationException($"The record of type 'OrganizationUnit' with the key '{value}' was not found!");
            }
        }

        public OrganizationUnitTreeReference(Session session) : base(session) { }
        /// <summary>
        /// Each lifecycle override only calls its base member, so behavior is exactly that of
        /// ElrivioBaseObject.
        /// </summary>
        protected override void AfterConstructionInternal() { base.AfterConstructionInternal(); }
        protected override void OnLoading() { base.OnLoading(); }
        protected override void OnLoaded() { base.OnLoaded(); }
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) { base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue); }
        protected override void OnSavingInternal() { base.OnSavingInternal(); }
        protected override void OnSavedInternal() { base.OnSavedInternal(); }
        protected override void OnDeletingInternal() { base.OnDeletingInternal(); }
        protected override void OnDeletedInternal() { base.OnDeletedInternal(); }

        /// <inheritdoc/>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property) { base.InitializePersistentPropertyCalculations(property); }

        /// <inheritdoc/>
        protected override void CheckModel() { base.CheckModel(); }

        /// <summary>
        /// The "as" cast means an IHierarchySupported that is not an OrganizationUnit sets the end
        /// to null rather than failing.
        /// </summary>
        IHierarchySupported ITreeReference.Child { get { return Child; } set { Child = value as OrganizationUnit; } }
        IHierarchySupported ITreeReference.Parent { get { return Parent; } set { Parent = value as OrganizationUnit; } }

        /// <summary>
        /// Registriert die Entität "OrganizationUnitTreeReference" im Datenmodell
        /// </summary>
        public static new void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Own table, no deferred deletion and no optimistic locking repeat the class
            // attributes. The fixed GUID gives the entity type a stable TypeId.
            var entityBuilder = modelBuilder.Entity<OrganizationUnitTreeReference>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(false)
                .OptimisticLocking(false)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(Guid.Parse("000394e4-0826-4680-a024-07229f9aa44e"));
            // Factory the model uses to create instances bound to the given session.
            entityBuilder.Constructor(x => new OrganizationUnitTreeReference(x.Session));
            // The key is persistent but excluded from auditing and notifications, unlike both
            // references.
            entityBuilder.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);
            // Registered as ReferenceToParent under the same association name as the Child
            // attribute, so this record sits on the reference side of both links.
            entityBuilder.Property<OrganizationUnit>(ChildPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Association("Child-AllParentReferences", AssociationType.ReferenceToParent)
                .Getter(x => x.Child)
                .Setter((obj, value) => obj.Child = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            entityBuilder.Property<OrganizationUnit>(ParentPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Association("Parent-AllChildReferences", AssociationType.ReferenceToParent)
                .Getter(x => x.Parent)
                .Setter((obj, value) => obj.Parent = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }
    }
}
