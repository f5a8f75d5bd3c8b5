/*
 * Names the database backend behind an IDocumentStorage through its StorageType.
 */
namespace VELTETOR.Enterprise.DMS;

public enum DocumentStorageType : byte
{
    InMemory = 0,

    Mssql = 1,

    Postgres = 2,

    Sqlite = 3
}
