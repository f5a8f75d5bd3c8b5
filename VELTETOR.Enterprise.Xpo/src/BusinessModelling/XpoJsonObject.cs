/*
 * Wraps a JSON object kept as a string column. It holds both the text (JsonString) and a
 * System.Text.Json tree that is parsed only on demand. Reads go through TryGetJsonValue and shared
 * converter operators; writes go through SetValue, ClearValues or ReplaceValues, which report
 * changed keys as '#key' to the change callback and pass the new text to the storage callback.
 * BeginUpdate and EndUpdate nest a counter that holds back the storage callback until the counter
 * drops back to zero. Static helpers repair raw JSON text before it is loaded.
 */
using DevExpress.Xpo;

using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo.FunctionOperators;
using VELTETOR.Utils;

using JetBrains.Annotations;

using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;


namespace VELTETOR.Enterprise.BusinessModelling;

public class XpoJsonObject
{
    public const string EMPTY_JSON_OBJECT_DATA = "{}";

    /// <summary>
    /// Null until needed when built from non-empty text other than '{}'; GetJsonObject parses and
    /// caches it.
    /// </summary>
    private JsonObject _jsonObject;

    /// <summary>
    /// Receives the full JSON text after a write, unless an update lock is held.
    /// </summary>
    private readonly Action<string> _storageValueChangeAction;
    /// <summary>
    /// Called with '#'+key, the old node and the new node for each key whose value changed.
    /// </summary>
    private readonly Action<string, object, object> _triggerOnChangedAction;

    /// <summary>
    /// Depth of nested BeginUpdate calls, changed with Interlocked.
    /// </summary>
    private int _updateLockCount;

    public string JsonString { get; private set; }

    public bool IsParsed
    {
        get { return _jsonObject != null; }
    }

    public XpoJsonObject(
        Action<string, object, object> triggerOnChangedAction = null, Action<string> storageValueChangeAction = null)
    {
        JsonString = EMPTY_JSON_OBJECT_DATA;
        _jsonObject = new JsonObject();

        _storageValueChangeAction = storageValueChangeAction;
        _triggerOnChangedAction = triggerOnChangedAction;
    }


    public XpoJsonObject(string json, Action<string, object, object> triggerOnChangedAction = null,
        Action<string> storageValueChangeAction = null)
    {
        JsonString = json;
        _storageValueChangeAction = storageValueChangeAction;
        _triggerOnChangedAction = triggerOnChangedAction;
        
        // Null, empty or whitespace text is normalized to '{}' with an empty tree.
        if (string.IsNullOrWhiteSpace(json))
        {
            JsonString = EMPTY_JSON_OBJECT_DATA;
            _jsonObject = new JsonObject();
            
            return;
        }
        
        // Any other text stays unparsed here, so reading it costs nothing until a value is
        // requested.
        if (json == EMPTY_JSON_OBJECT_DATA)
        {
            _jsonObject = new JsonObject(); // we gonna need it anyway as soon as someone will want to change some key in info, so we do it now to save time while not locking db
        }
    }

