namespace VELTETOR.Enterprise.BusinessModelling;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json.Nodes;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Interoperability;
using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.Base;
using VELTETOR.Utils.Metadata;

/// <summary>
/// Persistent base for business records. It tracks changes, merges them across nested units of
/// work, keeps display and audit names, enforces locking and no-delete rules, and runs scripting
/// hooks.
/// </summary>
[NonPersistentAttribute]
public abstract class ElrivioBaseObject :
    XPBaseObject, ICodeExtendedValidation, INestedValidation,
    ICollectionChangesProvider, IObjectChanged, IPersistentPropertyCalculatorOwner, 
    IElrivioUnitOfWorkProvider, IChangedProperties, IXpoPersistentObject, ICustomMetadataProvider
{
    private PersistentPropertyCalculator persistentPropertyCalculator;

    /// <summary>
    /// Vlastnost GCRecord je používána pro mazání záznamu a účelem je, aby se záznam nemusel skutečně smazat, pokud na něj ukazuje cizí klíč
    /// </summary>
    public const string GCRecordPropertyName = "GCRecord";

    /// <summary>
    /// The GCRecord column by the name subclasses pair with their unique indexes (nameof(GCRecord)).
    /// </summary>
    public const string GCRecord = GCRecordPropertyName;

    /// <summary>
    /// Names of the locking, type and audit columns the persistent subclasses declare, for criteria and member filters.
    /// </summary>
    public const string OptimisticLockField = "OptimisticLockField";
    public const string ObjectType = "ObjectType";
    public const string ObjectAuthor = "ObjectAuthor";
    public const string ObjectOwner = "ObjectOwner";
    public const string ObjectLastUpdateAuthor = "ObjectLastUpdateAuthor";

    /// <summary>
    /// It will be set automatically in the AfterConstruction method and methods OnLoading and OnLoaded.
    /// </summary>
    [NonCloneable]
    [NonPersistent]
    [Browsable(false)]
    public IElrivioUnitOfWork ElrivioUnitOfWork { get; private set; }

    /// <summary>
    /// It will be set automatically in the AfterConstruction method and methods OnLoading and OnLoaded.
    /// It is here for optimization and universalization reason and in the generated code and it is easier then casting session every time.
    /// </summary>
    [NonCloneable]
    [NonPersistent]
    [Browsable(false)]
    public IElrivioSession ElrivioSession { get; private set; }

    /// <summary>
    /// It will be set in the constructor
    /// </summary>
    [NonCloneable]
    [Browsable(false)]
    [NonPersistent]
    public ElrivioTypeInfo TypeInfo { get; private set; }

    /// <summary>
    /// Manage synchronization with database.
    /// </summary>
    [NonCloneable]
    [Browsable(false)]
    [NonPersistent]
    public ModificationStore Changes { get; set; }

    /// <summary>
    /// Manage persistent properties calculations.
    /// </summary>
    [NonCloneable]
    [Browsable(false)]
    public PersistentPropertyCalculator PersistentPropertyCalculator
    {
        get
        {
            if (this.persistentPropertyCalculator == null)
            {
                this.persistentPropertyCalculator = new PersistentPropertyCalculator(this);
            }
            return this.persistentPropertyCalculator;
        }
    }

    /// <summary>
    /// The calculated value of a persistent property, as <see cref="PersistentPropertyCalculatorOwnerExtensions.GetCalculatedPropertyValue{T}"/>.
    /// </summary>
    protected T GetCalculatedPropertyValue<T>(string propertyName, ref T fieldValue)
    {
        return PersistentPropertyCalculatorOwnerExtensions.GetCalculatedPropertyValue(this, propertyName, ref fieldValue);
    }

    /// <summary>
    /// Asks for a recalculation of a persistent property, as <see cref="PersistentPropertyCalculatorOwnerExtensions.RegisterPropertyUpdateRequest"/>.
    /// </summary>
    protected void RegisterPropertyUpdateRequest(string propertyName)
    {
        PersistentPropertyCalculatorOwnerExtensions.RegisterPropertyUpdateRequest(this, propertyName);
    }

    /// <summary>
    /// IsNewObject will be set to true after creating an object and false after save.
    /// 
    /// Useful for new objects which should be marked as not stored (with null id) or inserted to the database with a specific id. 
    /// </summary>
    [NonCloneable]
    [NonPersistent]
    [Browsable(false)]
    public bool IsNewObject { get; private set; }

    /// <summary>
    /// Return true, if the object has been deleted.
    /// </summary>
    [Browsable(false)]
    public bool IsDeleted => this.ElrivioObjectMetadata.IsDeletedOptimized;
    /// <summary>
    /// Returns true if the object is marked as a changed or as deleted and it need to be synchronized with the DB.
    /// </summary>
    [Browsable(false)]
    [NonPersistent]
    public bool IsObjectToSave => this.Session.IsObjectToSave(this, true);

    /// <summary>
    /// Stores XPO Persistent Object metadata like a IsDeleted or LoadingEnabled mode.
    /// </summary>
    [NonCloneable]
    [Browsable(false)]
    [NonPersistent]
    public ElrivioBaseObjectInfo ElrivioObjectMetadata { get; private set; }
    
    /// <summary>
    /// The change list is created only on first access, so records that never touch collections
    /// allocate nothing.
    /// </summary>
    private readonly System.Lazy<List<CollectionChange>> collectionChanges = new System.Lazy<List<CollectionChange>>(
        () =>
        {
            return new List<CollectionChange>();
        }
    );
    
    public ElrivioBaseObject(Session session) : base(session)
    {
        // Metadata, session links, TypeInfo and Changes are initialised here and again in
        // AfterConstruction, OnLoading and OnLoaded. XPO may reach the object through any of these
        // first. The helper fills only what is still null, so repeated calls are harmless.
        this.LoadXpoPersistentObjectProperties();
    }
    
    /// <summary>
    /// You can override AfterConstructionInternal method instead of this.
    /// </summary>
    public sealed override void AfterConstruction()
    {
        // This is set before anything else, so hooks that run below already see the record as new.
        this.IsNewObject = true;

        this.LoadXpoPersistentObjectProperties();

        // A session with loading disabled refuses new objects as well. The check comes after
        // initialisation so that ElrivioSession is known.
        if (this.ElrivioSession.ObjectLoadingMode == ObjectLoadingMode.Disabled)
        {
            throw new System.InvalidOperationException("Creating new objects in the Session is disable (ElrivioSession.ObjectLoadingMode == ObjectLoadingMode.Disabled)");
        }
        
        // The object is registered in the session cache before the base and derived construction
        // logic runs, so lookups made from those steps can find it.
        this.ElrivioSession.GetObjectCache(CustomMetadataRequest.XpoDictionary).Add(this);

        base.AfterConstruction();

        this.AfterConstructionInternal();

        if (this.ElrivioSession.Scripting.IsEnabled)
        {
            this.ElrivioSession.Scripting.Options.Context?.ExecuteAfterConstruction(this); 
        }
    }
    
    protected virtual void AfterConstructionInternal()
    {
    }

    /// <summary>
    /// You can override OnChangedInternal instead of this.
    /// </summary>
    protected sealed override void OnChanged(string propertyName, object oldValue, object newValue)
    {
        // Changes made while XPO fills the object from the database are not user edits. They raise
        // no event, are not recorded, and no scripts run.
        if (!this.IsLoading)
        {
            base.OnChanged(propertyName, oldValue, newValue);

            // A null property name means a general change notification. The base event still
            // fires, but nothing is registered per property.
            if (propertyName != null)
            {
                ElrivioMemberInfo memberInfo = this.Changes.RegisterChange(this.TypeInfo, this.ElrivioUnitOfWork,
                    propertyName, oldValue, newValue);
                // RegisterChange may return null, for example for a member it does not track. In
                // that case the session trigger is skipped, but derived logic and scripts still
                // run.
                if (memberInfo != null)
                {
                    this.ElrivioSession.TriggerElrivioObjectChanged(this, memberInfo, oldValue, newValue);
                }
                
                this.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
                if (this.ElrivioSession.Scripting.IsEnabled)
                {
                    this.ElrivioSession.Scripting.Options.Context?.ExecuteOnChanged(this, propertyName, oldValue, newValue);
                }
            }
        }
    }

    protected virtual void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
    }
    
    protected override void OnLoading()
    {
        // This check runs before base loading, so a disabled session throws before any data is
        // applied to the object.
        this.LoadXpoPersistentObjectProperties();

        if (this.ElrivioSession.ObjectLoadingMode == ObjectLoadingMode.Disabled)
        {
            throw new System.InvalidOperationException("Loading objects in the Session is disabled (ElrivioSession.ObjectLoadingMode == ObjectLoadingMode.Disabled)");
        }
        
        base.OnLoading();

        this.ElrivioSession.GetObjectCache(CustomMetadataRequest.XpoDictionary).Add(this);
    }
    
    protected override void OnLoaded()
    {
        this.LoadXpoPersistentObjectProperties();

        base.OnLoaded();
        
        // Only units of work carry editable state. Objects in a plain session are read-only and
        // need no reset or merge.
        if (this.ElrivioUnitOfWork != null)
        {
            // deselect changed properties
            this.Changes.ResetChangedProperties();

            if (this.ElrivioUnitOfWork.IsNestedUnitOfWork(out IElrivioNestedUnitOfWork elrivioNestedUnitOfWork))
            {
                ElrivioBaseObject parent = elrivioNestedUnitOfWork.GetParentObject<ElrivioBaseObject>(this);
                if (parent != null)
                {
                    // If the parent copy has unsaved edits, they are written down to this copy
                    // first. The merges below then act on an up-to-date object.
                    if (parent.IsObjectToSave)
                    {
                        // synchronize the object to database
                        this.Save();
                    }
                    
                    // The new flag, deletion metadata, pending changes, calculation requests and
                    // tags are all copied from the parent. Edits in the nested session then
                    // continue from the parent's state rather than from the database.
                    this.IsNewObject = parent.IsNewObject;
                    
                    this.ElrivioObjectMetadata.MergeFrom(parent.ElrivioObjectMetadata);
                    
                    this.Changes.MergeChangesFromParentSession(elrivioNestedUnitOfWork.NestedUnitOfWork, parent.Changes);

                    if (parent.persistentPropertyCalculator != null)
                    {
                        // The calculator is read through the field on the parent, so a parent that
                        // never used it is not forced to create one.
                        this.PersistentPropertyCalculator.MergeRequestsFromParent(parent);
                    }

                    if (this.TypeInfo.HasTaggingSupportedInterface &&
                        this is ITaggingSupported myself &&
                        parent is ITaggingSupported parentWithTags &&
                        parentWithTags.Tags.IsChanged)
                    {
                        // merge modified tags to parent
                        myself.Tags.LoadFrom(parentWithTags.Tags, clear: true);
                    }
                }
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ExecuteOnSavingManually()
    {
        this.OnSaving();
    }

    /// <summary>
    /// You can override OnSavingInternal method instead of this
    /// </summary>
    protected sealed override void OnSaving()
    {
        // Saving requires a unit of work. A plain session is read-only, so attempting to save
        // there throws.
        if (this.ElrivioUnitOfWork == null)
        {
            throw new System.InvalidOperationException("Object can be changed and saved only in the ElrivioUnitOfWork! (Session is for read only mode)");
        }

        if (!this.IsDeleted)
        {
            // For a live record the stored audit name is set with null here. A deleted record
            // keeps the name that was computed at delete time.
            this.UpdateStoredAuditableName(null);
        }

        base.OnSaving();

        this.OnSavingInternal();

        if (this.ElrivioSession.Scripting.IsEnabled)
        {
            this.ElrivioSession.Scripting.Options.Context?.ExecuteOnSaving(this);
        }

        this.TryRegisterTagService();

        // This flag stays true until OnSaved clears it, so other code can tell that saving is
        // still in progress.
        this.ElrivioObjectMetadata.OnSavingWasCalled = true;
    }
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    protected virtual void TryRegisterTagService()
    {
    }

    protected virtual void OnSavingInternal()
    {
        // ValidTo is rounded only when it changed, when the subclass allows it, and when the type
        // is not marked for full date-time precision.
        if (this is IValidInterval objectWithValidInterval && 
            this.IsPropertyChanged(nameof(IValidInterval.ValidTo)) && 
            this.RoundValidToOnSaving() && 
            !this.TypeInfo.HasFullValidToDateTimeFormatAttribute)
        {
            objectWithValidInterval.RoundValidTo();
        }
    }

    /// <summary>
    /// By overriding this method and checking property TypeInfo.HasFullValidToDateTimeFormatAttribute
    /// </summary>
    protected virtual bool RoundValidToOnSaving()
    {
        return true;
    }

    /// <summary>
    /// You can override OnSavedInternal method instead of this.
    /// </summary>
    protected sealed override void OnSaved()
    {
        base.OnSaved();

        this.OnSavedInternal();

        this.ElrivioObjectMetadata.OnSavingWasCalled = false;

        if (this.ElrivioSession.Scripting.IsEnabled)
        {
            this.ElrivioSession.Scripting.Options.Context?.ExecuteOnSaved(this);
        }
    }

    protected virtual void OnSavedInternal()
    {
        // In a nested session, saving only passes state up to the parent copy. Flags are reset
        // only when the top-level session commits to the database.
        if (this.ElrivioUnitOfWork.IsNestedUnitOfWork(out IElrivioNestedUnitOfWork elrivioNestedUnitOfWork))
        {
            // merge (update) modified properties to the parent
            var parent = elrivioNestedUnitOfWork.GetParentObject<ElrivioBaseObject>(this);
            if (parent != null)
            {
                parent.IsNewObject = this.IsNewObject;
                
                parent.ElrivioObjectMetadata.MergeFrom(this.ElrivioObjectMetadata);
                
                parent.Changes.MergeChangesFromNestedSession(elrivioNestedUnitOfWork.NestedUnitOfWork, this.Changes);

                this.persistentPropertyCalculator?.MergeRequestsToParent(parent);

                if (this.TypeInfo.HasTaggingSupportedInterface && 
                    this is ITaggingSupported myself && 
                    parent is ITaggingSupported parentWithTags &&
                    myself.Tags.IsChanged)
                {
                    // merge modified tags to parent
                    myself.Tags.SaveTo(parentWithTags.Tags, clear: true);
                }
            }
        }
        else
        {
            // After a top-level save the record exists in the database, so it is no longer new and
            // has no pending changes.
            this.IsNewObject = false; // if it was stored
            this.Changes.ResetChangedProperties();
        }
    }

    /// <summary>
    /// Hands the saved event of a tag owner on: saved in a nested unit of work, its changed tags
    /// are merged into the parent copy, so the outer save registers them for tag handling.
    /// </summary>
    protected void HandleOnSavedEvent()
    {
        if (this is ITaggingSupported myself && myself.Tags.IsChanged &&
            this.ElrivioUnitOfWork.IsNestedUnitOfWork(out IElrivioNestedUnitOfWork elrivioNestedUnitOfWork) &&
            elrivioNestedUnitOfWork.GetParentObject<ElrivioBaseObject>(this) is ITaggingSupported parentWithTags)
        {
            myself.Tags.SaveTo(parentWithTags.Tags, clear: true);
        }
    }

    /// <summary>
    /// You can override OnDeletingInternal method instead of this.
    /// </summary>
    protected sealed override void OnDeleting()
    {
        // Deleting requires a unit of work. A plain session is read-only, so attempting to delete
        // there throws.
        if (this.ElrivioUnitOfWork == null)
        {
            throw new System.InvalidOperationException("Object can be deleted only in AdvancedUnitOfWork! (Session is for read only mode)");
        }

        // Lock and no-delete checks run before any state changes. If they fail, the object stays
        // unchanged and is not deleted.
        if (this.TypeInfo.HasBaseObjectLockingInterface)
        {
            if (this is IBaseObjectLocking obj)
            {
                obj.CheckObjectLocked(true);
            }
        }

        if (this.TypeInfo.HasBaseObjectDeleteDisabledInterface)
        {
            if (this is IBaseObjectDeleteDisabled obj)
            {
                obj.CheckObjectDeleteDisabled();
            }
        }

        // The audit name is captured before deletion so that it can still be shown after the
        // record is gone; GetUserFriendlyName reads it for invalidated objects.
        this.UpdateStoredAuditableName();

        base.OnDeleting();

        this.OnDeletingInternal();

        if (this.ElrivioSession.Scripting.IsEnabled)
        {
            this.ElrivioSession.Scripting.Options.Context?.ExecuteOnDeleting(this);
        }
    }

    protected virtual void OnDeletingInternal()
    {
    }

    /// <summary>
    /// You can override OnDeletedInternal method instead of this.
    /// </summary>
    protected sealed override void OnDeleted()
    {
        // The deleted flag is set before the base handlers run, so IsDeleted is already true for
        // any code they trigger.
        this.ElrivioObjectMetadata.SetDeletedOptimizedInternal(true);
        base.OnDeleted();

        this.OnDeletedInternal();
    }

    protected virtual void OnDeletedInternal()
    {
    }

    public static IEnumerable<ElrivioMemberInfo> GetUnlockedProperties(ElrivioTypeInfo typeInfo)
    {
        return typeInfo.GetMembers().Where(x => x.IsUnlockedProperty);
    }

    public static IEnumerable<ElrivioMemberInfo> GetUnlockedProperties(XPClassInfo classInfo)
    {
        return GetUnlockedProperties(XpoCache.FindTypeInfo(classInfo.ClassType));
    }

    public static IEnumerable<ElrivioMemberInfo> GetUnlockedProperties(Type type)
    {
        return GetUnlockedProperties(XpoCache.FindTypeInfo(type));
    }

    public void ExecuteCodeExtendedValidation()
    {
        this.CheckModel();

        if (this.ElrivioSession.Scripting.IsEnabled)
        {
            this.ElrivioSession.Scripting.Options.Context?.ExecuteCodeValidation(this);
        }
    }

    public bool IsPropertyChanged(string propertyName)
    {
        return this.Changes.IsPropertyChanged(propertyName);
    }

    public bool AnyPropertyChanged(params string[] propertyNames)
    {
        return this.Changes.AnyPropertyChanged(propertyNames);
    }

    public bool IsPropertyChanged(string propertyName, out IPropertyChange change)
    {
        return this.Changes.IsPropertyChanged(propertyName, out change);
    }

    #region Validation

    protected virtual void CheckModel()
    {
        // The checks run only in a unit of work, because records in a read-only session are never
        // saved.
        if (this.ElrivioUnitOfWork != null)
        {
            if (this.ElrivioUnitOfWork.IsIdOriginalUniquenessValidationEnabled && 
                this is IIdOriginalSupported objectWithIdOriginal)
            {
                objectWithIdOriginal.CheckIdOriginalUniqueness();
            }

            if (this.ElrivioUnitOfWork.IsCheckLengthOfStringPropertyValidationEnabled)
            {
                this.CheckLengthOfStringProperty();
            }
        }
    }

    #endregion

    /// <summary>
    /// Return <see cref="INamedObject.Name"/> or value defined by <see cref="IAuditableNameSupported"/>.
    /// </summary>
    public string GetUserFriendlyName()
    {
        string result = null;
        
        if (this is INamedObject namedObject)
        {
            // While the object is valid its Name is read normally. Once it is invalidated, a
            // stored audit name is used instead.
            if (this.IsInvalidated == false)
            {
                if (string.IsNullOrWhiteSpace(namedObject.Name) == false)
                {
                    result = namedObject.Name;
                }
            }
            else
            {
                // If we have an audit name defined and the object has been deleted, we will fetch the AuditName_ instead of the value from the database
                if (this is IAuditableNameSupported obj)
                {
                    result = obj.AuditableName;
                }
                else
                {
                    // In the case of a legacy project that does not utilize the IAuditableNameSupported interface and the object has been deleted,
                    // the value of AuditName_ will be retrieved and sent to the next query.
                    result = this.ElrivioObjectMetadata.GetAuditableName();
                }
            }
            
            // If no name is found, a localised placeholder is returned, so callers always get
            // non-null text for named records.
            if (result == null)
            {
                result = VELTETOR.Enterprise.Xpo.Localization.LocalizationResource.ObjectHasNotSetNameProperty;
            }
        }
        else
        {
            result = base.ToString();
        }

        return result;
    }
    
    protected void UpdateStoredAuditableName()
    {
        string auditableName = this.CalculateAuditableName();
        this.UpdateStoredAuditableName(auditableName);
    }
    
    protected void UpdateStoredAuditableName(string auditableName)
    {
        this.ElrivioObjectMetadata.UpdateStoredAuditableName(auditableName);
    }

    protected internal virtual string CalculateAuditableName()
    {
        // If the audit name is blank or whitespace, ToString is used instead. For example, a
        // record without a usable audit name falls back to its name or its class name.
        if (this is IAuditableNameSupported namedObject && !string.IsNullOrWhiteSpace(namedObject.AuditableName))
        {
            return namedObject.AuditableName;
        }
        
        return this.ToString();
    }

    public override string ToString()
    {
        if (this is INamedObject namedObject)
        {
            return namedObject.Name;
        }

        // A new record has no meaningful stored id yet, so its Guid is shown instead. For example:
        // "Order (3f2a…)".
        if (this.IsNewObject && this.ClassInfo != null)
        {
            if (this is IGuidIdentifiedObject guidIdentifiedObject)
            {
                return $"{this.ClassInfo.ClassType.Name} ({guidIdentifiedObject.Guid})";
            }
        }
        
        if (this.IsInvalidated == false)
        {
            return this.ClassInfo?.ClassType?.Name;
        }
        else
        {
            // Invalidated objects show their class and key. A null key gives an empty pair of
            // brackets, such as "Order ()".
            string text = this.ClassInfo.GetId(this)?.ToString() ?? string.Empty;
            return this.ClassInfo.ClassType.Name + " (" + text + ")";
        }
    }
    
    protected string EvaluateNameAlias(string inMemoryAliasExpression)
    {
        // After the session is disposed the expression cannot be evaluated, so the last cached
        // alias is returned instead.
        if (this.ElrivioSession.IsDisposed == false)
        {
            return (string)this.Evaluate(inMemoryAliasExpression);
        }

        return this.ElrivioObjectMetadata.GetCachedNamedAlias();
    }

    #region ICollectionChangesProvider interface

    [NonPersistent]
    [MemberDesignTimeVisibility(false)]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public IList<CollectionChange> CollectionChanges => this.collectionChanges.Value;

    #endregion
    
    DevExpress.Xpo.Session IXpoPersistentObject.GetSession()
    {
        return this.ElrivioObjectMetadata.GetSession();
    }
    
    private void LoadXpoPersistentObjectProperties()
    {
        // we need to initialize this object here from the loading or constructor because there is ElrivioSession -> Advanced OS etc that can call other logic on other object before the constructor of this object.
        if (this.ElrivioObjectMetadata == null)
        {
            this.ElrivioObjectMetadata = new ElrivioBaseObjectInfo(this);
        }
        this.ElrivioObjectMetadata.OnSavingWasCalled = false;
        
        if (this.ElrivioUnitOfWork == null)
        {
            this.ElrivioUnitOfWork = Session as IElrivioUnitOfWork;
        }

        if (this.ElrivioSession == null)
        {
            if (this.ElrivioUnitOfWork != null)
            {
                this.ElrivioSession = this.ElrivioUnitOfWork;
            }
            else
            {
                this.ElrivioSession = Session as IElrivioSession;
                
                if (this.ElrivioSession == null)
                {
                    throw new System.InvalidOperationException("All projects with VELTETOR.Enterprise.Xpo must be using ElrivioSession (Session must implement IElrivioSession interface)!");
                }
            }
        }
        
        this.ElrivioObjectMetadata.SetSession(this.Session);
    
        if (this.TypeInfo == null)
        {
            this.TypeInfo = XpoCache.FindTypeInfo(this.ClassInfo.ClassType);
        }
        
        if (this.Changes == null)
        {
            this.Changes = new ModificationStore();
        }
    }

    public Guid GetSessionIdentificator()
    {
        return this.ElrivioObjectMetadata.SessionIdentificator;
    }

    public virtual bool IsNestedValidationEnabled()
    {
        return true;
    }

    public virtual void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
    }

    /// <summary>
    /// In the case: when we validate writing to a public property, we need to trigger OnChangedEvent to the Session.ChangedObjects.
    /// But we know that the some object has been changed, so we can skip an exact value checking via `OnChanged` method.
    /// </summary>
    public void TriggerOnChangedEvent(string propertyName, object oldValue, object newValue)
    {
        // An event is raised only when the values differ by Equals. Writing the same value again
        // is ignored.
        if(!Equals(oldValue, newValue))
        {
            this.OnChanged(propertyName, oldValue, newValue);
        }
    }
        
    /// <inheritdoc cref="TriggerOnChangedEvent"/>
    /// <remarks>
    /// Json text has to be changed!
    /// </remarks>
    /// <seealso cref="ModificationStore.IsJsonChange"/>
    public void TriggerJsonOnChangedEvent(string propertyName, JsonNode oldValue, JsonNode newValue)
    {
        // JSON values are compared by content through IsJsonChange, not by reference, because
        // nodes are reference types.
        if (ModificationStore.IsJsonChange(oldValue, newValue))
        {
            this.OnChanged(propertyName, oldValue, newValue);
        }
    }

    internal bool OnSavingWasCalled()
    {
        return ElrivioObjectMetadata.OnSavingWasCalled;
    }
    
    CustomMetadata ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest request)
    {
        return this.ElrivioObjectMetadata.GetCustomMetadata(request);
    }

#region IElrivioLogger interface

    public Microsoft.Extensions.Logging.ILogger GetLogger() => this.ElrivioObjectMetadata.GetLogger();

#endregion
    
    protected override XPCollection<T> CreateCollection<T>(XPMemberInfo property)
    {
        ElrivioXPCollection<T> collection = new ElrivioXPCollection<T>(this.Session, this, property);
        // Finalization is suppressed for each collection created here.
        System.GC.SuppressFinalize(collection);
        return collection;
    }

#region IObjectChanged interface
    
    event ObjectChangeEventHandler IObjectChanged.Changed
    {
        add => this.Changed += value;
        remove => this.Changed -= value;
    }

#endregion
    
#region IPersistentPropertyCalculatorOwner interface
    
    void IPersistentPropertyCalculatorOwner.Save()
    {
        this.Save();
    }
    
#endregion

#region IXpoPersistentObject interface
    
    bool IXpoPersistentObject.IsLoading => this.IsLoading;

    void IXpoPersistentObject.Delete() => this.Delete();

    bool IXpoPersistentObject.Fit(CriteriaOperator criteria) => this.Fit(criteria);

    object IXpoPersistentObject.Evaluate(CriteriaOperator criteria) => this.Evaluate(criteria);
    
#endregion
}
