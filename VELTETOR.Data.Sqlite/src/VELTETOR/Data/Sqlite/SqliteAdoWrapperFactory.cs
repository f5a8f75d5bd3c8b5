using VELTETOR.Utils.Configuration;

namespace VELTETOR.Data.Sqlite
{
  /// <summary>
  /// Found by AdoWrapperRepository through its assembly-qualified name
  /// "VELTETOR.Data.Sqlite.SqliteAdoWrapperFactory, VELTETOR.Data.Sqlite".
  /// </summary>
  public class SqliteAdoWrapperFactory : IAdoWrapperFactory
  {
    public IAdoWrapper Create(ConnectionString connectionString)
    {
      return new SqliteAdoWrapper(connectionString);
    }
  }
}
