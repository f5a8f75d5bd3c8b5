/*
 * The enum is byte-backed with implicit values, so DateTime is 0 and Numeric is 1.
 */
namespace VELTETOR.Enterprise.UI.Formatting
{
    public enum StringFormatType : byte
    {
        DateTime,
        Numeric
    }
}
