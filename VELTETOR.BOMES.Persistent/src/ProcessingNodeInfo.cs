/*
 * Defines the persisted companion record that holds layout coordinates (PositionX, PositionY) and
 * audit metadata for one ProcessingNode, linked one-to-one through the ProcessingNode reference.
 * The attributes on each member and the fluent RegisterEntity method describe the same persistence
 * and UI settings in two forms. AfterConstructionInternal seeds identity and owner fields when a
 * new instance is created, and OnSavingInternal backfills IdOriginal and stamps the author and
 * timestamps on every save. The ProcessingNode setter keeps both ends of the one-to-one link
 * pointing at each other. ProcessingNodeRefId lets callers set that link by the node's integer key
 * instead of by object.
 */
using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using Microsoft.Extensions.Logging;
using XExt = VELTETOR.Enterprise.ICurrentUserProviderExtension;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// Turns off optimistic locking and turns on deferred deletion, so a deleted row is marked
    /// through GCRecord instead of being removed at once; the model defaults keep users from
    /// creating or editing records directly in views.
    /// </summary>
    [OptimisticLocking(false)]
    [DeferredDeletion(true)]
    [ModelDefault("AllowNew", "False")]
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("IsVisibleInDashboards", "True")]
    public sealed class ProcessingNodeInfo
        : ElrivioBaseObject, IInt32RootObject
    {
        public const string DateInsertPropertyName = "DateInsert";
        /// <summary>
        /// Read-only alias over dateInsert; the value is written only in OnSavingInternal, and only
        /// while the object is new, so it keeps the first save time.
        /// </summary>
        [PersistentAlias("dateInsert")]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ReadOnlyPersistentProperty]
        [NonCloneable]
        public DateTime DateInsert
        {
            get { return dateInsert; }
        }
        /// <summary>
        /// Names the stored column after the public property, so the alias and the field refer to
        /// the same stored value, converted through GeneralDateTimeConverter.
        /// </summary>
        [DevExpress.Xpo.Persistent(DateInsertPropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        public const string DateUpdatePropertyName = "DateUpdate";
        /// <summary>
        /// Rewritten on every save; locking and system-object validation skip this member, so the
        /// automatic stamp is not treated as a user edit.
        /// </summary>
        [PersistentAlias("dateUpdate")]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ReadOnlyPersistentProperty]
        [NonCloneable]
        [LockingDisabled]
        [IgnoreSystemObjectValidation]
        public DateTime DateUpdate
        {
            get { return dateUpdate; }
        }
        [DevExpress.Xpo.Persistent(DateUpdatePropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        public const string GuidPropertyName = "Guid";
        /// <summary>
        /// Global unique identifier (directly used in GUID data type on database side)
        /// </summary>
        [Indexed(nameof(GCRecord), Unique = true)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [NonCloneable]
        public Guid Guid
        {
            get { return guid; }
            set { SetPropertyValue(GuidPropertyName, ref guid, value); }
        }
        private Guid guid;

        /// <summary>
        /// Key(true) lets the data layer generate the value; the setter writes the field directly,
        /// so no change notification is raised.
        /// </summary>
        public const string IdPropertyName = "Id";
        /// <summary>
        /// Identifier (directly used in int32 data type on database side)
        /// </summary>
        [Key(true)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        private int id;

        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;
        /// <summary>
        /// Secondary string identifier field (directly used on database side, in string actions)
        /// </summary>
        [LocalizableData(false)]
        [Size(IdOriginalPropertySize)]
        [Indexed(nameof(GCRecord), Unique = true)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [NonCloneable]
        [ModelDefault("AllowEdit", "False")]
        public string IdOriginal
        {
            get { return idOriginal; }
            set { SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value)); }
        }
        private string idOriginal = string.Empty;

        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        /// <summary>
        /// Overwritten in OnSavingInternal with the current auditable user's name on every save.
        /// </summary>
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [NonCloneable]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [ModelDefault("AllowEdit", "False")]
        public string ObjectLastUpdateAuthorName
        {
            get { return objectLastUpdateAuthorName; }
            set { SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value)); }
        }
        private string objectLastUpdateAuthorName = string.Empty;

        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        /// <summary>
        /// Filled only in AfterConstructionInternal, from the current auditable user, and set to
        /// null when there is none.
        /// </summary>
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [NonCloneable]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ModelDefault("AllowEdit", "False")]
        public int? ObjectOwnerId
        {
            get { return objectOwnerId; }
            set { SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value); }
        }
        private int? objectOwnerId;

        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;
        [Size(ObjectOwnerNamePropertySize)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [NonCloneable]
        [ModelDefault("AllowEdit", "False")]
        public string ObjectOwnerName
        {
            get { return objectOwnerName; }
            set { SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value)); }
        }
        private string objectOwnerName = string.Empty;

        public const string PositionXPropertyName = "PositionX";
        /// <summary>
        /// Plain stored coordinate with no checks on its range; RegisterEntity marks it and
        /// PositionY as notifiable.
        /// </summary>
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public float PositionX
        {
            get { return positionX; }
            set { SetPropertyValue(PositionXPropertyName, ref positionX, value); }
        }
        private float positionX;

        public const string PositionYPropertyName = "PositionY";
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public float PositionY
        {
            get { return positionY; }
            set { SetPropertyValue(PositionYPropertyName, ref positionY, value); }
        }
        private float positionY;

        public const string ProcessingNodePropertyName = "ProcessingNode";
        /// <summary>
        /// 1:1 Show in lookup and detail view. Compare with Info extender owner <see cref="IInfoExtender"/>
        /// </summary>
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        [ImmediatePostData]
        [EditorAlias(EditorAliases.ObjectProperty)]
        [NonCloneable]
        [ExplicitLoading(-1)]
        [OneToOneAssociation("ProcessingNode-ProcessingNodeInfo")]
        public ProcessingNode ProcessingNode
        {
            get { return processingNode; }
            set
            {
                // While the object is loading from storage, only the field is set: the link is not
                // mirrored and no change is raised, so loading does not mark either object as
                // modified.
                if (IsLoading)
                {
                    processingNode = value;
                    return;
                }
                if (processingNode != value)
                {
                    // The field is assigned before the other side is touched, so if the node's
                    // setter writes this same value back, the inequality check above ends the
                    // exchange.
                    var oldValue = processingNode;
                    processingNode = value;
                    // The old node is cleared only if it still points at this info, so a node that
                    // has already moved to another info keeps its new link.
                    if (oldValue?.ProcessingNodeInfo == this)
                    {
                        oldValue.ProcessingNodeInfo = null;
                    }
                    if (processingNode != null)
                    {
                        // Example: info A is linked to node N1 and is set to N2; N1's link is
                        // cleared if it was A, N2.ProcessingNodeInfo becomes A, and OnChanged
                        // reports N1 as old and N2 as new.
                        processingNode.ProcessingNodeInfo = this;
                    }
                    OnChanged(nameof(ProcessingNode), oldValue, processingNode);
                }
            }
        }
        private ProcessingNode processingNode;

        /// <summary>
        /// Persistent alias to ProcessingNode.Id; it is hidden from the UI and gives callers
        /// key-based access to the link.
        /// </summary>
        [NonCloneable]
        [Browsable(false)]
        [PersistentAlias("ProcessingNode.Id")]
        [RefId]
        public int? ProcessingNodeRefId
        {
            get
            {
                return ProcessingNode?.Id;
            }
            set
            {
                // Writes during loading are ignored, because the link is taken from the
                // ProcessingNode field.
                if (IsLoading)
                {
                    return;
                }
                else if (value == null)
                {
                    // A null key clears the link through the ProcessingNode setter, which also
                    // clears the node's back-reference.
                    ProcessingNode = null;
                    return;
                }
                // A key that matches no record throws; for example, the value 42 produces "The
                // record of type 'ProcessingNode' with the key '42' was not found!".
                ProcessingNode = ElrivioSession.GetObjectByKey<ProcessingNode>(value.Value, false) ?? 
                    throw new InvalidOperationException($"The record of type 'ProcessingNode' with the key '{value}' was not found!");
            }
        }

        public ProcessingNodeInfo(Session session) : base(session)
        {
        }

        protected override void AfterConstructionInternal()
        {
            // Runs for newly created instances: the base runs first, then Guid comes from the
            // object's session identifier and IdOriginal is set to its text.
            base.AfterConstructionInternal();

            Guid = this.ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            // Without a current auditable user, the owner fields are set explicitly to null and
            // empty.
            var currentUser = XExt.GetAuditableCurrentUserFromSecurity(ElrivioSession);
            if (currentUser != null)
            {
                ObjectOwnerId = currentUser.Id;
                ObjectOwnerName = currentUser.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }
        }

        /// <summary>
        /// The loading, loaded and change hooks below only call the base class and add nothing of
        /// their own.
        /// </summary>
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
            // After the base logic, a blank IdOriginal is backfilled from Guid, so the unique
            // string key is never saved as whitespace.
            base.OnSavingInternal();

            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // The name passes through the property setter, which applies
            // StringUtils.TrimToEmptyString to the result of the null-conditional lookup.
            ObjectLastUpdateAuthorName = XExt.GetAuditableCurrentUserFromSecurity(ElrivioSession)?.Name;

            // The time is read once, so on the first save DateInsert and DateUpdate hold the same
            // value.
            DateTime now = DateTimeProvider.Now;
            if (IsNewObject)
            {
                // The fields are written through SetPropertyValue because the public properties
                // have no setters; IsNewObject limits DateInsert to the first save.
                SetPropertyValue(nameof(DateInsert), ref dateInsert, now);
            }
            SetPropertyValue(nameof(DateUpdate), ref dateUpdate, now);
        }

        /// <summary>
        /// The saved, deleting, calculation and model-check overrides only delegate to the base
        /// class.
        /// </summary>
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

            // Clearing the reference after deletion goes through the setter, which releases the
            // node's back-reference if it still points here.
            ProcessingNode = null;
        }

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        public override string ToString()
        {
            // Falls back to the base text when there is no node, or when the node's session is
            // still open and the node is marked deleted; IsDeleted is read only while the session
            // is not disposed.
            if (ProcessingNode == null || (!ProcessingNode.IsSessionDisposed() && ProcessingNode.IsDeleted))
                return base.ToString();

            IAuditingSupported auditable = ProcessingNode;
            // A node whose auditable name is "Mixer 1" gives "Mixer 1 (INFO)".
            if (auditable != null)
                return auditable.GetAuditableName() + " (INFO)";
            else
                return $"{ProcessingNode} (INFO)";
        }

        /// <summary>
        /// Fluent registration that matches the attributes above: parent-table inheritance,
        /// deferred deletion, no optimistic locking, not auditable, notifiable, and marked as an
        /// info extender with a fixed type identifier.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entityBuilder = modelBuilder.Entity<ProcessingNodeInfo>()
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(false)
                .IsAuditable(false)
                .IsNotifiable(true)
                .IsInfoExtender(true)
                .TypeId(new Guid("8891b4c0-cf1e-46a1-9e0d-7c55271a9fb7"))
                ;

            // Gives the model builder a factory that creates instances bound to the supplied
            // session.
            entityBuilder.Constructor(x => new ProcessingNodeInfo(x.Session));

            // The two timestamps are registered with getters only, matching their read-only
            // aliases; their values change only in OnSavingInternal.
            entityBuilder.Property<DateTime>(nameof(DateInsert))
                .MemberType(ElrivioMemberType.PersistentAlias)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
            entityBuilder.Property<DateTime>(nameof(DateUpdate))
                .MemberType(ElrivioMemberType.PersistentAlias)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
            // The system fields from here to ObjectOwnerName each get a getter and setter that go
            // through the public properties, so IdOriginal and the name fields are still trimmed
            // when set through the model; they are non-notifiable.
            entityBuilder.Property<Guid>(nameof(Guid))
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
            entityBuilder.Property<int>(nameof(Id))
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
            entityBuilder.Property<string>(nameof(IdOriginal))
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
            entityBuilder.Property<string>(nameof(ObjectLastUpdateAuthorName))
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
            entityBuilder.Property<int?>(nameof(ObjectOwnerId))
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
            entityBuilder.Property<string>(nameof(ObjectOwnerName))
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                ;
            // Unlike the system fields, both coordinates are notifiable, so moving a node's layout
            // position raises notifications.
            entityBuilder.Property<float>(nameof(PositionX))
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.PositionX)
                .Setter((obj, value) => obj.PositionX = value)
                .IsAuditable(false)
                .IsNotifiable(true)
                ;
            entityBuilder.Property<float>(nameof(PositionY))
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.PositionY)
                .Setter((obj, value) => obj.PositionY = value)
                .IsAuditable(false)
                .IsNotifiable(true)
                ;
            // Registers the link as an Information association that uses the same association name
            // as the OneToOneAssociation attribute; IsInfoExtenderOwner marks this end as the
            // owner, and the setter lambda goes through the property so the link stays mirrored on
            // both sides.
            entityBuilder.Property<ProcessingNode>(nameof(ProcessingNode))
                .MemberType(ElrivioMemberType.Persistent)
                .Association("ProcessingNode-ProcessingNodeInfo", AssociationType.Information)
                .Getter(x => x.ProcessingNode)
                .Setter((obj, value) => obj.ProcessingNode = value)
                .IsInfoExtenderOwner(true)
                .IsAuditable(false)
                .IsNotifiable(true)
                .ExplicitLoading(-1)
                ;
        }
    }
}
