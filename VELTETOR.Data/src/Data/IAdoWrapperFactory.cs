/*
 * Builds an IAdoWrapper bound to the connection string it receives.
 */
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Data;

public interface IAdoWrapperFactory
{
    IAdoWrapper Create(ConnectionString connectionString);
}
