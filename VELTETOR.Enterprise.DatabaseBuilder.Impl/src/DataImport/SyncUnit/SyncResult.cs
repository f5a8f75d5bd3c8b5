/*
 * Holds three independent settable flags; nothing here keeps them mutually exclusive.
 */
namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.SyncUnit
{
    internal sealed class SyncResult
    {
        public bool IsError { get; set; }
        public bool IsStopped { get; set; }
        public bool IsUnknow { get; set; }
    }
}
