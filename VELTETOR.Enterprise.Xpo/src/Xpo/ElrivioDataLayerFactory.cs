/*
 * Builds and owns the XPO data layers for one configured database. The static Create<T> constructs
 * a subclass, which reads the main connection string in its constructor. It then attaches the
 * options and builds the XPO dictionary from the subclass's model builder. Finally it runs
 * DataLayerInitialized, which resolves the DMS connection, provider and the role, user and report
 * types, and registers DotLiquid types, criteria functions and connection providers. Thread-safe
 * or simple data layers are created lazily under one lock through CreateDataStore, and
 * unit-of-work factories handed out are tracked until they or this factory are disposed. An
 * in-memory store is shared per factory and can be copied, replaced, cleared or saved to the file
 * named in the connection string.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.DB.Helpers;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;

using VELTETOR.Data;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.DMS;
using VELTETOR.Enterprise.Text;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Enterprise.Xpo.DB.ConnectionProviders;
using VELTETOR.Enterprise.Xpo.DB.Sequences;
using VELTETOR.Enterprise.Xpo.FunctionOperators;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Abstract base: subclasses supply the unit-of-work factory, the role, user and report types and
/// the model builder setup, and must have a parameterless constructor because Create&lt;T&gt; uses
/// new T().
/// </summary>
public abstract class ElrivioDataLayerFactory : ICustomFunctionOperatorRegister, IElrivioDataLayerFactory, IDisposable
{
    #region IElrivioDataLayerFactory

    /// <summary>
    /// Assigned by Create before DataLayerInitialized runs, so it is already set when
    /// RegisterDotLiquid and the data layer getters read it.
    /// </summary>
    public XpoModelDictionary XpoDictionary { get; private set; } = null!;

    /// <summary>
    /// Stays Undefined until DataLayerInitialized copies it from ConnectionString; CreateDataStore,
    /// RegisterConnectionProviders and CreateAdoWrapper all branch on it.
    /// </summary>
    public DatabaseProviderType DatabaseProvider { get; private set; } = DatabaseProviderType.Undefined;

    /// <summary>
    /// Set inside the base constructor, so an overriding CreateConnectionString runs before the
    /// subclass constructor body and before Options is assigned.
    /// </summary>
    public ConnectionString ConnectionString { get; private set; }

    /// <summary>
    /// Set in DataLayerInitialized from CreateDmsConnectionString and passed on to
    /// DocumentStorageRepository.
    /// </summary>
    public ConnectionString DmsConnectionString { get; private set; }

    /// <summary>
    /// Assigned by Create after construction, so nothing that reads Options (pool settings,
    /// TypesInfo, data layer getters) can be used from the constructor.
    /// </summary>
    public ElrivioDataLayerFactoryOptions Options { get; private set; } = null!;

    /// <summary>
    /// Gets or sets the auto create option used when creating data stores.
    /// </summary>
    private AutoCreateOption AutoCreateOption { get; set; } =
        AutoCreateOption.SchemaAlreadyExists;

    public Type UserType { get; private set; } = null!;

    public Type RoleType { get; private set; } = null!;

    public Type ReportType { get; private set; } = null!;

    /// <summary>
    /// Guards the lazy creation of both data layers and every change to _factoriesToDispose.
    /// </summary>
    private readonly object _lock = new();

    /// <summary>
    /// The thread-safe data layer instance
    /// </summary>
    private ThreadSafeDataLayer? ThreadSafeDataLayer { get; set; }

    /// <summary>
    /// The simple data layer instance. This only to be used for Importing/Updating tasks and should be thrown away afterwards. Apply again only when you are sure about what you are doing.
    /// </summary>
    private SimpleDataLayer? SimpleDataLayer { get; set; }

    /// <summary>
    /// Disposables returned by the connection provider when the thread-safe layer was created;
    /// DisposeDataLayers disposes them after the layer and empties the list.
    /// </summary>
    private List<IDisposable> DisposeOnDisconnectThreadSafeList { get; } = new(5);
    private List<IDisposable> DisposeOnDisconnectSimpleList { get; } = new(5);

    /// <summary>
    /// Only usable after Create has assigned Options.
    /// </summary>
    public ITypesInfo TypesInfo => Options.TypesInfo;

    /// <summary>
    /// A set, so registering the same factory twice keeps one entry; entries leave when the factory
    /// raises Disposed or when DisposeCore disposes them.
    /// </summary>
    private readonly HashSet<IUnitOfWorkFactory> _factoriesToDispose = new(5);

    public ISequenceGenerator SequenceGenerator
    {
        get
        {
            // Created on first read and kept afterwards, so the generator is built for whatever
            // DatabaseProvider holds at that moment; reading it before DataLayerInitialized uses
            // Undefined.
            if (_sequenceGenerator == null)
            {
                _sequenceGenerator = CreateSequenceGenerator();
            }

            return _sequenceGenerator;
        }
    }

    #endregion IElrivioDataLayerFactory

    #region Instance

    public ElrivioDataLayerFactory()
    {
        ConnectionString = CreateConnectionString();

        // Rejects a null result so every later member can use ConnectionString without a null
        // check.
        if (ConnectionString == null!)
        {
            throw new InvalidOperationException("No ConnectionString was returned from the CreateConnectionString method!");
        }
    }

    #endregion Instance

    #region Creation of Objects

    public abstract IUnitOfWorkFactory CreateUnitOfWorkFactoryCore();

    protected abstract Type GetRoleType();

    protected abstract Type GetUserType();

    protected abstract Type GetReportType();

    protected abstract void SetupModelBuilder(ModelBuilder builder);

    /// <summary>
    /// Wraps CreateUnitOfWorkFactoryCore so each factory is tracked and gets disposed together with
    /// this data layer factory if the caller never disposes it.
    /// </summary>
    public IUnitOfWorkFactory CreateUnitOfWorkFactory()
    {
        var uowFactory = CreateUnitOfWorkFactoryCore();

        // Subscribed before the factory is stored so its own Dispose removes it from the set and
        // DisposeCore won't dispose it again.
        uowFactory.Disposed += UowFactory_Disposed;

        lock (_lock)
        {
            _factoriesToDispose.Add(uowFactory);
        }
        return uowFactory;
    }

    private void UowFactory_Disposed(object? sender, EventArgs e)
    {
        if (sender is IUnitOfWorkFactory uowFactory)
        {
            lock (_lock)
            {
                _factoriesToDispose.Remove(uowFactory);
            }
        }
    }

    /// <summary>
    /// Creates a sequence generator suitable for related database provider. This method is used when the sequence generator is first accessed.
    /// </summary>
    /// <returns>The sequence generator</returns>
    protected virtual ISequenceGenerator CreateSequenceGenerator()
    {
        return XpoSequenceGenerator.CreateGenerator(DatabaseProvider);
    }

    protected virtual int GetConnectionPoolSize()
    {
        // Reads a per-instance app setting, e.g. with Options.Id "Default" the key is
        // "Default.ConnectionPool.Size", passing DataStorePool.DefaultPoolSize as the default.
        return AppConfigManager.GetAppSettings(true).GetInt32($"{Options.Id}.ConnectionPool.Size", DataStorePool.DefaultPoolSize);
    }

    protected virtual int GetConnectionPoolMaxConnections()
    {
        // Same pattern with the key suffix ".ConnectionPool.Max" and
        // DataStorePool.DefaultMaxConnections as the default.
        return AppConfigManager.GetAppSettings(true).GetInt32($"{Options.Id}.ConnectionPool.Max", DataStorePool.DefaultMaxConnections);
    }

    protected internal virtual void CustomizeTypeInfo(ElrivioTypeInfo typeInfo)
    {
    }

    /// <summary>
    /// Called when the data layer is initialized.
    /// </summary>
    protected virtual void DataLayerInitialized()
    {
        // These are static settings on PasswordCryptographer, so they switch password hashing for
        // the whole process, not only this factory.
        PasswordCryptographer.EnableRfc2898 = true;
        PasswordCryptographer.SupportLegacySha512 = false;

        DmsConnectionString = CreateDmsConnectionString();

        if (ConnectionString == null!)
        {
            throw new InvalidOperationException("No ConnectionString was returned from the CreateDmsConnectionString method!");
        }

        DocumentStorageRepository.Setup(DmsConnectionString); // Setup the DMS DB connection string

        // Must precede RegisterConnectionProviders and any data store creation, which branch on
        // the provider.
        DatabaseProvider = ConnectionString.DatabaseProvider;

        RoleType = GetRoleType();

        UserType = GetUserType();

        ReportType = GetReportType();

        // Relies on XpoDictionary, which Create assigned before calling this method.
        RegisterDotLiquid();

        // Subscribes handlers to static CriteriaOperator events; DisposeCore removes them again.
        RegisterFunctionOperators();

        // The base implementation throws for every provider except InMemory, so subclasses using a
        // real database must override it.
        RegisterConnectionProviders();
    }

    protected virtual ConnectionString CreateConnectionString()
    {
        return AppConfigManager.GetMainDatabaseConnectionString();
    }

    protected virtual ScriptingOptions? CreateScriptingOptions() => null;

    public ICriteriaOperatorPatcher CreateCriteriaPatcher(IElrivioSecurityUser currentUser)
    {
        // An override returning null falls back to a plain XpoCriteriaPatcher for the same user.
        var patcher = CreateCriteriaPatcherCore(currentUser);
        if (patcher == null)
        {
            return new XpoCriteriaPatcher(currentUser);
        }

        return patcher;
    }

    protected virtual ICriteriaOperatorPatcher? CreateCriteriaPatcherCore(IElrivioSecurityUser currentUser) => new XpoCriteriaPatcher(currentUser);

    protected virtual ConnectionString CreateDmsConnectionString()
    {
        var connString = AppConfigManager.FindConnectionStringByKey("DmsConnectionString");

        if (connString == null)
        {
            // Without a configured "DmsConnectionString" entry the main connection is reused with
            // the database name suffixed, e.g. database "Main" becomes "Main_dms".
            connString = ConnectionString.Clone(ConnectionString.Database + "_dms");
        }
        return connString;
    }

    public static T Create<T>(ElrivioDataLayerFactoryOptions? options = null) where T : ElrivioDataLayerFactory, new()
    {
        if (options == null)
        {
            // Defaults: thread-safe main store, id "Default", primary role, so the first layer
            // created becomes XpoDefault.DataLayer.
            options = new ElrivioDataLayerFactoryOptions(MainDataStore.ThreadSafe, "Default", false, null, DataLayerRole.Primary);
        }

        XpoCache.RegisterCustomValidation();

        Stopwatch sw = Stopwatch.StartNew();
        var factory = new T();
        // Keeps scripting options the caller already set; otherwise asks the subclass and falls
        // back to a fresh ScriptingOptions.
        options.Scripting ??= factory.CreateScriptingOptions() ?? new ScriptingOptions();
        factory.Options = options;
        // The dictionary is built before initialization because DataLayerInitialized registers
        // DotLiquid safe types from it.
        factory.XpoDictionary = factory.CreateXpoDictionary(options.Role);
        TimeSpan durationCreateDictionary = sw.Elapsed;

        sw.Restart();
        factory.DataLayerInitialized();
        sw.Stop();
        TimeSpan durationInitializing = sw.Elapsed;

        _ = durationCreateDictionary + durationInitializing;

        return factory;
    }

    protected virtual XpoModelDictionary CreateXpoDictionary(DataLayerRole role)
    {
        var builder = new ModelBuilder();
        SetupModelBuilder(builder);

        var xpoTypesInfo = XpoTypesInfoHelper.GetXpoTypeInfoSource();
        // The subclass's model builder is applied to the XAF XPDictionary, passing this factory
        // and the data layer role.
        return builder.BuildDictionary(xpoTypesInfo.XPDictionary, this, role);
    }

    /// <summary>
    /// Validates the provider name, then returns either the shared in-memory store or a pooled
    /// connection provider; the out array lists objects to dispose with the layer.
    /// </summary>
    protected virtual IDataStore CreateDataStore(out System.IDisposable[] disposeOnDisconnect)
    {
        if (string.IsNullOrWhiteSpace(ConnectionString.XpoProvider))
        {
            throw new InvalidOperationException("Connection string does not have a XpoProvider! Connection string: " + ConnectionString.Value);
        }

        // Only providers whose name starts with the Elrivio prefix are accepted; a name that differs
        // only in case is rejected.
        if (!ConnectionString.XpoProvider.StartsWith("Elrivio"))
        {
            throw new InvalidOperationException("XpoProvider has to start with the Elrivio prefix! Connection string: " + ConnectionString.Value);
        }

        // Stays empty on the in-memory path, so the shared store is not disposed along with a data
        // layer.
        disposeOnDisconnect = Array.Empty<IDisposable>();

        IDataStore provider;
        if (DatabaseProvider == DatabaseProviderType.InMemory)
        {
            // Double-checked lock: the store is created once per factory and reused by both the
            // thread-safe and the simple layer.
            if (InMemoryDataStoreDefaultInstance == null)
            {
                lock (InMemoryLockedObject)
                {
                    if (InMemoryDataStoreDefaultInstance == null)
                    {
                        var cs = ConnectionString.Value;
                        // Replaces the connection string with a pure in-memory one when the data
                        // file is missing or empty, so nothing is loaded from disk.
                        UpdateInMemoryConnectionString(ref cs);
                        InMemoryDataStoreDefaultInstance = ElrivioInMemoryDataStoreProvider.CreateProvider(cs, AutoCreateOption, out System.IDisposable[] disposables);
                    }
                }
            }
            provider = InMemoryDataStoreDefaultInstance;
        }
        else
        {
            var connectionPoolSize = GetConnectionPoolSize();
            var maxPoolSize = GetConnectionPoolMaxConnections();
            // Wraps the connection string with the configured pool size and maximum connection
            // count before XPO creates the provider.
            provider = XpoDefault.GetConnectionProvider(XpoDefault.GetConnectionPoolString(ConnectionString.Value, connectionPoolSize, maxPoolSize), AutoCreateOption, out disposeOnDisconnect);
        }

        return provider;
    }

    #endregion Creation of Objects

    #region Registrations

    protected virtual void RegisterFunctionOperators()
    {
        // Xpo Operators
        CurrentUserIdOperator.Register();
        FunctionOperatorManager.RegisterAll();
        FunctionOperatorRegisterExtension.RegisterEsentXpoFunctionOperators(this);

        // Static events hold a reference to this factory until DisposeCore unsubscribes; each
        // factory created adds its own handlers.
        CriteriaOperator.UserValueParse += CriteriaOperator_UserValueParse;
        CriteriaOperator.UserValueToString += CriteriaOperator_UserValueToString;
        CriteriaOperator.QueryCustomFunctions += CriteriaOperator_QueryCustomFunctions;
    }

    private void CriteriaOperator_UserValueParse(object? sender, UserValueProcessingEventArgs e)
    {
        // Reverse of CriteriaOperator_UserValueToString: a value written with this tag is turned
        // back into a BusinessModelType from its full name.
        if (e.Tag == "VELTETOR_ModelType")
        {
            var modelType = BusinessModelType.Get(e.Data!);
            e.Value = modelType;
            e.Handled = true;
        }
    }

    private void CriteriaOperator_UserValueToString(object? sender, UserValueProcessingEventArgs e)
    {
        if (e.Value is BusinessModelType modelType)
        {
            // Serializes the model type by its full name and tags it so the parse handler above
            // can recognise it.
            e.Data = modelType.GetFullName();
            e.Tag = "VELTETOR_ModelType";
            e.Handled = true;
        }
    }

    private void CriteriaOperator_QueryCustomFunctions(object? sender, CustomFunctionEventArgs e)
    {
        OnQueryCustomFunctions(e);
    }

    /// <summary>
    /// Empty hook called for every custom function query raised through CriteriaOperator.
    /// </summary>
    protected virtual void OnQueryCustomFunctions(CustomFunctionEventArgs e)
    {
    }

    public void RegisterCustomFunction<T>() where T : ICustomFunctionOperator, new()
    {
        // Registers one new instance globally with CriteriaOperator, not per factory.
        CriteriaOperator.RegisterCustomFunction(new T());
    }

    protected virtual void RegisterDotLiquid()
    {
        DotLiquid.Template.RegisterFilter(typeof(LiquidFilters));

        #region Safe Types

        if (XpoDictionary != null)
        {
            // Collects enum member types from all entities without duplicates so each enum is
            // registered once.
            var enums = new HashSet<Type>(100);
            foreach (var xpoModelEntity in XpoDictionary.GetPersistentEntities())
            {
                // Whitelists every XPO member name of each persistent entity so DotLiquid
                // templates may read them.
                DotLiquid.Template.RegisterSafeType(xpoModelEntity.Type, xpoModelEntity.XPClassInfo.Members.Select(x => x.Name).ToArray());
                foreach (var member in xpoModelEntity.XPClassInfo.Members.Where(x => x.MemberType != null! && x.MemberType.IsEnum))
                {
                    enums.Add(member.MemberType);
                }
            }

            foreach (var type in enums)
            {
                DotLiquid.Template.RegisterSafeType(type, Enum.GetNames(type));
                // Enum values render as translations looked up by their name, e.g. a value Open is
                // rendered via FindTranslation(type, "Open", null).
                DotLiquid.Template.RegisterValueTypeTransformer(type, (value) => XpoCache.FindTranslation(type, value.ToString()!, null));
            }
        }

        #endregion Safe Types
    }

    protected virtual void RegisterConnectionProviders()
    {
        if (DatabaseProvider == DatabaseProviderType.InMemory)
        {
            ElrivioInMemoryDataStoreProvider.InitializeConnectionProvider();
            return;
        }

        throw new NotSupportedException($"DatabaseProviderType {DatabaseProvider} is not supported! Override the ElrivioDataLayer.RegisterConnectionProviders and register a custom connection provider for {DatabaseProvider}!");
    }

    #endregion Registrations

    #region Disposable

    private ISequenceGenerator? _sequenceGenerator;

    /// <summary>
    /// Provides the data layer matching the configured main data store.
    /// </summary>
    /// <returns>The data layer instance</returns>
    public IDataLayer GetDataLayer()
    {
        // DatabaseUpdateScope switches MainDataStore to Simple, so during an update this returns
        // the simple layer.
        if (Options.MainDataStore == MainDataStore.ThreadSafe)
        {
            return GetThreadSafeDataLayer();
        }

        return GetSimpleDataLayer();
    }

    /// <summary>
    /// Provides the thread-safe data layer instance, creating it on first use.
    /// </summary>
    /// <returns>The thread safe data layer instance</returns>
    public virtual ThreadSafeDataLayer GetThreadSafeDataLayer()
    {
        // Double-checked locking: the unlocked check skips the lock once the layer exists; the
        // second check stops two threads from both creating it.
        if (ThreadSafeDataLayer == null)
        {
            lock (_lock)
            {
                if (ThreadSafeDataLayer == null)
                {
                    ThreadSafeDataLayer = new ThreadSafeDataLayer(XpoDictionary.XPDictionary, CreateDataStore(out System.IDisposable[] disposeOnDisconnect));

                    if (disposeOnDisconnect != null)
                    {
                        DisposeOnDisconnectThreadSafeList.AddRange(disposeOnDisconnect);
                    }

                    // Only the first primary-role layer in the process becomes
                    // XpoDefault.DataLayer; factories with other roles never set it.
                    if (XpoDefault.DataLayer == null && Options.Role == DataLayerRole.Primary)
                    {
                        XpoDefault.DataLayer = ThreadSafeDataLayer;
                    }
                }
            }
        }

        return ThreadSafeDataLayer;
    }

    /// <summary>
    /// Provides the simple data layer instance, creating it on first use.
    /// </summary>
    /// <returns>The simple data layer instance</returns>
    public virtual SimpleDataLayer GetSimpleDataLayer()
    {
        if (SimpleDataLayer == null)
        {
            lock (_lock)
            {
                if (SimpleDataLayer == null)
                {
                    SimpleDataLayer = new SimpleDataLayer(XpoDictionary.XPDictionary, CreateDataStore(out System.IDisposable[] disposeOnDisconnect));

                    if (disposeOnDisconnect != null)
                    {
                        DisposeOnDisconnectSimpleList.AddRange(disposeOnDisconnect);
                    }

                    // Same rule as for the thread-safe layer: whichever layer of a primary factory
                    // is created first becomes the default.
                    if (XpoDefault.DataLayer == null && Options.Role == DataLayerRole.Primary)
                    {
                        XpoDefault.DataLayer = SimpleDataLayer;
                    }
                }
            }
        }

        return SimpleDataLayer;
    }

    /// <summary>
    /// Invoked when the object disposal procedure  was initiated. Override this method to perform needed tasks.
    /// </summary>
    protected virtual void DisposeCore()
    {
        Options.Scripting?.ClearContext();
        // Layers go first, then tracked unit-of-work factories, then the static event handlers.
        DisposeDataLayers();
        if (_factoriesToDispose != null)
        {
            // Iterates a copy because disposing a factory raises Disposed, whose handler removes
            // it from the set.
            foreach (var factory in _factoriesToDispose.ToArray())
            {
                factory.Dispose();
            }
        }
        CriteriaOperator.UserValueParse -= CriteriaOperator_UserValueParse;
        CriteriaOperator.UserValueToString -= CriteriaOperator_UserValueToString;
        CriteriaOperator.QueryCustomFunctions -= CriteriaOperator_QueryCustomFunctions;
    }

    /// <summary>
    /// Disposes the data layer instance
    /// </summary>
    public void DisposeDataLayers()
    {
        // Captured before the properties are nulled so the XpoDefault ownership check below can
        // still compare against them.
        var ownSimpleDataLayer = SimpleDataLayer;
        var ownThreadSafeDataLayer = ThreadSafeDataLayer;
        SimpleDataLayer?.Dispose();
        SimpleDataLayer = null;
        ThreadSafeDataLayer?.Dispose();
        ThreadSafeDataLayer = null;

        // Provider disposables are released only after their data layers have been disposed.
        if (DisposeOnDisconnectSimpleList.Count > 0)
        {
            foreach (IDisposable item in DisposeOnDisconnectSimpleList)
            {
                item.Dispose();
            }
            DisposeOnDisconnectSimpleList.Clear();
        }

        if (DisposeOnDisconnectThreadSafeList.Count > 0)
        {
            foreach (IDisposable item in DisposeOnDisconnectThreadSafeList)
            {
                item.Dispose();
            }
            DisposeOnDisconnectThreadSafeList.Clear();
        }

        // Also disposes the process-wide XPO default session and data layer, but only when the
        // default layer belongs to this factory.
        if (XpoDefault.DataLayer != null &&
            (ReferenceEquals(XpoDefault.DataLayer, ownSimpleDataLayer) || ReferenceEquals(XpoDefault.DataLayer, ownThreadSafeDataLayer)))
        {
            // The default session is disposed before the default data layer it uses.
            XpoDefault.Session?.Dispose();
            XpoDefault.Session = null;
            XpoDefault.DataLayer?.Dispose();
            XpoDefault.DataLayer = null;
        }
    }

    public void Dispose()
    {
        DisposeCore();
        GC.SuppressFinalize(this);
    }

    #endregion Disposable

    public virtual IAdoWrapper CreateAdoWrapper()
    {
        // No ADO wrapper exists without a real database connection.
        if (DatabaseProvider == DatabaseProviderType.Undefined ||
            DatabaseProvider == DatabaseProviderType.InMemory)
        {
            throw new InvalidOperationException($"CreateAdoWrapper is not supported for database provider '{DatabaseProvider}'");
        }

        return AdoWrapperRepository.Create(ConnectionString);
    }

    #region InMemoryDataStore

    private InMemoryDataStore? InMemoryDataStoreDefaultInstance { get; set; }

    /// <summary>
    /// Returns an independent snapshot: a new store created with DatabaseAndSchema is filled from
    /// the live one, so changes to the copy don't reach the data layers.
    /// </summary>
    public InMemoryDataStore GetCopyOfCurrentInMemoryDataStore()
    {
        if (InMemoryDataStoreDefaultInstance == null)
        {
            throw new InvalidOperationException("InMemoryDataStore is not initialized yet!");
        }

        var copy = new InMemoryDataStore(AutoCreateOption.DatabaseAndSchema, false);
        copy.ReadFromInMemoryDataStore(InMemoryDataStoreDefaultInstance);
        return copy;
    }

    public void UpdateCurrentInMemoryDataStore(InMemoryDataStore actualInMemoryDataStore)
    {
        if (InMemoryDataStoreDefaultInstance == null)
        {
            throw new InvalidOperationException("InMemoryDataStore is not initialized yet!");
        }

        // Reads the given store's content into the existing instance, so data layers already built
        // on it keep using the same object.
        InMemoryDataStoreDefaultInstance.ReadFromInMemoryDataStore(actualInMemoryDataStore);
    }

    public bool TryClearCurrentInMemoryDataStore()
    {
        // Returns false when no in-memory store exists yet or the store does not implement
        // IDataStoreForTests.
        if (InMemoryDataStoreDefaultInstance is IDataStoreForTests inMemory)
        {
            inMemory.ClearDatabase(); //clears all data, but the dataset object is not changed
            return true;
        }

        return false;
    }

    protected void UpdateInMemoryConnectionString(ref string connectionString)
    {
        // Leaves the connection string unchanged when the data file exists and is non-empty, so
        // the provider reads from that file.
        if (!System.IO.File.Exists(InMemoryDataStoreFileNamePath) || new FileInfo(InMemoryDataStoreFileNamePath).Length == 0)
        {
            connectionString = InMemoryDataStore.GetConnectionStringInMemory(false);
        }
    }

    /// <summary>
    /// Static, so it always parses the main connection string from app config, not a subclass's
    /// CreateConnectionString result.
    /// </summary>
    public static string InMemoryDataStoreFileNamePath
    {
        get
        {
            string connectionString = null;
            // The pattern captures up to the first semicolon after it; for "Data Source=a.xml;" the
            // path is "a.xml". It returns null when there is no match.
            var expression = new Regex(@"Data Source=(?<fileName>[^;]*);", RegexOptions.IgnoreCase);
            var match = expression.Match(AppConfigManager.GetMainDatabaseConnectionString().Value);
            if (match.Success)
            {
                connectionString = match.Groups["fileName"].Value;
            }
            return connectionString;
        }
    }

    public static void ClearInMemoryDataStore()
    {
        if (System.IO.File.Exists(InMemoryDataStoreFileNamePath))
        {
            // Truncates rather than deletes the file; a zero length makes
            // UpdateInMemoryConnectionString skip loading it.
            System.IO.File.WriteAllText(InMemoryDataStoreFileNamePath, string.Empty);
        }
    }

    public bool IsInMemoryDataStore() => GetInMemoryDataStore() != null;

    public InMemoryDataStore? GetInMemoryDataStore()
    {
        return InMemoryDataStoreDefaultInstance;
    }

    public void SaveToInMemoryDataStore()
    {
        if (IsInMemoryDataStore())
        {
            // Persists the live store as XML to the path from the main connection string.
            GetInMemoryDataStore()!.WriteXml(InMemoryDataStoreFileNamePath);
        }
    }

    /// <summary>
    /// Separate from _lock so creating the in-memory store cannot deadlock with data layer
    /// creation, which already holds _lock.
    /// </summary>
    private readonly object InMemoryLockedObject = new();

    #endregion InMemoryDataStore

    /// <summary>
    /// Meant for a using block: while open, the factory builds a simple layer that creates schema;
    /// disposing restores normal settings.
    /// </summary>
    public IDisposable CreateUpdateDatabaseScope() => new DatabaseUpdateScope(this);

    private sealed class DatabaseUpdateScope : IDisposable
    {
        private ElrivioDataLayerFactory? _factory;
        private readonly MainDataStore _dataStore;

        public DatabaseUpdateScope(ElrivioDataLayerFactory factory)
        {
            _factory = factory;
            // Saved so Dispose can restore the original main store kind.
            _dataStore = factory.Options.MainDataStore;

            // Existing layers are dropped first so the next GetDataLayer builds one with the new
            // AutoCreateOption.
            _factory.DisposeDataLayers();
            // In-memory stores may create the database as well; real databases only get schema
            // changes.
            _factory.AutoCreateOption =
                factory.DatabaseProvider == DatabaseProviderType.InMemory
                    ? AutoCreateOption.DatabaseAndSchema
                    : AutoCreateOption.SchemaOnly;

            _factory.Options.MainDataStore = MainDataStore.Simple;
        }

        public void Dispose()
        {
            // Restores the fixed default SchemaAlreadyExists, not the value that was set before
            // the scope.
            _factory!.AutoCreateOption =
                AutoCreateOption.SchemaAlreadyExists;

            _factory!.Options.MainDataStore = _dataStore;
            // Drops the update-time simple layer so the next request builds a layer with the
            // restored settings.
            _factory.DisposeDataLayers();
            _factory = null!;
            GC.SuppressFinalize(this);
        }
    }
}
