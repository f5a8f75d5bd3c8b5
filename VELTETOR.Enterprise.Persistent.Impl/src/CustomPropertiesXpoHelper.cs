/*
 * Extension helpers that read and write custom property values on ICustomPropertiesSupported
 * objects by forwarding to each object's CustomProperties container. They also fill in missing
 * values from a schema's JSON data template. Filling keeps every key already present; for each
 * missing key it copies the template value or, for strings prefixed "DT_Criteria|", evaluates the
 * rest as a criteria against the object to get a date. Those writes are batched between
 * BeginUpdate and EndUpdate.
 */
using VELTETOR.Enterprise.BusinessModelling;
using DevExpress.Data.Filtering;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise;

public static class CustomPropertiesXpoHelper {
    public static readonly List<Type> ModuleTypes = [
        typeof(CustomProperty),
        typeof(CustomPropertyItem),
        typeof(CustomPropertySchema),
        typeof(CustomPropertyCategory),
        ];

    /// <summary>
    /// Each typed getter forwards to the matching CustomProperties reader and passes
    /// throwExceptionIfNotFound through unchanged.
    /// </summary>
    public static string GetCustomValueString(this ICustomPropertiesSupported obj, string propertyName, bool throwExceptionIfNotFound = false)
    {
        return obj.CustomProperties.GetValueString(propertyName, throwExceptionIfNotFound);
    }
    public static DateTime? GetCustomValueDateTime(this ICustomPropertiesSupported obj, string propertyName, bool throwExceptionIfNotFound = false)
    {
        return obj.CustomProperties.GetValueDateTime(propertyName, throwExceptionIfNotFound);
    }
    public static bool? GetCustomValueBoolean(this ICustomPropertiesSupported obj, string propertyName, bool throwExceptionIfNotFound = false)
    {
        return obj.CustomProperties.GetValueBoolean(propertyName, throwExceptionIfNotFound);
    }

    public static int? GetCustomValueInt32(this ICustomPropertiesSupported obj, string propertyName, bool throwExceptionIfNotFound = false)
    {
        return obj.CustomProperties.GetValueInt32(propertyName, throwExceptionIfNotFound);
    }

    public static double? GetCustomValueDouble(this ICustomPropertiesSupported obj, string propertyName, bool throwExceptionIfNotFound = false)
    {
        return obj.CustomProperties.GetValueDouble(propertyName, throwExceptionIfNotFound);
    }

    /// <summary>
    /// Sets custom value.
    /// </summary>
    /// <param name="nullHandling">Default implementation is Default: When value is set to null, null is stored in property value (CustomPropertyItem.ValueXml will have null).</param>
    public static void SetCustomValue<T>(this T obj, string propertyName, object? value, JsonNullHandling nullHandling = JsonNullHandling.Default) where T : ICustomPropertiesSupported
    {
        obj.CustomProperties.SetValue(propertyName, value, nullHandling);
    }

    /// <summary>
    /// Reset custom filed values by id fields stored in CustomPropertySchema.
    /// </summary>
    public static void ResetCustomPropertiesBySchema<T>(this T obj) where T : ICustomPropertiesWithSchema
    {
        // Uses the object's own Schema, so a null or deleted schema makes this a no-op.
        obj.ResetCustomPropertiesBySchema(obj.Schema);
    }

    /// <summary>
    /// Resets custom fields values by id fields stored in CustomPropertySchema.
    /// </summary>
    public static void ResetCustomPropertiesBySchema<T>(this T obj, CustomPropertySchema schema) where T : ICustomPropertiesSupported
    {
        if (schema.IsNullOrDeleted()) return;
        // A blank template clears all current values instead of merging.
        if (string.IsNullOrWhiteSpace(schema.DataTemplateJson))
        {
            obj.CustomProperties.ClearValues();
            return;
        }
        // EndUpdate sits in the finally block so the batch is closed even if template parsing or a
        // SetValue call throws.
        obj.CustomProperties.BeginUpdate();
        try
        {
            JsonObject cpjo = obj.CustomProperties.GetJsonObject();
            // Invalid JSON, or a template whose root is not an object, throws here. Template
            // values that are objects or arrays match neither branch below and are not copied.
            foreach (KeyValuePair<string, JsonNode?> pair in JsonObject.Parse(schema.DataTemplateJson)!.AsObject())
            {
                // Existing keys are never overwritten. For example, template {"a":1,"b":2} with
                // current values {"a":5} only adds b=2.
                if (!cpjo.ContainsKey(pair.Key))
                {
                    if (pair.Value == null)
                    {
                        obj.CustomProperties.SetValue(pair.Key, null);
                        continue;
                    }
                    if (pair.Value is JsonValue pjo)
                    {
                        bool valueDone = false;
                        if (pjo.GetValueKind() == JsonValueKind.String)
                        {
                            string? filterString = pjo.GetValue<string>();
                            // A value such as "DT_Criteria|" followed by criteria text has its
                            // 12-character prefix sliced off at the next step.
                            if (!string.IsNullOrWhiteSpace(filterString) && filterString.StartsWith("DT_Criteria|"))
                            {
                                // Any failure to parse or evaluate the criteria is swallowed, and
                                // the raw string is then copied as a plain value below.
                                try
                                {
                                    string binaryCriteriaString = filterString["DT_Criteria|".Length..];
                                    CriteriaOperator criteria = CriteriaOperator.Parse(binaryCriteriaString)!;
                                    // A result that is not a DateTime becomes null through the as
                                    // cast, and null is stored.
                                    DateTime? dateTime = obj.Evaluate(criteria) as DateTime?;
                                    obj.CustomProperties.SetValue(pair.Key, JsonValue.Create(dateTime));
                                    valueDone = true;
                                }
                                catch { }
                            }
                        }
                        if (!valueDone)
                        {
                            // DeepClone is needed because a JsonNode may have only one parent, and
                            // this node still belongs to the parsed template.
                            obj.CustomProperties.SetValue(pair.Key, pjo.DeepClone());
                        }
                    }
                }
            }
        }
        finally
        {
            obj.CustomProperties.EndUpdate();
        }
    }
}
