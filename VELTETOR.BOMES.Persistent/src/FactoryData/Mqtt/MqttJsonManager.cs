/*
 * Turns the text of an MQTT message into timestamped numeric signal values, following a value
 * path, an optional timestamp path and optional filter lines. Create parses the three settings
 * through MqttJsonParser and checks that their array placements agree. It gathers every problem
 * into ErrorMessages instead of throwing, and ThrowIfInvalid raises them when ParseSignalValues
 * runs. ParseSignalValues repairs missing outer brackets and parses the JSON. It then either reads
 * one value from fixed paths, or walks an unindexed array and reads a value and timestamp from
 * each element. FindNodes is the shared path walker, and ParseSimpleValue and both filter checks
 * read leaf values through it.
 */
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json.Nodes;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Enterprise.Scripting;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData.Mqtt;

public class MqttJsonManager
{
    /// <summary>
    /// Raw settings text as passed to Create, kept next to the parsed forms below.
    /// </summary>
    public string FilterString { get; private set; }
    public string ValuePathString { get; private set; }
    public string TimestampPathString { get; private set; }
    /// <summary>
    /// Holds every configuration problem found by Create. It is a set, so the same message added
    /// twice is kept once, and any entry makes ThrowIfInvalid, and therefore ParseSignalValues,
    /// throw.
    /// </summary>
    public HashSet<string> ErrorMessages { get; private set; }

    public MqttJsonFilter JsonFilter { get; private set; }
    public MqttJsonProperty JsonTimestampProperty { get; private set; }
    /// <summary>
    /// Create records an error when the value path is empty, so this is set on any manager that
    /// passes ThrowIfInvalid. JsonTimestampProperty may stay null when no timestamp path was given.
    /// </summary>
    public MqttJsonProperty JsonValueProperty { get; private set; }

    /// <summary>
    /// Private so that instances are only built by Create, which fills every property.
    /// </summary>
    private MqttJsonManager()
    {
    }

    /// <summary>
    /// Joins all collected messages into a single exception, one ' - ' line each, so every settings
    /// problem is reported at once. Does nothing when the set is empty.
    /// </summary>
    public void ThrowIfInvalid()
    {
        if (ErrorMessages.Count > 0)
        {
            StringBuilder sb = new StringBuilder(200);
            sb.AppendLine("Invalid JSON settings in the BOMES node!");
            foreach (string s in ErrorMessages)
                sb.AppendLine($" - {s}");

            throw new InvalidOperationException(sb.ToString());
        }
    }

    public SortedList<DateTime, ISignalValue> ParseSignalValues(
        IBoardDiagnostics diagnostics, string message)
    {
        // Checked on every call, so a manager with bad settings fails here before the message is
        // touched.
        ThrowIfInvalid();

        message = message.TrimToNull();

        // An empty or whitespace-only message gives an empty list rather than an error.
        if (string.IsNullOrWhiteSpace(message))
            return new SortedList<DateTime, ISignalValue>();

        // Completes a missing outer bracket so fragments still parse. For example, '[1,2' becomes
        // '[1,2]', '1,2]' becomes '[1,2]', and '"a":1' becomes '{"a":1}'. Only the first and last
        // characters are checked.
        if (message[0] == '[')
        {
            if (message[message.Length - 1] != ']')
                message += "]";
        }
        else if (message[message.Length - 1] == ']')
        {
            if (message[0] != '[')
                message = "[" + message;
        }
        else
        {
            if (message[0] != '{')
                message = "{" + message;
            if (message[message.Length - 1] != '}')
                message += "}";
        }

        JsonNode node = null;
        // A parse failure is rethrown with the repaired message, cut by Truncate(750), and the
        // parser's exception as the inner exception.
        try
        {
            node = JsonNode.Parse(message);
        }
        catch (Exception e)
        {
            throw new InvalidOperationException($"Invalid JSON file! " +
                $"Error while parsing to general JsonNode!{Environment.NewLine}" +
                $"Message:{Environment.NewLine}{message.Truncate(750)}{Environment.NewLine}", e);
        }
        SortedList<DateTime, ISignalValue> list = null;
        // Read once before the branch, so a message without a timestamp path gets one capture
        // time.
        DateTime now = DateTimeProvider.Now;

        // The multi-value branch is taken when the value or timestamp path ends inside an array
        // ranked above IndexedArray. Otherwise exactly one value is read. The null-conditional
        // makes a missing timestamp path count as false here.
        if (JsonValueProperty.Path.LastPart.InArray > MqttJsonArrayType.IndexedArray ||
            JsonTimestampProperty?.Path.LastPart.InArray > MqttJsonArrayType.IndexedArray)
        {
            list = ParseSingleValues(diagnostics, node, message);
        }
        else
        {
            list = new SortedList<DateTime, ISignalValue>(1);
            // ParseSingleValue returns null when a filter line rejects the message, which leaves
            // the list empty.
            var val = ParseSingleValue(diagnostics, node, now, message);

            if (val != null)
                list.Add(val.Timestamp, val);
        }
        return list;
    }

