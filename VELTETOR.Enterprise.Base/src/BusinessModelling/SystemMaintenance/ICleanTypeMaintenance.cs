using System;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.BusinessModelling.SystemMaintenance
{
    /// <summary>
    /// Zajistuje v systemu mazani typu nastavenych v parametrech.
    /// </summary>
    public interface ICleanTypeMaintenance
    {
        /// <summary>
        /// Nacteni typu k mazani.
        /// </summary>
        Task<ICleanTypeSetting[]> GetCleanTypeSettingsAsync(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Interval mezi zpracovanimi jedneho bloku dat mazanych typu.
        /// </summary>
        TimeSpan TypeCleanOperationSleepInterval { get; set; }

        /// <summary>
        /// Cesta k adresari s archivaci dat z typu.
        /// </summary>
        string DataArchivingDirectoryPath { get; set; }
    }
}
