/*
 * Resource provider whose lookups all return null, so callers fall back to their defaults.
 */
using System.Globalization;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization;

public class EmptyResourceProvider : IResxProvider
{
    public string? GetString(string key) => null;

    public string? GetString(string key, CultureInfo? cultureInfo) => null;
}
