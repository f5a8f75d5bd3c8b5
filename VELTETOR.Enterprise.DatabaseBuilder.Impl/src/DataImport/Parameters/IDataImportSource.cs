/*
 * Base import-source contract exposing only a DataSource name string.
 */
namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;

public interface IDataImportSource
{
    string DataSource { get; }
}
