/*
 * Registers MonitoringBoardInstance with the model builder as a subtype of BaseMonitoringBoard,
 * with its rows stored in the parent's table, and gives it a fixed type id and entity-wide flags
 * for deferred deletion, optimistic locking, auditing, notification and info-extender ownership.
 * It then registers a session-based constructor and the calculated Name along with three
 * associations, each read and written through the class's own properties.
 */
using System;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;

namespace VELTETOR.BOMES.Persistent;

public sealed partial class MonitoringBoardInstance
{
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        EntityBuilder<MonitoringBoardInstance> entityBuilder = modelBuilder
            .Entity<MonitoringBoardInstance>()
            .Parent(modelBuilder.Entity<BaseMonitoringBoard>())
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .IsInfoExtenderOwner(true)
            .TypeId(new Guid("64b8c0dd-2a77-40bf-97c4-5703ec3b92a4"));

        // The builder creates instances through the public Session constructor, so each new object
        // is bound to the session that asks for it.
        entityBuilder
            .Constructor((x) => new MonitoringBoardInstance(x.Session));

        // Name is computed, not stored: with board "Pump" and Version 3 both expressions yield
        // "Pump-v3", and with no board "?-v3". Because it is derived, it is neither audited nor
        // notified.
        entityBuilder
            .Property<string>(NamePropertyName)
            .MemberType(ElrivioMemberType.CalculatedProperty)
            .Getter(x => x.Name)
            .Size(NamePropertySize)
            .PersistentAlias(NameAliasExpression, NameAliasExpressionInMemory)
            .IsAuditable(false)
            .IsNotifiable(false);

        entityBuilder
            .Property<MonitoringBoard>(MonitoringBoardPropertyName)
            .MemberType(ElrivioMemberType.Association)
            .Association("MonitoringBoardInstances-MonitoringBoard", AssociationType.ManyToOne)
            .Getter(x => x.MonitoringBoard)
            .Setter((obj, value) => obj.MonitoringBoard = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        
        // The setter delegate goes through the property setter, which keeps the info's
        // back-reference in step. ExplicitLoading(1) matches the attribute on the property.
        entityBuilder
            .Property<MonitoringBoardInstanceInfo>(MonitoringBoardInstanceInfoPropertyName)
            .MemberType(ElrivioMemberType.Association)
            .Association("MonitoringBoardInstance-MonitoringBoardInstanceInfo", AssociationType.OneToOne)
            .Getter(x => x.MonitoringBoardInstanceInfo)
            .Setter((obj, value) => obj.MonitoringBoardInstanceInfo = value)
            .IsInfoExtender(true)
            .IsAuditable(false)
            .IsNotifiable(true)
            .ExplicitLoading(1);

        // Many boards can point at one service. The board, service and version combination must be
        // unique on save.
        entityBuilder
            .Property<MonitoringService>(MonitoringServicePropertyName)
            .MemberType(ElrivioMemberType.Association)
            .Association("MonitoringBoardInstances-MonitoringService", AssociationType.ManyToOne)
            .Getter(x => x.MonitoringService)
            .Setter((obj, value) => obj.MonitoringService = value)
            .IsAuditable(true)
            .IsNotifiable(true);
    }
}
