namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Records whose changes the audit manager writes to the audit trail.
/// </summary>
public interface IAuditingSupported : IXpoPersistentObject, IGuidIdentifiedObject
{
}
