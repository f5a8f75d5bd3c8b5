// Stands in for DevExpress.Xpo.DB (data store contracts, provider registry, provider factories), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace DevExpress.Xpo.DB
{
    /// <summary>Where the rows live: reads with selects, writes with modification statements, creates tables on request.</summary>
    public interface IDataStore
    {
        AutoCreateOption AutoCreateOption { get; }
        UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables);
        SelectedData SelectData(params SelectStatement[] selects);
        ModificationResult ModifyData(params ModificationStatement[] dmlStatements);
    }

    /// <summary>Test support: empties the store while keeping the store object (and its tables) in place.</summary>
    public interface IDataStoreForTests
    {
        void ClearDatabase();
    }

    /// <summary>Carries commands other than statements, such as direct SQL text, to a store that supports them.</summary>
    public interface ICommandChannel
    {
        object Do(string command, object args);
    }

    /// <summary>The direct-SQL commands a command channel understands; the argument is a <see cref="Query"/>.</summary>
    public static class CommandChannelHelper
    {
        public const string Command_ExecuteScalarSQL = "ExecuteScalarSQL";
        public const string Command_ExecuteQuerySQL = "ExecuteQuerySQL";
        public const string Command_ExecuteNonQuerySQL = "ExecuteNonQuerySQL";

        /// <summary>Builds the query of a direct SQL call from its parameter names and values.</summary>
        public static Query PrepareQuery(string sql, string[] parameterNames, QueryParameterCollection parameters)
        {
            parameters ??= new QueryParameterCollection();
            var names = new List<string>();
            for (var i = 0; i < parameters.Count; i++)
            {
                names.Add(parameterNames != null && i < parameterNames.Length ? parameterNames[i] : "p" + i);
            }

            return new Query(sql, parameters, names);
        }

        public static QueryParameterCollection PrepareParameters(object[] values)
        {
            var result = new QueryParameterCollection();
            if (values != null)
            {
                foreach (var value in values)
                {
                    result.Add(value as DevExpress.Data.Filtering.OperandValue ?? new DevExpress.Data.Filtering.OperandValue(value));
                }
            }

            return result;
        }
    }

    /// <summary>Creates a data store from a connection string (without its XpoProvider part).</summary>
    public delegate IDataStore DataStoreCreationFromStringDelegate(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect);

    /// <summary>Base of data stores; also the registry of the provider names connection strings may name.</summary>
    public abstract class DataStoreBase : IDataStore
    {
        private static readonly object registrySync = new object();
        private static readonly Dictionary<string, DataStoreCreationFromStringDelegate> providers = new Dictionary<string, DataStoreCreationFromStringDelegate>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<ProviderFactory> factories = new List<ProviderFactory>();

        /// <summary>The key of the provider part of a connection string.</summary>
        public const string XpoProviderTypeParameterName = "XpoProvider";

        static DataStoreBase()
        {
            providers[InMemoryDataStore.XpoProviderTypeString] = InMemoryDataStore.CreateProviderFromString;
        }

        protected DataStoreBase(AutoCreateOption autoCreateOption)
        {
            AutoCreateOption = autoCreateOption;
        }

        public AutoCreateOption AutoCreateOption { get; protected set; }

        public abstract UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params DBTable[] tables);
        public abstract SelectedData SelectData(params SelectStatement[] selects);
        public abstract ModificationResult ModifyData(params ModificationStatement[] dmlStatements);

        /// <summary>Registers the function that creates stores for connection strings naming <paramref name="providerKey"/>.</summary>
        public static void RegisterDataStoreProvider(string providerKey, DataStoreCreationFromStringDelegate createProviderDelegate)
        {
            lock (registrySync)
            {
                providers[providerKey] = createProviderDelegate;
            }
        }

        public static void RegisterFactory(ProviderFactory providerFactory)
        {
            lock (registrySync)
            {
                factories.RemoveAll(f => string.Equals(f.ProviderKey, providerFactory.ProviderKey, StringComparison.OrdinalIgnoreCase));
                factories.Add(providerFactory);
            }
        }

        public static ProviderFactory[] Factories
        {
            get
            {
                lock (registrySync)
                {
                    return factories.ToArray();
                }
            }
        }

        public static ProviderFactory GetFactory(string providerKey)
        {
            lock (registrySync)
            {
                return factories.FirstOrDefault(f => string.Equals(f.ProviderKey, providerKey, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>Creates the store a connection string names through its XpoProvider part.</summary>
        public static IDataStore QueryDataStore(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect)
        {
            var providerKey = ExtractProviderKey(connectionString, out var rest);
            if (string.IsNullOrEmpty(providerKey))
            {
                throw new Exceptions.CannotFindAppropriateConnectionProviderException(connectionString);
            }

            DataStoreCreationFromStringDelegate create;
            lock (registrySync)
            {
                providers.TryGetValue(providerKey, out create);
            }

            if (create == null)
            {
                throw new Exceptions.CannotFindAppropriateConnectionProviderException(providerKey);
            }

            return create(rest, autoCreateOption, out objectsToDisposeOnDisconnect);
        }

        /// <summary>Splits the XpoProvider part (and the pooling parts XPO adds) off a connection string; the rest stays as written.</summary>
        public static string ExtractProviderKey(string connectionString, out string rest)
        {
            string providerKey = null;
            var kept = new List<string>();
            foreach (var part in (connectionString ?? string.Empty).Split(';'))
            {
                var index = part.IndexOf('=');
                var key = index < 0 ? part.Trim() : part.Substring(0, index).Trim();
                if (key.Length == 0)
                {
                    continue;
                }

                if (string.Equals(key, XpoProviderTypeParameterName, StringComparison.OrdinalIgnoreCase))
                {
                    providerKey = index < 0 ? null : part.Substring(index + 1).Trim();
                    continue;
                }

                if (string.Equals(key, XpoDefault.PoolParameterName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(key, XpoDefault.PoolSizeParameterName, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(key, XpoDefault.PoolMaxConnectionsParameterName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                kept.Add(part);
            }

            rest = string.Join(";", kept);
            return providerKey;
        }
    }

    /// <summary>Describes a provider for tools: how connection strings are built and what the provider offers.</summary>
    public abstract class ProviderFactory
    {
        public abstract string ProviderKey { get; }
        public abstract IDataStore CreateProviderFromString(string connectionString, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect);
        public abstract IDataStore CreateProviderFromConnection(IDbConnection connection, AutoCreateOption autoCreateOption);
        public abstract IDataStore CreateProvider(Dictionary<string, string> parameters, AutoCreateOption autoCreateOption, out IDisposable[] objectsToDisposeOnDisconnect);
        public abstract string GetConnectionString(Dictionary<string, string> parameters);
        public abstract string[] GetDatabases(string server, string userId, string password);
        public abstract string FileFilter { get; }
        public abstract bool HasIntegratedSecurity { get; }
        public abstract bool HasMultipleDatabases { get; }
        public abstract bool HasPassword { get; }
        public abstract bool HasUserName { get; }
        public abstract bool IsFilebased { get; }
        public abstract bool IsServerbased { get; }
        public abstract bool MeanSchemaGeneration { get; }

        public const string ServerParamID = "Server";
        public const string DatabaseParamID = "Database";
        public const string UserIDParamID = "UserID";
        public const string PasswordParamID = "Password";
        public const string UseIntegratedSecurityParamID = "UseIntegratedSecurity";
        public const string PortParamID = "Port";
    }

    /// <summary>Sizes of the store pools XPO keeps for connection strings that ask for pooling.</summary>
    public static class DataStorePool
    {
        public const int DefaultPoolSize = 8;
        public const int DefaultMaxConnections = 100;
    }
}
