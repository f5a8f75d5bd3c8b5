/*
 * Read-only value pairing a recipient Id with an optional user Guid, which defaults to null when
 * omitted.
 */
namespace VELTETOR.Enterprise.BusinessModelling.NotificationManagement;

public readonly struct RecipientInMemory
{
    public Guid Id { get; }
    public Guid? UserGuid { get; }

    public RecipientInMemory(Guid id, Guid? userGuid = null)
    {
        Id = id;
        UserGuid = userGuid;
    }
}
