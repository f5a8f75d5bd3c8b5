namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Records whose creation, change and deletion can trigger notification templates.
/// </summary>
public interface INotificationSupported : IXpoPersistentObject, IGuidIdentifiedObject
{
}
