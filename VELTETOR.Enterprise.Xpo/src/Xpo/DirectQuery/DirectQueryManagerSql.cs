/*
 * Reads single settings from a SystemSetup table through an ADO wrapper, choosing the SQL dialect
 * from the wrapper's database provider. Each constructor fills one configuration route, either a
 * connection string name or a raw string with a provider. CreateAdoWrapper turns that route into a
 * new wrapper on every call. The two scalar readers format a checked column name and a Guid into
 * the SQL text and turn any failure into a fixed default. LoadLanguage reads the language,
 * regional format and currency from the first row whose GCRecord is null, and returns null on any
 * failure.
 */
using VELTETOR.Data;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using System.Data;
using System.Text.RegularExpressions;

namespace VELTETOR.Enterprise.Xpo.DirectQuery
{
    /// <summary>
    /// The configuration properties are set only in the constructors, so an instance keeps one
    /// route for its whole life.
    /// </summary>
    public class DirectQueryManagerSql : IDirectQueryExecutor
    {
        /// <summary>
        /// Stays null when the instance is built from a connection string name.
        /// </summary>
        private string ConnectionString { get; set; }
        /// <summary>
        /// Has a value only when the instance is built from a raw connection string.
        /// </summary>
        private DatabaseProviderType? DatabaseProvider { get; set; }
        /// <summary>
        /// Is checked first by CreateAdoWrapper, so when it is set the raw-string fields are never
        /// read.
        /// </summary>
        private string ConnectionStringName { get; set; }

        public DirectQueryManagerSql(string connectionStringName)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(connectionStringName, nameof(connectionStringName));
            this.ConnectionStringName = connectionStringName;
        }

