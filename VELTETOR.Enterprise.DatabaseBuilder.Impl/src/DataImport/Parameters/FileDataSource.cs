/*
 * Import source given as a data source name together with raw bytes.
 */
namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters
{
    public class FileDataSource : IDataImportFileSource
    {
        public string DataSource { get; set; }
        public byte[] Bytes { get; set; }
    }
}
