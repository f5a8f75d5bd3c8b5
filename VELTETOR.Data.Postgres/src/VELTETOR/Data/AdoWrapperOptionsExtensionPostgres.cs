/*
 * Registers PostgresAdoWrapperFactory with the wrapper options as the factory for the Postgres
 * database provider type.
 */
using VELTETOR.Utils;
using VELTETOR.Data.ApplicationBuilder;
using VELTETOR.Data.Postgres;

namespace VELTETOR.Data
{
  public static class AdoWrapperOptionsExtensionPostgres
  {
    public static void RegisterPostgres(this IAdoWrapperOptions options)
    {
      options.RegisterFactory<PostgresAdoWrapperFactory>(DatabaseProviderType.Postgres);
    }
  }
}
