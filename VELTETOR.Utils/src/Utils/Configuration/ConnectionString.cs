using System.Collections.Frozen;
using System.ComponentModel;
using System.Text.RegularExpressions;
using VELTETOR.Utils.Security;

namespace VELTETOR.Utils.Configuration;

public partial class ConnectionString
{
    /// <summary>
    /// Default 75
    /// </summary>
    [DefaultValue(75)]
    public static byte CacheSize { get; set; } = 75;

    /// <summary>
    /// Enabled caching creates new ConnectionString object only once for identical connection strings.
    /// Default true
    /// </summary>
    [DefaultValue(true)]
    public static bool CacheEnabled { get; set; } = true;

    /// <summary>
    /// Part names are matched after lowercasing, so these also match "Password" and "User ID".
    /// Other spellings such as "pwd" or "uid" are not touched by encryption or GetPassword.
    /// </summary>
    private const string _psw = "password";
    private const string _userId = "user id";

    /// <summary>
    /// Connection string can contain XPO provider! To get connection string without XPO provider, use ValueWithoutXpoProvider
    /// </summary>
    public string Value { get; }

    public string ValueWithoutXpoProvider { get; }
    public string XpoProvider { get; }
    public string ProviderName { get; }
    public string Database { get; }
    public DatabaseProviderType DatabaseProvider { get; }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Key { get; }

    /// <summary>
    /// Flags let the Password and PasswordAndUser modes share one encrypt and one decrypt routine;
    /// Psw | User is 3.
    /// </summary>
    [Flags]
    private enum ConnectionStringTextPart : byte
    {
        Psw = 1,
        User = 2,
    }

    /// <summary>
    /// Process-wide default used whenever a caller passes no encryption.
    /// </summary>
    private static IConnectionStringEncryption _encryption = new Security.Connection.AesConnectionStringEncryption();
    private static readonly object _lock = new();
    /// <summary>
    /// Readers look entries up without taking _lock. Writers never change this dictionary; they
    /// swap in a new frozen copy under _lock, so a reader sees either the old or the new snapshot.
    /// Keys are the exact strings callers pass, compared case-sensitively, so the same connection
    /// written with another part order or casing gets its own entry.
    /// </summary>
    private static System.Collections.Frozen.FrozenDictionary<string, ConnectionString> _cache;
    /// <summary>
    /// Holds keys in insertion order for first-in, first-out eviction, and always holds the same
    /// keys as _cache.
    /// </summary>
    private static readonly Queue<string> _cacheQueue = new();

    static ConnectionString()
    {
        // Starts empty so readers can query the cache without a null check.
        _cache = (new Dictionary<string, ConnectionString>()).ToFrozenDictionary();
    }

    private ConnectionString(
        string connectionString,
        string connectionStringWithoutXpoProvider,
        string providerName,
        string xpoProvider,
        string databaseName,
        DatabaseProviderType databaseProvider)
    {
        Value = connectionString;
        ValueWithoutXpoProvider = connectionStringWithoutXpoProvider;
        ProviderName = providerName;
        XpoProvider = xpoProvider;
        Database = databaseName;
        DatabaseProvider = databaseProvider;

        // Values are lowercased too, so two strings that differ only in a password's case share a
        // Key.
        Key = connectionString.ToLowerInvariant();
    }

    private static void SetSqliteDatabaseName(ConnectionStringParser parser, string databaseName)
    {
        //https://learn.microsoft.com/en-us/dotnet/standard/data/sqlite/connection-strings
        parser.SetPart("Data Source", databaseName, insertIfNotFound: true);
    }

    private static string GetSqliteDatabaseName(ConnectionStringParser parser)
    {
        if (parser.TryGetPart("Data Source", out string databaseName))
        {
            return databaseName;
        }

        return string.Empty;
    }

    private static string GetFirebirdDatabaseName(ConnectionStringParser parser)
    {
        if (parser.TryGetPart("Database", out string databaseName))
        {
            return databaseName;
        }

        return string.Empty;
    }

    private static void SetFirebirdDatabaseName(ConnectionStringParser parser, string databaseName)
    {
        parser.SetPart("Database", databaseName, insertIfNotFound: true);
    }

    private static string GetPostgresDatabaseName(ConnectionStringParser parser)
    {
        if (parser.TryGetPart("Database", out string databaseName))
        {
            return databaseName;
        }

        return string.Empty;
    }

