/*
 * Cache map for the main imported type, adding the source column name that holds original ids and
 * optional columns for the system-object flag and the import mode.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Metadata
{
    public class ImportMainObjectCacheMap : ImportObjectCacheMap
    {
        public string IdOriginalSourceColumnName { get; set; }
       
        public ImportColumn IsSystemObjectColumn { get; set; }

        public ImportColumn ImportModeColumn { get; set; }

        public ImportMainObjectCacheMap(string idOriginalSourceColumnName, ElrivioTypeInfo xpClassInfo) : base(xpClassInfo)
        {
            IdOriginalSourceColumnName = idOriginalSourceColumnName;
        }
    }
}
