namespace VELTETOR.Xpo.Postgres
{
    /// <summary>
    /// XPO PostgreS (no postgis) provider factory
    /// </summary>
    public class ElrivioPostgresProviderFactory : DevExpress.Xpo.DB.PostgreSqlProviderFactory
    {
        /// <summary>
        /// Must equal the key passed to RegisterDataStoreProvider for the plain variant, or XPO
        /// cannot match this factory to its provider.
        /// </summary>
        public override string ProviderKey => ElrivioPostgresConnectionProvider.ElrivioPostgresProviderType;
    }
}
