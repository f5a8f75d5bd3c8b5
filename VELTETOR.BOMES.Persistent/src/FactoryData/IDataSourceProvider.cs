/*
 * Exposes the read-only DataSource of the implementing object.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;
public interface IDataSourceProvider
{
    DataSource DataSource { get; }
}
