/*
 * Maintenance settings: the data archiving directory path, and the sleep interval for type clean
 * operations, stored as a double with a TimeSpan accessor pair and a thirty-second null-value
 * default correction.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface IMaintenanceConfiguration : IXpoPersistentObject
{
    [Size(SizeAttribute.Unlimited)]
    string DataArchivingDirectoryPath { get; set; }

    [NullValueDefaultCorrection(NewDateTimePreciseDurationSpan.ThirtySeconds)]
    double TypeCleanOperationSleepInterval { get; set; }

    TimeSpan TypeCleanOperationSleepIntervalAsTimeSpan();
    void SetTypeCleanOperationSleepInterval(TimeSpan value);
}
