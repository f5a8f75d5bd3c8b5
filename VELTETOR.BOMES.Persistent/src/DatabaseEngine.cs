namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Database server a SQL data source connects to.
/// </summary>
public enum DatabaseEngine : byte
{
    MSSQL = 0,
    PostgreSql = 1,
}