    private static void SetPostgresDatabaseName(ConnectionStringParser parser, string databaseName)
    {
        //https://www.npgsql.org/doc/connection-string-parameters.html
        parser.SetPart("Database", databaseName, insertIfNotFound: true);
    }

    private static string GetMssqlDatabaseName(ConnectionStringParser parser)
    {
        // Only "Initial Catalog" is read. A SQL Server string that names its database with
        // "Database=" yields an empty name, and Create then throws.
        if (parser.TryGetPart("initial catalog", out string databaseName))
        {
            return databaseName;
        }

        return string.Empty;
    }

    private static void SetMssqlDatabaseName(ConnectionStringParser parser, string databaseName)
    {
        //https://docs.microsoft.com/en-us/sql/connect/ado-net/sql/connection-string-syntax?view=sql-server-ver15
        //https://learn.microsoft.com/en-us/dotnet/api/microsoft.data.sqlclient.sqlconnectionstringbuilder.initialcatalog?view=sqlclient-dotnet-standard-5.1
        parser.SetPart("Initial Catalog", databaseName, insertIfNotFound: true);
    }

    private static string GetOracleDatabaseName(ConnectionStringParser parser)
    {
        // Data Source wins over Service Name when both are present.
        if (parser.TryGetPart("Data Source", out string databaseName))
        {
            return databaseName;
        }

        //Note: Perhaps a new data provider, since the connection string data must be omitted.
        if (parser.TryGetPart("Service Name", out databaseName))
        {
            return databaseName;
        }

        return string.Empty;
    }

    private static void SetOracleDatabaseName(ConnectionStringParser parser, string databaseName)
    {
        //https://docs.oracle.com/en/database/oracle/oracle-database/23/odpnt/ConnectionString.html
        parser.SetPart("Data Source", databaseName, insertIfNotFound: true);
    }

    /// <summary>
    /// Points the same server at its administrative database: master for SQL Server, postgres for
    /// PostgreSQL, CDB$ROOT for Oracle. Pooling is switched off only in the PostgreSQL and Oracle
    /// results. Other providers get an equivalent of this connection string back. Rewritten values
    /// are written without quotes.
    /// </summary>
    public ConnectionString GetMasterConnectionString()
    {
        if (DatabaseProvider == DatabaseProviderType.Mssql)
        {
            ConnectionStringParser parser = ConnectionStringParser.Create(Value);
            parser.SetPart("Initial Catalog", "master", insertIfNotFound: true);
            return Get(parser.GetConnectionString(), DatabaseProvider);
        }

        if (DatabaseProvider == DatabaseProviderType.Postgres)
        {
            ConnectionStringParser parser = ConnectionStringParser.Create(Value);
            parser.SetPart("database", "postgres", insertIfNotFound: true);
            parser.SetPart("pooling", "false", insertIfNotFound: true);
            return Get(parser.GetConnectionString(), DatabaseProvider);
        }

        if (DatabaseProvider == DatabaseProviderType.Oracle)
        {
            ConnectionStringParser parser = ConnectionStringParser.Create(Value);
            // An explicit Service Name part is rewritten in place; otherwise the service is looked
            // for inside Data Source. With neither part present, only Pooling changes.
            if (parser.HasPart("Service Name"))
            {
                parser.SetPart("Service Name", "CDB$ROOT", insertIfNotFound: true);
            }
            else if (parser.HasPart("Data Source"))
            {
                string dataSource = parser.GetPart("Data Source");
                if (!string.IsNullOrEmpty(dataSource) && dataSource.Contains("SERVICE_NAME", StringComparison.OrdinalIgnoreCase))
                {
                    // Only the SERVICE_NAME value up to the next ')' is replaced, e.g.
                    // (CONNECT_DATA=(SERVICE_NAME=orclpdb)) becomes
                    // (CONNECT_DATA=(SERVICE_NAME=CDB$ROOT)).
                    string updatedDataSource = OracleRegex().Replace(dataSource, "SERVICE_NAME=CDB$ROOT");
                    parser.SetPart("Data Source", updatedDataSource, insertIfNotFound: true);
                }
                else
                {
                    // Easy connect form [//]host[:port]/service: only the service part is replaced.
                    // A TNS alias carries no service to rewrite and is kept as it is.
                    int start = dataSource.StartsWith("//", StringComparison.Ordinal) ? 2 : 0;
                    int slash = dataSource.IndexOf('/', start);
                    if (slash >= 0)
                    {
                        parser.SetPart("Data Source", dataSource[..(slash + 1)] + "CDB$ROOT", insertIfNotFound: true);
                    }
                }
            }

            parser.SetPart("Pooling", "false", insertIfNotFound: true);
            return Get(parser.GetConnectionString(), DatabaseProvider);
        }

        return Get(Value, DatabaseProvider);
    }