        public DirectQueryManagerSql(string connectionString, DatabaseProviderType provider)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(connectionString, nameof(connectionString));
            this.ConnectionString = connectionString;
            this.DatabaseProvider = provider;
        }

        /// <summary>
        /// The column value goes through Convert.ToByte. For example, an int 1 gives 1, while a
        /// value above 255 overflows, lands in the catch and gives 2.
        /// </summary>
        public byte GetApplicationReleaseMode(string propertyName, Guid generalConfigurationId)
        {
            // 2 is returned when the name is rejected, no row or a null comes back, or anything
            // throws.
            byte result = 2;
            try
            {
                // The column name is formatted straight into the SQL text, so only plain
                // identifiers are accepted.
                if(!IsSafeColumnName(propertyName))
                    return result;

                // If CreateAdoWrapper returns null, the using accepts it, but the ConnectionString
                // access below throws a NullReferenceException. The catch then returns 2.
                using(IAdoWrapper adoWrapper = CreateAdoWrapper())
                {
                    string query = null;
                    // MSSql limits the result with TOP 1 and reads without locks, while the other
                    // two providers use LIMIT 1. PostgreSql wraps the column in double quotes,
                    // which makes the name case-sensitive there.
                    if(adoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.MSSql)
                    {
                        query = "SELECT TOP 1 {0} FROM dbo.SystemSetup gc WITH(NOLOCK) WHERE gc.Guid = '{1}'";
                    }
                    else if(adoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.PostgreSql)
                    {
                        query = "SELECT \"{0}\" FROM \"SystemSetup\" gc WHERE gc.\"Guid\" = '{1}' LIMIT 1";
                    }
                    else if(adoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.MySql)
                    {
                        query = "SELECT {0} FROM SystemSetup gc WHERE gc.Guid = '{1}' LIMIT 1";
                    }
                    else
                    {
                        // This message uses ProviderName, unlike the other two methods. The
                        // exception is swallowed by the catch either way.
                        throw new NotSupportedException("DataStore of type " + adoWrapper.ConnectionString.ProviderName + " is not supported.");
                    }

                    // The Guid is formatted with its default hyphenated form inside quotes.
                    object dbValue = adoWrapper.GetScalar(string.Format(query, propertyName, generalConfigurationId));
                    // Both a missing row (null) and a database NULL (DBNull) leave the default of
                    // 2 in place.
                    if(dbValue != null && dbValue is not DBNull)
                        result = Convert.ToByte(dbValue);
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Uses the same query shapes and validation as GetApplicationReleaseMode, but the default
        /// is false instead of 2.
        /// </summary>
        public bool IsModelCacheEnabled(string propertyName, Guid generalConfigurationId)
        {
            var result = false;
            try
            {
                if(!IsSafeColumnName(propertyName))
                    return false;

                // A null wrapper or an unsupported provider throws inside the try, so the method
                // returns false.
                using(IAdoWrapper adoWrapper = CreateAdoWrapper())
                {
                    string query = null;
                    if(adoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.MSSql)
                    {
                        query = "SELECT TOP 1 {0} FROM dbo.SystemSetup gc WITH(NOLOCK) WHERE gc.Guid = '{1}'";
                    }
                    else if(adoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.PostgreSql)
                    {
                        query = "SELECT \"{0}\" FROM \"SystemSetup\" gc WHERE gc.\"Guid\" = '{1}' LIMIT 1";
                    }
                    else if(adoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.MySql)
                    {
                        query = "SELECT {0} FROM SystemSetup gc WHERE gc.Guid = '{1}' LIMIT 1";
                    }
                    else
                    {
                        throw new NotSupportedException($"DataStore of type {adoWrapper.ConnectionString.DatabaseProvider} is not supported.");
                    }

                    object dbValue = adoWrapper.GetScalar(string.Format(query, propertyName, generalConfigurationId));
                    // The (bool) cast throws for a non-boolean column type. The catch then gives
                    // false.
                    result = dbValue != null && dbValue is not DBNull && ((bool)dbValue);

                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// A caller can pass an open wrapper to reuse its connection. Passing null makes the method
        /// build and dispose its own.
        /// </summary>
        public LanguageMetadata LoadLanguage(IAdoWrapper customAdoWrapper)
        {
            try
            {
                // Only a wrapper created here is disposed; a wrapper passed in by the caller stays
                // open.
                bool doDispose = false;
                // With a null argument and a raw string that has no provider, CreateAdoWrapper
                // still returns null. The provider check below then throws and the method returns
                // null.
                if(customAdoWrapper == null)
                {
                    customAdoWrapper = CreateAdoWrapper();
                    doDispose = true;
                }

                try
                {
                    string query = null;
                    if(customAdoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.MSSql)
                    {
                        query = @"
                        SELECT TOP 1 gc.General_Language, gc.General_RegionalFormat, gc.General_CurrencySymbol
                        FROM dbo.SystemSetup gc WITH(NOLOCK)
                        WHERE gc.GCRecord IS NULL
                        ";
                    }
                    else if(customAdoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.Firebird)
                    {
                        // Firebird is handled only here; the other two queries throw
                        // NotSupportedException for it.
                        query = @"
                        SELECT FIRST 1 gc.General_Language, gc.General_RegionalFormat, gc.General_CurrencySymbol
                        FROM SystemSetup gc
                        WHERE gc.GCRecord IS NULL
                        ";
                    }
                    else if(customAdoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.PostgreSql)
                    {
                        query = @"
                        SELECT gc.""General_Language"", gc.""General_RegionalFormat"", gc.""General_CurrencySymbol""
                        FROM ""SystemSetup"" gc 
                        WHERE gc.""GCRecord"" IS NULL
                        LIMIT 1
                        ";
                    }
                    else if(customAdoWrapper.ConnectionString.DatabaseProvider == DatabaseProviderType.MySql)
                    {
                        query = @"
                        SELECT gc.General_Language, gc.General_RegionalFormat, gc.General_CurrencySymbol
                        FROM SystemSetup gc
                        WHERE gc.GCRecord IS NULL LIMIT 1
                        ";
                    }
                    else
                    {
                        // The outer catch swallows this exception, so an unsupported provider
                        // gives null rather than an error.
                        throw new NotSupportedException($"DataStore of type {customAdoWrapper.ConnectionString.DatabaseProvider} is not supported.");
                    }

                    // GCRecord IS NULL skips rows that XPO has marked as deleted.
                    DataTable dataTable = customAdoWrapper.GetDataTable(query);
                    // Only the first row is read. With no rows, control falls through to the null
                    // return after the finally block runs.
                    if(dataTable.Rows.Count > 0)
                    {
                        DataRow row = dataTable.Rows[0];

                        object dbLanguage = row["General_Language"];
                        object dbRegionalFormat = row["General_RegionalFormat"];
                        object dbCurrency = row["General_CurrencySymbol"];

                        // Convert.ToByte throws on DBNull, so a null language or format ends in
                        // the catch and yields null. A null currency becomes an empty string.
                        return new LanguageMetadata()
                        {
                            Language = (ElrivioLanguage)Convert.ToByte(dbLanguage),
                            RegionalFormat = (ElrivioRegionalFormat)Convert.ToByte(dbRegionalFormat),
                            Currency = Convert.ToString(dbCurrency),
                        };
                    }


                }
                finally
                {
                    // This finally also runs when the return inside the try is taken, so a wrapper
                    // created here is disposed before the LanguageMetadata reaches the caller.
                    if(customAdoWrapper != null && doDispose)
                    {
                        customAdoWrapper.Dispose();
                    }
                }

            }
            catch { }

            // Null is returned for no row, an unsupported provider, or any failure.
            return null;
        }

        /// <summary>
        /// The pattern is anchored at both ends and needs a letter or underscore first, so an empty
        /// string fails. A digit-first name such as "1a" also fails.
        /// </summary>
        private static bool IsSafeColumnName(string columnName)
        {
            // For example, "Release_Mode" passes, while "a b" or "x;y" fails.
            return columnName != null && Regex.IsMatch(columnName, "^[A-Za-z_][A-Za-z0-9_]*$");
        }

        /// <summary>
        /// Called once per query, so each query works on its own wrapper.
        /// </summary>
        private IAdoWrapper CreateAdoWrapper()
        {
            IAdoWrapper result = null;
            // A connection string name takes precedence over a raw string. A raw string without a
            // provider yields null.
            if(ConnectionStringName != null)
            {
                // The name is looked up in the application configuration each time a wrapper is
                // created.
                result = AdoWrapperRepository.CreateFromAppConfig(ConnectionStringName);
            }
            else if(ConnectionString != null)
            {
                if(DatabaseProvider.HasValue)
                    result = AdoWrapperRepository.Create(ConnectionString, DatabaseProvider.Value);
            }
            return result;
        }
    }
}
