namespace VELTETOR.Xpo.Mssql
{
    using System.Data.Common;
    using DevExpress.Xpo.DB;

    public class ElrivioMssqlProviderFactory : MSSqlProviderFactory
    {
        /// <summary>
        /// Gets the provider key.
        /// </summary>
        /// <value>The provider key.</value>
        public override string ProviderKey => ElrivioMssqlConnectionProvider.ElrivioMssqlType;
    }
}
