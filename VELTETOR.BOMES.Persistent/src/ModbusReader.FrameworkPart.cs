/*
 * Registers ModbusReader with the model builder as a child entity of ExecutableNode, stored in its
 * parent's table, with deferred deletion, optimistic locking, auditing and notification, and binds
 * each persisted property to its getter and setter. Most lifecycle overrides only call their base.
 * The change hook is the one that adds behaviour: after base processing, a change to any of the
 * five Modbus addressing or device properties registers the object for monitoring-board versioning
 * through FactoryDataExtension.
 */
namespace VELTETOR.BOMES.Persistent;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.BOMES.Persistent;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.BusinessModelling;

public sealed partial class ModbusReader
{
    #region Framework part

    /// <summary>
    /// The builder's constructor delegate creates instances through this overload, passing along
    /// the owning Session.
    /// </summary>
    public ModbusReader(Session session)
        : base(session)
    { }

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

        // Runs after the base handler, so base change processing has finished before the
        // versioning check looks at the object.
        OnChangedCore(memberInfo, propertyName, oldValue, newValue);
    }

    private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        // Only these five members, which together decide what is read and from which device,
        // trigger versioning; edits to any other property skip it. Example: changing StartAddress
        // from 10 to 20, or pointing the reader at another ModbusDevice, triggers the
        // registration.
        if (propertyName is nameof(StartAddress) or nameof(UnitIdentifier)
            or nameof(ModbusDataType) or nameof(ModbusIOType) or nameof(ModbusDevice))
        {
            FactoryDataExtension.TryRegisterMonitoringBoardVersioning(this);
        }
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
        var entityBuilder = modelBuilder.Entity<ModbusReader>();
        // The parent-table mapping stores the reader's columns in the ExecutableNode table,
        // matching the MapInheritance attribute on the class; the Guid literal is the fixed type
        // identifier handed to the builder.
        entityBuilder.Parent(modelBuilder.Entity<ExecutableNode>())
            .MapInheritance(DevExpress.Xpo.MapInheritanceType.ParentTable)
			.DeferredDeletion(true)
			.OptimisticLocking(true)
			.IsAuditable(true)
            .IsNotifiable(true)
			.TypeId(new Guid("1e2e25c0-32a2-41ea-bf4e-4983be45929c"));

        // Constructor
        entityBuilder.Constructor(x => new ModbusReader(x.Session));


		
		

		
		
		#region StartAddress
		
		// Property names come from the constants declared with the fields, so registration and
		// SetPropertyValue use the same strings.
		entityBuilder.Property<int>(StartAddressPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.StartAddress)
            .Setter((obj, value) => obj.StartAddress = value)
            .IsAuditable(true)
            .IsNotifiable(true);
		
		#endregion
		
		#region UnitIdentifier
		
		entityBuilder.Property<int>(UnitIdentifierPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.UnitIdentifier)
            .Setter((obj, value) => obj.UnitIdentifier = value)
            .IsAuditable(true)
            .IsNotifiable(true);
		
		#endregion
		
		#region ModbusDataType
		
		entityBuilder.Property<ModbusDataType>(ModbusDataTypePropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.ModbusDataType)
            .Setter((obj, value) => obj.ModbusDataType = value)
            .IsAuditable(true)
            .IsNotifiable(true);
		
		#endregion
		
		#region ModbusDevice
		
		// The association name matches the Association attribute on the ModbusDevice property and
		// is registered here as one-to-many.
		entityBuilder.Property<ModbusDevice>(ModbusDevicePropertyName)
            .MemberType(ElrivioMemberType.Regular)
			.Association("ModbusReaders-ModbusDevice", AssociationType.OneToMany)
            .Getter(x => x.ModbusDevice)
            .Setter((obj, value) => obj.ModbusDevice = value)
            .IsAuditable(true)
            .IsNotifiable(true);
		
		#endregion
		
		#region ModbusIOType
		
		// Like the other properties, the I/O type is registered as a regular member that is
		// auditable and notifiable, as the entity itself is.
		entityBuilder.Property<ModbusIOType>(ModbusIOTypePropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.ModbusIOType)
            .Setter((obj, value) => obj.ModbusIOType = value)
            .IsAuditable(true)
            .IsNotifiable(true);
		
		#endregion
		
        
    }

    #endregion
}