    /// <summary>
    /// Copy current connection string, but replace database name written in parameter
    /// </summary>
    /// <param name="newDatabaseName"></param>
    /// <returns></returns>
    public ConnectionString Clone(string? newDatabaseName = null)
    {
        // Without a new name, and for InMemory, which has no database name to change, an
        // equivalent connection string is returned. With caching on it may be a different instance
        // from this one.
        if (string.IsNullOrWhiteSpace(newDatabaseName) || DatabaseProvider == DatabaseProviderType.InMemory)
        {
            return Get(Value, DatabaseProvider);
        }

        ConnectionStringParser parser = ConnectionStringParser.Create(Value);
        switch (DatabaseProvider)
        {
            case DatabaseProviderType.Postgres:
                SetPostgresDatabaseName(parser, newDatabaseName);
                break;
            case DatabaseProviderType.Mssql:
                SetMssqlDatabaseName(parser, newDatabaseName);
                break;
            case DatabaseProviderType.Sqlite:
                SetSqliteDatabaseName(parser, newDatabaseName);
                break;
            case DatabaseProviderType.Firebird:
                SetFirebirdDatabaseName(parser, newDatabaseName);
                break;
            case DatabaseProviderType.Oracle:
                SetOracleDatabaseName(parser, newDatabaseName);
                break;
            case DatabaseProviderType.InMemory:
                return Get(parser.GetConnectionString(), DatabaseProvider);
            default:
                throw ElrivioNotSupportedException.Create(DatabaseProvider);
        }

        return Get(parser.GetConnectionString(), DatabaseProvider);
    }

    /// <summary>
    /// Connection string can contain XPO provider! Use Value to get original connection string, use ValueWithoutXpoProvider to get connection string without XPO provider.
    /// </summary>
    /// <param name="connectionStringWithXpoProvider"></param>
    /// <returns></returns>
    public static ConnectionString Get(string connectionStringWithXpoProvider)
    {
        if (!CacheEnabled)
        {
            return Create(connectionStringWithXpoProvider, null, null);
        }

        // All three Get overloads share this cache, and it is looked up by string only. Once a
        // string is cached, later calls get that instance even if they pass another provider name
        // or type; the provider arguments matter only on the call that creates the entry.
        if (_cache.TryGetValue(connectionStringWithXpoProvider, out var cachedValue))
        {
            return cachedValue;
        }

        //Lock creation of new connection string, so no two connection strings will not be added to cache
        lock (_lock)
        {
            // Checked again inside the lock because another thread may have added the key since
            // the unlocked lookup. Without this check the key would be created twice and queued
            // twice.
            if (_cache.TryGetValue(connectionStringWithXpoProvider, out cachedValue))
            {
                return cachedValue;
            }
            else
            {
                cachedValue = Create(connectionStringWithXpoProvider, null, null);
                AddToCache(connectionStringWithXpoProvider, cachedValue);
            }
        }

        return cachedValue;
    }

    public static ConnectionString Get(string connectionString, string? providerName)
    {
        if (!CacheEnabled)
        {
            return Create(connectionString, providerName, null);
        }

        if (_cache.TryGetValue(connectionString, out var cachedValue))
        {
            return cachedValue;
        }

        //Lock creation of new connection string, so no two connection strings will not be added to cache
        lock (_lock)
        {
            if (_cache.TryGetValue(connectionString, out cachedValue))
            {
                return cachedValue;
            }
            else
            {
                cachedValue = Create(connectionString, providerName, null);
                AddToCache(connectionString, cachedValue);
            }
        }

        return cachedValue;
    }

    public static ConnectionString Get(string connectionString, DatabaseProviderType databaseProvider)
    {
        if (!CacheEnabled)
        {
            return Create(connectionString, null, databaseProvider);
        }

        if (_cache.TryGetValue(connectionString, out var cachedValue))
        {
            return cachedValue;
        }

        //Lock creation of new connection string, so no two connection strings will not be added to cache
        lock (_lock)
        {
            if (_cache.TryGetValue(connectionString, out cachedValue))
            {
                return cachedValue;
            }
            else
            {
                cachedValue = Create(connectionString, null, databaseProvider);
                AddToCache(connectionString, cachedValue);
            }
        }

        return cachedValue;
    }

