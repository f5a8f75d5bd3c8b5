// Stands in for DevExpress.ExpressApp.Xpo's object space provider (XPObjectSpaceProvider and the data store providers
// it reads its store from), written from this project's callers. The provider makes one data layer over the working
// store and an XPObjectSpace over a new unit of work of it for each object space.
using System;
using System.Data;
using System.Linq;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Updating;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace DevExpress.ExpressApp.Xpo
{
    /// <summary>Gives the data store an object space provider works on.</summary>
    public interface IXpoDataStoreProvider
    {
        string ConnectionString { get; }

        IDataStore CreateWorkingStore(out IDisposable[] disposableObjects);
    }

    /// <summary>The data store of a connection string (its XpoProvider chooses the connection provider).</summary>
    public class ConnectionStringDataStoreProvider : IXpoDataStoreProvider
    {
        public ConnectionStringDataStoreProvider(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }

        /// <summary>A store that may create the database and its tables (the updater extends the schema through it).</summary>
        public IDataStore CreateWorkingStore(out IDisposable[] disposableObjects) =>
            XpoDefault.GetConnectionProvider(ConnectionString, AutoCreateOption.DatabaseAndSchema, out disposableObjects);
    }

    /// <summary>The data store of an open connection (a PostgreSQL or SQL Server one).</summary>
    public class ConnectionDataStoreProvider : IXpoDataStoreProvider
    {
        private readonly IDbConnection connection;

        public ConnectionDataStoreProvider(IDbConnection connection)
        {
            this.connection = connection ?? throw new ArgumentNullException(nameof(connection));
        }

        public string ConnectionString => connection.ConnectionString;

        public IDataStore CreateWorkingStore(out IDisposable[] disposableObjects)
        {
            disposableObjects = new IDisposable[0];
            var option = AutoCreateOption.DatabaseAndSchema;
            var typeName = connection.GetType().Name;
            if (typeName.IndexOf("Npgsql", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return new PostgreSqlConnectionProvider(connection, option);
            }

            if (typeName.IndexOf("SqlConnection", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return new MSSqlConnectionProvider(connection, option);
            }

            throw new NotSupportedException($"No connection provider serves a connection of the type '{connection.GetType().FullName}'.");
        }
    }

    /// <summary>Creates XPObjectSpaces over units of work of one data layer.</summary>
    public class XPObjectSpaceProvider : IObjectSpaceProvider, IDisposable
    {
        private readonly object sync = new object();
        private readonly IXpoDataStoreProvider dataStoreProvider;
        private readonly bool threadSafe;
        private IDataLayer dataLayer;
        private IDisposable[] disposableObjects = new IDisposable[0];
        private Type moduleInfoType;

        /// <summary>A provider over the data store provider; a connection string given here is its ConnectionString.</summary>
        public XPObjectSpaceProvider(string connectionString, IXpoDataStoreProvider dataStoreProvider, ITypesInfo typesInfo, XpoTypeInfoSource typesInfoSource, bool threadSafe, bool useSeparateDataLayers)
        {
            this.dataStoreProvider = dataStoreProvider;
            this.threadSafe = threadSafe;
            ConnectionString = connectionString ?? dataStoreProvider?.ConnectionString;
            TypesInfo = typesInfo ?? XafTypesInfo.Instance;
            XpoTypeInfoSource = typesInfoSource ?? XpoTypesInfoHelper.GetXpoTypeInfoSource();
        }

        public string ConnectionString { get; }

        public ITypesInfo TypesInfo { get; }

        public XpoTypeInfoSource XpoTypeInfoSource { get; }

        public Type ModuleInfoType => moduleInfoType ??= FindModuleInfoType();

        /// <summary>The data layer every object space of this provider works over, created on first use.</summary>
        public IDataLayer DataLayer
        {
            get
            {
                lock (sync)
                {
                    if (dataLayer == null)
                    {
                        var store = dataStoreProvider?.CreateWorkingStore(out disposableObjects);
                        dataLayer = CreateDataLayer(store);
                    }

                    return dataLayer;
                }
            }
        }

        /// <summary>A data store provider of the connection string, else of the open connection.</summary>
        protected static IXpoDataStoreProvider GetDataStoreProvider(string connectionString, IDbConnection connection)
        {
            if (!string.IsNullOrEmpty(connectionString))
            {
                return new ConnectionStringDataStoreProvider(connectionString);
            }

            return connection == null ? null : new ConnectionDataStoreProvider(connection);
        }

        /// <summary>The first class of the types info that records module versions.</summary>
        protected virtual Type FindModuleInfoType() =>
            TypesInfo.PersistentTypes.FirstOrDefault(t => t.Type != null && !t.IsInterface && !t.IsAbstract && typeof(IModuleInfo).IsAssignableFrom(t.Type))?.Type;

        protected virtual IDataLayer CreateDataLayer(IDataStore dataStore) =>
            threadSafe ? new ThreadSafeDataLayer(XpoTypeInfoSource.XPDictionary, dataStore) : (IDataLayer)new SimpleDataLayer(XpoTypeInfoSource.XPDictionary, dataStore);

        protected virtual UnitOfWork CreateUnitOfWork(IDataLayer dataLayer) => new UnitOfWork(dataLayer);

        public IObjectSpace CreateObjectSpace() => CreateObjectSpaceCore();

        protected virtual IObjectSpace CreateObjectSpaceCore() =>
            new XPObjectSpace(TypesInfo, XpoTypeInfoSource, () => CreateUnitOfWork(DataLayer));

        public IObjectSpace CreateUpdatingObjectSpace(bool allowUpdateSchema) => CreateUpdatingObjectSpaceCore(allowUpdateSchema);

        protected virtual XPObjectSpace CreateUpdatingObjectSpaceCore(bool allowUpdateSchema) =>
            new XPObjectSpace(TypesInfo, XpoTypeInfoSource, () => CreateUnitOfWork(DataLayer));

        /// <summary>Creates and extends the tables of the persistent classes and records their object types.</summary>
        public void UpdateSchema()
        {
            var layer = DataLayer;
            var classes = XpoTypeInfoSource.XPDictionary.Classes.OfType<XPClassInfo>().Where(c => c.IsPersistent).ToArray();
            layer.UpdateSchema(false, classes);
            using (var unitOfWork = CreateUnitOfWork(layer))
            {
                unitOfWork.CreateObjectTypeRecords(classes);
                unitOfWork.CommitChanges();
            }
        }

        public void Dispose()
        {
            lock (sync)
            {
                (dataLayer as IDisposable)?.Dispose();
                foreach (var disposable in disposableObjects ?? new IDisposable[0])
                {
                    disposable?.Dispose();
                }

                dataLayer = null;
            }
        }
    }
}
