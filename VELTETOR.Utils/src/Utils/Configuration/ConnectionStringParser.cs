/*
 * Parses a semicolon-separated name=value connection string into a dictionary keyed by lowercased
 * name. Callers can then read, set and remove parts, and write the parts back out in sorted name
 * order. Create is the only way to build an instance. Every accessor lowercases the name it is
 * given, so lookups ignore case while values keep theirs. Writing the string out normalises it:
 * names come back lowercased, parts are sorted, and only parsed values that had quotes keep them.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace VELTETOR.Utils.Configuration;

public class ConnectionStringParser
{
    /// <summary>
    /// Keys are always lowercased, and a duplicate name in the input keeps only its last value.
    /// </summary>
    private readonly Dictionary<string, ConnectionStringPartValue> _parts;
    /// <summary>
    /// Used only as a capacity hint when the string is rebuilt.
    /// </summary>
    private readonly int _originalLength;

    public int Count => _parts.Count;

    private ConnectionStringParser(Dictionary<string, ConnectionStringPartValue> parts, int originalLength)
    {
        _parts = parts;
        _originalLength = originalLength;
    }

    public string GetPart(string partName)
    {
        if (TryGetPart(partName, out string partValue))
        {
            return partValue;
        }

        throw new KeyNotFoundException($"Part with name '{partName}' was not found.");
    }

    public bool TryGetPart(string partName, [NotNullWhen(true)] out string? value)
    {
        partName = partName.ToLowerInvariant();

        if (_parts.TryGetValue(partName, out var valuePart))
        {
            value = valuePart.Value;
            return true;
        }

        // When the part is missing, the out value is empty rather than null.
        value = string.Empty;
        return false;
    }

    public void RemovePart(string partName)
    {
        partName = partName.ToLowerInvariant();

        _parts.Remove(partName);
    }

    public void SetPart(string partName, string value, bool insertIfNotFound = true)
    {
        if (!_parts.ContainsKey(partName.ToLowerInvariant()) && !insertIfNotFound)
        {
            throw new KeyNotFoundException($"Part with name '{partName}' was not found.");
        }

        // Any value written here loses its quotation flag, so a value set this way is written
        // without quotes.
        _parts[partName.ToLowerInvariant()] = new(value, HasQuotationMarks: false);
    }

    public bool HasPart(string partName)
    {
        partName = partName.ToLowerInvariant();

        return _parts.ContainsKey(partName);
    }

    public string GetConnectionString()
    {
        StringBuilder valueBuilder = new StringBuilder(_originalLength + 10);
        foreach (var part in _parts.OrderBy(x => x.Key, StringComparer.InvariantCulture))
        {
            if (valueBuilder.Length > 0)
            {
                valueBuilder.Append(';');
            }

            valueBuilder.Append(part.Key);

            // An empty value is written as the bare name with no '=', e.g. password= becomes
            // password, and Create drops such a part if the text is parsed again.
            if (part.Value.Value.Length > 0)
            {
                valueBuilder.Append('=');

                if (part.Value.HasQuotationMarks)
                {
                    valueBuilder.Append('"');
                }

                valueBuilder.Append(part.Value.Value);

                if (part.Value.HasQuotationMarks)
                {
                    valueBuilder.Append('"');
                }
            }
        }

        return valueBuilder.ToString();
    }

    public static ConnectionStringParser Create(string connectionString)
    {
        if (string.IsNullOrWhiteSpace(connectionString))
        {
            return new(new(), originalLength: 0);
        }

        var parts = new Dictionary<string, ConnectionStringPartValue>(capacity: 10);
        int partStartIndex = 0;
        // Every double quote toggles this, so a ';' between quotes stays inside the value.
        bool atQuotes = false;

        for (int i = 0; i < connectionString.Length; i++)
        {
            var character = connectionString[i];

            if (character == '"')
            {
                atQuotes = !atQuotes;
            }

            if (character == ';' || i == connectionString.Length - 1)
            {
                // If a quote is still open at the last character, the final part is dropped.
                if (!atQuotes && partStartIndex < i)
                {
                    // At the last character, unless it is ';', that character belongs to the part,
                    // so the length grows by one.
                    var partSource = connectionString.AsSpan(partStartIndex, length: (i == connectionString.Length - 1 && character != ';') ? i - partStartIndex + 1 : i - partStartIndex);
                    int keyValueSeparatorIndex = partSource.IndexOf('=');
                    // Parts with no '=' or starting with '=' are skipped. Names are not trimmed,
                    // so 'Server =x' is stored under 'server '.
                    if (keyValueSeparatorIndex > 0)
                    {
                        var key = partSource.Slice(0, keyValueSeparatorIndex);
                        var value = partSource.Length <= (keyValueSeparatorIndex + 1) ? ReadOnlySpan<char>.Empty : partSource.Slice(start: keyValueSeparatorIndex + 1, partSource.Length - keyValueSeparatorIndex - 1);
                        bool hasQuotationMarks = false;
                        if (value.Length > 0)
                        {
                            // Leading and trailing quotes are each stripped on their own, e.g.
                            // "abc" gives abc with the flag set.
                            if (value[0] == '"')
                            {
                                value = value.Slice(1, length: value.Length - 1);
                                hasQuotationMarks = true;
                            }

                            if (value.Length > 0 && value[^1] == '"')
                            {
                                hasQuotationMarks = true;
                                value = value.Slice(0, value.Length - 1);
                            }
                        }

                        parts[key.ToString().ToLowerInvariant()] = new (value.ToString(), hasQuotationMarks);
                    }

                    partStartIndex = i + 1;
                }
                else if (!atQuotes && character == ';')
                {
                    partStartIndex = i + 1;
                }
            }
        }

        return new(parts, connectionString.Length);
    }
}