    /// <summary>
    /// Must run under _lock: it reads _cache, builds a changed copy and publishes it, so two
    /// unsynchronised callers would lose one another's entry. Each add evicts at most one key, so
    /// lowering CacheSize later does not shrink a fuller cache. Example: with CacheSize 75 and 75
    /// keys queued, the 76th add removes the first key queued and the count stays 75. With
    /// CacheSize 0 the first add dequeues an empty queue and throws.
    /// </summary>
    private static void AddToCache(string key, ConnectionString connectionString)
    {
        //Faster access for fresh connection strings
        var newCache = _cache.ToDictionary();

        //Prevent cache from growing too big
        if (_cacheQueue.Count >= CacheSize)
        {
            string oldestCachedValue = _cacheQueue.Dequeue();
            newCache.Remove(oldestCachedValue);
        }

        newCache[key] = connectionString;
        _cacheQueue.Enqueue(key);

        _cache = newCache.ToFrozenDictionary();
    }

    /// <summary>
    /// Normalises the input first: part names are lowercased, parts are sorted by name, and quotes
    /// are kept only where the parser found them. Example:
    /// "Server=s;Database=d;XpoProvider=ElrivioPostgres" gives Value
    /// "database=d;server=s;xpoprovider=ElrivioPostgres" and ValueWithoutXpoProvider
    /// "database=d;server=s".
    /// </summary>
    private static ConnectionString Create(string connectionString, string? providerName, DatabaseProviderType? databaseProvider)
    {
        string? xpoProvider = null;
        string? databaseName = null;
        string? connectionStringWithoutXpoProvider = null;

        var parser = ConnectionStringParser.Create(connectionString);
        connectionString = parser.GetConnectionString();

        //Read XPO provider from connection string
        if (parser.TryGetPart("xpoprovider", out string xpoProviderPart))
        {
            xpoProvider = xpoProviderPart;
            parser.RemovePart("xpoprovider");
        }

        connectionStringWithoutXpoProvider = parser.GetConnectionString();

        // Precedence: an explicit DatabaseProvider wins and the provider name is rebuilt from it,
        // so a ProviderName passed with it is ignored. A ProviderName alone is mapped to the type.
        // With neither, the xpoprovider part decides.
        if (string.IsNullOrWhiteSpace(providerName) && !databaseProvider.HasValue)
        {
            //We want to autodetect database provider
            if (string.IsNullOrWhiteSpace(xpoProvider))
            {
                var maskedParser = ConnectionStringParser.Create(connectionString);
                if (maskedParser.HasPart(_psw))
                {
                    maskedParser.SetPart(_psw, "***");
                }

                throw new InvalidOperationException(
                    "Cannot determine database provider from provided parameters. You must specify ProviderName, DatabaseProvider or send connection string with XPO provider! ConnectionString: " + maskedParser.GetConnectionString());
            }

            databaseProvider = GetDatabaseProviderFromXpoProvider(xpoProvider);
            providerName = GetProviderNameFromDatabaseProvider(databaseProvider.Value);
        }
        else if (databaseProvider.HasValue)
        {
            providerName = GetProviderNameFromDatabaseProvider(databaseProvider.Value);
        }
        else if (!string.IsNullOrWhiteSpace(providerName))
        {
            // An alias such as System.Data.SqlClient stays as ProviderName exactly as given; only
            // the type is derived from it.
            databaseProvider = GetDatabaseProviderFromProviderName(providerName);
        }

        if (!databaseProvider.HasValue)
        {
            throw new InvalidOperationException("Internal error 'databaseProvider' must be set!");
        }

        // Every provider except InMemory must carry its database part. An empty name throws below,
        // so Get rejects such strings.
        databaseName = GetDatabaseName(parser, databaseProvider.Value);

        if (string.IsNullOrWhiteSpace(databaseName))
        {
            throw new InvalidOperationException("Internal error 'databaseName' must be set!");
        }

        if (string.IsNullOrWhiteSpace(providerName))
        {
            throw new InvalidOperationException("Internal error 'providerName' must be set!");
        }

        connectionStringWithoutXpoProvider = parser.GetConnectionString();
        return new ConnectionString(connectionString, connectionStringWithoutXpoProvider, providerName,
            xpoProvider, databaseName, databaseProvider.Value);
    }