    /// <summary>
    /// Walks the path from start to end, which defaults to the last part, and lazily yields the
    /// nodes reached at end. At each part it looks up PathJson as an object key. An indexed array
    /// part steps into one element; an unindexed one steps into every element that passes
    /// isFilterOkFunc. In singleMode, more than one candidate or an unindexed array throws.
    /// Example: with end 'data[]' on {"data":[{..},{..}]}, both elements are yielded and the walk
    /// stops. Because it is an iterator, its exceptions surface during enumeration, not at the
    /// call.
    /// </summary>
    private IEnumerable<JsonNode> FindNodes(JsonNode mainNode,
        MqttJsonPathItem start, MqttJsonPathItem end = null, bool singleMode = true,
        Func<JsonNode, MqttJsonPathItem, bool> isFilterOkFunc = null)
    {
        ElrivioArgumentException.ThrowIfNull(start, nameof(start));
        ElrivioArgumentException.ThrowIfNull(mainNode, nameof(mainNode));

        // A default end means the walk runs to the leaf of the path that start belongs to.
        if (end == null)
            end = start.Owner.LastPart;

        // previousNodes holds the level being expanded at this part, and nodesToVisit collects the
        // next level.
        List<JsonNode> previousNodes = new List<JsonNode>(singleMode ? 1 : 0);
        List<JsonNode> nodesToVisit = new List<JsonNode>(singleMode ? 1 : 0);
        nodesToVisit.Add(mainNode); // starting node

        MqttJsonPathItem pathItem = start;

        while (pathItem != null)
        {
            bool itemFound = false;

            if (nodesToVisit.Count == 0) // nezaslané do metódy alebo nenájdené
                throw new InvalidOperationException($"JSON path part " +
                    $"'{pathItem.PathOriginal}' was not found! " +
                    $"FullPath: {pathItem.Owner.FullPath}");

            // singleMode promises one node per part, which holds only while no unindexed array has
            // been expanded.
            if (singleMode && nodesToVisit.Count > 1)
                throw new InvalidOperationException($"JSON path part " +
                    $"'{pathItem.FullPath}' cannot have multiple values! " +
                    $"FullPath: {pathItem.Owner.FullPath}");

            previousNodes.Clear();
            previousNodes.AddRange(nodesToVisit);
            nodesToVisit.Clear();

            foreach (var previousNode in previousNodes)
            {
                JsonNode jsonNode = previousNode;

                // An empty PathJson, as in a part written '[0]', means the current node is itself
                // the array, so no key lookup is done.
                if (!string.IsNullOrWhiteSpace(pathItem.PathJson))
                {
                    if (previousNode is JsonObject jsonObject &&
                        jsonObject.ContainsKey(pathItem.PathJson))
                    {
                        jsonNode = jsonObject[pathItem.PathJson];
                    }
                    else
                        throw new InvalidOperationException($"JSON path part " +
                            $"'{pathItem.PathJson}' was not found. " +
                            $"FullPath: {pathItem.Owner.FullPath}");
                }

                if (pathItem.IsArray)
                {
                    if (jsonNode is not JsonArray jsonArray)
                        throw new InvalidOperationException($"JSON path part " +
                            $"'{pathItem.PathOriginal}' must be Array of objects! " +
                            $"First part of the JSON is not an array. FullPath to single property: " +
                            $"{pathItem.Owner.FullPath}");

                    if (pathItem.ArrayIndex == null)
                    {
                        if (singleMode)
                            throw new InvalidOperationException($"JSON path part " +
                                $"'{pathItem.PathOriginal}' must be indexed array! " +
                                $"Fatal error in the computation! " +
                                $"FullPath to single property: {pathItem.Owner.FullPath}");

                        // When the unindexed array part is itself the end, its passing elements
                        // are the results and are yielded directly. Otherwise they become the next
                        // level to visit.
                        itemFound = pathItem == end;

                        for (int i = 0; i < jsonArray.Count; i++)
                        {
                            var node = jsonArray[i];

                            if (isFilterOkFunc == null ||
                                isFilterOkFunc(node, pathItem))
                            {
                                if (itemFound)
                                    yield return node;
                                else
                                    nodesToVisit.Add(node);
                            }
                        }
                    }
                    else if (pathItem.ArrayIndex < jsonArray.Count &&
                        jsonArray[pathItem.ArrayIndex.Value] is { } node)
                    {
                        if (isFilterOkFunc == null ||
                            isFilterOkFunc(jsonNode, pathItem))
                        {
                            if (pathItem == end)
                            {
                                itemFound = true;
                                yield return node;
                            }
                            else
                                nodesToVisit.Add(node);
                        }
                    }
                    else
                        throw new InvalidOperationException($"JSON path part " +
                            $"'{pathItem.PathOriginal}' of the indexed array " +
                            $"is out of range! Item with index " +
                            $"'{pathItem.ArrayIndex.Value}' was not found " +
                            $"in the JsonArray. " +
                            $"FullPath to single property: {pathItem.Owner.FullPath}");
                }
                else
                {
                    if (isFilterOkFunc == null ||
                        isFilterOkFunc(jsonNode, pathItem))
                    {
                        if (pathItem == end)
                        {
                            itemFound = true;
                            yield return jsonNode;
                        }
                        else
                            nodesToVisit.Add(jsonNode);
                    }
                }
            }

            // An end part that yielded sets itemFound, which stops the walk. Otherwise the walk
            // moves to ChildPart, and moving past the last part throws the not-found error.
            if (itemFound)
            {
                nodesToVisit.Clear();
                pathItem = null;
            }
            else
            {
                pathItem = pathItem.ChildPart;
                if (pathItem == null)
                    throw new InvalidOperationException("JSON path '" + end.FullPath + 
                        "' was not found!");
            }
        }
    }

