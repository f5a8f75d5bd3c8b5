/*
 * A persistent XPO object that links one NotificationRecipientEntity to one
 * NotificationRecipientGroup, each through a named association. Each reference has a nullable
 * RefId companion that reads the related object's Id and, when written, resolves that Id back to
 * an object through the session. RegisterEntity repeats the same key, associations and flags for
 * the ModelBuilder. The lifecycle overrides add nothing to the base behaviour.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Xml.Serialization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;

/// <summary>
/// Deferred deletion and optimistic locking are switched off both here and in RegisterEntity, so a
/// change to one place should be made in the other as well.
/// </summary>
[ModelDefault("IsVisibleInDashboards", "True")]
[OptimisticLocking(false)]
[DeferredDeletion(false)]
public sealed class NotificationRecipientToGroupLink : ElrivioBaseObject, IIntIdentifiedObject
{
    #region Fields

    private Int32 id;
    #endregion Fields

    #region Properties

    /// <summary>
    /// The id property name.
    /// </summary>
    public const String IdPropertyName = "Id";

    [Key(true)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    public Int32 Id
    {
        get
        {
            return this.id;
        }
        set
        {
            // The field is written directly rather than through SetPropertyValue, so assigning Id
            // raises no change notification.
            this.id = value;
        }
    }

    /// <summary>
    /// The NotificationRecipientEntity property name.
    /// </summary>
    public const String NotificationRecipientEntityPropertyName = "NotificationRecipientEntity";

    private NotificationRecipientEntity notificationRecipientEntity;
    [ImmediatePostData]
    [Association("NotificationRecipientToGroupLinks-NotificationRecipientEntity")]
    public NotificationRecipientEntity NotificationRecipientEntity
    {
        get
        {
            return this.notificationRecipientEntity;
        }
        set
        {
            // SetPropertyValue raises the change notification, and the Association lets XPO keep
            // the collection on the other side in step with this reference.
            base.SetPropertyValue(NotificationRecipientEntityPropertyName, ref this.notificationRecipientEntity, value);
        }
    }

    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias("NotificationRecipientEntity.Id")]
	[RefId]
	public Int32? NotificationRecipientEntityRefId
	{
        get
		{
			// Returns null when no entity is referenced.
			return this.NotificationRecipientEntity?.Id;
		}
		set
		{
			// While the object is loading, assigned values are ignored, so the loader fills the
			// reference and no key lookup runs mid-load.
			if (base.IsLoading)
			{
				return;
			}
			// Null clears the reference instead of looking up a key.
			if (value == null)
			{
				this.NotificationRecipientEntity = null;
				return;
			}
			// The Id is resolved to an object in the current session. For example, assigning 42
			// when no record has key 42 throws InvalidOperationException, and the current
			// reference stays as it was.
			this.NotificationRecipientEntity = ((IElrivioDataAccessor)base.ElrivioSession).GetObjectByKey<NotificationRecipientEntity>(value.Value, false) ?? throw new InvalidOperationException($"The record of type 'NotificationRecipientEntity' with the key '{value}' was not found!");
		}
	}
    /// <summary>
    /// The NotificationRecipientGroup property name.
    /// </summary>
    public const String NotificationRecipientGroupPropertyName = "NotificationRecipientGroup";

    private NotificationRecipientGroup notificationRecipientGroup;
    [ImmediatePostData]
    [Association("NotificationRecipientToGroupLinks-NotificationRecipientGroup")]
    public NotificationRecipientGroup NotificationRecipientGroup
    {
        get
        {
            return this.notificationRecipientGroup;
        }
        set
        {
            base.SetPropertyValue(NotificationRecipientGroupPropertyName, ref this.notificationRecipientGroup, value);
        }
    }

    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias("NotificationRecipientGroup.Id")]
	[RefId]
	public Int32? NotificationRecipientGroupRefId
	{
        get
		{
			return this.NotificationRecipientGroup?.Id;
		}
		set
		{
			if (base.IsLoading)
			{
				return;
			}
			if (value == null)
			{
				this.NotificationRecipientGroup = null;
				return;
			}
			// Works like the entity lookup above: an unknown key throws, and the group reference
			// is left unchanged.
			this.NotificationRecipientGroup = ((IElrivioDataAccessor)base.ElrivioSession).GetObjectByKey<NotificationRecipientGroup>(value.Value, false) ?? throw new InvalidOperationException($"The record of type 'NotificationRecipientGroup' with the key '{value}' was not found!");
		}
	}
    #endregion Properties

    /// <summary>
    /// XPO creates and loads instances through this session constructor.
    /// </summary>
    public NotificationRecipientToGroupLink(Session session)
        : base(session)
    {
    }

    /// <summary>
    /// This override and every lifecycle override below only call the base implementation, so all
    /// lifecycle behaviour is inherited.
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
    /// Registers this type's metadata with the builder. Its flags, key and association names must
    /// match the attributes above.
    /// </summary>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
       var entityBuilder =  modelBuilder.Entity<NotificationRecipientToGroupLink>()
                        .MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable)
                        .DeferredDeletion(false)
                        .OptimisticLocking(false)
                        .IsAuditable(false)
                        .IsNotifiable(false)
                        .TypeId(new Guid("4282ed99-5ef5-49b8-86ec-375a715676ae"));
        // Gives the model a factory that creates instances in the caller's session.
        entityBuilder.Constructor(x => new NotificationRecipientToGroupLink(x.Session));
        // With a manual model source, only the properties declared below are registered. The RefId
        // aliases are not among them.
        entityBuilder.ModelSource(Xpo.Model.XpoModelSource.Manual);
        entityBuilder.Property<Int32>(NotificationRecipientToGroupLink.IdPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.Id)
            .Setter((obj, value) => obj.Id = value)
            .Key(true)
            .IsAuditable(false)
            .IsNotifiable(false)
            ;
        // The association string must be exactly the same as the one on the property attribute, or
        // the two will not describe the same relation.
        entityBuilder.Property<NotificationRecipientEntity>(NotificationRecipientToGroupLink.NotificationRecipientEntityPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Association("NotificationRecipientToGroupLinks-NotificationRecipientEntity")
            .Getter(x => x.NotificationRecipientEntity)
            .Setter((obj, value) => obj.NotificationRecipientEntity = value)
            .IsAuditable(false)
            .IsNotifiable(false)
            ;
        entityBuilder.Property<NotificationRecipientGroup>(NotificationRecipientToGroupLink.NotificationRecipientGroupPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Association("NotificationRecipientToGroupLinks-NotificationRecipientGroup")
            .Getter(x => x.NotificationRecipientGroup)
            .Setter((obj, value) => obj.NotificationRecipientGroup = value)
            .IsAuditable(false)
            .IsNotifiable(false)
            ;
    }
}
