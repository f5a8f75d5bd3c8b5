/*
 * Pairs an in-memory DataTable with a name and the type info it belongs to.
 */
using VELTETOR.Enterprise.Xpo;
using System.Data;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters
{
    public class InMemoryImportDataTable
    {
        public string Name { get; set; }
        public DataTable DataTable { get; set; }
        public ElrivioTypeInfo TypeInfo { get; set; }
    }
}
