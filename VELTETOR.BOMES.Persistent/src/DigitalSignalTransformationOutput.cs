namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Unit of the measured duration.
/// </summary>
public enum DigitalSignalTransformationOutput : byte
{
    Seconds = 0,
    Minutes = 1,
    Hours = 2,
    Percent_0_1 = 3,
    Percent_0_100 = 4,
}