    /// <summary>
    /// Matching ignores case. No xpo provider maps to Firebird, so a Firebird string must come with
    /// ProviderName or DatabaseProvider.
    /// </summary>
    private static DatabaseProviderType GetDatabaseProviderFromXpoProvider(string xpoProvider)
    {
        return xpoProvider.ToLowerInvariant() switch
        {
            "elriviomssqlserver" => DatabaseProviderType.Mssql,
            "elrivioinmemorydatastoreprovider" => DatabaseProviderType.InMemory,
            "elriviopostgres" => DatabaseProviderType.Postgres,
            "elriviopostgis" => DatabaseProviderType.Postgres,
            "elriviosqlite" => DatabaseProviderType.Sqlite,
            "elriviospatialite" => DatabaseProviderType.Sqlite,
            "elriviooracle" => DatabaseProviderType.Oracle,
            _ => throw new InvalidOperationException($"Database provider for xpo provider '{xpoProvider}' was not found!")
        };
    }

    private static string GetProviderNameFromDatabaseProvider(DatabaseProviderType databaseProvider)
    {
        return databaseProvider switch
        {
            DatabaseProviderType.Unknown => throw ElrivioNotSupportedException.Create(databaseProvider),
            DatabaseProviderType.Mssql => "Microsoft.Data.SqlClient",
            DatabaseProviderType.Sqlite => "Microsoft.Data.Sqlite",
            DatabaseProviderType.Postgres => "Npgsql",
            DatabaseProviderType.Firebird => "FirebirdSql.Data.FirebirdClient",
            DatabaseProviderType.InMemory => "InMemoryDataStore",
            DatabaseProviderType.Oracle => "Oracle.ManagedDataAccess.Client",
            _ => throw ElrivioNotSupportedException.Create(databaseProvider)
        };
    }

    /// <summary>
    /// Matching ignores case. Two names map to Mssql and two to Sqlite, but the reverse mapping
    /// yields only the Microsoft.Data names.
    /// </summary>
    private static DatabaseProviderType GetDatabaseProviderFromProviderName(string providerName)
    {
        return providerName.ToLowerInvariant() switch
        {
            "microsoft.data.sqlclient" => DatabaseProviderType.Mssql,
            "system.data.sqlclient" => DatabaseProviderType.Mssql,
            "inmemorydatastore" => DatabaseProviderType.InMemory,
            "npgsql" => DatabaseProviderType.Postgres,
            "microsoft.data.sqlite" => DatabaseProviderType.Sqlite,
            "system.data.sqlite" => DatabaseProviderType.Sqlite,
            "firebirdsql.data.firebirdclient" => DatabaseProviderType.Firebird,
            "oracle.manageddataaccess.client" => DatabaseProviderType.Oracle,
            _ => throw new InvalidOperationException($"Database provider for provider name '{providerName}' was not found!")
        };
    }

    private static string GetDatabaseName(ConnectionStringParser parser, DatabaseProviderType databaseProvider)
    {
        return databaseProvider switch
        {
            DatabaseProviderType.Unknown => throw ElrivioNotSupportedException.Create(databaseProvider),
            DatabaseProviderType.Mssql => GetMssqlDatabaseName(parser),
            DatabaseProviderType.Sqlite => GetSqliteDatabaseName(parser),
            DatabaseProviderType.Postgres => GetPostgresDatabaseName(parser),
            DatabaseProviderType.Firebird => GetFirebirdDatabaseName(parser),
            DatabaseProviderType.Oracle => GetOracleDatabaseName(parser),
            DatabaseProviderType.InMemory => "InMemory",
            _ => throw ElrivioNotSupportedException.Create(databaseProvider)
        };
    }

    /// <summary>
    /// Reads the "password" part of Value as stored. Returns null when the part is absent and an
    /// empty string for "password=".
    /// </summary>
    public string? GetPassword()
    {
        var parser = ConnectionStringParser.Create(Value);
        if (parser.TryGetPart(_psw, out string? password))
        {
            return password;
        }

        return null;
    }

