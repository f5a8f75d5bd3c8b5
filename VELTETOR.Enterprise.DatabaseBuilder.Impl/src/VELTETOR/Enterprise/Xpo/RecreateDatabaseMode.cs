/*
 * Two byte-backed modes: DropDatabase is 0 and DropSchema is 1.
 */
namespace VELTETOR.Enterprise.Xpo;

public enum RecreateDatabaseMode : byte
{
    DropDatabase,
    DropSchema
}
