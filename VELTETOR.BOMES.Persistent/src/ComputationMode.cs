namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Where a node takes its script from.
/// </summary>
public enum ComputationMode : byte
{
    CustomScript = 0,
    StoredFunction = 1,
}
