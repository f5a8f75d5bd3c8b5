/*
 * Import source naming data embedded in an assembly, with the assembly and its source name.
 */
using System.Reflection;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters
{
    public class EmbeddedDataSource : IDataImportAssemblySource
    {
        public Assembly Assembly { get; set; }
        public string DataSource { get; set; }
    }
}
