namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// A security role identified by a code.
/// </summary>
public interface IRoleWithCode : ICodeIdentifiedObject
{
}
