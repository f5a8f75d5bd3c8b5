/*
 * Import source that carries raw bytes along with its DataSource name.
 */
namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;

public interface IDataImportFileSource : IDataImportSource
{
    string DataSource { get; }
    byte[] Bytes { get; }
}
