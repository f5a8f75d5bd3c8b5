namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Sizes shared by members of many model classes.
/// </summary>
public static class GeneralObject
{
    /// <summary>
    /// Length of an e-mail address column, as the recipients' e-mail members use.
    /// </summary>
    public const int EmailAddressSize = 255;
}
