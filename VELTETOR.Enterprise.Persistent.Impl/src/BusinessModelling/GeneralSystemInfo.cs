/*
 * Holds a system settings record that is identified by the fixed Identifier Guid and stored in the
 * BaseSystemInfo table. Get and Create pass that Guid to the base class helpers to fetch or create
 * the record, and GetIdentifier reports it to the base class. A new record gets a random
 * InstanceId during construction. IsStartupConfigurationExecuted is a stored flag kept alongside
 * it.
 */
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;

namespace VELTETOR.Enterprise.BusinessModelling;

[MapInheritance(MapInheritanceType.ParentTable)]
[DeferredDeletion(true)]
public sealed class GeneralSystemInfo : BaseSystemInfo
{
    /// <summary>
    /// The same value serves as the key for Get and Create, as the result of GetIdentifier and as
    /// the TypeId in RegisterEntity.
    /// </summary>
    public static readonly Guid Identifier = new Guid("00000000-0000-0001-0001-000000000000");

    private Guid instanceId;
    public const string InstanceIdPropertyName = nameof(InstanceId);
    /// <summary>
    /// This property is hidden from the model designer, and AfterConstructionCore sets it once for
    /// each newly constructed object.
    /// </summary>
    [MemberDesignTimeVisibility(false)]
    public Guid InstanceId
    {
        get { return instanceId; }
        set { SetPropertyValue(InstanceIdPropertyName, ref instanceId, value); }
    }

    private bool isStartupConfigurationExecuted;
    public const string IsStartupConfigurationExecutedPropertyName = nameof(IsStartupConfigurationExecuted);
    /// <summary>
    /// ImmediatePostData makes the UI post the flag to the object as soon as the editor changes,
    /// instead of waiting for commit.
    /// </summary>
    [ImmediatePostData]
    public bool IsStartupConfigurationExecuted
    {
        get { return isStartupConfigurationExecuted; }
        set { SetPropertyValue(IsStartupConfigurationExecutedPropertyName, ref isStartupConfigurationExecuted, value); }
    }

    public GeneralSystemInfo(Session session) : base(session) { }

    /// <summary>
    /// The base construction runs first, and then the class-specific initialisation in
    /// AfterConstructionCore.
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
        AfterConstructionCore();
    }

    /// <summary>
    /// Guid.NewGuid gives every newly constructed record its own random InstanceId.
    /// </summary>
    private void AfterConstructionCore()
    {
        InstanceId = Guid.NewGuid();
    }

    /// <summary>
    /// The hooks from here to CheckModel only call the base implementation.
    /// </summary>
    protected override void OnLoading()
    {
        base.OnLoading();
    }

    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue)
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
    /// Declared with new to hide the base class's static Get, so callers on this type get a typed
    /// result. The nullable return type allows for a missing record.
    /// </summary>
    public static new GeneralSystemInfo? Get(IElrivioSession session)
    {
        return GetSystemInfoInternal<GeneralSystemInfo>(session, Identifier);
    }

    /// <summary>
    /// The throw flag goes unchanged to CreateSystemInfoInternal together with Identifier.
    /// </summary>
    public static new GeneralSystemInfo Create(IElrivioSession session, bool throwExpcetionIfExists = true)
    {
        return CreateSystemInfoInternal<GeneralSystemInfo>(session, Identifier, throwExpcetionIfExists);
    }

    protected override Guid GetIdentifier()
    {
        return Identifier;
    }

    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        // Unlike the class attributes, registration also turns optimistic locking on. Neither the
        // type nor its two properties are audited or notified.
        var entity = modelBuilder.Entity<GeneralSystemInfo>()
            .Parent(modelBuilder.Entity<BaseSystemInfo>())
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(false)
            .IsNotifiable(false)
            .TypeId(Identifier);
        entity.Constructor(session => new GeneralSystemInfo(session.Session));
        entity.ModelSource(XpoModelSource.Generated);
        entity.Property<Guid>(InstanceIdPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.InstanceId)
            .Setter((obj, value) => obj.InstanceId = value)
            .IsAuditable(false)
            .IsNotifiable(false);
        entity.Property<bool>(IsStartupConfigurationExecutedPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.IsStartupConfigurationExecuted)
            .Setter((obj, value) => obj.IsStartupConfigurationExecuted = value)
            .IsAuditable(false)
            .IsNotifiable(false);
    }
}
