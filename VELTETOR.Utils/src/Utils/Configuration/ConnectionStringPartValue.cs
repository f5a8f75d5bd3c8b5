/*
 * Holds one parsed value and whether it was quoted in the input.
 */
namespace VELTETOR.Utils.Configuration;

public readonly record struct ConnectionStringPartValue(string Value, bool HasQuotationMarks);
