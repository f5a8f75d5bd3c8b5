/*
 * Declares an asynchronous reader that runs a SQL string and returns the resulting signal values
 * as a read-only list.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.SqlSignalReader;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.BOMES.Persistent.Connectors;

public interface ISqlSignalValueReader
{
	Task<IReadOnlyList<SqlSignalValue>> ReadDataAsync(string sql, DataSourceAvailabilityManager manager = default, CancellationToken cancellationToken = default);
}
