/*
 * Four sync unit method choices, valued 0 through 3 in declaration order.
 */
namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.SyncUnit;

public enum TypesSyncUnitMethod
{
    SyncOneTable,
    SyncBatchTable,
    SyncBatchTableBatchImport,
    SyncBatchTableBatchImportCommit
}