    /// <summary>
    /// Returns text, not a ConnectionString, so nothing is parsed into the cache here. The password
    /// modes return the string normalised, with lowercased and sorted names; None returns the input
    /// unchanged, and Full encrypts the input as written. Decrypt must be given the same mode and
    /// encryption.
    /// </summary>
    public static string Encrypt(Security.ConnectionStringEncryptionMode mode, string connectionString, IConnectionStringEncryption? encryption = null)
    {
        return mode switch
        {
            Security.ConnectionStringEncryptionMode.None => connectionString,
            Security.ConnectionStringEncryptionMode.Password => EncryptParts(connectionString, ConnectionStringTextPart.Psw, encryption),
            Security.ConnectionStringEncryptionMode.PasswordAndUser => EncryptParts(connectionString, ConnectionStringTextPart.Psw | ConnectionStringTextPart.User, encryption),
            Security.ConnectionStringEncryptionMode.Full => (encryption ?? _encryption).Encrypt(connectionString),
            _ => throw ElrivioNotSupportedException.Create(mode),
        };
    }

    /// <summary>
    /// Blank or missing parts are left as they are, so encrypting a string without a password
    /// changes only its part order and name casing. Encrypted values are written without quotes.
    /// </summary>
    private static string EncryptParts(string connectionString, ConnectionStringTextPart parts, IConnectionStringEncryption? encryption = null)
    {
        encryption ??= _encryption;
        var parser = ConnectionStringParser.Create(connectionString);

        if (parts.HasFlag(ConnectionStringTextPart.Psw))
        {
            if (parser.TryGetPart(_psw, out string? password) && !string.IsNullOrWhiteSpace(password))
            {
                var encryptedValue = encryption.Encrypt(password);
                parser.SetPart(_psw, encryptedValue);
            }
        }

        if (parts.HasFlag(ConnectionStringTextPart.User))
        {
            if (parser.TryGetPart(_userId, out string? userId) && !string.IsNullOrWhiteSpace(userId))
            {
                var encryptedValue = encryption.Encrypt(userId);
                parser.SetPart(_userId, encryptedValue);
            }
        }

        return parser.GetConnectionString();
    }

    /// <summary>
    /// Unlike Encrypt, this returns a cached ConnectionString, so the decrypted text needs a
    /// provider: either providerName or an xpoprovider part.
    /// </summary>
    public static ConnectionString Decrypt(Security.ConnectionStringEncryptionMode mode,
        string connectionString, string? providerName = null, IConnectionStringEncryption? encryption = null)
    {
        string decryptedConnectionString = mode switch
        {
            Security.ConnectionStringEncryptionMode.None => connectionString,
            Security.ConnectionStringEncryptionMode.Password => DecryptParts(connectionString, ConnectionStringTextPart.Psw, encryption),
            Security.ConnectionStringEncryptionMode.PasswordAndUser => DecryptParts(connectionString, ConnectionStringTextPart.Psw | ConnectionStringTextPart.User, encryption),
            Security.ConnectionStringEncryptionMode.Full => (encryption ?? _encryption).Decrypt(connectionString),
            _ => throw ElrivioNotSupportedException.Create(mode),
        };

        return Get(decryptedConnectionString, providerName);
    }

    private static string DecryptParts(string connectionStringWithXpoProvider, ConnectionStringTextPart parts, IConnectionStringEncryption? encryption = null)
    {
        encryption ??= _encryption;
        var parser = ConnectionStringParser.Create(connectionStringWithXpoProvider);

        if (parts.HasFlag(ConnectionStringTextPart.Psw))
        {
            if (parser.TryGetPart(_psw, out string? password) && !string.IsNullOrWhiteSpace(password))
            {
                var encryptedValue = encryption.Decrypt(password);
                parser.SetPart(_psw, encryptedValue);
            }
        }

        if (parts.HasFlag(ConnectionStringTextPart.User))
        {
            if (parser.TryGetPart(_userId, out string? userId) && !string.IsNullOrWhiteSpace(userId))
            {
                var encryptedValue = encryption.Decrypt(userId);
                parser.SetPart(_userId, encryptedValue);
            }
        }

        return parser.GetConnectionString();
    }

    /// <summary>
    /// Swaps the default for every later call in the process that passes no encryption. Strings
    /// encrypted with the old default then need it passed explicitly to be decrypted.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static void ChangeConnectionStringEncryption(IConnectionStringEncryption encryption)
    {
        ElrivioArgumentException.ThrowIfNull(encryption, nameof(encryption));
        _encryption = encryption;
    }

    /// <summary>
    /// cs-CZ is the culture used for the case-insensitive match.
    /// </summary>
    #if !NETFRAMEWORK
    [GeneratedRegex("SERVICE_NAME\\s*=\\s*[^)]+", RegexOptions.IgnoreCase, "cs-CZ")]
    #endif
    private static partial Regex OracleRegex();
}
