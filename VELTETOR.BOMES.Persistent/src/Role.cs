/*
 * Declares the stored role type, a sealed subclass of PermissionPolicyRole kept in its own table
 * with deferred deletion, and registers it with the model builder. Every lifecycle override only
 * calls its base method, so creation, loading, saving and deletion of a Role behave exactly as in
 * PermissionPolicyRole. RegisterEntity links the entity to its parent registration and supplies a
 * delegate that builds a Role from the builder's session.
 */
using System;

using VELTETOR.Utils;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Enterprise.BusinessModelling.Attributes;


namespace VELTETOR.BOMES.Persistent 
{ 
	// You have to specify MapInheritanceAttribute for non abstract partner types
	[DevExpress.ExpressApp.Model.ModelDefault("IsVisibleInDashboards", "True")]
    [MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable)]
	[DevExpress.Xpo.DeferredDeletion(true)]
    public sealed class Role : PermissionPolicyRole 
    { 


	#region ctor and event handling (TEMPLATE SECTION)
    /// <summary>
    /// RegisterEntity's constructor delegate creates roles through this constructor, passing the
    /// session the builder supplies.
    /// </summary>
    public Role(DevExpress.Xpo.Session session) :
        base(session)
    {
    }

    /// <summary>
    /// Unlike ResourceModel, no identity or owner fields are filled here, so a new role gets only
    /// what the base class sets.
    /// </summary>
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

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, String propertyName, Object oldValue, Object newValue) 
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        
    }
				
    /// <summary>
    /// No timestamps or author name are stamped here; the base class save logic is all that runs.
    /// </summary>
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
	#endregion
		/// <summary>
		/// Registers the role with PermissionPolicyRole as its parent. OwnTable must match the
		/// MapInheritance attribute on the class, and the TypeId must stay stable once data exists.
		/// </summary>
		public static void RegisterEntity(ModelBuilder modelBuilder)
		{
			// The parent is the builder's entry for PermissionPolicyRole, so Role is registered as
			// its subtype, with the same locking, audit and notification flags as ResourceModel.
			modelBuilder.Entity<Role>()
					.Parent(modelBuilder.Entity<PermissionPolicyRole>())
					.MapInheritance(MapInheritanceType.OwnTable)
					.DeferredDeletion(true)
					.OptimisticLocking(true)
					.IsAuditable(true)
					.IsNotifiable(true)
					.TypeId(new Guid("aee344fd-32cc-4c2f-bebd-d4c54b84ac45"))
					.Constructor(x => { return new Role(x.Session); });
		}
	}
}
