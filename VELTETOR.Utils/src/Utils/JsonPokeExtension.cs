/*
 * Writes values into a JsonObject at dot-separated paths, where a segment may carry an array index
 * as "name[2]". Text input, either a string or a file, is split into "path: value" lines.
 * GetValueFromString turns each value into a JsonPokeValue that holds either a JSON value or a
 * delete marker. Every public entry point ends in the private PokeValue(JsonObject, string,
 * JsonPokeValue), which walks the path, creating missing objects and arrays when setting and
 * stopping at the first missing node when deleting. Lines are applied in order to the same object,
 * so a later line sees the changes made by earlier ones.
 */
using VELTETOR.Utils.Json;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.Json.Nodes;

namespace VELTETOR.Utils;

/// <summary>
/// Methods for applying JsonPoke content into the json object.
/// </summary>
public static class JsonPokeExtension
{
    #region Single value

    /// <summary>
    /// Creates or updates json document with new value. String value will be stored as a string.
    /// To store something else than string, please use different overload.
    /// </summary>
    /// <param name="obj">Json object to update.</param>
    /// <param name="path">Path.</param>
    /// <param name="value">Value to apply.</param>
    public static void PokeValue(this JsonObject obj, string path, string value)
    {
        // Each typed overload wraps its value in a JsonValue and goes through the JsonValue
        // overload, which wraps it again as a JsonPokeValue.
        obj.PokeValue(path, JsonValue.Create(value)!);
    }

    /// <summary>
    /// Creates or updates json document with new value.
    /// </summary>
    /// <param name="obj">Json object to update.</param>
    /// <param name="path">Path.</param>
    /// <param name="value">Value to apply.</param>
    public static void PokeValue(this JsonObject obj, string path, bool value)
    {
        obj.PokeValue(path, JsonValue.Create(value)!);
    }

    /// <summary>
    /// Creates or updates json document with new value.
    /// </summary>
    /// <param name="obj">Json object to update.</param>
    /// <param name="path">Path.</param>
    /// <param name="value">Value to apply.</param>
    public static void PokeValue(this JsonObject obj, string path, int value)
    {
        obj.PokeValue(path, JsonValue.Create(value)!);
    }

    /// <summary>
    /// Creates or updates json document with new value.
    /// </summary>
    /// <param name="obj">Json object to update.</param>
    /// <param name="path">Path.</param>
    /// <param name="value">Value to apply.</param>
    public static void PokeValue(this JsonObject obj, string path, double value)
    {
        obj.PokeValue(path, JsonValue.Create(value)!);
    }

    #endregion

    #region File content

    /// <summary>
    /// Creates or updates json document with new value set in the following format:
    /// <para><u>Format:</u></para>
    /// <code>
    /// path.to.node: newValue
    /// </code>
    /// <para><u>Types:</u></para>
    /// <code>
    /// path.to.string: [string value]
    /// path.to.boolean: [true]
    /// path.to.integer: [3]
    /// path.to.double: [0.1]
    /// path.to.null: null
    /// </code>
    /// </summary>
    /// <param name="obj">Json object to update.</param>
    /// <param name="filePath">File path to the JsonPoke file content.</param>
    public static void PokeValueFromFile(this JsonObject obj, string? filePath)
    {
        // The file path is checked and converted to a FileInfo, and a missing file throws before
        // anything is read.
        FileInfo jsonPokeFile = ElrivioArgumentException.ThrowIfFileDoesNotExist(filePath);
        obj.PokeValueFromFile(jsonPokeFile);
    }

    /// <inheritdoc cref="PokeValueFromFile(JsonObject, string?)"/>
    public static void PokeValueFromFile(this JsonObject obj, FileInfo fileInfo)
    {
        // The check is repeated because this overload can also be called directly with a FileInfo.
        _ = ElrivioArgumentException.ThrowIfFileDoesNotExist(fileInfo.FullName);
        // The whole file is read into memory and parsed in one pass, so a failing line throws
        // after the earlier lines have already changed obj.
        obj.PokeValueFromString(File.ReadAllText(fileInfo.FullName));
    }
    #endregion

    #region Content

