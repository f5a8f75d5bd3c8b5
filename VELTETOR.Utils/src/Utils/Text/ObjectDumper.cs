using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;

namespace VELTETOR.Utils.Text;

/// <summary>
/// Writes the public properties of an object, one "Name: value" line each, as text for logs and
/// diagnostics. Nested objects and collection items are written indented, down to a maximal level; an
/// object already written is not written again (cycles).
/// </summary>
[RequiresUnreferencedCode("This member requires dynamic access to the unreferenced code, which is not supported by AOT compilation.")]
public class ObjectDumper
{
    private const string Indent = "  ";

    /// <summary>
    /// Dumps <paramref name="obj"/>.
    /// </summary>
    /// <param name="obj">Object to dump.</param>
    /// <param name="prefix">Text written in front of every line (indentation).</param>
    /// <param name="currLvl">Current nesting level.</param>
    /// <param name="maxLvl">Maximal nesting level; deeper objects are written by their ToString().</param>
    /// <param name="dumpedObjects">Objects written so far.</param>
    /// <param name="isExpandCollectionItemsEnabled">Whether items of collections are dumped as objects (else by ToString()).</param>
    /// <param name="maxInheritanceType">The most basic type whose declared properties are written; null writes all.</param>
    /// <param name="isForeachCollectionsEnabled">Whether collections are enumerated (else only their type is written).</param>
    public string Dump(object? obj, string prefix, int currLvl, int maxLvl, List<object> dumpedObjects, bool isExpandCollectionItemsEnabled, Type? maxInheritanceType, bool isForeachCollectionsEnabled)
    {
        var builder = new StringBuilder();
        if (obj == null)
        {
            builder.Append(prefix).AppendLine("null");
            return builder.ToString();
        }

        if (IsSimple(obj.GetType()))
        {
            builder.Append(prefix).AppendLine(FormatValue(obj));
            return builder.ToString();
        }

        dumpedObjects.Add(obj);
        Type objectType = obj.GetType();
        builder.Append(prefix).Append('[').Append(objectType.FullName).AppendLine("]");

        foreach (PropertyInfo property in GetProperties(objectType, maxInheritanceType))
        {
            if (!IsProcessedPropertyAllowed(property, objectType))
            {
                continue;
            }

            object? value;
            try
            {
                value = property.GetValue(obj);
            }
            catch (Exception ex)
            {
                builder.Append(prefix).Append(property.Name).Append(": <").Append(ex.GetBaseException().Message).AppendLine(">");
                continue;
            }

            builder.Append(prefix).Append(property.Name).Append(": ");
            if (value == null || IsSimple(value.GetType()))
            {
                builder.AppendLine(FormatValue(value));
            }
            else if (value is IEnumerable enumerable)
            {
                builder.AppendLine($"[{value.GetType().Name}]");
                if (isForeachCollectionsEnabled)
                {
                    foreach (object? item in enumerable)
                    {
                        if (isExpandCollectionItemsEnabled && item != null && !IsSimple(item.GetType()) && currLvl < maxLvl && !dumpedObjects.Contains(item))
                        {
                            builder.Append(Dump(item, prefix + Indent, currLvl + 1, maxLvl, dumpedObjects, isExpandCollectionItemsEnabled, maxInheritanceType, isForeachCollectionsEnabled));
                        }
                        else
                        {
                            builder.Append(prefix).Append(Indent).AppendLine(FormatValue(item));
                        }
                    }
                }
            }
            else if (currLvl < maxLvl && !dumpedObjects.Contains(value))
            {
                builder.AppendLine();
                builder.Append(Dump(value, prefix + Indent, currLvl + 1, maxLvl, dumpedObjects, isExpandCollectionItemsEnabled, maxInheritanceType, isForeachCollectionsEnabled));
            }
            else
            {
                builder.AppendLine(FormatValue(value));
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Whether <paramref name="property"/> of <paramref name="objectType"/> is written. All are by default.
    /// </summary>
    protected virtual bool IsProcessedPropertyAllowed(PropertyInfo property, Type objectType)
    {
        return true;
    }

    private static IEnumerable<PropertyInfo> GetProperties(Type objectType, Type? maxInheritanceType)
    {
        return objectType
            .GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
            .Where(p => maxInheritanceType == null || p.DeclaringType == null || maxInheritanceType.IsAssignableFrom(p.DeclaringType))
            .OrderBy(p => p.Name);
    }

    private static bool IsSimple(Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
            || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
    }

    private static string FormatValue(object? value) => value?.ToString() ?? "null";
}
