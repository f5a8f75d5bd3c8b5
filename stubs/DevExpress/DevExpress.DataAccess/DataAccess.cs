// Stands in for DevExpress.DataAccess (object and SQL data sources of dashboards and reports: connection parameters,
// SQL data connections, the connection storage service of the data source wizard, the service container's
// ReplaceService), written from this project's callers (027 ElrivioSqlConnectionStorageService, DashboardWinViewLogic,
// ElrivioWinReportServiceController, the Gantt/TimeLine items). Connections are only described; nothing connects here.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace DevExpress.DataAccess
{
    public class NotifyingCollectionChangedEventArgs<T> : EventArgs
    {
        public NotifyingCollectionChangedEventArgs(IList<T> addedItems, IList<T> removedItems)
        {
            AddedItems = addedItems ?? Array.Empty<T>();
            RemovedItems = removedItems ?? Array.Empty<T>();
        }

        public IList<T> AddedItems { get; }
        public IList<T> RemovedItems { get; }
    }
}

namespace DevExpress.DataAccess.ObjectBinding
{
    /// <summary>A data source over objects: <see cref="DataSource"/> is the bound type or the object itself.</summary>
    public class ObjectDataSource
    {
        public string Name { get; set; }
        public object DataSource { get; set; }
        public string DataMember { get; set; }
    }
}

namespace DevExpress.DataAccess.ConnectionParameters
{
    public abstract class DataConnectionParametersBase
    {
    }

    /// <summary>Connection parameters given as a whole connection string.</summary>
    public class CustomStringConnectionParameters : DataConnectionParametersBase
    {
        public CustomStringConnectionParameters() { }
        public CustomStringConnectionParameters(string connectionString) { ConnectionString = connectionString; }
        public string ConnectionString { get; set; }
    }

    public class PostgreSqlConnectionParameters : DataConnectionParametersBase
    {
        public PostgreSqlConnectionParameters(string serverName, string databaseName, string userName, string password)
        {
            ServerName = serverName;
            DatabaseName = databaseName;
            UserName = userName;
            Password = password;
        }

        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Port { get; set; }
    }
}

namespace DevExpress.DataAccess.Sql
{
    using DevExpress.DataAccess.ConnectionParameters;
    using DevExpress.Xpo.DB;

    /// <summary>A data connection by name (a SQL data connection of a data source).</summary>
    public interface IDataConnection
    {
        string Name { get; }
        string CreateConnectionString();
    }

    public class SqlDataConnection : IDataConnection
    {
        public SqlDataConnection(string name, DataConnectionParametersBase connectionParameters)
        {
            Name = name;
            ConnectionParameters = connectionParameters;
        }

        public string Name { get; set; }
        public DataConnectionParametersBase ConnectionParameters { get; set; }
        public string ProviderKey { get; set; }

        /// <summary>The connection string the parameters describe.</summary>
        public string CreateConnectionString()
        {
            switch (ConnectionParameters)
            {
                case CustomStringConnectionParameters custom:
                    return custom.ConnectionString;
                case PostgreSqlConnectionParameters pg:
                    var text = $"Server={pg.ServerName};Database={pg.DatabaseName};User Id={pg.UserName};Password={pg.Password}";
                    return string.IsNullOrEmpty(pg.Port) ? text : text + ";Port=" + pg.Port;
                default:
                    return null;
            }
        }
    }

    /// <summary>Lists the tables and views a SQL data connection offers; this stand-in reads no schema and lists none.</summary>
    public class DBSchemaProviderEx
    {
        public virtual DBTable[] GetTables(SqlDataConnection connection, params string[] tableList) => Array.Empty<DBTable>();
        public virtual DBTable[] GetViews(SqlDataConnection connection, params string[] viewList) => Array.Empty<DBTable>();
    }
}

namespace DevExpress.DataAccess.Wizard
{
    public enum SensitiveInfoSavingBehavior { Prompt, Always, Never }
}

namespace DevExpress.DataAccess.Wizard.Model
{
    /// <summary>The connection page of the data source wizard: the provider it sets up.</summary>
    public interface IConnectionPage
    {
        void SetProvider(string providerKey);
    }
}

namespace DevExpress.DataAccess.Wizard.Services
{
    using DevExpress.DataAccess.Sql;

    /// <summary>Where the data source wizard finds and saves its SQL connections.</summary>
    public interface IConnectionStorageService
    {
        bool CanSaveConnection { get; }
        bool Contains(string connectionName);
        IEnumerable<SqlDataConnection> GetConnections();
        void SaveConnection(string connectionName, DevExpress.DataAccess.Sql.IDataConnection connection, bool saveCredentials);
    }

    public static class ServiceContainerExtensions
    {
        /// <summary>Removes the service of the given type and adds the given one in its place.</summary>
        public static void ReplaceService(this IServiceContainer container, Type serviceType, object service)
        {
            container.RemoveService(serviceType);
            container.AddService(serviceType, service);
        }

        public static void ReplaceService<T>(this IServiceContainer container, T service, bool promote)
        {
            container.RemoveService(typeof(T), promote);
            container.AddService(typeof(T), service, promote);
        }
    }
}