    /// <summary>
    /// This property should not be used, it's used only by XPO for queries -> when string is concatenated to query properly
    /// This property provides parsed data cached for future use
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)] // cant be catched by xaf generic tests
    [UsedImplicitly] // XPO needs this getter to read json string
    public JsonObject GetJsonObject()
    {
        if (_jsonObject == null)
        {
            try
            {
                // Explicitly use JsonNode.Parse to ensure we are using System.Text.Json.
                _jsonObject = (JsonObject)JsonNode.Parse(JsonString);
            }
            catch (System.Text.Json.JsonException exception)
            {
                // Malformed text surfaces as InvalidOperationException with the parser error
                // inside, and the cache stays null, so the next call parses again.
                throw new InvalidOperationException("Invalid JSON format", exception);
            }
        }

        return _jsonObject;
    }

    /// <summary>
    /// Writes one top-level key. With Remove a null value deletes the key; with Store it keeps the
    /// key holding JSON null.
    /// </summary>
    public void SetValue(string propertyName, object value, JsonNullHandling nullHandling = JsonNullHandling.Remove)
    {
        var jsonObject = this.GetJsonObject();
        
        JsonNode originalNodeValue = null;
        JsonNode newNodeValue = null;
        
        if (jsonObject.TryGetPropertyValue(propertyName, out JsonNode currentNodeValue))
        {
            originalNodeValue = currentNodeValue;
        }

        if (value == null)
        {
            if (nullHandling == JsonNullHandling.Remove)
            {
                jsonObject.Remove(propertyName);
            }
            else if (nullHandling == JsonNullHandling.Store)
            {
                jsonObject[propertyName] = null;
                // The key was absent or already null, so JsonString is rebuilt here so that it
                // shows the stored null.
                if (originalNodeValue == null)
                {
                    JsonString = jsonObject.ToJsonString();
                }
                    
            }
            else
            {
                throw ElrivioNotSupportedException.Create(nullHandling);
            }
        }
        else if (value is Array arrayOfValues)
        {
            // Arrays are converted element by element; null elements stay JSON null, and an
            // element JsonValue.Create cannot handle is reported with its type name.
            var jsonArray = new JsonArray();
            foreach (var element in arrayOfValues)
            {
                if (element == null)
                {
                    jsonArray.Add(null);
                }
                else
                {
                    try
                    {
                        jsonArray.Add(JsonValue.Create(element));
                    }
                    catch (Exception exception)
                    {
                        throw new InvalidOperationException("The type '" + element.GetType().Name + "' cannot be serialized to JSON.", exception);
                    }
                }
            }

            newNodeValue = jsonArray;
            jsonObject[propertyName] = newNodeValue;
        }
        else
        {
            // A JsonValue passed in is stored as it is rather than wrapped again.
            var asJsonValue = value as JsonValue;
            if (asJsonValue != null)
            {
                newNodeValue = asJsonValue;
            }
            else
            {
                newNodeValue = JsonValue.Create(value);
            }
            
            jsonObject[propertyName] = newNodeValue;
        }

        // Only a real change is reported and re-serialized; otherwise JsonString keeps its
        // previous text.
        if (ModificationStore.IsJsonChange(originalNodeValue, newNodeValue))
        {
            _triggerOnChangedAction?.Invoke($"#{propertyName}", originalNodeValue, newNodeValue);

            JsonString = jsonObject.ToJsonString();
        }
        
        
        // The storage callback runs after every call when no lock is held, whether or not anything
        // changed.
        if (_updateLockCount <= 0)
        {
            _storageValueChangeAction?.Invoke(JsonString);
        }
        
        
    }

    public void ReplaceValues(string json)
    {
        // Sanitize and parse the input JSON first, so the current info is not erased if the parsing fails
        JsonObject parsed = SanitizeJsonStringToObject(json).GetJsonObject();

        // The lock suppresses the storage callback inside ClearValues, so EndUpdate stores the new
        // text once. Removed keys are reported to the change callback; the keys added by the new
        // content are not.
        BeginUpdate();
        try
        {
            ClearValues();
            _jsonObject = parsed;
            JsonString = parsed.ToJsonString();
        }
        finally
        {
            EndUpdate();
        }
    }

    public void ClearValues()
    {
        // Parse the existing data (from DB) if it hasn't been parsed yet,
        // so we can properly capture the previous property names and values for the ModificationStore.
        var jsonObject = this.GetJsonObject();
        if (jsonObject.Count > 0)
        {
            // A snapshot is taken before Clear so the removed values can still be reported.
            KeyValuePair<string, JsonNode>[] currentProperties = jsonObject.ToArray();
            jsonObject.Clear();
            
            if (_triggerOnChangedAction != null)
            {
                foreach (var propertyPair in currentProperties)
                {
                    if (propertyPair.Value != null)
                    {
                        // Removal notifications use the key prefixed with "#", like SetValue,
                        // and keys that held a JSON null are not reported.
                        _triggerOnChangedAction("#" + propertyPair.Key, propertyPair.Value, null);
                    }
                }
            }
        }

        // Rebuilt even when nothing was removed, so a never-parsed string is normalized to its
        // serialized form.
        JsonString = jsonObject.ToJsonString();
        
        if (_updateLockCount <= 0)
        {
            _storageValueChangeAction?.Invoke(JsonString);
        }
    }

    public string GetValueString(string propertyName, bool throwExceptionIfNotFound = false)
    {
        if (TryGetJsonValue(propertyName, throwExceptionIfNotFound, out JsonValue jsonValue))
        {
            return ExtractStringFromJsonOperator.GetStringFromJsonValue(jsonValue);
        }

        return null;
    }

    public DateTime? GetValueDateTime(string propertyName, bool throwExceptionIfNotFound = false)
    {
        if (TryGetJsonValue(propertyName, throwExceptionIfNotFound, out JsonValue jsonValue))
        {
            return ExtractDateTimeFromJsonOperator.GetDateTimeFromJsonValue(jsonValue);
        }

        return null;
    }

    public bool? GetValueBoolean(string propertyName, bool throwExceptionIfNotFound = false)
    {
        if (TryGetJsonValue(propertyName, throwExceptionIfNotFound, out JsonValue jsonValue))
        {
            return ExtractBooleanFromJsonOperator.GetBooleanFromJsonValue(jsonValue);
        }

        return null;
    }
    
    public int? GetValueInt32(string propertyName, bool throwExceptionIfNotFound = false)
    {
        // Reads through GetValueDouble; Convert.ToInt32 rounds to the nearest integer with halves
        // to even (2.5 gives 2, 3.5 gives 4) and throws OverflowException outside the Int32 range.
        double? value = GetValueDouble(propertyName, throwExceptionIfNotFound);
        if (value.HasValue)
        {
            return Convert.ToInt32(value);
        }

        return null;
    }

    public double? GetValueDouble(string propertyName, bool throwExceptionIfNotFound = false)
    {
        if (this.TryGetJsonValue(propertyName, throwExceptionIfNotFound, out JsonValue jsonValue))
        {
            return ExtractNumberFromJsonOperator.GetDoubleValueFromJson(jsonValue);
        }

        return null;
    }
    
    
    private bool TryGetJsonValue(string propertyName, bool throwExceptionIfNotFound, out JsonValue jsonValue)
    {
        var jsonObject = this.GetJsonObject();
        // A missing key and a key holding JSON null are treated alike; only these two throw when
        // requested.
        if (!jsonObject.TryGetPropertyValue(propertyName, out JsonNode node) || node == null)
        {
            if (throwExceptionIfNotFound)
            {
                throw new InvalidOperationException("Key '" + propertyName + "' was not found in the json object!");
            }
        }
        else
        {
            // An object or array value is not a JsonValue, so it yields false without throwing.
            var valueAsValue = node as JsonValue;
            if (valueAsValue != null)
            {
                jsonValue = valueAsValue;
                return true;
            }
        }

        jsonValue = null;
        return false;
    }

    public override string ToString()
    {
        return this.JsonString;
    }

    // Update lock count is incremented if we want no callback to be called when the value changes
    public void BeginUpdate()
    {
        // Calls may nest; each one needs a matching EndUpdate.
        Interlocked.Increment(ref _updateLockCount);
    }

    // Update lock count is decremented if we want callback to be called again when the value changes
    public void EndUpdate()
    {
        // The storage callback fires once the counter reaches zero, whether or not anything
        // changed during the lock.
        if (Interlocked.Decrement(ref _updateLockCount) <= 0)
        {
            _storageValueChangeAction?.Invoke(JsonString);
        }
    }
    
    public static string SanitizeJsonStringToString(string jsonString)
    {
        return SanitizeJsonStringToObject(jsonString).JsonString;
    }

    public static XpoJsonObject SanitizeJsonStringToObject(string jsonString)
    {
        XpoJsonObject result = new XpoJsonObject(Regex.Replace(jsonString, @"""((?:[^""\\]|\\.)*)""", match =>
        {
            string escaped = EscapeControlChars(match.Groups[1].Value); // Fix control characters inside string
            return $"\"{escaped}\"";
        }));

        var jsonObject = result.GetJsonObject();
        // Only top-level keys are checked; a string that is empty or only whitespace becomes JSON
        // null, e.g. {"a":"  "} becomes {"a":null}.
        foreach (var pair in jsonObject.ToArray())
        {
            // Only convert empty strings directly to null (leave all other types alone)
            if (pair.Value is JsonValue jsonValue &&
                jsonValue.GetValueKind() == JsonValueKind.String &&
                jsonValue.TryGetValue(out string str) &&
                string.IsNullOrWhiteSpace(str))
            {
                jsonObject[pair.Key] = JsonValue.Create((string)null);
            }
        }

        // The result is a fresh instance built from the cleaned text, with no callbacks attached.
        return new XpoJsonObject(jsonObject.ToJsonString());
    }

    private static string EscapeControlChars(string input)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (char c in input)
        {
            switch (c)
            {
                case '\"': sb.Append('\"'); break;
                case '\b': sb.Append("\\b"); break;
                case '\f': sb.Append("\\f"); break;
                case '\n': sb.Append("\\n"); break;
                case '\r': sb.Append("\\r"); break;
                case '\t': sb.Append("\\t"); break;
                case '\\': sb.Append('\\'); break;
                default:
                    if (char.IsControl(c))
                        sb.Append($"\\u{(int)c:X4}");
                    else
                        sb.Append(c);

                    break;
            }
        }

        return sb.ToString();
    }
   
}