    /// <summary>
    /// Reads one value per element of the value path's last unindexed array. Top-level filter lines
    /// are checked once on the whole message. FindNodes then walks to LastArrayPart, dropping
    /// elements that fail the array filter lines. From each element, the value and the timestamp
    /// are read through the part that follows their array. Example: value 'data[].v' and timestamp
    /// 'data[].t' on two data elements give two entries keyed by timestamp. JsonTimestampProperty
    /// is not null-checked, because Create reports a missing timestamp path for array values and
    /// ThrowIfInvalid has already run.
    /// </summary>
    private SortedList<DateTime, ISignalValue> ParseSingleValues(
        IBoardDiagnostics diagnostics,
        JsonNode node, string originalMessage)
    {
        SortedList<DateTime, ISignalValue> values = new SortedList<DateTime, ISignalValue>(50);

        if (IsFilterOk(diagnostics, node, originalMessage))
        {            
            var nodes = FindNodes(node, 
                JsonValueProperty.Path.FirstPart, JsonValueProperty.Path.LastArrayPart, false, 
                (x, y) => IsFilterOkForArrayNodes(x, y, diagnostics, originalMessage));            

            foreach (var valueNode in nodes)
            {
                var value = ParseSimpleValue<double>(valueNode,
                    JsonValueProperty.Path.LastArrayPart.ChildPart, originalMessage);

                DateTime timestamp = ParseSimpleValue<DateTime>(valueNode,
                    JsonTimestampProperty.Path.LastArrayPart.ChildPart, originalMessage);

                // Two elements with the same timestamp cannot share a sorted-list key, so a
                // duplicate fails the whole message rather than dropping one.
                if (!values.TryAdd(timestamp,
                    new SignalValue(timestamp, value)))
                    throw new InvalidOperationException("Duplicit values in path " +
                        $"'{JsonTimestampProperty.Path.FullPath}'! " +
                        $"Timestamp: {timestamp}:G");
            }
        }
        return values;
    }

