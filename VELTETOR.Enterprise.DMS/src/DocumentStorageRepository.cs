/*
 * Maps connection strings to cached IDocumentStorage instances and holds the one chosen as
 * current. A connection string's DatabaseProvider is turned into a DocumentStorageType, and the
 * factory registered for that type builds the storage. The result is cached by
 * connectionString.Key in a frozen dictionary that is rebuilt under a lock and swapped whole, so
 * lookups read it without locking. Setup must run before the parameterless GetStorage.
 * RegisterStorage replaces a factory and evicts cached storages of that type so later lookups
 * rebuild them.
 */
using System.Collections.Concurrent;
using System.Collections.Frozen;
using VELTETOR.Enterprise.DMS.Storage.InMemory;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Enterprise.DMS;

/// <summary>
/// Documents storage repository.
/// </summary>
public static class DocumentStorageRepository
{
    /// <summary>
    /// The InMemory factory returns this single instance for every connection string, so all
    /// in-memory keys share the same rows.
    /// </summary>
    private static readonly InMemoryDocumentStorage _inMemoryStorage = new();
    private static readonly object _lock = new();
    /// <summary>
    /// Cache keyed by ConnectionString.Key, null until the first storage is created. It is never
    /// changed in place, only replaced by a new frozen copy.
    /// </summary>
    private static FrozenDictionary<string, IDocumentStorage> _storages = null;
    private static IDocumentStorage _currentStorage = null;

    /// <summary>
    /// The static constructor seeds this with the four built-in providers, and RegisterStorage can
    /// replace any entry.
    /// </summary>
    private static ConcurrentDictionary<DocumentStorageType, Func<ConnectionString, IDocumentStorage>> Factories { get; } = new();

    /// <summary>
    /// Current connection string
    /// </summary>
    public static ConnectionString ConnectionString { get; private set; }

    /// <summary>
    /// Gets a value indicating whether the repository is initialized.
    /// </summary>
    public static bool IsInitialized { get; private set; } = false;

    static DocumentStorageRepository()
    {
        Factories.TryAdd(DocumentStorageType.InMemory, _ => _inMemoryStorage);
        Factories.TryAdd(DocumentStorageType.Mssql, x => new Storage.Ado.MssqlDocumentStorage(x));
        Factories.TryAdd(DocumentStorageType.Postgres, x => new Storage.Ado.PostgresDocumentStorage(x));
        Factories.TryAdd(DocumentStorageType.Sqlite, x => new Storage.Ado.SqliteDocumentStorage(x));
    }

    /// <summary>
    /// Setup repository.
    /// </summary>
    /// <param name="connectionString">Connection string for setup.</param>
    public static void Setup(ConnectionString connectionString)
    {
        // Because the storage is resolved first, a provider with no factory throws here and leaves
        // IsInitialized and the previous storage untouched.
        _currentStorage = GetStorage(connectionString);
        ConnectionString = connectionString;
        IsInitialized = true;
    }

    /// <summary>
    /// Gets current document storage.
    /// </summary>
    public static IDocumentStorage GetStorage()
    {
        return IsInitialized ? _currentStorage : throw new InvalidOperationException($"{nameof(DocumentStorageRepository)} is not initialized! Call static {nameof(Setup)}() method.");
    }

    private static IDocumentStorage GetStorage(ConnectionString connectionString)
    {
        // This fast path takes no lock because _storages is only ever replaced by a complete
        // frozen dictionary, so a reader sees either the old or the new snapshot. For example, a
        // second Setup with the same Key returns the instance built the first time.
        if (_storages != null
            && _storages.TryGetValue(connectionString.Key, out var storage))
        {
            // storage is already cached
            return storage;
        }
        // An unknown provider fails inside GetStorageType with NotSupportedException, before any
        // factory lookup.
        var storageType = GetStorageType(connectionString);
        if (Factories.TryGetValue(storageType, out var factoryFunc))
        {
            lock (_lock)
            {
                // Copy-on-write: the current snapshot is copied, the entry is added or
                // overwritten, and then a new frozen dictionary is published.
                var dict = _storages is null ? new Dictionary<string, IDocumentStorage>(capacity: 1) : _storages.ToDictionary();
                storage = factoryFunc(connectionString);
                dict[connectionString.Key] = storage;
                _storages = dict.ToFrozenDictionary();
                return storage;
            }
        }
        throw new InvalidOperationException($"{nameof(IDocumentStorage)} for database provider '{connectionString.DatabaseProvider}' was not found! Call the {nameof(DocumentStorageRepository)}.InitStorage() method!");
    }

    /// <summary>
    ///  Register a factory function that creates an instance of IDocumentStorage for a given database provider type.
    /// </summary>
    /// <param name="storageType">The storage type</param>
    /// <param name="factoryFunc">A function that creates an IDocumentStorage instance for a given database provider type.</param> 
    public static void RegisterStorage(DocumentStorageType storageType, Func<ConnectionString, IDocumentStorage> factoryFunc)
    {
        ElrivioArgumentException.ThrowIfNull(factoryFunc);
        // The old entry is removed before adding, so an existing registration for the type is
        // replaced rather than kept.
        Factories.TryRemove(storageType, out var _);
        Factories.TryAdd(storageType, factoryFunc);

        lock (_lock)
        {
            if(_storages != null)
            {
                var dict = _storages.ToDictionary();
                // Cached storages whose StorageType matches are evicted, so the next lookup for
                // those keys goes through the new factory. ToArray snapshots the matches before
                // they are removed from dict.
                foreach (var item in dict.Where(x => x.Value.StorageType == storageType).ToArray())
                {
                    dict.Remove(item.Key);
                }
                // A new snapshot is published only when something was actually evicted.
                if (dict.Count != _storages.Count)
                {
                    _storages = dict.ToFrozenDictionary();
                }
            }
        }
    }

    /// <summary>
    /// Each provider maps to the storage type of the same name. For example, Sqlite selects the
    /// Sqlite factory, which builds a SqliteDocumentStorage from the connection string.
    /// </summary>
    private static DocumentStorageType GetStorageType(ConnectionString connectionString)
        => connectionString.DatabaseProvider switch
        {
            DatabaseProviderType.InMemory => DocumentStorageType.InMemory,
            DatabaseProviderType.Mssql => DocumentStorageType.Mssql,
            DatabaseProviderType.Postgres => DocumentStorageType.Postgres,
            DatabaseProviderType.Sqlite => DocumentStorageType.Sqlite,
            _ => throw new NotSupportedException($"IDocumentStorage for database provider '{connectionString.DatabaseProvider}' was not found! Call the {nameof(DocumentStorageRepository)}.InitStorage() method!"),
        };
}
