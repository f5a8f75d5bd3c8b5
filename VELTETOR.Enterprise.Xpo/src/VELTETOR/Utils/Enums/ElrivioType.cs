namespace VELTETOR.Utils.Enums;

/// <summary>
/// Standard members of Elrivio types, used where a worksheet column or key is named after the member.
/// </summary>
public enum ElrivioType
{
    /// <summary>
    /// The original identifier an object was imported or localized under.
    /// </summary>
    IdOriginal,
}