    /// <summary>
    /// Per-element filter used by FindNodes. It applies only filter lines whose last array part has
    /// the same FullPath as the array part being expanded, and reads the filter field from the
    /// element through the part after that array. Every such line must match; elements with no
    /// matching line pass. Example: 'data[].type: [A]' keeps data[] elements whose type is "A" and
    /// drops the rest.
    /// </summary>
    private bool IsFilterOkForArrayNodes(JsonNode node, 
        MqttJsonPathItem item, IBoardDiagnostics diagnostics,
        string originalMessage)
    {
        if (!JsonFilter.IsEmpty)
        {
            var nestedArrayItems = JsonFilter.Items
                .Where(x => x.Path.LastPart.InArray > MqttJsonArrayType.IndexedArray);

            foreach (MqttJsonFilterItem filterItem in nestedArrayItems)
            {
                if (filterItem.Path.LastArrayPart.FullPath == item.FullPath)
                {
                    if (diagnostics.IsDiagnosticEnabled)
                    {
                        diagnostics.WriteEmptyLine();
                        diagnostics.WriteInfo("Comparing filter", true);
                        diagnostics.WriteInfo(" - path: " + filterItem.Path.FullPath, true);
                        diagnostics.WriteInfo(" - value: " + filterItem.Value, true);
                    }

                    string val = ParseSimpleValue<string>(node,
                        filterItem.Path.LastArrayPart.ChildPart, originalMessage);

                    // The != comparison on strings is ordinal, so case and spacing in the filter
                    // value must match the JSON text exactly.
                    if (val != filterItem.Value)
                    {
                        if (diagnostics.IsDiagnosticEnabled)
                            diagnostics.WriteInfo(" - result: !!! NOK !!!", true);

                        return false;
                    }
                    else
                    {
                        if (diagnostics.IsDiagnosticEnabled)
                            diagnostics.WriteInfo(" - result: OK", true);
                    }
                }
            }
        }
        return true;
    }


    /// <summary>
    /// Reads the value from the value path, and the timestamp from the timestamp path or from now
    /// when none is configured. Returns null when a top-level filter line does not match.
    /// </summary>
    private SignalValue ParseSingleValue(
        IBoardDiagnostics diagnostics, 
        JsonNode node, DateTime now, string originalMessage)
    {
        if (IsFilterOk(diagnostics, node, originalMessage))
        {
            var value = ParseSimpleValue<double>(node,
               JsonValueProperty.Path.FirstPart, originalMessage);

            DateTime timestamp = JsonTimestampProperty == null
                ? now
                : ParseSimpleValue<DateTime>(node,
                    JsonTimestampProperty.Path.FirstPart, originalMessage);

            return new SignalValue(timestamp, value);
        }
        return null;
    }

