/*
 * Event data holding the BaseSyncUnit given to its constructor; the property stays settable
 * afterwards.
 */
using System;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.SyncUnit
{
    public class BaseSyncUnitArgs: EventArgs
    {
        public BaseSyncUnit SyncUnit { get; set; }

        public BaseSyncUnitArgs(BaseSyncUnit syncUnit)
        {
            this.SyncUnit = syncUnit;
        }
    }
}
