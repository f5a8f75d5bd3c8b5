/*
 * Adds an options extension that registers the MSSQL wrapper factory under the Mssql provider
 * type.
 */
using VELTETOR.Data.ApplicationBuilder;
using VELTETOR.Data.Mssql;

namespace VELTETOR.Data {
    public static class AdoWrapperOptionsExtensionMssql {
        public static void RegisterMssql(this IAdoWrapperOptions options) {
            options.RegisterFactory<MssqlAdoWrapperFactory>(VELTETOR.Utils.DatabaseProviderType.Mssql);
        }
    }
}
