/*
 * Registers the node's entity mapping with the model builder. Entity-wide settings come first: a
 * table per subclass, deferred deletion, optimistic locking, auditing, notifications, the
 * info-extender owner flag and a constant type id. Each property follows, with its member kind,
 * getter and setter, size, cloning and audit and notification flags. These settings repeat what
 * the attributes in the partial class declare. The partial declaration also adds the root-object,
 * date, auditing, owner and Guid interfaces.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData.Json;
using VELTETOR.BOMES.Persistent.FactoryData.Scripting;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using System;
using System.ComponentModel;

namespace VELTETOR.BOMES.Persistent
{
    public abstract partial class ProcessingNode : IInt32RootObject, IDateInsertUpdate, IAuditingSupported, IObjectLastUpdateAuthor, INotificationSupported, IObjectOwnerAndLastAuthor, IGuidIdentifiedEditableObject, IIdOriginalSupported
    {
        #region Static methods
        /// <summary>
        /// Registers the same mapping that the attributes on the properties declare; the two must
        /// be kept in step. Each subclass gets its own table, and this base entity is abstract.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entity = modelBuilder.Entity<ProcessingNode>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .IsInfoExtenderOwner(true)
                .TypeId(new Guid("d35c7204-d700-4d98-a328-a069ab070aaf"));
            // The class itself is abstract, so only subclasses are instantiated; each one maps to
            // its own table.
            entity.IsAbstract(true);

            // Code is not cloned. CustomizeAfterCloning copies it only for template-to-instance
            // cloning.
            entity.Property<string>(CodePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Code)
                .Setter((obj, value) => obj.Code = value)
                .Size(CodePropertySize)
                .NonCloneable()
                .IsAuditable(true)
                .IsNotifiable(true);

            // Read-only here. DateInsert and DateUpdate are written only through their fields in
            // OnSavingInternal.
            entity.Property<DateTime>(nameof(DateInsert))
                .MemberType(ElrivioMemberType.ReadOnlyPersistent)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable()
                .IsAuditable(false)
                .IsNotifiable(false);

            // Registered like DateInsert, without a setter. Neither stamp is audited or notified.
            entity.Property<DateTime>(nameof(DateUpdate))
                .MemberType(ElrivioMemberType.ReadOnlyPersistent)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable()
                .IsAuditable(false)
                .IsNotifiable(false);

            // Unlike Code, Description has no NonCloneable, so a copy keeps it. It is both audited
            // and notified.
            entity.Property<string>(DescriptionPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Description)
                .Setter((obj, value) => obj.Description = value)
                .Size(DescriptionPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Audited but not notified. Not cloned, matching the unique index on Guid and
            // GCRecord.
            entity.Property<Guid>(nameof(Guid))
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .NonCloneable()
                .IsAuditable(true)
                .IsNotifiable(false);

            // Id is the primary key.
            entity.Property<int>(nameof(Id))
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // Size comes from NamePropertySize, as in the property's attribute. It is audited but
            // not notified.
            entity.Property<string>(nameof(IdOriginal))
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .Size(NamePropertySize)
                .NonCloneable()
                .IsAuditable(true)
                .IsNotifiable(false);

            // Cloned, audited and notified.
            entity.Property<string>(NamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Neither audited nor notified, although OnSavingInternal writes it on every save.
            entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable()
                .IsAuditable(false)
                .IsNotifiable(false);

            // The owner fields are set only at construction and are neither cloned, audited nor
            // notified.
            entity.Property<int?>(nameof(ObjectOwnerId))
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable()
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<string>(ObjectOwnerNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable()
                .IsAuditable(false)
                .IsNotifiable(false);

            // Aggregated, so the input flows belong to this node.
            entity.Property<XPCollection<ProcessingFlowInput>>(nameof(InputFlows))
                .Association("InputFlows-InputToNode", AssociationType.OneToMany)
                .Aggregated(true)
                .Getter(x => x.InputFlows);

            // Many nodes per board. OnChangedCore forbids moving a node to another board.
            entity.Property<BaseMonitoringBoard>(MonitoringBoardPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Association("ProcessingNodes-MonitoringBoard", AssociationType.ManyToOne)
                .Getter(x => x.MonitoringBoard)
                .Setter((obj, value) => obj.MonitoringBoard = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Logs and events are not aggregated.
            entity.Property<XPCollection<MonitoringLog>>(nameof(MonitoringLogs))
                .Association("MonitoringLogs-ProcessingNode", AssociationType.OneToMany)
                .Getter(x => x.MonitoringLogs);

            // Aggregated, like InputFlows, so deleting the node takes its output flows with it.
            entity.Property<XPCollection<ProcessingFlowOutput>>(nameof(OutputFlows))
                .Association("OutputFlows-OutputFromNode", AssociationType.OneToMany)
                .Aggregated(true)
                .Getter(x => x.OutputFlows);

            // Not aggregated; events stay when the node is deleted.
            entity.Property<XPCollection<ProcessingNodeEvent>>(nameof(ProcessingNodeEvents))
                .Association("ProcessingNodeEvents-ProcessingNode", AssociationType.OneToMany)
                .Getter(x => x.ProcessingNodeEvents);

            // One-to-one with ProcessingNodeInfo. ExplicitLoading(1) loads the info together with
            // the node.
            entity.Property<ProcessingNodeInfo>(ProcessingNodeInfoPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Association("ProcessingNode-ProcessingNodeInfo", AssociationType.OneToOne)
                .Getter(x => x.ProcessingNodeInfo)
                .Setter((obj, value) => obj.ProcessingNodeInfo = value)
                .IsInfoExtender(true)
                .IsAuditable(false)
                .IsNotifiable(true)
                .ExplicitLoading(1);

            // Audited and notified. It has no size or clone restriction, so a copy keeps the type.
            entity.Property<ProcessingNodeType>(nameof(ProcessingNodeType))
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ProcessingNodeType)
                .Setter((obj, value) => obj.ProcessingNodeType = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Many-to-one, like MonitoringBoard, and both audited and notified. OnChangedCore uses
            // changes to it to request board versioning.
            entity.Property<Resource>(ResourcePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Association("ProcessingNodes-Resource", AssociationType.ManyToOne)
                .Getter(x => x.Resource)
                .Setter((obj, value) => obj.Resource = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }
        #endregion
    }
}
