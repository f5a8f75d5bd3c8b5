/*
 * Abstract base that hands out XPO sessions, units of work and XAF object spaces over one data
 * layer factory. It also holds the current user, the optional auditing and notification services
 * and a DMS service. Each session and object space it creates is recorded in a lock-guarded set
 * and removed again when it raises Disposed. Dispose disposes whatever is still recorded, when the
 * static flag allows, and then empties the sets. Units of work come from an object space whose
 * handler builds an ElrivioUnitOfWork for the current user. Schema and database operations pick
 * their path by database provider and delegate to the data layer factory or an ADO wrapper, while
 * login and logout are left to subclasses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using DevExpress.Xpo.DB;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.Helpers;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Security;
using VELTETOR.Enterprise.Xpo.Services;
using VELTETOR.Data;
using VELTETOR.Data.Db;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Enterprise.Xpo;

public abstract partial class ElrivioUnitOfWorkFactory : IUnitOfWorkFactory, IElrivioObjectSpaceFactory, ICurrentUserProvider, ICurrentUserImpersonation
{
	/// <summary>
	/// Guards both tracking sets; creation, the Disposed handlers and Dispose all take it.
	/// </summary>
	private readonly object _lock = new();
	private readonly HashSet<ElrivioObjectSpace> _objectSpaces = new(10);
	private readonly HashSet<Session> _sessions = new(10);

	/// <summary>
	/// Static, so it applies to every factory at once; when false, Dispose only forgets tracked
	/// objects and leaves them open.
	/// </summary>
	public static bool DisposeAllCreatedSessionWithUnitOfWorkFactory { get; set; } = true;

	private IElrivioSecurityUser _currentUser;
	private IAuditingService _auditingService;
	private INotificationService _notificationService;
	/// <summary>
	/// Assigned once in the constructor from the virtual CreateDmsService; the base implementation
	/// returns null.
	/// </summary>
	private readonly IDmsXpoService _dmsService;

	public abstract void LoginSystemUser(DifferentUserLoggedAction action = DifferentUserLoggedAction.ThrowException);
	public abstract void LoginSysAdmin(DifferentUserLoggedAction action = DifferentUserLoggedAction.ThrowException);
	public abstract void LoginUser(string username, string password,
		DifferentUserLoggedAction action = DifferentUserLoggedAction.ThrowException);

	public abstract void LogoutUser();

	#region IDisposable

	public event EventHandler Disposed;

	public bool IsDisposed { get; private set; }

	#endregion

	public IElrivioDataLayerFactory DataLayerFactory { get; }

	/// <summary>
	/// CreateDmsService is virtual and is called here, so an override runs before the derived
	/// constructor body and cannot rely on state that body sets.
	/// </summary>
	public ElrivioUnitOfWorkFactory(IElrivioDataLayerFactory dataLayerFactory)
	{
		this.DataLayerFactory = dataLayerFactory;
		_dmsService = CreateDmsService();
		Scripting = new XpoScripting(this, dataLayerFactory.Options.Scripting);
	}


	public DatabaseProviderType DatabaseProvider => this.DataLayerFactory.DatabaseProvider;

	public ConnectionString ConnectionString => this.DataLayerFactory.ConnectionString;

	public ITypesInfo TypesInfo => this.DataLayerFactory.TypesInfo;

	public XpoModelDictionary XpoDictionary => this.DataLayerFactory.XpoDictionary;
	public XpoScripting Scripting { get; }

	[EditorBrowsable(EditorBrowsableState.Never)]
	protected IElrivioSecurityUser CurrentUser
	{
		get => this._currentUser;
		set
		{
			// Compares by reference, so assigning the same instance again raises no change
			// notification.
			if (!ReferenceEquals(this._currentUser, value))
			{
				var oldUser = this._currentUser;
				this._currentUser = value;
				this.OnCurrentUserChanged(oldUser, this._currentUser);
			}
		}
	}

	protected virtual void OnCurrentUserChanged(IElrivioSecurityUser oldUser, IElrivioSecurityUser newUser)
	{
	}

	public IElrivioSecurityUser GetCurrentUserFromSecurity()
	{
		return this.CurrentUser;
	}

	/// <summary>
	/// The session is disposed when the method returns, which also removes it from tracking through
	/// Session_Disposed.
	/// </summary>
	public PurgeResult PurgeDeletedObjects()
	{
		using var session = CreateSession();
		return session.Session.PurgeDeletedObjects();
	}

	/// <summary>
	/// Called by UpdateDatabaseSchema to write type records for the given classes in one committed
	/// unit of work.
	/// </summary>
	protected virtual void CreateObjectTypes(XPClassInfo[] classInfoArray)
	{
		using var session = CreateUnitOfWork();
		session.Session.CreateObjectTypeRecords(classInfoArray);
		session.CommitChanges();
	}

	public IDisposable CreateUpdateDatabaseScope()
	{
		return this.DataLayerFactory.CreateUpdateDatabaseScope();
	}


	public virtual IAdoWrapper CreateAdoWrapper()
	{
		return this.DataLayerFactory.CreateAdoWrapper();
	}


	public IDataLayer GetDataLayer()
	{
		return this.DataLayerFactory.GetDataLayer();
	}


	/// <summary>
	/// Order matters: DisposeCore runs first, then tracked object spaces and sessions, then
	/// IsDisposed is set and Disposed is raised; later calls skip all of this.
	/// </summary>
	public void Dispose()
	{
		if (!this.IsDisposed)
		{
			this.DisposeCore();
			// This count check outside the lock only avoids locking when nothing is tracked; the
			// counts are checked again inside.
			if (this._objectSpaces.Count > 0 || this._sessions.Count > 0)
			{
				lock (this._lock)
				{
					if (this._objectSpaces.Count > 0)
					{
						if (DisposeAllCreatedSessionWithUnitOfWorkFactory)
						{
							foreach (var objectSpace in this._objectSpaces)
							{
								objectSpace.Dispose();
							}
						}
						this._objectSpaces.Clear();
					}
					if (this._sessions.Count > 0)
					{
						if (DisposeAllCreatedSessionWithUnitOfWorkFactory)
						{
							foreach (var session in this._sessions)
							{
								session.Dispose();
							}
						}
						this._sessions.Clear();
					}
				}
			}

			this.IsDisposed = true;
			this.Disposed?.Invoke(this, EventArgs.Empty);
		}

		// Runs on every call, including repeated calls after disposal.
		GC.SuppressFinalize(this);
	}

	protected virtual void DisposeCore()
	{
	}


	public event EventHandler<CustomizeSessionEventArgs> CustomizeSession;

	/// <summary>
	/// CustomizeSession handlers run before the session is hooked and tracked, so they see it
	/// before any disposal tracking exists.
	/// </summary>
	public IElrivioSession CreateSession()
	{
		var session = new ElrivioSession(this, this.CurrentUser);
		this.OnSessionCreated(session);

		session.Disposed += this.Session_Disposed;

		lock (this._lock)
		{
			this._sessions.Add(session);
		}

		return session;
	}

	/// <summary>
	/// Removes the session from tracking; senders that are not a Session are ignored.
	/// </summary>
	private void Session_Disposed(object sender, EventArgs e)
	{
		if (sender is Session uow)
		{
			lock (this._lock)
			{
				this._sessions.Remove(uow);
			}
		}
	}

	protected virtual void OnSessionCreated(IElrivioSession session)
	{
		this.CustomizeSession?.Invoke(this, new CustomizeSessionEventArgs(session));
	}

	public IElrivioObjectSpace CreateObjectSpace()
	{
		return this.CreateObjectSpaceCore();
	}


	/// <summary>
	/// Throws when the new object space has no live unit of work; otherwise registers it and
	/// unregisters it again when it is disposed.
	/// </summary>
	private ElrivioObjectSpace CreateObjectSpaceCore()
	{
		// The object space calls this handler to obtain its unit of work, so every object space
		// uses a ElrivioUnitOfWork bound to this factory.
		var createUowFromXpo = new CreateUnitOfWorkHandler(CreateElrivioUnitOfWork);

		var objectSpace = new ElrivioObjectSpace(ElrivioTypesInfo.Instance, XpoTypesInfoHelper.GetXpoTypeInfoSource(), createUowFromXpo);
		if (objectSpace.UnitOfWork == null || objectSpace.IsSessionDisposed())
		{
			throw new InvalidOperationException("Advanced object space must have Advanced Unit Of Work !!!");
		}

		// We need to know which ObjectSpaces do we have
		lock (this._lock)
		{
			this._objectSpaces.Add(objectSpace);
		}

		// And we need to inform lock mechanism that this specific space has been disposed
		// so we can remove it from following collection
		objectSpace.Disposed += ObjectSpace_Disposed;
		return objectSpace;
	}

	/// <summary>
	/// IsFromPrimaryDataLayer is true only for the Primary role; CustomizeUnitOfWork handlers run
	/// through OnUnitOfWorkCreated before the unit of work is returned to the object space.
	/// </summary>
	private UnitOfWork CreateElrivioUnitOfWork()
	{
		var unitOfWork = new ElrivioUnitOfWork(this, this.CurrentUser)
		{
			IsCreatedFromTheXafApplication = this.DataLayerFactory.Options.IsFromXafApplication,
			IsFromPrimaryDataLayer = this.DataLayerFactory.Options.Role == DataLayerRole.Primary
		};
		this.OnUnitOfWorkCreated(unitOfWork);
		return unitOfWork;
	}

	private void ObjectSpace_Disposed(object sender, EventArgs e)
	{
		if (sender is ElrivioObjectSpace space)
		{
			lock (this._lock)
			{
				this._objectSpaces.Remove(space);
			}
		}
	}

	/// <summary>
	/// Adds a linked non-persistent object space, disposed together with the persistent one, only
	/// for types implementing IElrivioNonPersistentObject; a null type or any other type gets a
	/// plain persistent space.
	/// </summary>
	public IElrivioObjectSpace CreateObjectSpace(Type objectType)
	{
		var space = CreateObjectSpaceCore();

		if (objectType != null && typeof(IElrivioNonPersistentObject).IsAssignableFrom(objectType))
		{
			var nonPersistentObjectSpace = new ElrivioNonPersistentObjectSpace(space.TypesInfo);
			nonPersistentObjectSpace.PersistentObjectSpace = space;
			space.AdditionalObjectSpaces.Add(nonPersistentObjectSpace);
			space.AutoDisposeAdditionalObjectSpaces = true;
		}

		return space;
	}

	IObjectSpace IObjectSpaceFactory.CreateObjectSpace(Type objectType)
	{
		return CreateObjectSpace(objectType);
	}

	public event EventHandler<CustomizeUnitOfWorkEventArgs> CustomizeUnitOfWork;

	/// <summary>
	/// The unit of work belongs to a new tracked object space that the caller never receives, so
	/// disposing the unit of work also disposes that object space, which removes it from tracking.
	/// </summary>
	public IElrivioUnitOfWork CreateUnitOfWork()
	{
		var objectSpace = CreateObjectSpaceCore();
		var unitOfWork = objectSpace.UnitOfWork;
		// Declared as null first so the lambda can refer to itself and unsubscribe after the first
		// Disposed.
		EventHandler onDisposed = null;
		onDisposed = (sender, e) =>
		{
			unitOfWork.Disposed -= onDisposed;
			objectSpace.Dispose();
		};
		unitOfWork.Disposed += onDisposed;
		return ((IElrivioObjectSpace)objectSpace).ElrivioUnitOfWork;
	}



	protected virtual void OnUnitOfWorkCreated(IElrivioUnitOfWork unitOfWork)
	{
		this.CustomizeUnitOfWork?.Invoke(this, new CustomizeUnitOfWorkEventArgs(unitOfWork));
	}

	/// <summary>
	/// Unknown providers throw; an in-memory store is reset whole through DropDatabase, and other
	/// providers drop the schema through the ADO wrapper.
	/// </summary>
	public void DropSchema()
	{
		if (this.DatabaseProvider == DatabaseProviderType.Unknown)
		{
			throw new InvalidOperationException("Unknown database provider! DropSchema is not supported.");
		}

		if (this.DatabaseProvider == DatabaseProviderType.InMemory)
		{
			DropDatabase();
		}
		else
		{
			using var adoWrapper = CreateAdoWrapper();
			adoWrapper.DropSchema();
		}
	}

	/// <summary>
	/// For in-memory, both the factory's current store and the store cleared by
	/// ElrivioDataLayerFactory.ClearInMemoryDataStore are reset; other providers get a wrapper from
	/// AdoWrapperRepository for the connection string instead of CreateAdoWrapper.
	/// </summary>
	public void DropDatabase()
	{
		if (this.DatabaseProvider == DatabaseProviderType.Unknown)
		{
			throw new InvalidOperationException("Unknown database provider! DropDatabase is not supported.");
		}

		if (this.DatabaseProvider == DatabaseProviderType.InMemory)
		{
			this.DataLayerFactory.TryClearCurrentInMemoryDataStore();
			ElrivioDataLayerFactory.ClearInMemoryDataStore();
		}
		else
		{
			using var adoWrapper = AdoWrapperRepository.Create(ConnectionString);
			adoWrapper.DropDatabase();
		}
	}

	/// <summary>
	/// Has no Unknown-provider check. For in-memory, creating a database means resetting the store.
	/// Collation is applied only for MsSql, so CreateDatabase("Latin1_General_CI_AS") on PostgreSql
	/// ignores the collation.
	/// </summary>
	public void CreateDatabase(string collation = "")
	{
		if (this.DatabaseProvider == DatabaseProviderType.InMemory)
		{
			DropDatabase();
		}
		else
		{
			var options = new CreateDatabaseOptions();

			if (this.DatabaseProvider == DatabaseProviderType.MsSql)
			{
				options.Collation = collation;
			}
			else if (this.DatabaseProvider == DatabaseProviderType.PostgreSql)
			{
				// PostGIS is enabled only when the XPO provider name is ElrivioPostGis, compared
				// case-insensitively; a null provider name counts as false.
				options.UsePostgis = this.ConnectionString.XpoProvider?.Equals("ElrivioPostGis", StringComparison.InvariantCultureIgnoreCase) ?? false;
			}

			using var adoWrapper = CreateAdoWrapper();
			adoWrapper.EnsureDatabase(options);
		}
	}

	/// <summary>
	/// The provider check sits inside the try, so its exception is also wrapped. Every failure
	/// surfaces as InvalidOperationException with the cause as inner exception.
	/// </summary>
	public void UpdateDatabaseSchema(bool createTypeObjects = true)
	{
		try
		{
			if (this.DatabaseProvider == DatabaseProviderType.Unknown)
			{
				throw new InvalidOperationException("Unknown database provider! CreateOrUpdateDatabase is not supported.");
			}

			var dataLayer = GetDataLayer();
			// Only persistent classes from the data layer's own dictionary are updated and get
			// type records.
			var xpClassesInfo = ((IXPDictionaryProvider)dataLayer).Dictionary.Classes
				.OfType<XPClassInfo>().Where(x => x.IsPersistent).ToArray();
			// With false as the first argument, XPO creates the schema even when the first table
			// does not exist yet.
			dataLayer.UpdateSchema(false, xpClassesInfo);
			if (createTypeObjects)
			{
				CreateObjectTypes(xpClassesInfo);
			}

			this.OnAfterSchemaUpdateComplete();
		}
		catch (Exception e)
		{
			throw new InvalidOperationException("Exception occurred while updating database schema", e);
		}
	}

	/// <summary>
	/// An override has to call the base or AfterSchemaUpdateCompletedAction, or the business model
	/// type cache keeps stale entries after a schema update.
	/// </summary>
	protected virtual void OnAfterSchemaUpdateComplete()
	{
		this.AfterSchemaUpdateCompletedAction();
	}

	protected void AfterSchemaUpdateCompletedAction()
	{
		XpoCache.BusinessModelTypeRepository.ClearCache();
	}


	#region IDataLayerFactory

	/// <summary>
	/// Method try clear unnecessary instance running in memory of data store in case of InMemory database provider
	/// </summary>
	/// <returns></returns>
	public bool TryClearCurrentInMemoryDataStore()
	{
		return this.DataLayerFactory.TryClearCurrentInMemoryDataStore();
	}

	public InMemoryDataStore GetCopyOfCurrentInMemoryDataStore()
	{
		return this.DataLayerFactory.GetCopyOfCurrentInMemoryDataStore();
	}

	public void UpdateCurrentInMemoryDataStore(InMemoryDataStore actualInMemoryDataStore)
	{
		this.DataLayerFactory.UpdateCurrentInMemoryDataStore(actualInMemoryDataStore);
	}

	#endregion

	#region Services

	/// <summary>
	/// Stores the service reference; DisableAuditing resets it to null, which GetAuditingService
	/// then returns.
	/// </summary>
	public void EnableAuditing(IAuditingService auditingService)
	{
		this._auditingService = auditingService;
	}

	public void DisableAuditing()
	{
		this._auditingService = null;
	}

	public IAuditingService GetAuditingService()
	{
		return this._auditingService;
	}


	public void EnableNotifications(INotificationService notificationService)
	{
		this._notificationService = notificationService;
	}

	public void DisableNotifications()
	{
		this._notificationService = null;
	}

	public INotificationService GetNotificationService()
	{
		return this._notificationService;
	}

	#endregion

	/// <summary>
	/// Goes through the CurrentUser setter, so OnCurrentUserChanged fires only when a different
	/// instance is assigned.
	/// </summary>
	void ICurrentUserImpersonation.Impersonate(IElrivioSecurityUser user)
	{
		this.CurrentUser = user;
	}

	#region DMS

	/// <summary>
	/// Returns the instance created once in the constructor, which is null unless CreateDmsService
	/// is overridden.
	/// </summary>
	public IDmsXpoService GetDmsService()
	{
		return this._dmsService;
	}

	protected virtual IDmsXpoService CreateDmsService()
	{
		return null;
	}

	#endregion
}
