/*
 * Implements the ELRIVIO session interfaces on a plain XPO Session that serves as its own source
 * session and refuses nested units of work. Security state, services, custom metadata and object
 * caches are delegated to a SessionExtender created with the current user, which Impersonate can
 * later replace. Commit hooks run the scripting context before and after a commit, and clear the
 * unlocked-object set after it. Object-change and calculated-property notifications are raised
 * through Trigger methods, and data-access members forward to the base Session or to the factory.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.Cache;
using VELTETOR.Enterprise.Xpo.Security;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// Provides a session for managing XPO metadata and security in an VELTETOR Enterprise Application.
    /// </summary>
    /// <remarks>The ElrivioSession class is designed for read-only access and observation of object changes within
    /// an VELTETOR application session. It enables notification of object modifications, calculated property updates, and
    /// supports impersonation for security purposes. Nested unit of work creation is not supported.</remarks>
    internal sealed partial class ElrivioSession : Session, IElrivioSession, ICurrentUserImpersonation, IElrivioDataAccesorInternal
    {
        #region Events for notification of observers
        public event EventHandler<ElrivioObjectChangeArgs> ElrivioObjectChanged;
        public event EventHandler<CalculatedPropertyUpdateRequestedArgs> CalculatedPropertyUpdateRequested;
        #endregion

        public ObjectLoadingMode ObjectLoadingMode { get; set; }
        /// <summary>
        /// Supplies the data layer, the scripting, the database provider and the sequence
        /// generator.
        /// </summary>
        public IUnitOfWorkFactory UnitOfWorkFactory { get; }
        public XpoScripting Scripting { get; }
        public bool IsNested => false;
        /// <summary>
        /// Always this instance. Criteria parsing and IElrivioSession.Session return it.
        /// </summary>
        private Session SourceSession { get; }
        /// <summary>
        /// Set after base disposal, so the body of Dispose(bool) runs at most once.
        /// </summary>
        public bool IsDisposed { get; private set; } = false;
        /// <summary>
        /// Receives every security, service, metadata and object-cache call, and is disposed with
        /// the session.
        /// </summary>
        private SessionExtender Extender { get; }
        public long ChangesCounter { get; set; } = 0;

        /// <summary>
        /// Do not use! Unless you are sure what you are doing, always use UnitOfWorkFactory.GetIdentityUnitOfWork() method!
        /// </summary>
        internal ElrivioSession(IUnitOfWorkFactory unitOfWorkFactory, IElrivioSecurityUser currentUser, params IDisposable[] disposeOnDisconnect) : base(unitOfWorkFactory.GetDataLayer(), disposeOnDisconnect)
        {
            // unitOfWorkFactory is already dereferenced in the base call, so a null factory fails
            // before these assignments.
            SourceSession = this;
            UnitOfWorkFactory = unitOfWorkFactory;
            Extender = new SessionExtender(this, currentUser);
            // Each session gets its own Clone of the factory's scripting, taken once here.
            Scripting = unitOfWorkFactory.Scripting.Clone();
        }
        #region Security implementation
        public IElrivioSecurityUser GetCurrentUserFromSecurity() => this.Extender.GetCurrentUserFromSecurity();
        /// <summary>
        /// Sets temporary unlocked state for all objects in this session. Use only on identity session.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetAllObjectsAsTemporaryUnlocked(bool value = true) => this.Extender.SetAllObjectsAsTemporaryUnlocked(value);
        public bool HasAllObjectsAsTemporaryUnlocked() => this.Extender.HasAllObjectsAsTemporaryUnlocked();
        public HashSet<Guid> GetUnlockedObjects() => this.Extender.GetUnlockedObjects();
        #endregion
        #region Criteria
        CriteriaOperator IElrivioSession.ParseCriteriaSafely(string criteria, bool throwExceptionOnInvalidCriteria)
        {
            // Forwards to the shared SessionExtension helper, passing this session.
            return SessionExtension.ParseCriteriaSafely(this, criteria, throwExceptionOnInvalidCriteria);
        }
        #endregion
        #region Overriden methods
        /// <summary>
        /// Disconnects the identity unit of work. This clears the identity map and resets baseline values for all objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                // The extender is disposed only on explicit disposal; the IsDisposed guard skips
                // any repeated call.
                if (disposing)
                {
                    this.Extender.Dispose();
                }
                base.Dispose(disposing);
                IsDisposed = true;
            }
        }
        protected override void OnAfterCommitTransaction()
        {
            base.OnAfterCommitTransaction();
            // Scripts run only when scripting is enabled and has a context; otherwise only the
            // base handling and the clear run.
            if (Scripting.IsEnabled && Scripting.Options.HasContext)
            {
                Scripting.Options.Context.ExecuteSessionAfterCommit(this, new SessionManipulationEventArgs(this));
            }
            // The clear follows the script hook, so a throwing script leaves the unlocked objects
            // in place.
            this.GetUnlockedObjects().Clear();
        }
        protected override void OnBeforeCommitTransaction()
        {
            // Base before-commit handling runs before the script hook.
            base.OnBeforeCommitTransaction();
            if (Scripting.IsEnabled && Scripting.Options.HasContext)
            {
                Scripting.Options.Context.ExecuteSessionBeforeCommit(this, new SessionManipulationEventArgs(this));
            }
        }

        protected override NestedUnitOfWork CreateNestedUnitOfWork()
        {
            // Any request for a nested unit of work ends in this exception.
            throw new InvalidOperationException("Session is for read only mode! There is not point in creating Nested Session!");
        }
        #endregion
        #region Observers invocation
        public void TriggerElrivioObjectChanged(ElrivioBaseObject obj, ElrivioMemberInfo memberInfo, object oldValue, object newValue)
        {
            // Unlike the object space, the args carry this session rather than the object's own
            // session.
            this.ElrivioObjectChanged?.Invoke(this, new ElrivioObjectChangeArgs(this, obj, memberInfo, oldValue, newValue));
        }
        public void TriggerElrivioObjectChanged(BaseNonPersistentClass obj, ElrivioMemberInfo memberInfo, object oldValue, object newValue)
        {
            this.ElrivioObjectChanged?.Invoke(this, new ElrivioObjectChangeArgs(this, obj, memberInfo, oldValue, newValue));
        }
        public void TriggerCalculatedPropertyUpdateRequested(ElrivioBaseObject obj, ElrivioMemberInfo memberInfo)
        {
            CalculatedPropertyUpdateRequested?.Invoke(this, new CalculatedPropertyUpdateRequestedArgs(obj, memberInfo));
        }
        #endregion

        #region Service implementation
        /// <summary>
        /// Service registration and lookup are kept in the extender, per session.
        /// </summary>
        public T GetService<T>() where T : class => this.Extender.GetService<T>();
        public void RegisterService<T>(object service) where T : class => this.Extender.RegisterService<T>(service);
        public void UnregisterService<T>() where T : class => this.Extender.UnregisterService<T>();
        #endregion

        #region IElrivioSessionProvider implementation
        IElrivioSession IElrivioSessionProvider.ElrivioSession => this;
        #endregion

        #region ICustomMetadataProvider implementation
        [Browsable(false)]
        CustomMetadata ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest request) => this.Extender.GetCustomMetadata(request);
        #endregion

        #region ICurrentUserImpersonation
        /// <summary>
        /// No previous user is kept, so reverting means calling Impersonate again with the old
        /// user.
        /// </summary>
        void ICurrentUserImpersonation.Impersonate(IElrivioSecurityUser user)
        {
            this.Extender.CurrentUser = user;
        }
        #endregion

        #region IElrivioDataAccessor implementation
        [Browsable(false)]
        IQueryable<T> IElrivioDataAccessor.Query<T>() => new ElrivioXPQuery<T>(this);
        [Browsable(false)]
        IQueryable<T> IElrivioDataAccessor.QueryInTransaction<T>() => new ElrivioXPQuery<T>(this, inTransaction: true);
        [Browsable(false)]
        DatabaseProviderType IElrivioDataAccessor.DatabaseProvider => UnitOfWorkFactory.DatabaseProvider;
        [Browsable(false)]
        DB.ISequenceGenerator IElrivioDataAccessor.SequenceGenerator => this.UnitOfWorkFactory.SequenceGenerator;
        #endregion
        #region IElrivioSessionExtension implementation
        /// <summary>
        /// Goes through the base BeginNestedUnitOfWork, which reaches the throwing
        /// CreateNestedUnitOfWork override.
        /// </summary>
        IElrivioNestedUnitOfWork IElrivioSession.BeginNestedUnitOfWork() => this.BeginNestedUnitOfWork() as IElrivioNestedUnitOfWork;
        /// <summary>
        /// Both parse overloads use SourceSession, which is this instance.
        /// </summary>
        CriteriaOperator IElrivioDataAccessor.ParseCriteria(string stringCriteria, out OperandValue[] criteriaParametersList) => XpoObjectInCriteriaProcessingHelper.ParseCriteria(this.SourceSession, stringCriteria, out criteriaParametersList);
        CriteriaOperator IElrivioDataAccessor.ParseCriteria(string stringCriteria, params object[] parameters) => XpoObjectInCriteriaProcessingHelper.ParseCriteria(this.SourceSession, stringCriteria, parameters);
        ObjectCache IElrivioDataAccessor.GetObjectCache(CustomMetadataRequest request) => this.Extender.GetObjectCache(request);
        /// <summary>
        /// Both type checks report false, because this session is neither a nested nor a regular
        /// ELRIVIO unit of work.
        /// </summary>
        public bool IsNestedUnitOfWork(out IElrivioNestedUnitOfWork nestedUnitOfWork)
        {
            nestedUnitOfWork = null;
            return false;
        }
        public bool IsUnitOfWork(out IElrivioUnitOfWork unitOfWork)
        {
            unitOfWork = null;
            return false;
        }
        XPClassInfo IElrivioSession.GetClassInfo(Type targetType) => this.GetClassInfo(targetType);
        XPClassInfo IElrivioSession.GetClassInfo<T>() => this.GetClassInfo<T>();
        #endregion

        Session IElrivioSession.Session => this.SourceSession;
        /// <summary>
        /// Forwards to the base Session events so that IElrivioSession subscribers are attached to the
        /// real commit notifications.
        /// </summary>
        event SessionManipulationEventHandler IElrivioSession.BeforeCommitTransaction
        {
            add
            {
                this.BeforeCommitTransaction += value;
            }

            remove
            {
                this.BeforeCommitTransaction -= value;
            }
        }

        event SessionManipulationEventHandler IElrivioSession.AfterCommitTransaction
        {
            add
            {
                this.AfterCommitTransaction += value;
            }

            remove
            {
                this.AfterCommitTransaction -= value;
            }
        }
        #region Data access with optimization
        /// <summary>
        /// These call the base Session members directly, passing alwaysGetFromDataStore and the
        /// token through unchanged.
        /// </summary>
        ClassType IElrivioDataAccessor.GetObjectByKey<ClassType>(object id, bool alwaysGetFromDataStore = false) => base.GetObjectByKey<ClassType>(id, alwaysGetFromDataStore);
        object IElrivioDataAccessor.GetObjectByKey(Type type, object id, bool alwaysGetFromDataStore = false) => base.GetObjectByKey(type, id, alwaysGetFromDataStore);
        Task<ClassType> IElrivioDataAccessor.GetObjectByKeyAsync<ClassType>(object id, bool alwaysGetFromDataStore = false, CancellationToken cancellationToken = default) => base.GetObjectByKeyAsync<ClassType>(id, alwaysGetFromDataStore, cancellationToken);
        Task<object> IElrivioDataAccessor.GetObjectByKeyAsync(Type classType, object id, bool alwaysGetFromDataStore = false, CancellationToken cancellationToken = default) => base.GetObjectByKeyAsync(classType, id, alwaysGetFromDataStore, cancellationToken);
        #endregion
    }
}
