using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.Xpo.ValueConverters;

/// <summary>
/// Stores a set of Guids as one string: each Guid in its short form (22 characters of URL-safe
/// Base64), separated by ';'.
/// </summary>
public static class ShortGuidHashSetValueConverter
{
    public const char Separator = ';';

    public static string ToShortGuid(this Guid guid)
    {
        return Convert.ToBase64String(guid.ToByteArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    /// <summary>
    /// Empty for an empty set; the order follows the set.
    /// </summary>
    public static string ConvertHashSetToString(IEnumerable<Guid> guids)
    {
        return string.Join(Separator.ToString(), guids.Select(x => x.ToShortGuid()));
    }

    public static HashSet<Guid> ConvertStringToHashSet(string? value)
    {
        return new HashSet<Guid>(ConvertStringToEnumerable(value));
    }

    /// <summary>
    /// Null or blank text gives no Guids; a part may also be a Guid in its usual text form.
    /// </summary>
    public static IEnumerable<Guid> ConvertStringToEnumerable(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            yield break;
        }

        foreach (var part in value.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries))
        {
            var text = part.Trim();
            yield return Guid.TryParse(text, out var guid)
                ? guid
                : new Guid(Convert.FromBase64String(text.Replace('-', '+').Replace('_', '/') + "=="));
        }
    }
}
