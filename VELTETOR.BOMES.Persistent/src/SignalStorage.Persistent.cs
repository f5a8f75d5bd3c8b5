/*
 * Keeps a signal storage node tied to one Metric record and persists that link together with an
 * owned collection of push requests. Assigning Metric raises a change notification that reaches
 * OnChangedCore, which copies the metric's Code, Name, Resource and Description onto the node.
 * MetricRefId exposes the same link as a nullable key and resolves keys back to Metric objects
 * through the session. Before each save, EnsureMetric finds or creates a Metric from the node's
 * Code and Resource. RegisterEntity declares the same mappings to the model builder as the
 * attributes on the properties.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using System;
using System.ComponentModel;

namespace VELTETOR.BOMES.Persistent;

public sealed partial class SignalStorage : FactoryData.IMetricsProvider
{
    #region Properties

    [ImmediatePostData()]
    [Association("SignalStorages-Metric")]
    public Metric Metric
    {
        get => this.metric;
        // SetPropertyValue sends the change through OnChangedInternal, so setting Metric also
        // overwrites Code, Name, Resource and Description.
        set => this.SetPropertyValue<Metric>(MetricPropertyName, ref this.metric, value);
    }

    [Browsable(false)]
    [NonCloneable()]
    [PersistentAlias("Metric.Id")]
    [RefId()]
    public int? MetricRefId
    {
        // The result is null when no metric is assigned.
        get => this.Metric?.Id;
        set
        {
            // This branch ignores values written while the object is loading, so loading never
            // looks up a metric or reassigns Metric, which would copy metric fields over the
            // loaded ones.
            if (this.IsLoading)
                return;

            if (value is null)
            {
                this.Metric = null;
            }
            else
            {
                // An unknown key throws and leaves Metric unchanged. For example, setting 42 when
                // no Metric 42 exists raises the exception.
                this.Metric = this.ElrivioSession.GetObjectByKey<Metric>(value.Value)
                    ?? throw new InvalidOperationException($"The record of type 'Metric' with the key '{value}' was not found!");
            }
        }
    }

    private Metric metric;

    [ModelDefault("AllowEdit", "False")]
    [Aggregated()]
    [Association("SignalStoragePushRequests-SignalStorage")]
    public XPCollection<SignalStoragePushRequest> SignalStoragePushRequests
    {
        // Push requests are aggregated, so they belong to this storage, and the model default
        // makes the list read-only in the UI.
        get => this.GetCollection<SignalStoragePushRequest>(SignalStoragePushRequestsPropertyName);
    }

    public const string SignalStoragePushRequestsPropertyName = nameof(SignalStorage.SignalStoragePushRequests);

    #endregion Properties

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SignalStorage"/> class.
    /// </summary>
    /// <param name="session">The <see cref="Session"/> object.</param>
    public SignalStorage(Session session)
        : base(session)
    { }

    #endregion Constructors

    #region XPO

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

        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        // change code and name to follow metric changes

        if (propertyName == SignalStorage.MetricPropertyName)
        {
            this.Code = this.Metric?.Code;
            this.Name = this.Metric?.Name;
            this.Resource = this.Metric?.Resource;
            this.Description = this.Metric?.Description;
        }
    }

    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();

        OnSavingCore();
    }

    private void OnSavingCore()
    {
        // This runs on every save and passes no measurement unit. If Metric is already set and not
        // deleted, nothing changes; otherwise a metric is looked up by Code or created.
        this.EnsureMetric(this.Code, this.Resource, null);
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

    #endregion XPO

    #region Persistent

    public static void RegisterEntity(Enterprise.Xpo.Model.Core.ModelBuilder modelBuilder)
    {
        // The entity is stored in the ProcessingNode table, with deferred deletion, optimistic
        // locking and a fixed type id.
        var b = modelBuilder.Entity<SignalStorage>()
            .Parent(modelBuilder.Entity<ProcessingNode>())
            .MapInheritance(DevExpress.Xpo.MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("dcf874c2-3e3d-41d9-b9c8-3806f628997b"));

        b.Constructor(x => new SignalStorage(x.Session));

        // The association name must match the one in the Metric property's attribute.
        b.Property<Metric>(MetricPropertyName)
            .MemberType(Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
            .Association("SignalStorages-Metric", Enterprise.Xpo.Model.Core.AssociationType.ManyToOne)
            .Getter(x => x.Metric)
            .Setter((obj, value) => obj.Metric = value)
            .IsAuditable(true)
            .IsNotifiable(true);

        // This is a getter-only, aggregated one-to-many link that matches the
        // SignalStoragePushRequests attributes.
        b.Property<XPCollection<SignalStoragePushRequest>>(SignalStoragePushRequestsPropertyName)
            .Association("SignalStoragePushRequests-SignalStorage", Enterprise.Xpo.Model.Core.AssociationType.OneToMany)
            .Aggregated(true)
            .Getter(x => x.SignalStoragePushRequests);
    }

    #endregion Persistent
}
