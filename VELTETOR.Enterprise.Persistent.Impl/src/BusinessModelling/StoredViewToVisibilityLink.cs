/*
 * Models a persistent link that ties a visibility link to one StoredView. The view is held in a
 * single field that is set either directly or through a nullable integer key, which the setter
 * resolves by looking the record up in the session. GetSourceObject hands the linked view back to
 * callers, and RegisterEntity describes the same table, association and property to a
 * ModelBuilder. The lifecycle overrides pass straight to the base class.
 */
namespace VELTETOR.Enterprise.BusinessModelling;

[ModelDefault("IsVisibleInDashboards", "True")]
[MapInheritance(MapInheritanceType.OwnTable)]
[OptimisticLocking(false)]
[DeferredDeletion(false)]
public sealed class StoredViewToVisibilityLink : VisibilityLink
{
    /// <summary>
    /// Backing field for StoredView; it is written only through SetPropertyValue in the setter
    /// below.
    /// </summary>
    private StoredView storedView;

    /// <summary>
    /// o ktorý dashboard ide
    /// </summary>
    public const string StoredViewPropertyName = "StoredView";
    
    /// <summary>
    /// Representing a Stored View to be used in Dashboards
    /// </summary>
    [RuleRequiredField($"VR_{nameof(StoredViewToVisibilityLink)}_{nameof(StoredView)}_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField - aggregated composite", CustomMessageTemplate = "")]
    [Association(@"StoredView-VisibilityLinks")]
    public StoredView StoredView
    {
        get
        {
            return storedView;
        }
        set
        {
            // Passing the shared constant keeps this change notification under the same name that
            // RegisterEntity uses for the property.
            SetPropertyValue(StoredViewPropertyName, ref storedView, value);
        }
    }

    #region StoredViewRefId
    /// <summary>
    /// o ktorý dashboard ide
    /// </summary>
    [Browsable(false)]
    [NonCloneable]
    [PersistentAlias($"{nameof(StoredView)}.{nameof(StoredView.Id)}")]
    [RefId]
    public int? StoredViewRefId
    {
        get
        {
            // Yields null when no view is linked, otherwise the linked view's Id.
            return StoredView?.Id;
        }
        set
        {
            // While the object is loading, assignments are ignored, so the loaded StoredView is
            // kept rather than looked up again from the key.
            if (IsLoading) return;
            // A null key clears the link instead of attempting a lookup.
            if (value == null)
            {
                StoredView = null;
                return;
            }
                    
            // If no record has the key, this throws before any assignment, so the current view
            // stays linked; for example, key 42 gives the message "...with the key '42' was not
            // found!".
            var getObjectByKey = ElrivioSession.GetObjectByKey<StoredView>(value.Value, false) ?? throw new InvalidOperationException($"The record of type '{nameof(StoredView)}' with the key '{value}' was not found!");
            StoredView = getObjectByKey;
        }
    }
    #endregion

    #region Constructor
    public StoredViewToVisibilityLink(Session session) : base(session) { }
    #endregion

    #region AfterConstruction
    protected override void AfterConstructionInternal()
    {
        base.AfterConstructionInternal();
    }
    #endregion
    #region OnLoading
    protected override void OnLoading()
    {
        base.OnLoading();
    }
    #endregion
    #region OnLoaded
    protected override void OnLoaded()
    {
        base.OnLoaded();
    }
    #endregion
    #region OnChanged
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
    }
    #endregion
    #region OnSaving
    protected override void OnSavingInternal()
    {
        base.OnSavingInternal();
    }
    #endregion
    protected override void OnSavedInternal()
    {
        base.OnSavedInternal();
    }
    #region OnDeleting
    protected override void OnDeletingInternal()
    {
        base.OnDeletingInternal();
    }
    #endregion
    #region OnDeleted
    protected override void OnDeletedInternal()
    {
        base.OnDeletedInternal();
    }
    #endregion
    #region InitializePersistentPropertyCalculations
    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property);
    }
    #endregion
    #region CheckModel
    protected override void CheckModel()
    {
        base.CheckModel();
    }
    #endregion

    #region ISourcedVisibilityLink
    /// <summary>
    /// Returns null when no view is linked.
    /// </summary>
    public override IVisibilitySupported GetSourceObject()
    {
        return StoredView;
    }
    #endregion
    #region RegisterEntity
    public static new void RegisterEntity(ModelBuilder modelBuilder)
    {
        // Repeats the class attributes (own table, no optimistic locking, no deferred deletion),
        // adds auditing and notification, and fixes the type identifier.
        var entity = modelBuilder.Entity<StoredViewToVisibilityLink>().Parent(modelBuilder.Entity<VisibilityLink>())
            .MapInheritance(MapInheritanceType.OwnTable)
            .OptimisticLocking(false)
            .DeferredDeletion(false)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(new Guid("000191b8-60d9-420a-ae24-2b40f373b972"));
        // Factory the builder uses to create instances within a session.
        entity.Constructor(x => new StoredViewToVisibilityLink(x.Session));
        entity.ModelSource(VELTETOR.Enterprise.Xpo.Model.XpoModelSource.Permanent);

        // Uses the same association name as the attribute on StoredView; changes to it are audited
        // but not notified.
        entity.Property<StoredView>(StoredViewPropertyName)
            .MemberType(ElrivioMemberType.Attribute)
            .Association(@"StoredView-VisibilityLinks")
            .Getter(x => x.StoredView)
            .Setter((obj, value) => obj.StoredView = value)
            .IsAuditable(true)
            .IsNotifiable(false)
        ;
    }
    #endregion
}
