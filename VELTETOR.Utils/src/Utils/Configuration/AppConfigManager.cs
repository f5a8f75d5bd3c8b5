using System.Collections.Frozen;
using System.ComponentModel;
using System.Reflection;
using VELTETOR.Utils.Security;
using Microsoft.Extensions.Configuration;

namespace VELTETOR.Utils.Configuration;

public static class AppConfigManager
{
    public const string SYSTEM_LOCAL_APP_DATA_KEY = "system|LocalAppData";
    public const string SYSTEM_APPLICATION_NAME_KEY = "system|ApplicationName";
    public const string SYSTEM_APPLICATION_DIR_KEY = "system|ApplicationDir";
    public const string SYSTEM_APPLICATION_DIR_NAME_KEY = "system|ApplicationDirName";
    private const string DEFAULT_CONNECTION_STRING_NAME = "ConnectionString";
    private const string CON_LINK = "Link";
    private const string CON_STRING = "ConnectionString";
    private const string CON_PROVIDER = "ProviderName";

    private static ConnectionStringEncryptionMode _connectionStringEncryptionMode;
    private static bool _connectionStringSecurityLoaded = false;

    /// <summary>
    /// Connection string encryption mode
    /// </summary>
    public static ConnectionStringEncryptionMode ConnectionStringEncryptionMode
    {
        get
        {
            InitConnectionStringSecurityIfNeeded();
            return _connectionStringEncryptionMode;
        }
    }

    private static void InitConnectionStringSecurityIfNeeded()
    {
        if (_connectionStringSecurityLoaded == false)
        {
            _connectionStringEncryptionMode = GetConnectionEncryptionMode(GetConfiguration());
            _connectionStringSecurityLoaded = true;
        }
    }

    /// <summary>
    /// Method determines Connection string encryption. This method does not require existence of the <see cref="IConnectionStringEncryption"/> instance.
    /// </summary>
#if !DEBUG
    [EditorBrowsable(EditorBrowsableState.Never)]
#endif
    public static ConnectionStringEncryptionMode GetConnectionEncryptionMode(IConfiguration configuration)
    {
        IConfigurationSection appSettingsSection = configuration.GetAppSettings();
        if (appSettingsSection.TryGetEnum("ConnectionStringEncryption", out ConnectionStringEncryptionMode cesc))
        {
            return cesc;
        }

        bool isEncryptionEnabled = appSettingsSection.GetBoolean("IsUseConnectionStringEncryptionEnabled", true);
        return isEncryptionEnabled ? ConnectionStringEncryptionMode.Password : ConnectionStringEncryptionMode.None;
    }

    private static string? ApplicationName { get; set; } = null;

    private static IConfiguration? _configuration = null;

    public static IConfiguration GetConfiguration()
    {
        if (_configuration == null)
        {
            throw new InvalidOperationException("Configuration is not initialized! Call ConfigureOptions() method!");
        }

        return _configuration;
    }

    /// <summary>
    /// Method to configure configuration options
    /// </summary>
    /// <param name="options">Options to configure. For default load order see https://learn.microsoft.com/en-us/aspnet/core/fundamentals/configuration/?view=aspnetcore-8.0#default-configuration </param>
    /// <returns>Configuration instance with given settings.</returns>
    public static IConfiguration ConfigureOptions(Action<ConfigurationOptions> options)
    {
        ConfigurationBuilder configBuilder = new ConfigurationBuilder();
        var configOptions = new ConfigurationOptions(configBuilder);
        options?.Invoke(configOptions);

        ConfigureOptionsByExistingConfiguration(configBuilder.Build(), configOptions.ConnectionStringEncryption);

        return _configuration;
    }

    private static string? _localAppDataPath = null;

