namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// What a function node computes from its inputs.
/// </summary>
public enum FunctionNodeMode : byte
{
    Custom = 0,
    Forward = 1,
    Count = 2,
    Average = 3,
    Sum = 4,
    First = 5,
    Last = 6,
    Min = 7,
    Max = 8,
}
