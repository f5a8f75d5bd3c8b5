/*
 * A nested XPO unit of work that adds framework services on top of a parent Elrivio unit of work.
 * The constructor copies from the parent its factory, flags, validation-disable marker, change
 * counter and a clone of its scripting. It hands most security, validation, service and metadata
 * calls to an extender built with the parent's current user. On commit, script hooks run before
 * and after, and ExecuteWaitingCalculationsAndValidateAll runs before. Afterwards the unlocked
 * object ids and the change counter go back to the parent. Change, calculation and validation
 * notifications are raised on this session's own events first, then forwarded to the attached
 * object space if there is one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Utils;
using VELTETOR.Enterprise.Xpo.Cache;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Enterprise.Xpo.Security;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.Xpo;

internal sealed partial class ElrivioNestedUnitOfWork : NestedUnitOfWork, IElrivioNestedUnitOfWork, IElrivioUnitOfWork, IElrivioSession, ICurrentUserImpersonation, IElrivioDataAccesorInternal, IElrivioUnitOfWorkExecution
{
    /// <summary>
    /// Constant true: every instance is built over a parent unit of work.
    /// </summary>
    public bool IsNested => true;

    public event EventHandler? BeforeValidation = null;
    public event EventHandler? AfterValidation = null;
    /// <summary>
    /// Raised by TriggerSessionValidatedEvent before the same arguments are forwarded to the object
    /// space.
    /// </summary>
    public event EventHandler<SessionValidatedArgs>? RulesValidated = null;
    public event EventHandler<CalculatedPropertyUpdateRequestedArgs>? CalculatedPropertyUpdateRequested = null;
    public event EventHandler<ElrivioObjectChangeArgs>? ElrivioObjectChanged = null;

    /// <summary>
    /// Not copied from the parent in the constructor, so a new nested unit starts with the enum's
    /// default value.
    /// </summary>
    public ObjectLoadingMode ObjectLoadingMode { get; set; }
    public IUnitOfWorkFactory UnitOfWorkFactory { get; }
    public XpoScripting Scripting { get; }
    /// <summary>
    /// Set only by the Disposed handler, not by Dispose(bool) itself. It stops the after-commit
    /// hand-back to the parent once this session is disposed.
    /// </summary>
    public bool IsDisposed { get; private set; } = false;
    /// <summary>
    /// Copied from the parent. When true, disposing this session leaves its object space alone.
    /// </summary>
    public bool IsCreatedFromTheXafApplication { get; }
    /// <summary>
    /// Null until assigned. CreateNestedUnitOfWork picks its path by this value, and every Trigger
    /// method forwards to it when it is set.
    /// </summary>
    public ElrivioNestedObjectSpace? ObjectSpace { get; internal set; }
    public IElrivioUnitOfWork ParentUnitOfWork { get; }
    private NestedUnitOfWorkExtender Extender { get; }
    /// <summary>
    /// Seeded from the parent in the constructor and written back to the parent after each commit,
    /// unless this session is already disposed.
    /// </summary>
    public long ChangesCounter { get; set; } = 0;
    /// <summary>
    /// Stays null until SetOptimizedCalculationsMetadata stores a map.
    /// </summary>
    public TypePropertyKeyMap? OptimizedCalculationsMetadata { get; private set; } = null;
    /// <summary>
    /// This session typed as a plain XPO Session; it backs IElrivioSession.Session and both
    /// ParseCriteria overloads.
    /// </summary>
    private Session SourceSession => this;
    /// <summary>
    /// Stored on the extender. Dispose(true) disposes the held service and resets it to null, so a
    /// second dispose skips it.
    /// </summary>
    public ITagService? TagService
    {
        get => Extender.TagService;
        set => Extender.TagService = value;
    }
    /// <summary>
    /// These three flags are not copied from the parent, so each nested unit starts with all of
    /// them false whatever the parent has.
    /// </summary>
    public bool IsCodeUniquenessValidationEnabled { get; set; } = false;
    public bool IsIdOriginalUniquenessValidationEnabled { get; set; } = false;
    public bool IsCheckLengthOfStringPropertyValidationEnabled { get; set; } = false;

    /// <summary>
    /// Copied from the parent in the constructor.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool IsFromPrimaryDataLayer { get; internal set; }
    #region Вложенная транзакция (nested session)
    /// <summary>
    /// The XPO nesting is built over the parent's Session, while the Elrivio parent is kept separately
    /// for the hand-back after commit.
    /// </summary>
    internal ElrivioNestedUnitOfWork(IElrivioUnitOfWork parent) : base(parent.Session)
    {
        // Shares the parent's factory, so DatabaseProvider, SequenceGenerator and the default
        // ConnectionString all resolve to the parent's values.
        UnitOfWorkFactory = parent.UnitOfWorkFactory;
        // The extender receives the user the parent reports at creation time; a later Impersonate
        // on this session only changes this extender.
        Extender = new NestedUnitOfWorkExtender(this, parent.GetCurrentUserFromSecurity());
        ParentUnitOfWork = parent;

        IsCreatedFromTheXafApplication = ParentUnitOfWork.IsCreatedFromTheXafApplication;
        IsFromPrimaryDataLayer = ParentUnitOfWork.IsFromPrimaryDataLayer;
        // All cleanup that touches IsDisposed and the object space lives in this handler, so it
        // runs whenever the component raises Disposed.
        Disposed += AdvancedNestedUnitOfWork_Disposed;

        // Only the marker's presence is carried over, stored with a null value.
        if (ParentUnitOfWork.HasMetadataValue("SYSTEM_INTERNAL_DISABLE_VALIDATION"))
        {
            this.SetMetadataValue("SYSTEM_INTERNAL_DISABLE_VALIDATION", null);
        }
        // Continues from the parent's count. For example, if the parent is at 5 and this session
        // reaches 8 before committing, the parent is set to 8 after the commit.
        ChangesCounter = ParentUnitOfWork.ChangesCounter;
        
        // The nested unit works on the instance returned by Clone rather than on the parent's
        // object.
        Scripting = parent.Scripting.Clone();
    }

    protected override void OnBeforeCommitTransaction()
    {
        // Order matters: the base hook first, then the script hook, then calculations and
        // validation, so anything the script changes is still seen by the final call.
        base.OnBeforeCommitTransaction();

        // The hook runs only when scripting is enabled and its options carry a context; otherwise
        // it is skipped.
        if (Scripting.IsEnabled && Scripting.Options.HasContext)
        {
            Scripting.Options.Context.ExecuteSessionBeforeCommit(this, new SessionManipulationEventArgs(this));
        }
        this.ExecuteWaitingCalculationsAndValidateAll();
    }
    protected override void OnAfterCommitTransaction()
    {
        // Same order as before commit: base first, then the script hook, then
        // ExecuteOnCommittedCore, and the hand-back to the parent last.
        base.OnAfterCommitTransaction();

        if (Scripting.IsEnabled && Scripting.Options.HasContext)
        {
            Scripting.Options.Context.ExecuteSessionAfterCommit(this, new SessionManipulationEventArgs(this));
        }
        this.ExecuteOnCommittedCore();

        // The unlocked ids gathered in this session are merged into the parent's set so the parent
        // keeps treating those objects as unlocked.
        var unlockedObjects = GetUnlockedObjects();

        // If this session was disposed, nothing goes back to the parent: neither the ids nor the
        // counter.
        if (ParentUnitOfWork != null && !IsDisposed)
        {
            ParentUnitOfWork.GetUnlockedObjects().AddRange(unlockedObjects);
            ParentUnitOfWork.ChangesCounter = ChangesCounter;
        }

        // Emptied after the merge, whether or not the parent received the ids.
        unlockedObjects.Clear();
    }

    private void AdvancedNestedUnitOfWork_Disposed(object? sender, EventArgs e)
    {
        // IsDisposed is set before the object space is disposed, so a re-entrant Disposed raised
        // during that call skips this block.
        if (!IsDisposed)
        {
            IsDisposed = true;

            if (ObjectSpace != null && !IsCreatedFromTheXafApplication && !ObjectSpace.IsDisposed)
            {
                ObjectSpace.Dispose();
            }
        }
        ((Component)sender).Disposed -= AdvancedNestedUnitOfWork_Disposed;
    }

    #endregion

    protected override NestedUnitOfWork CreateNestedUnitOfWork()
    {
        // With no object space, or while the object space is itself building a nested space, create
        // the session directly; otherwise go through the object space so the new session gets a
        // matching object space.
        if (ObjectSpace == null || ObjectSpace.IsCreatingNestedObjectSpace)
        {
            return new ElrivioNestedUnitOfWork(this);
        }

        // Returns the session that belongs to the newly created nested object space.
        return ObjectSpace.CreateElrivioNestedObjectSpace().NestedUnitOfWork;
    }

    protected override void Dispose(bool disposing)
    {
        // Extender and tag service are released only on explicit disposal, and before base.Dispose
        // runs.
        if (disposing)
        {
            Extender.Dispose();

            if (TagService != null)
            {
                TagService.Dispose();
                TagService = null;
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Both validate methods pass every argument unchanged to the extender; the minimal result type
    /// defaults to Error.
    /// </summary>
    public RuleSetValidationResult ValidatePersistentObjectsToSave(string validationContext, bool throwExceptionIfInvalid, bool includeCheckModel = true, bool includeAggregatedObjects = true, ValidationResultType minimalValidationResultType = ValidationResultType.Error)
    {
        return Extender.ValidatePersistentObjectsToSave(validationContext, throwExceptionIfInvalid, includeCheckModel, includeAggregatedObjects, minimalValidationResultType);
    }

    public RuleSetValidationResult ValidateTargetObjects(IEnumerable<object?> targetObjects, string validationContext, bool throwExceptionIfInvalid = true, bool includeAggregatedObjects = true, bool includeCheckModel = true, ValidationResultType minimalValidationResultType = ValidationResultType.Error)
    {
        return Extender.ValidateTargetObjects(targetObjects, validationContext, throwExceptionIfInvalid, includeAggregatedObjects, includeCheckModel, minimalValidationResultType);
    }

    /// <summary>
    /// Gathers the in-memory objects of a type from the root unit of work and every nested level,
    /// re-mapped level by level into this session. For a root R, a nested A over R, and this
    /// session B over A: sessions is [B, A] and the root is R. The first pass maps R's objects into
    /// A; the second maps those, plus A's own objects, into B, then adds B's own objects.
    /// </summary>
    public IEnumerable<ElrivioBaseObject> GetObjectsFromSessionIncludingParent(Type objectType, bool includeDeletedObjects)
    {
        ElrivioBaseObject[]? parentResult = null;
        // A set, so an object reached both through a parent and directly at a level is kept once,
        // compared with the default equality.
        var immediateResult = new HashSet<ElrivioBaseObject?>(EqualityComparer<ElrivioBaseObject>.Default);
        // Filled from this session upward, so the last entry is the outermost nested unit, whose
        // parent is the root.
        List<IElrivioNestedUnitOfWork?> sessions = [];
        {
            IElrivioNestedUnitOfWork? session = this;
            IElrivioUnitOfWork? elrivioSession = null;
            // Walks up until a parent is not nested; that parent is the root unit of work, kept in
            // elrivioSession.
            while (session != null)
            {
                sessions.Add(session);
                if (session.ParentUnitOfWork is IElrivioNestedUnitOfWork parent)
                {
                    session = parent;
                }
                else
                {
                    elrivioSession = session.ParentUnitOfWork;
                    session = null;
                }
            }
            immediateResult.Clear();
            // Walks from the outermost nested unit down to this session, so each level maps the
            // previous level's result into itself.
            for (var i = sessions.Count - 1; i >= 0; i--)
            {
                IElrivioUnitOfWork? parentSession = null;
                var elrivioNestedSession = sessions[i];
                // The outermost nested unit reads from the root unit of work; every other level
                // reads from the nested unit just above it.
                if (i == sessions.Count - 1)
                {
                    parentSession = elrivioSession;
                }
                else
                {
                    parentSession = sessions[i + 1];
                }
                // Null only on the first pass; later passes carry the previous level's objects
                // down into the current level.
                if (parentResult != null)
                {
                    foreach (var item in parentResult)
                    {
                        var item2 = elrivioNestedSession.GetNestedObject(item);
                        immediateResult.Add(item2);
                    }
                }
                foreach (var item in parentSession.FindObjectsInMemory(objectType, includeDeletedObjects))
                {
                    var item2 = elrivioNestedSession.GetNestedObject(item);
                    immediateResult.Add(item2);
                }
                // Only this session, at index 0, also contributes its own in-memory objects
                // without mapping.
                if (i == 0)
                {
                    foreach (var item2 in elrivioNestedSession.FindObjectsInMemory(objectType, includeDeletedObjects))
                    {
                        immediateResult.Add(item2);
                    }
                }
                // The current level's result becomes the input for the next level down. Because
                // the list always holds at least this session, the loop runs at least once.
                parentResult = immediateResult.ToArray();
                immediateResult.Clear();
            }
            return parentResult ?? [];
        }
    }

    public void TriggerElrivioObjectChanged(ElrivioBaseObject obj, ElrivioMemberInfo memberInfo, object? oldValue, object? newValue)
    {
        // This session's subscribers are notified before the object space's.
        ElrivioObjectChanged?.Invoke(this, new ElrivioObjectChangeArgs(this, obj, memberInfo, oldValue, newValue));
        ObjectSpace?.TriggerElrivioObjectChanged(obj, memberInfo, oldValue, newValue);
    }

    /// <summary>
    /// Same order for non-persistent objects: the session event first, then the object space.
    /// </summary>
    public void TriggerElrivioObjectChanged(BaseNonPersistentClass obj, ElrivioMemberInfo memberInfo, object? oldValue, object? newValue)
    {
        ElrivioObjectChanged?.Invoke(this, new ElrivioObjectChangeArgs(this, obj, memberInfo, oldValue, newValue));
        ObjectSpace?.TriggerElrivioObjectChanged(obj, memberInfo, oldValue, newValue);
    }
    /// <summary>
    /// Same order: the session event first, then the object space.
    /// </summary>
    public void TriggerCalculatedPropertyUpdateRequested(ElrivioBaseObject obj, ElrivioMemberInfo memberInfo)
    {
        CalculatedPropertyUpdateRequested?.Invoke(this, new CalculatedPropertyUpdateRequestedArgs(obj, memberInfo));
        ObjectSpace?.TriggerCalculatedPropertyUpdateRequested(obj, memberInfo);
    }
    /// <summary>
    /// Always true, returning this session, which is itself a unit of work.
    /// </summary>
    public bool IsUnitOfWork(out IElrivioUnitOfWork? unitOfWork)
    {
        unitOfWork = this;
        return true;
    }
    IElrivioNestedUnitOfWork IElrivioSession.BeginNestedUnitOfWork()
    {
        // Throws InvalidCastException if the session returned does not implement
        // IElrivioNestedUnitOfWork.
        return (IElrivioNestedUnitOfWork)BeginNestedUnitOfWork();
    }

    IEnumerable<object?> IElrivioUnitOfWork.GetChangedObjects()
    {
        // The cast selects the IElrivioSession implementation, so both interfaces return the same
        // changed objects.
        return ((IElrivioSession)this).GetChangedObjects();
    }

    IEnumerable<T?> IElrivioUnitOfWork.GetChangedObjects<T>() where T : class
    {
        return ((IElrivioSession)this).GetChangedObjects<T>();
    }

    IElrivioSession IElrivioSessionProvider.ElrivioSession => this;
    UnitOfWork IElrivioUnitOfWork.UnitOfWork => this;
    IElrivioObjectSpace? IElrivioUnitOfWork.ObjectSpace => ObjectSpace;
    IElrivioUnitOfWork IElrivioUnitOfWorkProvider.ElrivioUnitOfWork => this;

    void IElrivioUnitOfWorkExecution.TriggerSessionValidatedEvent(SessionValidatedArgs args)
    {
        // The session event is raised first, then the object space receives the same arguments.
        RulesValidated?.Invoke(this, args);
        ObjectSpace?.TriggerSessionValidatedEvent(args);
    }
    NestedUnitOfWork IElrivioNestedUnitOfWork.NestedUnitOfWork => this;
    Session IElrivioSession.Session => SourceSession;

    /// <summary>
    /// Before and after validation are raised only through this execution interface, with empty
    /// arguments, and are not forwarded to the object space.
    /// </summary>
    void IElrivioUnitOfWorkExecution.ExecuteBeforeValidationEvent()
    {
        BeforeValidation?.Invoke(this, new EventArgs());
    }

    void IElrivioUnitOfWorkExecution.ExecuteAfterValidationEvent()
    {
        AfterValidation?.Invoke(this, new EventArgs());
    }

    void IElrivioUnitOfWorkExecution.ValidatePersistentObjectsOnCommit(SessionSnapshot snapshot, string validationContext)
    {
        // Validation during commit runs on the snapshot handed in by the caller, through the
        // extender.
        Extender.ValidatePersistentObjectsOnCommit(snapshot, validationContext);
    }
    CriteriaOperator IElrivioSession.ParseCriteriaSafely(string criteria, bool throwExceptionOnInvalidCriteria)
    {
        // Calling through this does not re-enter this explicit member, because explicit interface
        // members cannot be called by name on the class.
        return this.ParseCriteriaSafely(criteria, throwExceptionOnInvalidCriteria);
    }
    XPClassInfo IElrivioSession.GetClassInfo(Type targetType)
    {
        return GetClassInfo(targetType);
    }
    XPClassInfo IElrivioSession.GetClassInfo<T>()
    {
        return GetClassInfo<T>();
    }
    IElrivioSecurityUser ICurrentUserProvider.GetCurrentUserFromSecurity()
    {
        // Routes the provider interface to the public method, which asks the extender.
        return GetCurrentUserFromSecurity();
    }

    public void ValidateSystemObjectsManipulation(SessionSnapshot snapshot)
    {
        Extender.ValidateSystemObjectsManipulation(snapshot);
    }

    /// <summary>
    /// The unlocked state for single objects and for all objects is kept on the extender; the set
    /// it returns is the one merged into the parent after commit.
    /// </summary>
    public void SetAllObjectsAsTemporaryUnlocked(bool value = true)
    {
        Extender.SetAllObjectsAsTemporaryUnlocked(value);
    }

    public bool HasAllObjectsAsTemporaryUnlocked()
    {
        return Extender.HasAllObjectsAsTemporaryUnlocked();
    }

    public HashSet<Guid> GetUnlockedObjects()
    {
        return Extender.GetUnlockedObjects();
    }

    /// <summary>
    /// Always true, returning this session.
    /// </summary>
    public bool IsNestedUnitOfWork(out IElrivioNestedUnitOfWork? nestedUnitOfWork)
    {
        nestedUnitOfWork = this;
        return true;
    }

    public void SetOptimizedCalculationsMetadata(TypePropertyKeyMap metadata)
    {
        // Stored as given, replacing any earlier map; no checks are made.
        OptimizedCalculationsMetadata = metadata;
    }

    CustomMetadata ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest request)
    {
        return Extender.GetCustomMetadata(request);
    }

    IQueryable<T> IElrivioDataAccessor.Query<T>()
    {
        return new ElrivioXPQuery<T>(this);
    }

    IQueryable<T> IElrivioDataAccessor.QueryInTransaction<T>()
    {
        // Differs from Query only in passing true as the second constructor argument.
        return new ElrivioXPQuery<T>(this, true);
    }

    /// <summary>
    /// Both come from the factory shared with the parent.
    /// </summary>
    DatabaseProviderType IElrivioDataAccessor.DatabaseProvider => UnitOfWorkFactory.DatabaseProvider;
    ISequenceGenerator IElrivioDataAccessor.SequenceGenerator => UnitOfWorkFactory.SequenceGenerator;

    CriteriaOperator IElrivioDataAccessor.ParseCriteria(string stringCriteria, out OperandValue[] criteriaParametersList)
    {
        // Both ParseCriteria overloads parse against this session through SourceSession.
        return XpoObjectInCriteriaProcessingHelper.ParseCriteria(SourceSession, stringCriteria, out criteriaParametersList);
    }

    CriteriaOperator IElrivioDataAccessor.ParseCriteria(string stringCriteria, params object[] parameters)
    {
        return XpoObjectInCriteriaProcessingHelper.ParseCriteria(SourceSession, stringCriteria, parameters);
    }

    ObjectCache IElrivioDataAccessor.GetObjectCache(CustomMetadataRequest request)
    {
        return Extender.GetObjectCache(request);
    }

    public IElrivioSecurityUser GetCurrentUserFromSecurity()
    {
        // The extender starts from the parent's user and may be replaced through Impersonate.
        return Extender.GetCurrentUserFromSecurity();
    }

    public T? GetService<T>() where T : class
    {
        // The service lookup, registration and removal all act on this session's extender.
        return Extender.GetService<T>();
    }

    public void RegisterService<T>(object service) where T : class
    {
        Extender.RegisterService<T>(service);
    }

    public void UnregisterService<T>() where T : class
    {
        Extender.UnregisterService<T>();
    }

    void ICurrentUserImpersonation.Impersonate(IElrivioSecurityUser? user)
    {
        // Writes straight to the extender's CurrentUser; the signature accepts null.
        Extender.CurrentUser = user;
    }

    T? IElrivioNestedUnitOfWork.GetNestedObject<T>(T? obj) where T : default
    {
        // These explicit members expose the inherited XPO object mapping between this session and
        // its parent; GetObjectsFromSessionIncludingParent relies on GetNestedObject.
        return base.GetNestedObject<T>(obj);
    }

    object? IElrivioNestedUnitOfWork.GetNestedObject(object? obj)
    {
        return base.GetNestedObject(obj);
    }

    object?[] IElrivioNestedUnitOfWork.GetNestedObjects(object?[] parentObjects)
    {
        return base.GetNestedObjects(parentObjects);
    }

    T? IElrivioNestedUnitOfWork.GetParentObject<T>(T? obj) where T : default
    {
        return base.GetParentObject<T>(obj);
    }

    object? IElrivioNestedUnitOfWork.GetParentObject(object? obj)
    {
        return base.GetParentObject(obj);
    }

    void IElrivioUnitOfWork.CommitChanges()
    {
        // Goes to XPO's commit, whose transaction hooks are the overrides near the top of this
        // class.
        base.CommitChanges();
    }

    ICollection IElrivioUnitOfWork.GetObjectsToSave()
    {
        return base.GetObjectsToSave();
    }

    ICollection IElrivioUnitOfWork.GetObjectsToDelete()
    {
        return base.GetObjectsToDelete();
    }

    event SessionManipulationEventHandler IElrivioSession.BeforeCommitTransaction
    {
        // Subscribing through the interface attaches the handler to the inherited XPO event
        // itself, the same as subscribing on the session directly.
        add => base.BeforeCommitTransaction += value;
        remove => base.BeforeCommitTransaction -= value;
    }

    event SessionManipulationEventHandler IElrivioSession.AfterCommitTransaction
    {
        add => base.AfterCommitTransaction += value;
        remove => base.AfterCommitTransaction -= value;
    }
    ClassType? IElrivioDataAccessor.GetObjectByKey<ClassType>(object id, bool alwaysGetFromDataStore) where ClassType : default
    {
        // The key lookups pass the alwaysGetFromDataStore flag and the cancellation token straight
        // to the inherited XPO methods.
        return base.GetObjectByKey<ClassType>(id, alwaysGetFromDataStore);
    }

    object? IElrivioDataAccessor.GetObjectByKey(Type type, object id, bool alwaysGetFromDataStore)
    {
        return base.GetObjectByKey(type, id, alwaysGetFromDataStore);
    }

    Task<ClassType?> IElrivioDataAccessor.GetObjectByKeyAsync<ClassType>(object id, bool alwaysGetFromDataStore, CancellationToken cancellationToken) where ClassType : default
    {
        return base.GetObjectByKeyAsync<ClassType>(id, alwaysGetFromDataStore, cancellationToken);
    }

    Task<object?> IElrivioDataAccessor.GetObjectByKeyAsync(Type classType, object id, bool alwaysGetFromDataStore, CancellationToken cancellationToken)
    {
        return base.GetObjectByKeyAsync(classType, id, alwaysGetFromDataStore, cancellationToken);
    }
}
