/*
 * Collects wrapper factories keyed by database provider. Each registration creates the factory at
 * once, and a second one for the same provider replaces the first. Build then passes the whole map
 * to AdoWrapperRepository.
 */
using VELTETOR.Utils;
using System.Collections.Generic;

namespace VELTETOR.Data.ApplicationBuilder
{
    public class AdoWrapperOptions : IAdoWrapperOptions
    {
        private readonly Dictionary<DatabaseProviderType, IAdoWrapperFactory> _factories = new(5);

        public void RegisterFactory<T>(DatabaseProviderType databaseProvider) where T : IAdoWrapperFactory, new()
        {
            _factories[databaseProvider] = new T();
        }

        internal void Build()
        {
            AdoWrapperRepository.RegisterFactories(_factories);
        }
    }
}
