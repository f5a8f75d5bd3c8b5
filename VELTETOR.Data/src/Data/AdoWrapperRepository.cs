/*
 * Maps each database provider type to a factory that builds IAdoWrapper instances, keeping the
 * factories in a frozen dictionary that is replaced as a whole on every change. Lookups read the
 * current dictionary without locking. On a miss, the lookup takes the lock, checks again, and then
 * loads the provider's factory type by its assembly-qualified name and instantiates it, or throws.
 * The public Create overloads all go through that lookup, whether they are given a
 * ConnectionString, a raw string with a provider, or a connection string read from app config.
 * Registration copies the map, overwrites the entry and publishes a new frozen map.
 */
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using System;
using System.Collections.Frozen;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Data
{
    public static class AdoWrapperRepository
    {
        /// <summary>
        /// Serializes the copy-and-republish updates of _factories; lookups that hit the fast path
        /// never take it.
        /// </summary>
        private static readonly object _lock = new();
        /// <summary>
        /// Starts empty. Each update builds a new FrozenDictionary and swaps the reference, so a
        /// reader always sees a complete snapshot and never one that is half updated.
        /// </summary>
        private static FrozenDictionary<DatabaseProviderType, IAdoWrapperFactory> _factories = new Dictionary<DatabaseProviderType, IAdoWrapperFactory>().ToFrozenDictionary();

        private static IAdoWrapperFactory GetAdoWrapperFactory(DatabaseProviderType databaseProvider)
        {
            if (!_factories.TryGetValue(databaseProvider, out var factory))
            {
                lock (_lock)
                {
                    // Checks again under the lock because another thread may have added this
                    // provider after the first check failed. Without this check, reflection would
                    // run twice and the second instance would replace the first.
                    if (!_factories.TryGetValue(databaseProvider, out factory))
                    {
                        // Use reflection to get type and create instance if needed:
                        factory = GetByReflection(databaseProvider);
                        // Create a new dictionary:
                        var newFactories = _factories.ToDictionary();
                        // The indexer assignment adds the entry, or replaces one with the same
                        // key.
                        newFactories[databaseProvider] = factory;
                        // Assign it to atomic private field:
                        _factories = newFactories.ToFrozenDictionary();
                    }
                }
            }
            return factory;
        }

        /// <summary>
        /// Only Mssql, Postgres, Sqlite and Firebird have a known type name. Any other provider
        /// value throws at once. throwOnError false makes a type whose assembly cannot be loaded
        /// come back as null, which is then turned into an InvalidOperationException naming the
        /// provider.
        /// </summary>
        private static IAdoWrapperFactory GetByReflection(DatabaseProviderType databaseProvider)
        {
            Type? type = null;

            if (databaseProvider == DatabaseProviderType.Mssql)
            {
                type = Type.GetType("VELTETOR.Data.Mssql.MssqlAdoWrapperFactory, VELTETOR.Data.Mssql", throwOnError: false);
                if (type is null)
                {
                    throw new InvalidOperationException($"AdoWrapperRepository is not initialized for database provider {databaseProvider}! Call AdoWrapperRepository.InitFactory method or reference 'VELTETOR.Data.Mssql' nuget package in your project.");
                }
            }
            else if (databaseProvider == DatabaseProviderType.Postgres)
            {
                type = Type.GetType("VELTETOR.Data.Postgres.PostgresAdoWrapperFactory, VELTETOR.Data.Postgres", throwOnError: false);
                if (type is null)
                {
                    throw new InvalidOperationException($"AdoWrapperRepository is not initialized for database provider {databaseProvider}! Call AdoWrapperRepository.InitFactory method or add 'VELTETOR.Data.Postgres' nuget package in your project.");
                }
            }
            else if (databaseProvider == DatabaseProviderType.Sqlite)
            {
                type = Type.GetType("VELTETOR.Data.Sqlite.SqliteAdoWrapperFactory, VELTETOR.Data.Sqlite", throwOnError: false);
                if (type is null)
                {
                    throw new InvalidOperationException($"AdoWrapperRepository is not initialized for database provider {databaseProvider}! Call AdoWrapperRepository.InitFactory method or add 'VELTETOR.Data.Sqlite' nuget package in your project.");
                }
            }
            else if (databaseProvider == DatabaseProviderType.Firebird)
            {
                type = Type.GetType("VELTETOR.Data.Firebird.FirebirdAdoWrapperFactory, VELTETOR.Data.Firebird", throwOnError: false);
                if (type is null)
                {
                    throw new InvalidOperationException($"AdoWrapperRepository is not initialized for database provider {databaseProvider}! Call AdoWrapperRepository.InitFactory method or add 'VELTETOR.Data.Firebird' nuget package in your project.");
                }
            }
            else
            {
                throw new InvalidOperationException($"AdoWrapperRepository is not initialized for database provider {databaseProvider}! Call AdoWrapperRepository.InitFactory method.");
            }

            // CreateInstance needs a public parameterless constructor. The as cast yields null if
            // the type does not implement IAdoWrapperFactory, and that null is rejected by the
            // following check.
            var factory = Activator.CreateInstance(type) as IAdoWrapperFactory;
            ElrivioArgumentException.ThrowIfNull(factory, nameof(factory));

            return factory;
        }

        // Public methods:

        public static IAdoWrapper Create(ConnectionString connectionString)
        {
            var factory = GetAdoWrapperFactory(connectionString.DatabaseProvider);
            return factory.Create(connectionString);
        }

        public static IAdoWrapper Create(string connectionString, DatabaseProviderType databaseProvider)
        {
            var factory = GetAdoWrapperFactory(databaseProvider);
            // The factory is resolved before the string is parsed, so an unconfigured provider
            // fails before ConnectionString.Get runs.
            var connString = ConnectionString.Get(connectionString, databaseProvider);
            return factory.Create(connString);
        }

        public static IAdoWrapper CreateFromAppConfig()
        {
            // Both config overloads read a connection string and pass it to the single-argument
            // Create, so the provider comes from the config value.
            var connString = AppConfigManager.GetMainDatabaseConnectionString();
            return Create(connString);
        }

        public static IAdoWrapper CreateFromAppConfig(string connectionStringKeyInAppConfig)
        {
            var connString = AppConfigManager.GetConnectionStringByKey(connectionStringKeyInAppConfig);
            return Create(connString);
        }

        /// <summary>
        /// new T() runs once, here. That one instance then serves every later Create for this
        /// provider and replaces any factory already stored for it, including one loaded by
        /// reflection.
        /// </summary>
        public static void RegisterFactory<T>(DatabaseProviderType databaseProvider) where T : IAdoWrapperFactory, new()
        {
            lock (_lock)
            {
                var newFactories = _factories.ToDictionary();
                newFactories[databaseProvider] = new T();
                _factories = newFactories.ToFrozenDictionary();
            }
        }

        /// <summary>
        /// A null or empty argument leaves _factories untouched. Otherwise, entries in the argument
        /// override existing entries for the same provider, and all other existing entries are
        /// kept.
        /// </summary>
        internal static void RegisterFactories(Dictionary<DatabaseProviderType, IAdoWrapperFactory> factories)
        {
            if (factories is null || factories.Count == 0)
            {
                return;
            }

            var newFactories = _factories.ToDictionary();
            foreach (var kvp in factories)
            {
                newFactories[kvp.Key] = kvp.Value;
            }
            _factories = newFactories.ToFrozenDictionary();
        }
    }
}
