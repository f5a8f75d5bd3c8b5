/*
 * Holds a notification recipient's Guid, email, name, type and application-notification flag, all
 * fixed at construction. It also holds an optional map of further recipients keyed by Guid.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.NotificationManagement;

public class CachedRecipient
{
    public Guid Guid { get; }
    public string Email { get; }
    public bool GenerateApplicationNotifications { get; }
    public NotificationRecipientType Type { get; }
    public string Name { get; }
    public Dictionary<Guid, CachedRecipient> Recipients { get; private set; }

    public CachedRecipient(Guid guid, string email, string name, bool generateApplicationNotifications, NotificationRecipientType type)
    {
        Guid = guid;
        Email = email;
        Name = name;
        GenerateApplicationNotifications = generateApplicationNotifications;
        Type = type;
    }

    public void AddRecipient(CachedRecipient recipient)
    {
        // Recipients stays null until the first AddRecipient call, so readers must allow for null;
        // a recipient whose Guid is already present replaces the earlier entry.
        Recipients ??= new Dictionary<Guid, CachedRecipient>(capacity: 10);
        Recipients[recipient.Guid] = recipient;
    }
}
