/*
 * Builds a PostgresAdoWrapper for a connection string, leaving its command timeout unset.
 */
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Data.Postgres
{
  public class PostgresAdoWrapperFactory : IAdoWrapperFactory
  {
    public IAdoWrapper Create(ConnectionString connectionString)
    {
      return new PostgresAdoWrapper(connectionString);
    }
  }
}
