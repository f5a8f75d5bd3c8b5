/*
 * Wraps an XPO unit of work on the factory's data layer with validation, scripting hooks, change
 * notifications and a service registry, handing most of the work to a UnitOfWorkExtender built for
 * the current user. Before each flush it runs ExecuteWaitingCalculationsAndValidateAll. Around
 * each transaction commit it calls the scripting context's session hooks, then the committed
 * handlers, and then clears the set of unlocked object ids. Events raised here go first to local
 * subscribers and then to the attached ElrivioObjectSpace, if one is set. Disposal releases the
 * extender and the tag service, and also the object space unless it came from the XAF application.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Validation;
using DevExpress.Utils;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo.Cache;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Enterprise.Xpo.Security;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.Xpo {
    sealed partial class ElrivioUnitOfWork : UnitOfWork, IElrivioUnitOfWork, IElrivioUnitOfWorkExecution, ICurrentUserImpersonation, IElrivioDataAccesorInternal {        
        /// <summary>
        /// When false, disposing this unit of work also disposes its ObjectSpace, unless that space
        /// is already disposed.
        /// </summary>
        public bool IsCreatedFromTheXafApplication { get; internal set; } 

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsFromPrimaryDataLayer { get; internal set; }

        public ObjectLoadingMode ObjectLoadingMode { get; set; }
        public event EventHandler BeforeValidation;
        public event EventHandler AfterValidation;
        public event EventHandler<SessionValidatedArgs> RulesValidated;
        public event EventHandler<ElrivioObjectChangeArgs> ElrivioObjectChanged;
        public event EventHandler<CalculatedPropertyUpdateRequestedArgs> CalculatedPropertyUpdateRequested;
        
        public IUnitOfWorkFactory UnitOfWorkFactory { get; }

        /// <summary>
        /// Set to this in the constructor. Calling ParseCriteria through a Session-typed reference
        /// binds to the Session members rather than to the explicit IElrivioDataAccessor
        /// implementations below.
        /// </summary>
        private Session SourceSession { get; }        
        /// <summary>
        /// May stay null; the Trigger methods use null-conditional calls so events still reach
        /// local subscribers without an object space.
        /// </summary>
        public ElrivioObjectSpace ObjectSpace { get; internal set; }

        #region Enterprice Application Features
        public XpoScripting Scripting { get; }
        private UnitOfWorkExtender Extender { get; set; }
        public long ChangesCounter { get; set; }

        /// <summary>
        /// Assigned only through SetOptimizedCalculationsMetadata and read-only to other callers.
        /// </summary>
        public TypePropertyKeyMap OptimizedCalculationsMetadata { get; private set; }
        #endregion

        /// <summary>
        /// This is the root unit of work; nested ones are created as ElrivioNestedUnitOfWork in
        /// CreateNestedUnitOfWork.
        /// </summary>
        public bool IsNested {
            get { return false; }
        }

        /// <summary>
        /// Set after base disposal so that a second Dispose call does nothing.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <inheritdoc/>
        public bool IsCodeUniquenessValidationEnabled { get; set; }

        /// <inheritdoc/>
        public bool IsIdOriginalUniquenessValidationEnabled { get; set; }

        /// <inheritdoc/>
        public bool IsCheckLengthOfStringPropertyValidationEnabled { get; set; }
        /// <summary>
        /// The getter returns null when there is no Extender, but the setter dereferences Extender
        /// directly. Dispose can still null it because Extender is disposed but never set to null.
        /// </summary>
        public ITagService TagService { get => Extender?.TagService; set => Extender.TagService = value; }


        /// <summary>
        /// The base receives the factory's data layer and the disposables that are released on
        /// disconnect. The extender is created before Scripting, and this unit of work keeps its
        /// own Clone of the factory's scripting rather than the shared instance.
        /// </summary>
        internal ElrivioUnitOfWork(IUnitOfWorkFactory unitOfWorkFactory, IElrivioSecurityUser currentUser, params IDisposable[] disposeOnDisconnect)
            : base(unitOfWorkFactory.GetDataLayer(), disposeOnDisconnect) {
            SourceSession = this;
            UnitOfWorkFactory = unitOfWorkFactory;

            Extender = new UnitOfWorkExtender(this, currentUser);
            IsIdOriginalUniquenessValidationEnabled = false;
            IsCheckLengthOfStringPropertyValidationEnabled = false;
            Scripting = unitOfWorkFactory.Scripting.Clone();
        }

        /// <summary>
        /// Order matters: the extender and the event handlers are released only when disposing. The
        /// tag service is released on both paths. The object space is disposed last, after
        /// IsDisposed is already true.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(!IsDisposed) {
                if(disposing) {
                    Extender.Dispose();
                    BeforeValidation = null;
                    RulesValidated = null;
                }

                if(TagService != null) {
                    TagService.Dispose();
                    TagService = null;
                }

                base.Dispose(disposing);
                IsDisposed = true;
                if(ObjectSpace != null && !IsCreatedFromTheXafApplication && !ObjectSpace.IsDisposed) {
                    ObjectSpace.Dispose();
                }
            }
        }

        /// <summary>
        /// Base processing runs first, then pending calculations and validation run, so the flush
        /// sees the calculated values.
        /// </summary>
        protected override void OnBeforeFlushChanges() {
            base.OnBeforeFlushChanges();
            this.ExecuteWaitingCalculationsAndValidateAll();            
        }

        /// <summary>
        /// The after-commit script runs before the committed handlers. Clearing the extender's
        /// unlocked-id set afterwards stops temporary unlocks from carrying over into the next
        /// transaction.
        /// </summary>
        protected override void OnAfterCommitTransaction() {
            base.OnAfterCommitTransaction();
            if(this.Scripting.IsEnabled && this.Scripting.Options.HasContext) {
                this.Scripting.Options.Context.ExecuteSessionAfterCommit(this, new SessionManipulationEventArgs(this));
            }
            this.ExecuteOnCommittedCore();
            this.GetUnlockedObjects().Clear();
        }

        /// <summary>
        /// The script hook runs only when scripting is enabled and has a context. Otherwise only
        /// the base behaviour applies.
        /// </summary>
        protected override void OnBeforeCommitTransaction() {
            base.OnBeforeCommitTransaction();
            if(this.Scripting.IsEnabled && this.Scripting.Options.HasContext) {
                this.Scripting.Options.Context.ExecuteSessionBeforeCommit(this, new SessionManipulationEventArgs(this));
            }
        }

        /// <summary>
        /// When the object space is itself building a nested space, a plain nested unit is
        /// returned. Otherwise a new nested object space is created and its unit of work is
        /// returned, so a direct BeginNestedUnitOfWork call is paired with an object space.
        /// </summary>
        protected override NestedUnitOfWork CreateNestedUnitOfWork() {
            if(ObjectSpace.IsCreatingNestedObjectSpace) {
                return new ElrivioNestedUnitOfWork(this);
            } else { 
                return ObjectSpace.CreateElrivioNestedObjectSpace().NestedUnitOfWork;
            }
        }

        /// <summary>
        /// Note the parameter order: includeCheckModel comes before includeAggregatedObjects here
        /// but after it in ValidateTargetObjects, so positional callers must take care.
        /// </summary>
        public RuleSetValidationResult ValidatePersistentObjectsToSave(string validationContext, bool throwExceptionIfInvalid, bool includeCheckModel = true, 
           bool includeAggregatedObjects = true, ValidationResultType minimalValidationResultType = ValidationResultType.Error) {
            return Extender.ValidatePersistentObjectsToSave(validationContext, throwExceptionIfInvalid, includeCheckModel, includeAggregatedObjects, minimalValidationResultType);
        }

        /// <summary>
        /// The default throwExceptionIfInvalid is true here, unlike
        /// ValidatePersistentObjectsToSave, where it has no default.
        /// </summary>
        public RuleSetValidationResult ValidateTargetObjects(IEnumerable<object> targetObjects, string validationContext, bool throwExceptionIfInvalid = true,             
            bool includeAggregatedObjects = true,bool includeCheckModel = true, ValidationResultType minimalValidationResultType = ValidationResultType.Error) {
            return Extender.ValidateTargetObjects(targetObjects, validationContext, throwExceptionIfInvalid, includeAggregatedObjects, includeCheckModel, minimalValidationResultType);
        }

        /// <summary>
        /// Local subscribers are notified before the object space, which receives the same values
        /// without the session argument.
        /// </summary>
        public void TriggerElrivioObjectChanged(ElrivioBaseObject obj, ElrivioMemberInfo memberInfo, object oldValue, object newValue) {
            ElrivioObjectChanged?.Invoke(this, new ElrivioObjectChangeArgs(this, obj, memberInfo, oldValue, newValue));
            ObjectSpace?.TriggerElrivioObjectChanged(obj, memberInfo, oldValue, newValue);
        }
        public void TriggerElrivioObjectChanged(BaseNonPersistentClass obj, ElrivioMemberInfo memberInfo, object oldValue, object newValue) {
            ElrivioObjectChanged?.Invoke(this, new ElrivioObjectChangeArgs(this, obj, memberInfo, oldValue, newValue));
            ObjectSpace?.TriggerElrivioObjectChanged(obj, memberInfo, oldValue, newValue);
        } 

        /// <summary>
        /// Follows the same local-then-object-space order as the change notifications.
        /// </summary>
        public void TriggerCalculatedPropertyUpdateRequested(ElrivioBaseObject obj, ElrivioMemberInfo memberInfo) {            
            CalculatedPropertyUpdateRequested?.Invoke(this, new CalculatedPropertyUpdateRequestedArgs(obj, memberInfo));
            ObjectSpace?.TriggerCalculatedPropertyUpdateRequested(obj, memberInfo);
        }

        /// <summary>
        /// Always succeeds for this root type; the nested counterpart is handled by
        /// IsNestedUnitOfWork.
        /// </summary>
        public bool IsUnitOfWork(out IElrivioUnitOfWork unitOfWork) {
            unitOfWork = this;
            return true;
        }

        /// <summary>
        /// For updates of info-extender objects with the session option on, the base member list is
        /// computed only until the type marks its update members as initialized. Each update then
        /// sends only the members GetMembersInSqlUpdate returns for that object. Inserts, other
        /// types and the option-off case fall through to the base list.
        /// </summary>
        protected override MemberInfoCollection GetPropertiesListForUpdateInsert(object theObject, bool isUpdate, bool addDelayedReference) {
            if(SessionOptions.RemoveUnchangedMembersFromSqlUpdateInInfoExtender && isUpdate) {
                if(theObject is IXpoPersistentObject xpoObj && xpoObj.TypeInfo.IsInfoExtender) {
                    if(!xpoObj.TypeInfo.AllMembersInSqlUpdateAreInitialized) {
                        var result = base.GetPropertiesListForUpdateInsert(theObject, isUpdate, addDelayedReference);
                        xpoObj.TypeInfo.InitAllMembresInSqlUpdate(result);
                    }
                    var ret = new MemberInfoCollection(xpoObj.ClassInfo);
                    var propertiesToUpdate = xpoObj.TypeInfo.GetMembersInSqlUpdate(xpoObj);
                    ret.AddRange(propertiesToUpdate.Select(x => x.XPMemberInfo));
                    return ret;
                }
            }
            return base.GetPropertiesListForUpdateInsert(theObject, isUpdate, addDelayedReference);
        }

        /// <summary>
        /// The service registry lives on the extender, so services registered here disappear when
        /// the extender is disposed.
        /// </summary>
        public T GetService<T>() where T : class {
            return Extender.GetService<T>();
        }

        public void RegisterService<T>(object service) where T : class {
            Extender.RegisterService<T>(service);
        }

        public void UnregisterService<T>() where T : class {
            Extender.UnregisterService<T>();
        }

        #region Interface Implementations
        /// <summary>
        /// These explicit members expose this same instance under its different interface roles.
        /// </summary>
        IElrivioSession IElrivioSessionProvider.ElrivioSession {
            get { return this; }
        }

        UnitOfWork IElrivioUnitOfWork.UnitOfWork {
            get { return this; }
        }

        IElrivioObjectSpace IElrivioUnitOfWork.ObjectSpace {
            get { return ObjectSpace; }
        }

        IElrivioUnitOfWork IElrivioUnitOfWorkProvider.ElrivioUnitOfWork {
            get { return this; }
        }

        Session IElrivioSession.Session {
            get { return this; }
        }
        
        #region IElrivioUnitOfWorkExecution

        CustomMetadata ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest request) => Extender.GetCustomMetadata(request); 

        /// <summary>
        /// Subscribers to RulesValidated run before the object space is told.
        /// </summary>
        void IElrivioUnitOfWorkExecution.TriggerSessionValidatedEvent(SessionValidatedArgs args) {
            RulesValidated?.Invoke(this, args);
            ObjectSpace?.TriggerSessionValidatedEvent(args);
        }

        void IElrivioUnitOfWorkExecution.ExecuteBeforeValidationEvent() {
            BeforeValidation?.Invoke(this, new EventArgs());
        }

        void IElrivioUnitOfWorkExecution.ExecuteAfterValidationEvent() {
            AfterValidation?.Invoke(this, new EventArgs());
        }


        void IElrivioUnitOfWorkExecution.ValidatePersistentObjectsOnCommit(SessionSnapshot snapshot, string validationContext) => Extender.ValidatePersistentObjectsOnCommit(snapshot, validationContext); 

        #endregion

        CriteriaOperator IElrivioSession.ParseCriteriaSafely(string criteria, bool throwExceptionOnInvalidCriteria) {
            return this.ParseCriteriaSafely(criteria, throwExceptionOnInvalidCriteria);
        }


        XPClassInfo IElrivioSession.GetClassInfo(Type targetType) => GetClassInfo(targetType);
        XPClassInfo IElrivioSession.GetClassInfo<T>() => GetClassInfo<T>();

        void IElrivioUnitOfWork.ValidateSystemObjectsManipulation(SessionSnapshot snapshot) => Extender.ValidateSystemObjectsManipulation(snapshot); 

        /// <summary>
        /// Always false because this is never a nested unit of work.
        /// </summary>
        public bool IsNestedUnitOfWork(out IElrivioNestedUnitOfWork nestedUnitOfWork) {
            nestedUnitOfWork = null;
            return false;
        }

        IEnumerable<object> IElrivioUnitOfWork.GetChangedObjects() => this.GetChangedObjects(); 
        IEnumerable<T> IElrivioUnitOfWork.GetChangedObjects<T>() => this.GetChangedObjects<T>();

        public IElrivioSecurityUser GetCurrentUserFromSecurity() => Extender.GetCurrentUserFromSecurity(); 

        public void SetAllObjectsAsTemporaryUnlocked(bool value = true) => Extender.SetAllObjectsAsTemporaryUnlocked(value); 

        public bool HasAllObjectsAsTemporaryUnlocked() => Extender.HasAllObjectsAsTemporaryUnlocked(); 

        /// <summary>
        /// The returned set is the extender's live set; OnAfterCommitTransaction clears it after
        /// each commit.
        /// </summary>
        public HashSet<Guid> GetUnlockedObjects() => Extender.GetUnlockedObjects(); 

        public void SetOptimizedCalculationsMetadata(TypePropertyKeyMap metadata) => OptimizedCalculationsMetadata = metadata;

        /// <summary>
        /// The cast relies on CreateNestedUnitOfWork always returning an IElrivioNestedUnitOfWork.
        /// </summary>
        IElrivioNestedUnitOfWork IElrivioSession.BeginNestedUnitOfWork() => (IElrivioNestedUnitOfWork)base.BeginNestedUnitOfWork();

        /// <summary>
        /// Replaces the user the extender was constructed with.
        /// </summary>
        void ICurrentUserImpersonation.Impersonate(IElrivioSecurityUser user) => Extender.CurrentUser = user;

        IQueryable<T> IElrivioDataAccessor.Query<T>() => new ElrivioXPQuery<T>(this);

        /// <summary>
        /// The extra true argument distinguishes this from Query; otherwise both build an
        /// ElrivioXPQuery over this session.
        /// </summary>
        IQueryable<T> IElrivioDataAccessor.QueryInTransaction<T>() => new ElrivioXPQuery<T>(this, true);

        /// <summary>
        /// The provider type and the sequence generator come from the factory rather than from this
        /// session.
        /// </summary>
        DatabaseProviderType IElrivioDataAccessor.DatabaseProvider => UnitOfWorkFactory.DatabaseProvider;

        /// <inheritdoc/>
        ISequenceGenerator IElrivioDataAccessor.SequenceGenerator => UnitOfWorkFactory.SequenceGenerator;

        CriteriaOperator IElrivioDataAccessor.ParseCriteria(string stringCriteria, out OperandValue[] criteriaParametersList) {
            return SourceSession.ParseCriteria(stringCriteria, out criteriaParametersList);
        }

        CriteriaOperator IElrivioDataAccessor.ParseCriteria(string stringCriteria, params object[] parameters) {
            return SourceSession.ParseCriteria(stringCriteria, parameters);
        }

        ObjectCache IElrivioDataAccessor.GetObjectCache(CustomMetadataRequest request) => Extender.GetObjectCache(request);

        /// <summary>
        /// Runs the XPO commit path, which passes through the flush and commit overrides above.
        /// </summary>
        void IElrivioUnitOfWork.CommitChanges() {
            CommitChanges();
        }

        ICollection IElrivioUnitOfWork.GetObjectsToSave() {
            return GetObjectsToSave();
        }

        ICollection IElrivioUnitOfWork.GetObjectsToDelete() {
            return GetObjectsToDelete();
        }

        #region IElrivioSession

        /// <summary>
        /// The interface event forwards to the Session event, so handlers added through
        /// IElrivioSession share one invocation list with direct subscribers.
        /// </summary>
        event SessionManipulationEventHandler IElrivioSession.BeforeCommitTransaction {
            add {
                BeforeCommitTransaction += value;
            }
            remove {
                BeforeCommitTransaction -= value;
            }
        }

        event SessionManipulationEventHandler IElrivioSession.AfterCommitTransaction {
            add {
                AfterCommitTransaction += value;
            }
            remove {
                AfterCommitTransaction -= value;
            }
        }

        #endregion

        #region IElrivioDataAccessor

        /// <summary>
        /// Each accessor method forwards to the matching Session overload, passing
        /// alwaysGetFromDataStore through unchanged.
        /// </summary>
        ClassType IElrivioDataAccessor.GetObjectByKey<ClassType>(object id, bool alwaysGetFromDataStore) {
            return GetObjectByKey<ClassType>(id, alwaysGetFromDataStore);
        }
        object IElrivioDataAccessor.GetObjectByKey(Type type, object id, bool alwaysGetFromDataStore) {
            return GetObjectByKey(type, id, alwaysGetFromDataStore);
        }
        Task<ClassType> IElrivioDataAccessor.GetObjectByKeyAsync<ClassType>(object id, bool alwaysGetFromDataStore, CancellationToken cancellationToken) {
            return GetObjectByKeyAsync<ClassType>(id, alwaysGetFromDataStore, cancellationToken);
        }
        Task<object> IElrivioDataAccessor.GetObjectByKeyAsync(Type classType, object id, bool alwaysGetFromDataStore, CancellationToken cancellationToken) {
            return GetObjectByKeyAsync(classType, id, alwaysGetFromDataStore, cancellationToken);
        }

        #endregion

        #endregion
    }
}