    [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(_configuration))]
    internal static void ConfigureOptionsByExistingConfiguration(IConfiguration configuration, IConnectionStringEncryption? encryption)
    {
        if (encryption != null)
        {
            ConnectionString.ChangeConnectionStringEncryption(encryption);
        }

        _configuration = configuration;
        // connection strings read from a previous configuration no longer apply
        _connectionStringCache = null;
    }

    /// <summary>
    /// Method to read AppSettings section of the configuration
    /// </summary>
    /// <param name="throwExceptionIfNotFound">If Section is not found, throws an exception. By default, true (includes backward compatibility).</param>
    /// <returns>Configuration section when found, otherwise null (if throwExceptionIfNotFound == false).</returns>
    /// <exception cref="InvalidOperationException">Path key 'AppSettings' was not found. This exception is thrown when throwExceptionIfNotFound == true.</exception>
    public static IConfigurationSection GetAppSettings(bool throwExceptionIfNotFound = true) => GetConfiguration().GetAppSettings(throwExceptionIfNotFound);
    
    public static IConfigurationSection FindConfigurationSection(string name) => GetConfiguration().GetSection(name);
    
    public static IConfigurationSection GetConfigurationSection(string name) => GetConfiguration().GetRequiredSection(name);

    public static string GetApplicationName()
    {
        if (ApplicationName != null)
        {
            return ApplicationName;
        }

        ApplicationName = GetAppSettings().GetString("ApplicationName", null);
        if (string.IsNullOrWhiteSpace(ApplicationName))
        {
            ApplicationName = Assembly.GetEntryAssembly()?.GetName().Name;
        }

        ApplicationName ??= "veltetor-unknown";

        return ApplicationName;
    }

    /// <summary>
    /// Local application directory given by the <see cref="Environment.SpecialFolder.LocalApplicationData"/> and
    /// <c>CompanyName</c> and <c>ApplicationName</c> appsettings properties. The <c>ApplicationName</c> is optional property
    /// and can be replaced by the <c>AppDataFolder</c> appsettings.
    /// </summary>
    /// <returns>String value of path to the local application directory. </returns>
    /// <exception cref="InvalidOperationException"></exception>
    public static string GetLocalAppDataPath()
    {
        if (_localAppDataPath != null)
        {
            return _localAppDataPath;
        }

        string appDataFolder = GetAppSettings().GetInterpolatedString("AppDataFolder", null);
        if (string.IsNullOrWhiteSpace(appDataFolder))
        {
            appDataFolder = GetApplicationName();
        }

        string companyDataFolder = GetAppSettings().GetString("CompanyName", null);
        if (string.IsNullOrWhiteSpace(companyDataFolder))
        {
            companyDataFolder = "VELTETOR SOLUTIONS s.r.o";
        }

        _localAppDataPath = VariableStringBuilder.GetInterpolatedConfigurationString(
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                companyDataFolder,
                appDataFolder
            )
        );

        if (string.IsNullOrWhiteSpace(_localAppDataPath))
        {
            throw new InvalidOperationException("Local app data path was not found!");
        }

        return _localAppDataPath;
    }

    private static FrozenDictionary<string, ConnectionString>? _connectionStringCache = null;
    private static readonly object _lock = new object();

    public static ConnectionString GetConnectionStringByKey(string key)
    {

        var result = FindConnectionStringByKey(key);
        if (result is null)
        {
            throw new InvalidOperationException($"Connection string with name [{key}] was not found!");
        }

        return result;
    }

    public static ConnectionString? FindConnectionStringByKey(string key)
    {
        ConnectionString? result;
        if (_connectionStringCache != null && _connectionStringCache.TryGetValue(key, out result) && result != null)
        {
            return result;
        }

        IConfigurationSection? config = GetConfiguration().GetSection(key);
        if (config == null)
        {
            return null;
        }

        IConfigurationSection? linkConfig = null;
        IConfigurationSection? connValue = null;
        IConfigurationSection? provValue = null;

        //Loading configuration of connection string
        if (config.GetChildren() != null)
        {
            foreach (IConfigurationSection item in config.GetChildren())
            {
                if (item.Key == CON_LINK)
                {
                    linkConfig = item;
                }
                else if (item.Key == CON_STRING)
                {
                    connValue = item;
                }
                else if (item.Key == CON_PROVIDER)
                {
                    provValue = item;
                }
            }
        }

        if (linkConfig != null)
        {
            if (string.IsNullOrWhiteSpace(linkConfig.Value))
            {
                throw new InvalidOperationException($"Connection string with name [{key}] has empty '{CON_LINK}' property!");
            }

            return GetConnectionStringByKey(linkConfig.Value);
        }
        
        if (connValue is null && provValue is null)
        {
            return null;
        }
        
        if (connValue is null)
        {
            throw new InvalidOperationException($"Connection string with name [{key}] is missing '{CON_STRING}' property!");
        }
        
        if(string.IsNullOrWhiteSpace(connValue.Value))
        {
            throw new InvalidOperationException($"Connection string with name [{key}] has empty '{CON_STRING}' property!");
        }
        
        if (provValue is null)
        {
            throw new InvalidOperationException($"Connection string with name [{key}] is missing '{CON_PROVIDER}' property!");
        }

        if (string.IsNullOrWhiteSpace(provValue.Value))
        {
            throw new InvalidOperationException($"Connection string with name [{key}] has empty '{CON_PROVIDER}' property!");
        }

        result = ConnectionString.Decrypt(ConnectionStringEncryptionMode, connValue.Value, provValue.Value);

        // Cache result
        lock (_lock)
        {
            Dictionary<string, ConnectionString>? temp = _connectionStringCache?.ToDictionary();
            if (temp == null)
            {
                temp = new Dictionary<string, ConnectionString>(1);
            }

            temp[key] = result;
            _connectionStringCache = temp.ToFrozenDictionary();
        }
        
        return result;
    }

    public static ConnectionString GetMainDatabaseConnectionString()
    {
        return GetConnectionStringByKey(GetMainDatabaseConnectionStringName());
    }

    private static string? _mainDatabaseConnectionStringName = null;

    public static string GetMainDatabaseConnectionStringName()
    {
        if (_mainDatabaseConnectionStringName == null)
        {
            _mainDatabaseConnectionStringName = DEFAULT_CONNECTION_STRING_NAME;
        }

        return _mainDatabaseConnectionStringName;
    }

    public static void ChangeMainConnectionStringName(string connectionStringName)
    {
        _mainDatabaseConnectionStringName =
            !string.IsNullOrWhiteSpace(connectionStringName) ? connectionStringName : throw new ArgumentException("connectionStringName cannot be empty!");
    }

    public static string GetConnectionStringWithoutProviderByKey(string key) => GetConnectionStringByKey(key).ValueWithoutXpoProvider;

    public static string GetApplicationDirectory() => VariableStringBuilder.GetFullDirectoryPath();
}
