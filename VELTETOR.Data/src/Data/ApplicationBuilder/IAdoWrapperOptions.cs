/*
 * Lets startup code register which wrapper factory type serves each database provider, provided
 * the factory type has a public parameterless constructor.
 */
using VELTETOR.Data;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Data.ApplicationBuilder;

public interface IAdoWrapperOptions
{
    void RegisterFactory<T> (DatabaseProviderType databaseProvider) where T : IAdoWrapperFactory, new();
}