    /// <summary>
    /// Parses poke content. Please see <see cref="PokeValueFromFile(JsonObject, string?)"/> for more information.
    /// </summary>
    /// <param name="obj">Json object to update.</param>
    /// <param name="pokeContent">Content.</param>
    public static void PokeValueFromString(this JsonObject obj, string pokeContent)
    {
        // Lines are split on '\n', so a file with CRLF endings keeps a stray '\r' that TrimToNull
        // removes.
        string[] lines = pokeContent.Split('\n');
        if (lines != null && lines.Length > 0)
        {
            for (int i = 0; i < lines.Length; i++)
            {
                string? line = lines[i]
                    .TrimToNull();
                
                // Blank lines and lines whose trimmed text starts with "//" are skipped. A "//"
                // later in a line is not treated as a comment.
                if (line != null
                    && !line.StartsWith("//"))
                {
                    // Only the first ':' splits the line, so values may contain colons. Example:
                    // "a.b: [x:y]" gives path "a.b" and value "[x:y]". A line that starts with ':'
                    // gives index 0 and is rejected.
                    int fileSeperatorIndex = line.IndexOf(':');
                    if (fileSeperatorIndex <= 0)
                    {
                        throw new InvalidOperationException($"Invalid line. Every JsonPoke line must have a ':' character! Line ({i + 1}): [{line}]");
                    }

                    string? path = line
                        .Substring(0, fileSeperatorIndex)
                        .TrimToNull();
                    
                    if (path == null)
                    {
                        throw new InvalidOperationException($"Invalid line. Every JsonPoke line must have non empty path before ':' character. Line ({i + 1}: [{line}])");
                    }

                    // The value is everything after the colon, untrimmed. The line number passed
                    // on is 1-based and used only in error messages.
                    string valueToRead = line[(fileSeperatorIndex + 1)..(line.Length)];
                    JsonPokeValue pokeValue = GetValueFromString(valueToRead, valueToRead, line, i + 1);

                    obj.PokeValue(path, pokeValue);
                }
            }
        }
    }

