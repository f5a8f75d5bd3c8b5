namespace VELTETOR.Xpo.Postgres
{
    /// <summary>
    /// XPO PostgreS (with postgis) provider factory
    /// </summary>
    public class ElrivioPostGisProviderFactory : DevExpress.Xpo.DB.PostgreSqlProviderFactory
    {
        /// <summary>
        /// Must equal the key passed to RegisterDataStoreProvider for the spatial variant, or XPO
        /// cannot match this factory to its provider.
        /// </summary>
        public override string ProviderKey => ElrivioPostgresConnectionProvider.ElrivioPostGisProviderType;
    }
}
