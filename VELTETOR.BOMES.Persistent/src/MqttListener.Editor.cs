/*
 * Wires MqttListener into the persistence lifecycle and registers its metadata with the ELRIVIO
 * model builder. Construction sets the initial mode. Changes to properties that affect how
 * messages are received or parsed request board versioning. The remaining lifecycle overrides only
 * forward to the base class. RegisterEntity describes storage, inheritance, deletion, locking and
 * audit settings and exposes each persistent property through getter and setter lambdas, so its
 * names, sizes and association must stay in step with the declarations and constants in the other
 * part of the class.
 */
using System;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;


namespace VELTETOR.BOMES.Persistent;

public sealed partial class MqttListener
{
    public MqttListener(Session session)
        : base(session)
    {
    }

    protected override void AfterConstructionInternal() {
        base.AfterConstructionInternal();
        this.AfterConstructionCore();
    }

    /// <summary>
    /// Sets JSON as the initial Mode; it runs after the base construction logic, so a base default
    /// cannot replace it.
    /// </summary>
    private void AfterConstructionCore() {
        Mode = MqttListenerMode.JSON;
    }

    protected override void OnLoading() {
        base.OnLoading();
    }

    protected override void OnLoaded() {
        base.OnLoaded();
    }

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue) {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        this.OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    /// <summary>
    /// Only changes to the broker, topic, filter, timestamp path, value path and mode request
    /// monitoring board versioning; edits to SleepDuration or OutputCompletionMode do not. A new
    /// property that changes how messages are received or parsed needs to be added to this check.
    /// </summary>
    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue) {
        if (propertyName == MqttBrokerPropertyName
            || propertyName == TopicPropertyName
            || propertyName == FilterPropertyName
            || propertyName == TimestampPathPropertyName
            || propertyName == ValuePathPropertyName
            || propertyName == ModePropertyName)
            this.TryRegisterMonitoringBoardVersioning();
    }

    protected override void OnSavingInternal() {
        base.OnSavingInternal();
    }

    protected override void OnSavedInternal() {
        base.OnSavedInternal();
    }

    protected override void OnDeletingInternal() {
        base.OnDeletingInternal();
    }

    protected override void OnDeletedInternal() {
        base.OnDeletedInternal();
    }

    public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
        base.InitializePersistentPropertyCalculations(property);
    }

    protected override void CheckModel() {
        base.CheckModel();
    }

    /// <summary>
    /// Registers runtime metadata that mirrors the attributes on the class: ProcessingNode as
    /// parent, an own table, deferred deletion, optimistic locking, auditing and notifications,
    /// plus a fixed type Guid.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder) {
        var entity = modelBuilder.Entity<MqttListener>()
            .Parent(modelBuilder.Entity<ProcessingNode>())
            .MapInheritance(MapInheritanceType.OwnTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("a2e44e5f-d2dd-40dc-9171-de9d86b732ac"));

        // The constructor uses the underlying XPO session from the ELRIVIO session wrapper.
        entity.Constructor(elrivioSession => new MqttListener(elrivioSession.Session));

        // Each registration pairs a property-name constant with lambdas over the public property,
        // so values pass through the same setters (trimming, SetPropertyValue) as editor input;
        // string sizes reuse the constants behind the [Size] attributes.
        entity.Property<string>(FilterPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(listener => listener.Filter)
            .Setter((listener, value) => listener.Filter = value)
            .Size(FilterPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        // Stored as a nullable number of hours; SleepDurationAsTimeSpan converts it.
        entity.Property<double?>(SleepDurationPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(listener => listener.SleepDuration)
            .Setter((listener, value) => listener.SleepDuration = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity.Property<string>(TimestampPathPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(listener => listener.TimestampPath)
            .Setter((listener, value) => listener.TimestampPath = value)
            .Size(TimestampPathPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity.Property<string>(TopicPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(listener => listener.Topic)
            .Setter((listener, value) => listener.Topic = value)
            .Size(TopicPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity.Property<string>(ValuePathPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(listener => listener.ValuePath)
            .Setter((listener, value) => listener.ValuePath = value)
            .Size(ValuePathPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity.Property<MqttListenerMode>(ModePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(listener => listener.Mode)
            .Setter((listener, value) => listener.Mode = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // The association name must match the [Association] attribute on the MqttBroker property;
        // it is many-to-one from listener to broker.
        entity.Property<MqttBroker>(MqttBrokerPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Association("MqttListeners-MqttBroker", AssociationType.ManyToOne)
            .Getter(listener => listener.MqttBroker)
            .Setter((listener, value) => listener.MqttBroker = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        entity.Property<OutputCompletionMode>(OutputCompletionModePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(listener => listener.OutputCompletionMode)
            .Setter((listener, value) => listener.OutputCompletionMode = value)
            .IsAuditable(true)
            .IsNotifiable(true);
    }
}