    /// <summary>
    /// value and originalValue arrive as the same text. originalValue is kept only for the error
    /// message, because value is reassigned.
    /// </summary>
    private static JsonPokeValue GetValueFromString(string value, string originalValue, string originalLine, int lineIndex)
    {
        // TrimToNull may give null for empty or whitespace text, which the next check turns into
        // the error at the end.
        value = value.TrimToNull()!;

        // At least two characters are needed, so "[]" is accepted. It strips to an empty string,
        // fails every parse and is stored as an empty JSON string.
        if (value != null
            && value.Length > 1)
        {
            if (value[0] == '['
                && value[value.Length - 1] == ']')
            {
                value = value[1..(value.Length - 1)];

                JsonValue? v = null;
                // The order decides the type. Integer is tried first, so "[007]" becomes 7 and
                // "[3.5]" becomes a double. Text that parses as a number cannot be stored as a
                // string through this format.
                if (int.TryParse(value, out int intV))
                {
                    v = JsonValue.Create(intV);
                }
                else if (double.TryParse(value.CorrectNumberDecimalSeparator(), out double doubleV))
                {
                    v = JsonValue.Create(doubleV);
                }
                else if (value.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                {
                    v = JsonValue.Create(true);
                }
                else if (value.Equals("false", StringComparison.InvariantCultureIgnoreCase))
                {
                    v = JsonValue.Create(false);
                }
                else
                {
                    v = JsonValue.Create(value);
                }

                return JsonPokeValue.Create(v);
            }
            else if (value == "null")
            {
                return JsonPokeValue.Create(JsonValue.Create(null as string));
            }
            else if (value == "--REMOVE")
            {
                return JsonPokeValue.CreateDeleteNode();
            }
        }

        // Reached for any value that is not bracketed, "null" or "--REMOVE". Example: "a: 3" fails
        // because 3 has no brackets.
        throw new InvalidOperationException("Invalid value in JsonPoke! Supported values are: " + Environment.NewLine
            + "  string      -> [string value]" + Environment.NewLine
            + "  boolean     -> [true]" + Environment.NewLine
            + "  integer     -> [3]" + Environment.NewLine
            + "  double      -> [31.3]" + Environment.NewLine
            + "  null        -> null" + Environment.NewLine
            + "  remove node -> --REMOVE" + Environment.NewLine + Environment.NewLine + Environment.NewLine
            + "Current value: '" + originalValue + "'" + Environment.NewLine
            + "Line: '" + originalLine + "'" + Environment.NewLine
            + $"Line index: {lineIndex}");
    }

    #endregion



    /// <summary>
    /// Creates or updates json document with new value.
    /// </summary>
    /// <param name="obj">Json object to update.</param>
    /// <param name="path">Path.</param>
    /// <param name="jsonValue">Value to apply.</param>
    public static void PokeValue(this JsonObject obj, string path, JsonValue jsonValue)
    {
        JsonPokeValue pokeValue = JsonPokeValue.Create(jsonValue);
        obj.PokeValue(path, pokeValue);
    }

    /// <summary>
    /// Splits an indexed segment at its last '[' and reads the text up to the final character as
    /// the index. Example: "items[2]" gives ("items", 2). A non-integer such as "items[x]" throws.
    /// </summary>
    private static (string PathItemName, int ArrayItemIndex) GetArrayProperty(string pathItem)
    {
        int bracketOpenIndex = pathItem.LastIndexOf('[');
        string strValue = pathItem.Substring(bracketOpenIndex + 1, pathItem.Length - bracketOpenIndex - 2);
        if (int.TryParse(strValue, out int intValue))
        {
            return (pathItem.Substring(0, bracketOpenIndex), intValue);
        }
        else
        {
            throw new InvalidOperationException("Value in [] brackets must be integer! Current value: " + strValue);
        }
    }

    /// <summary>
    /// For an indexed segment this returns the named property itself, for example the array under
    /// "items" rather than its element, so callers must handle the array case.
    /// </summary>
    private static JsonNode? GetJsonNode(JsonNode node, string pathItem)
    {
        return pathItem.Contains('[')
            ? node[GetArrayProperty(pathItem).PathItemName]
            : node[pathItem];
    }

    /// <summary>
    /// The walk starts with parent set to obj. Each non-blank segment is looked up in parent, and
    /// parent moves down one level per segment until the last one, where the write or removal
    /// happens.
    /// </summary>
    private static void PokeValue(this JsonObject obj, string path, JsonPokeValue value)
    {
        string[] pathItems = path.Split('.');
        if (pathItems.Length > 0)
        {
            JsonNode? parent = obj;

            for (int i = 0; i < pathItems.Length; i++)
            {
                string item = pathItems[i];
                // The last segment is fixed by position in the split, so a blank segment is
                // skipped but still counts.
                bool isLastItem = pathItems.Length - 1 == i;

                if (!string.IsNullOrWhiteSpace(item))
                {
                    JsonNode? jsonNode = GetJsonNode(parent, item);
                    if (jsonNode == null)
                    {
                        // Only set operations build missing structure. A delete of a path that
                        // does not exist changes nothing.
                        if (value.Type == JsonPokeValueType.JsonValue)
                        {
                            if (!isLastItem)
                            {
                                // An indexed segment creates an array holding one new object,
                                // whatever the index. Example: "list[5].x: [1]" on an empty object
                                // gives {"list":[{"x":1}]}.
                                if (item.Contains('['))
                                {
                                    (string PathItemName, int ArrayItemIndex) property = GetArrayProperty(item);
                                    JsonArray jsonArray = [];
                                    // AsObject throws InvalidOperationException when parent is not
                                    // a JsonObject.
                                    parent.AsObject().Add(property.PathItemName, jsonArray);

                                    jsonNode = new JsonObject();
                                    jsonArray.Add(jsonNode);
                                }
                                else
                                {
                                    JsonObject newObject = new();
                                    if (parent is JsonObject parentAsObject)
                                    {
                                        parentAsObject.Add(item, newObject);
                                    }

                                    jsonNode = newObject;
                                }
                            }
                            else
                            {
                                // On the last segment nothing is created. jsonNode is only set
                                // non-null, and the value is written on parent below.
                                jsonNode = parent;
                            }
                        }
                        else
                        {
                            // Setting i past the end ends the loop after this iteration finishes,
                            // so no later segment is visited.
                            i = pathItems.Length;
                        }
                    }
                    else
                    {
                        // Existing objects are descended into as they are. Arrays and plain values
                        // in the middle of the path need the handling below, while on the last
                        // segment they are simply overwritten.
                        if (jsonNode is not JsonObject)
                        {
                            if (!isLastItem)
                            {
                                if (value.Type == JsonPokeValueType.JsonValue)
                                {
                                    if (item.Contains('['))
                                    {
                                        (string PathItemName, int ArrayItemIndex) property = GetArrayProperty(item);

                                        if (parent is not JsonObject parentAsObject)
                                        {
                                            throw new InvalidOperationException("Current node must be JsonObject! Path: " + path);
                                        }

                                        if (parentAsObject[property.PathItemName] is not JsonArray jsonArray)
                                        {
                                            throw new InvalidOperationException("Node for path '" + item + "' must be JsonArray! Path: " + path);
                                        }
                                        else
                                        {
                                            // An index at or past the end appends one new object
                                            // instead of padding. Example: "a[5].x" on a
                                            // two-element array adds the object at position 2.
                                            if (jsonArray.Count <= property.ArrayItemIndex)
                                            {
                                                JsonObject newObject = new();
                                                jsonNode = newObject;
                                                jsonArray.Add(jsonNode);
                                            }
                                            else
                                            {
                                                jsonNode = jsonArray[property.ArrayItemIndex];
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A non-indexed middle segment holding a value or array is
                                        // replaced by an empty object. Example: with {"a":5},
                                        // "a.b: [1]" gives {"a":{"b":1}}.
                                        JsonObject newObject = new();
                                        parent[item] = newObject;

                                        jsonNode = newObject;
                                    }
                                }
                                else if (item.Contains('[')
                                    && jsonNode is JsonArray deleteArray
                                    && GetArrayProperty(item).ArrayItemIndex is int deleteIndex
                                    && deleteIndex >= 0
                                    && deleteIndex < deleteArray.Count)
                                {
                                    // While deleting, an in-range index descends into that
                                    // element. Anything else ends the walk without removing
                                    // anything.
                                    jsonNode = deleteArray[deleteIndex];
                                }
                                else
                                {
                                    i = pathItems.Length;
                                }
                            }
                        }
                    }

                    if (isLastItem)
                    {
                        if (value.Type == JsonPokeValueType.JsonValue)
                        {
                            // An index on the last segment, as in "a[0]", sets an existing array
                            // element. Otherwise the last item is written on parent by its name.
                            (string PathItemName, int ArrayItemIndex) lastProperty = item.Contains('[')
                                ? GetArrayProperty(item)
                                : (item, -1);
                            // An indexed last segment replaces an element only when its index is
                            // in range. Example: "a[1]: [7]" with a = [10,20] gives [10,7].
                            // Otherwise the value is stored under the full segment text, brackets
                            // included.
                            if (lastProperty.ArrayItemIndex >= 0
                                && parent[lastProperty.PathItemName] is JsonArray lastArray
                                && lastProperty.ArrayItemIndex < lastArray.Count)
                            {
                                lastArray[lastProperty.ArrayItemIndex] = value.JsonValue;
                            }
                            else
                            {
                                parent[item] = value.JsonValue;
                            }
                        }
                        else if (value.Type == JsonPokeValueType.DeleteNode)
                        {
                            // Removal works only on object parents and uses the full segment text
                            // as the key. A missing key leaves the object unchanged.
                            if (parent is JsonObject parentAsObject)
                            {
                                _ = parentAsObject.Remove(item);
                            }
                        }
                        else
                        {
                            // Any other JsonPokeValue type is rejected, so a new type needs its
                            // own branch here.
                            throw ElrivioNotSupportedException.Create(value.Type);
                        }
                    }
                    else if (jsonNode != null)
                    {
                        // Moves down one level, so the next segment is looked up in the node that
                        // was just found or created.
                        parent = jsonNode;
                    }
                    else
                    {
                        // This should never happen due to updates above.
                        // But if something goes wrong, this prevents throw of exception.
                        i = pathItems.Length;
                    }
                }
            }
        }
    }
}
