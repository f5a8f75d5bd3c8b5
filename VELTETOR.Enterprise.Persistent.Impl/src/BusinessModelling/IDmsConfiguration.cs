/*
 * Document management settings: how long deleted data is retained and whether document type
 * selection is shown.
 */
namespace VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

public interface IDmsConfiguration : IXpoPersistentObject
{
    /// <summary>
    /// Stored as a double with a one-hour null-value default correction; the TimeSpan pair below
    /// reads and writes it as a duration.
    /// </summary>
    [NullValueDefaultCorrection(NewDateTimePreciseDurationSpan.OneHour)]
    double DeletedDataRetentionDuration { get; set; }

    TimeSpan DeletedDataRetentionDurationAsTimeSpan();
    void SetDeletedDataRetentionDuration(TimeSpan value);

    bool ShowDocumentTypeSelection { get; set; }
}
