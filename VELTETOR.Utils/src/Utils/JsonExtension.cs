using VELTETOR.Utils.Converters;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Nodes;

namespace VELTETOR.Utils;

/// <summary>
/// <see cref="JsonObject"/> and <see cref="JsonNode"/> extension methods make easier access to the values.
/// </summary>
public static class JsonExtension
{
    /// <summary>
    /// Returns string for the <paramref name="propertyName"/> property or <paramref name="defaultValue"/>.
    /// </summary>
    /// <param name="node">Node.</param>
    /// <param name="propertyName">Property name.</param>
    /// <param name="defaultValue">Default value.</param>
    /// <returns>String for the <paramref name="propertyName"/> property or <paramref name="defaultValue"/>.</returns>
    [return: NotNullIfNotNull(nameof(defaultValue))]
    public static string? GetStringOrDefault(this JsonNode node, string propertyName, string? defaultValue = null)
    {
        // A property that is missing, JSON null, an object, an array or a non-string value such as
        // a number all fall back to defaultValue; a number is not turned into its text.
        return node[propertyName] is JsonValue jsonValue && jsonValue.TryGetValue(out string? returnValue)
            ? returnValue
            : defaultValue;
    }

    /// <summary>
    /// Returns enumeration for the <paramref name="propertyName"/> property or default enum value.
    /// </summary>
    /// <typeparam name="TEnum">Enum value.</typeparam>
    /// <param name="node">Node.</param>
    /// <param name="propertyName">Property name.</param>
    /// <returns>Enumeration for the <paramref name="propertyName"/> property or default enum value.</returns>
    public static TEnum GetEnum<TEnum>(this JsonNode node, string propertyName) where TEnum : struct
    {
        // Enum.TryParse leaves result at default(TEnum) on failure, so a missing or unparsable
        // property yields the zero value of the enum. Matching ignores case, and numeric text such
        // as "2" also parses, even when no member has that value.
        _ = Enum.TryParse(node.GetStringOrDefault(propertyName, string.Empty), true, out TEnum result);
        return result;
    }

    /// <summary>
    /// Returns enumeration for the <paramref name="propertyName"/> property or <paramref name="defaultValue"/>.
    /// </summary>
    /// <typeparam name="TEnum">Enum value.</typeparam>
    /// <param name="node">Node.</param>
    /// <param name="propertyName">Property name.</param>
    /// <param name="defaultValue">Default value.</param>
    /// <returns>Enumeration for the <paramref name="propertyName"/> property or <paramref name="defaultValue"/>.</returns>
    public static TEnum GetEnum<TEnum>(this JsonNode node, string propertyName, TEnum defaultValue)
        where TEnum : struct
    {
        // A missing property becomes an empty string, which never parses, so defaultValue is
        // returned.
        return Enum.TryParse(node.GetStringOrDefault(propertyName, string.Empty), true, out TEnum result)
            ? result
            : defaultValue;
    }

    /// <summary>
    /// Returns enumeration for the <paramref name="propertyName"/> property or null if the node was not found.
    /// </summary>
    /// <typeparam name="TEnum">Enum value.</typeparam>
    /// <param name="node">Node.</param>
    /// <param name="propertyName">Property name.</param>
    /// <returns>Enumeration for the <paramref name="propertyName"/> property or null if the node was not found.</returns>
    public static TEnum? GetNullableEnum<TEnum>(this JsonNode node, string propertyName) where TEnum : struct
    {
        // Null here means either a missing property or text that is not a valid enum name or
        // number; the two cases are not told apart.
        return Enum.TryParse(node.GetStringOrDefault(propertyName, string.Empty), true, out TEnum result)
            ? result
            : null;
    }

    /// <summary>
    /// Returns boolean value for the <paramref name="propertyName"/> property or <paramref name="defaultValue"/>.
    /// Both boolean value or string representation are supported.
    /// </summary>
    /// <param name="node">Node.</param>
    /// <param name="propertyName">Property name.</param>
    /// <param name="defaultValue">Default value.</param>
    /// <returns>Boolean value for the <paramref name="propertyName"/> property or <paramref name="defaultValue"/>.</returns>
    public static bool GetBooleanOrDefault(this JsonNode node, string propertyName, bool defaultValue = false)
    {
        if (node[propertyName] is JsonValue jsonValue)
        {
            // A real JSON boolean is tried first; only when the value is not a boolean is it read
            // as text.
            if (jsonValue.TryGetValue(out bool returnValue))
            {
                return returnValue;
            }
            if (jsonValue.TryGetValue(out string? strValue))
            {
                // Conversion of the text is left to DefaultConverter, with true passed as its
                // second argument.
                return DefaultConverter.ToBoolean(strValue, true);
            }
        }

        return defaultValue;
    }

    /// <summary>
    /// Returns nullable integer value for the <paramref name="propertyName"/> property or null if the property is not found.
    /// </summary>
    /// <param name="node">Node.</param>
    /// <param name="propertyName">Property name.</param>
    /// <returns>Nullable integer value for the <paramref name="propertyName"/> property or null if the property is not found.</returns>
    public static int? GetNullableInt(this JsonNode node, string propertyName)
    {
        if (node[propertyName] is JsonValue jsonValue)
        {
            // A JSON number is tried first. Quoted text such as "42" is then parsed with
            // int.TryParse, which uses the current culture; text like "4.2" gives null.
            if (jsonValue.TryGetValue(out int returnValue))
            {
                return returnValue;
            }
            if (jsonValue.TryGetValue(out string? strValue) && int.TryParse(strValue, out int strReturnValue))
            {
                return strReturnValue;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns integer for the <paramref name="propertyName"/> property or  <paramref name="defaultValue"/>.
    /// </summary>
    /// <param name="node">Node.</param>
    /// <param name="propertyName">Property name.</param>
    /// <param name="defaultValue">Default value.</param>
    /// <returns>Integer value for the <paramref name="propertyName"/> property or <paramref name="defaultValue"/>.</returns>
    public static int GetIntOrDefault(this JsonNode node, string propertyName, int defaultValue = 0)
    {
        if (node[propertyName] is JsonValue jsonValue)
        {
            if (jsonValue.TryGetValue(out int returnValue))
            {
                return returnValue;
            }
            // Same two-step read as GetNullableInt: a JSON number first, then quoted numeric text,
            // else defaultValue.
            if (jsonValue.TryGetValue(out string? strValue) && int.TryParse(strValue, out int strReturnValue))
            {
                return strReturnValue;
            }
        }

        return defaultValue;
    }

    /// <summary>
    /// Returns <see cref="JsonObject"/> for the <paramref name="propertyName"/> property or creates a new one in case the 
    /// property does not exist.
    /// </summary>
    /// <param name="node">Node.</param>
    /// <param name="propertyName">Property name.</param>
    /// <returns><see cref="JsonObject"/> for the <paramref name="propertyName"/> property or creates a new one.</returns>
    public static JsonObject GetJsonObject(this JsonNode node, string propertyName)
    {
        // The new empty object is not attached to node, so writes to it are lost unless the caller
        // adds it. A property that holds an array or a value also yields a new empty object.
        return node[propertyName] is JsonObject jsonObject
            ? jsonObject
            : [];
    }
}
