using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Provides methods and properties to perform data-aware operations. Interface of the <see cref="ElrivioNestedUnitOfWork"/> and the <see cref="ElrivioUnitOfWork"/> classes.
/// </summary>
public interface IElrivioSession : IElrivioDataAccessor, ICustomMetadataProvider, ICurrentUserProvider, IDisposable, IElrivioSessionProvider
{
    #region Properties

    /// <summary>
    /// Gets the current connection string associated with the current data store.
    /// </summary>
#if NETFRAMEWORK
    // .NET Framework has no default interface members: the sessions implement it (from the factory).
    ConnectionString ConnectionString { get; }
#else
    public ConnectionString ConnectionString
    {
        // Default interface member; implementers inherit it, so the value always comes from the
        // factory, not from the session itself.
        get => UnitOfWorkFactory.ConnectionString;
    }
#endif

    /// <summary>
    /// Indicates whether the session is a nested unit of work.
    /// </summary>
    bool IsNested { get; }

    /// <summary>
    /// Gets the XPO session instance.
    /// </summary>
    Session Session { get; }

    /// <summary>
    /// Gets a metadata dictionary for the XPO session.
    /// </summary>
    XPDictionary Dictionary { get; }

    /// <summary>
    /// Gets or sets the data layer to which the current Session instance connects.
    /// </summary>
    IDataLayer DataLayer { get; }

    /// <summary>
    /// Specifies whether or not referenced objects should be initialized on load.
    /// </summary>
    ObjectLoadingMode ObjectLoadingMode { get; set; }

    /// <summary>
    /// Returns the <see cref="ICriteriaOperatorPatcher"/> instance for the current <see cref="ICurrentUserProvider"/> instance.
    /// </summary>
    /// <returns></returns>
#if NETFRAMEWORK
    ICriteriaOperatorPatcher CreateCriteriaPatcher();
#else
    public ICriteriaOperatorPatcher CreateCriteriaPatcher()
    {
        // The patcher is built for the user resolved through security on every call, so an
        // impersonated user in the session changes the result.
        return
            UnitOfWorkFactory.CreateCriteriaPatcher(this.GetCurrentUserFromSecurity());
    }
#endif

    /// <summary>
    /// Gets the <see cref="IUnitOfWorkFactory"/> instance.
    /// </summary>
    IUnitOfWorkFactory UnitOfWorkFactory { get; }

    /// <summary>
    /// Gets the <see cref="XpoScripting"/> instance.
    /// </summary>
    XpoScripting Scripting { get; }
    #endregion

    #region Events

    /// <summary>
    /// Raised by TriggerElrivioObjectChanged; the nested unit of work also forwards the same change to
    /// its object space after invoking this event.
    /// </summary>
    event EventHandler<ElrivioObjectChangeArgs>? ElrivioObjectChanged;
    /// <summary>
    /// Raised by TriggerCalculatedPropertyUpdateRequested with the object and the member whose
    /// calculated value should be refreshed.
    /// </summary>
    event EventHandler<CalculatedPropertyUpdateRequestedArgs>? CalculatedPropertyUpdateRequested;
    /// <summary>
    /// Redeclared with new so these events can be reached through the interface; the nested unit of
    /// work maps them straight onto the XPO session events.
    /// </summary>
    new event SessionManipulationEventHandler? BeforeCommitTransaction;
    new event SessionManipulationEventHandler? AfterCommitTransaction;
    #endregion

    #region Methods

    /// <summary>
    /// Hidden from IntelliSense because these are raised from object property setters, not called
    /// by application code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    void TriggerElrivioObjectChanged(ElrivioBaseObject obj, ElrivioMemberInfo memberInfo, object? oldValue, object? newValue);

    /// <summary>
    /// Same notification for non-persistent objects, which have no persistent class info but share
    /// the member metadata.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    void TriggerElrivioObjectChanged(BaseNonPersistentClass obj, ElrivioMemberInfo memberInfo, object? oldValue, object? newValue);