    /// <summary>
    /// With no start, each remaining filter line's value is read from the root and compared as an
    /// ordinal string; lines whose first part is an array are skipped too. The first mismatch
    /// returns false, and an empty filter passes. With start, only lines containing start's full
    /// path are used, read from that part onward.
    /// </summary>
    private bool IsFilterOk(IBoardDiagnostics diagnostics,
        JsonNode node, string originalMessage, MqttJsonPathItem start = null)
    {
        if (!JsonFilter.IsEmpty)
        {
            foreach (var filterItem in JsonFilter.Items)
            {
                MqttJsonPathItem pathItemStart = filterItem.Path.FirstPart;

                if (start != null)
                {
                    // FindItem returns null when the filter line does not contain start's full
                    // path, so that line is ignored. When the matched part is an array, reading
                    // begins at its child.
                    pathItemStart = filterItem.Path.FindItem(start.FullPath);
                    if (pathItemStart == null)
                        continue;

                    if (pathItemStart.IsArray)
                        pathItemStart = pathItemStart.ChildPart;
                }
                else
                {
                    // Lines that pass through a non-indexed array are skipped here and left
                    // to the per-element check.
                    if (filterItem.Path.LastPart.InArray > MqttJsonArrayType.IndexedArray ||
                        pathItemStart.IsArray)
                        continue;
                }

                if (diagnostics.IsDiagnosticEnabled)
                {
                    diagnostics.WriteEmptyLine();
                    diagnostics.WriteInfo("Comparing filter", true);
                    diagnostics.WriteInfo($" - path: {filterItem.Path}", true);
                    diagnostics.WriteInfo($" - value: " + filterItem.Value, true);
                }

                string val = ParseSimpleValue<string>(node, 
                    pathItemStart, originalMessage);

                if (val != filterItem.Value)
                {
                    if (diagnostics.IsDiagnosticEnabled)
                        diagnostics.WriteInfo($" - result: !!! NOK !!!", true);

                    return false;
                }
                else
                {
                    if (diagnostics.IsDiagnosticEnabled)
                        diagnostics.WriteInfo($" - result: OK", true);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Walks from start in singleMode and takes the first node, which ends the enumeration there.
    /// Anything other than a JsonValue at the end throws, including an object, an array or a JSON
    /// null. A value that TryGetValue cannot give as T also throws.
    /// </summary>
    private T ParseSimpleValue<T>(JsonNode jsonNode,
        MqttJsonPathItem start, string originalMessage)
    {
        var node = FindNodes(jsonNode, start)
            .FirstOrDefault() as JsonValue;

        if (node == null)
            throw new InvalidOperationException($"Last part of the JSON path " +
                $"'{start.Owner.FullPath}' must be JsonValue! {Environment.NewLine}" +
                $"Message:{Environment.NewLine}{originalMessage.Truncate(750)}" +
                $"{Environment.NewLine}");

        if (node.TryGetValue<T>(out var value))
            return value;
        else
            throw new InvalidOperationException($"Last part of the JSON path " +
                $"'{start.Owner.FullPath}' has invalid value! " +
                $"Expected type of value is '{typeof(T)}' {Environment.NewLine}" +
                $"Message:{Environment.NewLine}{originalMessage.Truncate(750)}" +
                $"{Environment.NewLine}");
    }

    /// <summary>
    /// Builds a manager without throwing. Each of the three settings is parsed and its parser
    /// errors are prefixed with its caption. Cross-checks then require the value and timestamp to
    /// either both read single nodes or share the same unindexed array. The captions name the
    /// settings in messages and default to the property names. ThrowIfInvalid, also called by
    /// ParseSignalValues, acts on the collected errors.
    /// </summary>
    public static MqttJsonManager Create(string filterString,
        string valuePath, string timestampPath,
        string filterPathCaption = "Filter",
        string valuePathCaption = "ValuePath",
        string timestampPathCaption = "TimestampPath")
    {
        HashSet<string> errorMessages = new HashSet<string>(5);

        var valueNode = MqttJsonParser.ParseJsonProperty(valuePath);

        if (valueNode == null)
            errorMessages.Add(valuePathCaption + 
                " cannot be empty!");
        else
        {
            foreach (string s in valueNode.ErrorMessages)
                errorMessages.Add(valuePathCaption + " - " + s);

            // The last part must be a leaf value. An array there, as in 'data[]', has IsArray set
            // even though its own InArray may be None.
            if (valueNode.IsValid && valueNode.Path.LastPart.IsArray)
                errorMessages.Add("Last part of the " + valuePathCaption + 
                    " cannot be an Array!");
        }

        var timestampNode = MqttJsonParser.ParseJsonProperty(timestampPath);

        // A missing timestamp path is accepted for single values, which then get the parse time,
        // but not when the value lies in an array above IndexedArray.
        if (timestampNode == null)
        {
            if (valueNode?.IsValid == true && 
                valueNode.Path.LastPart.InArray > MqttJsonArrayType.IndexedArray)
                errorMessages.Add(timestampPathCaption + " cannot be empty when " +
                    valuePathCaption + " is in non indexed Array! " +
                    "Every value would have the same timestamp (NOW)!");
        }
        else
        {
            foreach (string s in timestampNode.ErrorMessages)
                errorMessages.Add(timestampPathCaption + " - " + s);

            if (timestampNode.IsValid && timestampNode.Path.LastPart.IsArray)
                errorMessages.Add("Last part of the " + timestampPathCaption + 
                    " cannot be an Array!");

            if (valueNode?.IsValid == true && timestampNode.IsValid)
            {
                // Pairing rules: when either path is not in an array or only in an indexed one,
                // the other must not be in an array above IndexedArray. When neither is, both last
                // array parts must have the same FullPath, so 'a[].v' with 'a[].t' passes and
                // 'a[].v' with 'b[].t' fails.
                if (timestampNode.Path.LastPart.InArray == MqttJsonArrayType.None)
                {
                    if (valueNode.Path.LastPart.InArray > MqttJsonArrayType.IndexedArray)
                        errorMessages.Add($"When {timestampPathCaption} is not in an array, " +
                            $"{valuePathCaption} must not be in an array, unless it is in an indexed array!");
                }
                else if (timestampNode.Path.LastPart.InArray == MqttJsonArrayType.IndexedArray)
                {
                    if (valueNode.Path.LastPart.InArray > MqttJsonArrayType.IndexedArray)
                        errorMessages.Add($"When {timestampPathCaption} is in indexed array, " +
                            $"{valuePathCaption} must not be in an array, unless it is in an indexed array!");
                }
                else if (valueNode.Path.LastPart.InArray == MqttJsonArrayType.None)
                {
                    if (timestampNode.Path.LastPart.InArray > MqttJsonArrayType.IndexedArray)
                        errorMessages.Add($"When {valuePathCaption} is not in an array, " +
                            $"{timestampPathCaption} must not be in an array, unless it is in an indexed array!");
                }
                else if (valueNode.Path.LastPart.InArray == MqttJsonArrayType.IndexedArray)
                {
                    if (timestampNode.Path.LastPart.InArray > MqttJsonArrayType.IndexedArray)
                        errorMessages.Add($"When {valuePathCaption} is in indexed array, " +
                            $"{timestampPathCaption} must not be in an array, unless it is in an indexed array!");
                }
                else if (valueNode.Path.LastArrayPart?.FullPath !=
                    timestampNode.Path.LastArrayPart?.FullPath)
                    errorMessages.Add(valuePathCaption + " and " + timestampPathCaption +
                        " cannot be in different non indexed arrays.");
            }
        }

        var filterNode = MqttJsonParser.ParseJsonFilter(filterString);

        // Filter placement is checked only when the filter and the value path parsed cleanly.
        // timestampNode?.IsValid != false also lets a missing timestamp path through.
        if (!filterNode.IsEmpty && 
            filterNode.IsValid && 
            valueNode?.IsValid == true &&
            timestampNode?.IsValid != false)
        {
            foreach (var item in filterNode.Items)
            {
                // Only filter lines whose last part is in an array other than None or IndexedArray
                // are checked. For those, the value and timestamp paths must begin with the
                // filter's last array path. Example: filter 'data[].type' fits value 'data[].v'
                // but not 'other[].v'.
                if (item.Path.LastPart.InArray != MqttJsonArrayType.None &&
                    item.Path.LastPart.InArray != MqttJsonArrayType.IndexedArray)
                {
                    if (valueNode.Path.LastPart.InArray == MqttJsonArrayType.None ||
                        timestampNode?.Path.LastPart.InArray == MqttJsonArrayType.None)
                    {
                        if (item.Path.LastPart.InArray > MqttJsonArrayType.IndexedArray)
                            errorMessages.Add($"When {valuePathCaption} or {timestampPathCaption} is not in " +
                                $"an array, {filterPathCaption} must not be in an array, " +
                                $"unless it is in an indexed array!");
                    }
                    else if (valueNode.Path.LastPart.InArray == MqttJsonArrayType.IndexedArray ||
                        timestampNode?.Path.LastPart.InArray == MqttJsonArrayType.IndexedArray)
                    {
                        if (item.Path.LastPart.InArray > MqttJsonArrayType.IndexedArray)
                            errorMessages.Add($"When {valuePathCaption} or {timestampPathCaption} is in " +
                                $"indexed array, {filterPathCaption} must not be in an array, " +
                                $"unless it is in an indexed array!");
                    }
                    else if (timestampNode?.Path.FullPath.StartsWith(
                        item.Path.LastArrayPart.FullPath) == false ||
                        valueNode?.Path.FullPath.StartsWith(
                            item.Path.LastArrayPart.FullPath) == false)
                    {
                        errorMessages.Add($"{valuePathCaption}, {timestampPathCaption} and {filterPathCaption} " +
                            $"must be in the same non indexed arrays or " +
                            $"{filterPathCaption} must be their parent.");
                    }
                }
            }
        }

        // Filter parse errors are added last, even when they caused the placement checks above to
        // be skipped.
        errorMessages.AddRange(filterNode.ErrorMessages);

        return new MqttJsonManager()
        {
            FilterString = filterString,
            ValuePathString = valuePath,
            TimestampPathString = timestampPath,

            JsonFilter = filterNode,
            JsonValueProperty = valueNode,
            JsonTimestampProperty = timestampNode,

            ErrorMessages = errorMessages
        };
    }
}
