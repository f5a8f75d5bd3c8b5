/*
 * Creates an MssqlAdoWrapper for each connection string, using the wrapper's default command
 * timeout.
 */
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Data.Mssql {
    public class MssqlAdoWrapperFactory : IAdoWrapperFactory {
        public IAdoWrapper Create(ConnectionString connectionString) {
            return new MssqlAdoWrapper(connectionString);
        }
    }
}