    /// <summary>
    /// Callers pass the object and member; subscribers decide whether and how to recompute.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    void TriggerCalculatedPropertyUpdateRequested(ElrivioBaseObject obj, ElrivioMemberInfo memberInfo);
    /// <summary>
    /// Returns a value indicating whether the current Session is a NestedUnitOfWork instance. If true, returns this object cast to the NestedUnitOfWork type.
    /// </summary>
    /// <param name="nestedUnitOfWork"></param>
    /// <returns></returns>
    bool IsNestedUnitOfWork(out IElrivioNestedUnitOfWork? nestedUnitOfWork);

    /// <summary>
    /// Returns a value indicating whether the current Session is a UnitOfWork instance. If true, returns this object cast to the UnitOfWork type.
    /// </summary>
    /// <param name="uow"></param>
    /// <returns></returns>
    bool IsUnitOfWork(out IElrivioUnitOfWork? uow);

    /// <summary>
    /// Sets all objects in the session as unlocked.
    /// </summary>
    /// <param name="value"></param>
    void SetAllObjectsAsTemporaryUnlocked(bool value = true);
    /// <summary>
    /// Returns all objects in the session are unlocked.
    /// </summary>
    /// <returns></returns>
    bool HasAllObjectsAsTemporaryUnlocked();

    /// <summary>
    /// Returns a list of unlocked objects in the session.
    /// </summary>
    /// <returns></returns>
    HashSet<Guid> GetUnlockedObjects();

    /// <summary>
    /// Returns the <see cref="XPClassInfo"/> instance for the specified XPO class type.
    /// </summary>
    /// <param name="targetType"></param>
    /// <returns></returns>
    XPClassInfo GetClassInfo(Type targetType);

    /// <summary>
    /// Returns the <see cref="XPClassInfo"/> instance for the specified XPO class type.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    XPClassInfo GetClassInfo<T>();

    /// <summary>
    /// Returns a value indicating whether or not the specified string criteria is valid. Will try to readd expression based on full name if the parameter throwExceptionOnInvalidCriteria is set to false.
    /// </summary>
    /// <param name="criteria"></param>
    /// <param name="throwExceptionOnInvalidCriteria"></param>
    /// <returns></returns>
    CriteriaOperator ParseCriteriaSafely(string criteria, bool throwExceptionOnInvalidCriteria = true);

    /// <summary>
    /// Returns the service of the specified type registered with the session; or null, if no corresponding service is found.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    T? GetService<T>() where T : class;

    /// <summary>
    /// Registers a service of a specified type with the session.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="service"></param>
    void RegisterService<T>(object service) where T : class;

    /// <summary>
    /// Unregisters a service of a specified type from the session.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    void UnregisterService<T>() where T : class;

    /// <summary>
    /// Enables the Scripting instance and compiles the scripts.
    /// </summary>
    /// <param name="throwExpcetionOnCompilationError"></param>
    /// <param name="recreateCache"> If set to true, the script cache is recreated. </param>
#if NETFRAMEWORK
    void EnableScripting(bool throwExpcetionOnCompilationError = false, bool recreateCache = false);
#else
    public void EnableScripting(bool throwExpcetionOnCompilationError = false, bool recreateCache = false)
    {
        // Both flags pass straight through to the scripting instance; with the defaults a
        // compilation error does not throw and the existing cache is kept.
        Scripting.Enable(throwExpcetionOnCompilationError, recreateCache);
    }
#endif

    /// <summary>
    /// Disables the Scripting instance. Script code will not be compiled after disable.
    /// </summary>
    /// <param name="clearCache"> If set to true, the script cache is cleared. </param>
#if NETFRAMEWORK
    void DisableScripting(bool clearCache = false);
#else
    public void DisableScripting(bool clearCache = false)
    {
        // Only the flag decides whether cached scripts are dropped; with the default false they
        // stay available for a later enable.
        Scripting.Disable(clearCache);
    }
#endif
    /// <summary>
    /// Creates a nested unit of work based upon the session at the time of the unit of work's start.
    /// </summary>
    /// <returns></returns>
    public IElrivioNestedUnitOfWork BeginNestedUnitOfWork();
    #endregion
}
