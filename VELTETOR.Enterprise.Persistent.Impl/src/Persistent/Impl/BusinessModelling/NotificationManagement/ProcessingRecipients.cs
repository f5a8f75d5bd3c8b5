/*
 * Pairs recipients keyed by Guid with sets of recipient Guids keyed by an int, both presized for
 * 50 entries.
 */
namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.NotificationManagement;

#pragma warning disable S3459 // Unassigned members should be removed

internal sealed class ProcessingRecipients
{
    public Dictionary<Guid, CachedRecipient> Recipients { get; } = new(capacity: 50);

    public Dictionary<int, HashSet<Guid>> PatternRecipients { get; } = new(capacity: 50);
}
