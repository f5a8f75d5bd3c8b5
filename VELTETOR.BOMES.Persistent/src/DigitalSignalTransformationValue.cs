namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Signal value whose duration is measured.
/// </summary>
public enum DigitalSignalTransformationValue : byte
{
    Zero = 0,
    One = 1,
}
