using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData;

/// <summary>
/// Direct SQL queries of the BOMES runtime that the object model does not cover.
/// </summary>
public static class DirectQueryManager
{
    /// <summary>
    /// Size of the BOMES database in bytes.
    /// </summary>
    public static async Task<double> GetDatabaseSizeAsync(IElrivioSession session, CancellationToken cancellationToken = default)
    {
        object size = session.DatabaseProvider switch
        {
            DatabaseProviderType.Postgres => await session.ExecuteScalarAsync("SELECT pg_database_size(current_database())", cancellationToken).ConfigureAwait(false),
            DatabaseProviderType.MsSql => await session.ExecuteScalarAsync("SELECT SUM(CAST(size AS bigint)) * 8192 FROM sys.database_files", cancellationToken).ConfigureAwait(false),
            _ => throw ElrivioNotSupportedException.Create(session.DatabaseProvider),
        };

        return Convert.ToDouble(size, System.Globalization.CultureInfo.InvariantCulture);
    }
}
