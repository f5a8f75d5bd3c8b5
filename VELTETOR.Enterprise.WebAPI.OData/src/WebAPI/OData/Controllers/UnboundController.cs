/*
 * Serves an OData function that returns the custom properties of one business object, found by
 * GUID and type name, as an array sorted by key. The request is validated, the type is resolved,
 * and a one-row XPO view loads the object's serialized custom-property JSON together with its
 * schema GUID, which is read through the path given by the type's schema-path attribute. The
 * schema's definitions seed a dictionary keyed by code. Each scalar JSON entry then fills its
 * matching entry or adds a no-schema entry. Values are converted by declared data type through the
 * private Try helpers, then formatted with the display format, falling back to the raw text.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.CustomProperties;
using VELTETOR.Enterprise.WebAPI.OData.Model;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.Json;
using AspNetOData = Microsoft.AspNet.OData;
using DevExpress.Data.Filtering;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNet.OData.Extensions;
using Microsoft.AspNetCore.Mvc;


namespace VELTETOR.Enterprise.WebAPI.OData.Controllers;

public class UnboundController : AspNetOData::ODataController
{
    private ILogger Logger;

    /// <summary>
    /// Used both to open the unit of work for the request and to resolve type names in ResolveType.
    /// </summary>
    private IUnitOfWorkFactory UnitOfWorkFactory { get; }

    public UnboundController(IUnitOfWorkFactory unitOfWorkFactory, ILogger logger)
    {
        Logger = logger;            
        UnitOfWorkFactory = unitOfWorkFactory;            
    }

    /// <summary>
    /// Both parameters are bound as plain strings and validated inside the action, so an empty
    /// value returns 400 before any lookup.
    /// </summary>
    [AspNetOData::Routing.ODataRouteAttribute("GetCustomProperties(guid={guid},objectType={objectType})")]
    public IActionResult GetCustomProperties(
        [AspNetOData::FromODataUriAttribute] string guid,
        [AspNetOData::FromODataUriAttribute] string objectType)
    {
        if (string.IsNullOrEmpty(guid) || string.IsNullOrEmpty(objectType))
        {
            return BadRequest("Guid and objectType must be provided.");
        }

        Guid objectGuid;
        // The Guid constructor throws on malformed text; any exception here becomes a 400 that
        // echoes the input.
        try
        {
            objectGuid = new Guid(guid);
        }
        catch (Exception)
        {
            return BadRequest($"Invalid GUID format: '{guid}'.");
        }

        // A null result means neither lookup in ResolveType found the name, which gives 404.
        var objectTypeInfo = ResolveType(objectType);
        if (objectTypeInfo == null)
        {
            return NotFound($"Object type '{objectType}' was not found.");
        }

        // Only types implementing this interface have the CustomProperties member that the view
        // reads below.
        if (!objectTypeInfo.Implements<ICustomPropertiesSupported>())
        {
            return BadRequest($"Unsupported object type: '{objectType}'. ICustomPropertiesSupported implementation is required.");
        }

        var pathToCustomPropertySchemaGuidAttribute = objectTypeInfo.FindAttribute<BusinessModelling.Attributes.PathToCustomPropertySchemaGuidAttribute>();
        // A supported type that lacks the schema-path attribute throws here instead of returning a
        // 4xx client response.
        if (pathToCustomPropertySchemaGuidAttribute == null)
        {
            throw new InvalidOperationException($"Type '{objectTypeInfo.Name}' must have PathToCustomPropertySchemaGuid attribute!");
        }

        // The unit of work and the view are disposed on every return path, including the NotFound
        // inside.
        using (var unitOfWork = UnitOfWorkFactory.CreateUnitOfWork())
        {
            using (var xpView = new ElrivioXPView(unitOfWork, objectTypeInfo.XPClassInfo))
            {
                xpView.AddProperty(nameof(ICustomPropertiesSupported.CustomProperties));
                // SchemaGuid is an alias column evaluated from the attribute's path, so the schema
                // key comes back in the same query as the JSON.
                xpView.AddProperty("SchemaGuid", pathToCustomPropertySchemaGuidAttribute.Path);
                xpView.Criteria = new BinaryOperator(nameof(BusinessModelling.IGuidIdentifiedObject.Guid), objectGuid);
                // Only the first record matching the GUID is fetched.
                xpView.TopReturnedRecords = 1;
                if (xpView.Count == 0)
                {
                    return NotFound($"No record found for objectType '{objectType}' with GUID '{guid}'.");
                }

                var viewRecord = xpView[0];
                // The as Guid? cast yields null when the path value is null or not a Guid; in that
                // case no schema is loaded.
                var schemaGuid = viewRecord["SchemaGuid"] as Guid?;
                string customPropertiesJson = viewRecord[nameof(ICustomPropertiesSupported.CustomProperties)] as string;
                var xpoJsonObject = new XpoJsonObject(customPropertiesJson);

                var definitions = new Dictionary<string, BusinessModelling.CustomProperty>(10);

                CustomPropertySchema? schema = null;
                if (schemaGuid.HasValue)
                {
                    schema = unitOfWork.GetObjectByIdentifier<CustomPropertySchema>(schemaGuid.Value);
                }

                // Codes use the default case-sensitive comparison, so codes that differ only in
                // case stay separate. A later schema property with a duplicate code overwrites the
                // earlier one.
                var propertiesByCode = new Dictionary<string, Model.CustomPropertyWebApi>(20);

                JsonObject jsonObject = xpoJsonObject.GetJsonObject();

                // custom properties defined on schema
                if (!schema.IsNullOrDeleted())
                {
                    // Expression properties are left out of the seed, so if the JSON still holds
                    // their codes they appear in the no-schema category.
                    foreach (var schemaProperty in schema.CustomProperties.Where(x=>x.PropertyType !=  CustomPropertyType.Expression))
                    {
                        // A definition with a blank code cannot be matched to a JSON key, so it is
                        // dropped.
                        if (string.IsNullOrWhiteSpace(schemaProperty.Code))
                        {
                            continue;
                        }

                        string? groupCaption = CustomPropertiesLocalization.GetGroupCaption(schemaProperty);
                        // Value starts null, so a schema property with no JSON entry is still
                        // returned to the client, without a value.
                        propertiesByCode[schemaProperty.Code] = new Model.CustomPropertyWebApi
                        {
                            Key = schemaProperty.Name,
                            Code = schemaProperty.Code,
                            Category = groupCaption,
                            Value = null,
                            DisplayFormat = schemaProperty.DisplayFormat,
                            DataType = schemaProperty.DataType
                        };
                    }
                }


                // process JSON serialized objects
                foreach (var item in jsonObject)
                {
                    // Only scalar nodes are shown; nested objects and arrays are skipped.
                    var jsonValue = item.Value as JsonValue;
                    if (jsonValue == null)
                    {
                        continue;
                    }

                    // A JSON key with no schema entry, for example from a deleted definition, gets
                    // an entry without DataType, which forces the raw-text path below.
                    if (!propertiesByCode.TryGetValue(item.Key, out CustomPropertyWebApi? result))
                    {   // value was serialized but definition is not in schema => maybe deleted
                        result = new Model.CustomPropertyWebApi
                        {
                            Key = item.Key,
                            Category = CustomPropertiesLocalization.NO_SCHEMA,
                            Code = item.Key,
                        };
                        propertiesByCode[item.Key] = result;
                    }

                    // For example, the number 12.5 gives "12.5", and a JSON string gives its
                    // content without quotes.
                    result.RawValue = jsonValue.GetValueKind() == JsonValueKind.Null
                        ? null
                        : jsonValue.ToString();

                    object? value = null;
                    // Three cases show the raw text: no declared type, a value that does not
                    // convert (such as "abc" for Integer), or a JSON null, which the converter
                    // accepts while leaving value null.
                    if (!result.DataType.HasValue ||
                         !TryGetValueByDataType(jsonValue, result.DataType.Value, ref value) ||
                         value is null)
                    {
                        result.Value = result.RawValue;
                        continue;
                    }

                    // With no format the plain text is used; for example, Boolean true gives
                    // "True".
                    if (string.IsNullOrWhiteSpace(result.DisplayFormat))
                    {   // no displayformat => simple ToString()
                        result.Value = value.ToString();
                        continue;
                    }

                    try
                    {
                        // valueText stays null when the format has no placeholder and the value is
                        // not IFormattable, such as a string; ToString is used then.
                        string? valueText = null;
                        // A format containing "{0" is composite and uses the current culture, so
                        // "{0:N2} EUR" with 1234.5 gives "1,234.50 EUR" under an English culture.
                        // Any other format is treated as a specifier such as "N2" and uses the
                        // regional culture.
                        if (result.DisplayFormat.Contains("{0"))
                        {
                            // compound format
                            valueText = string.Format(result.DisplayFormat, value);
                        }
                        else if (value is IFormattable formattableValue)
                        {
                            // simple format
                            valueText = formattableValue.ToString(result.DisplayFormat, XpoCache.Localization.LocalRegionalFormatCulture);
                        }

                        // finally...
                        result.Value = valueText ?? value?.ToString();
                    }
                    catch
                    {
                        // A malformed composite format such as "{0" throws a FormatException; the
                        // plain ToString text is used instead.
                        result.Value = value?.ToString(); // fallback
                    }
                }

                // Sorted case-insensitively by Key, which is the schema Name or the JSON key for
                // no-schema entries, so the output order does not follow dictionary insertion.
                var orderedDefinitions = propertiesByCode.Values
                    .OrderBy(x => x.Key, StringComparer.InvariantCultureIgnoreCase)
                    .ToArray();

                return Ok(orderedDefinitions);
            }
        }
    }


    /// <summary>
    /// Returns true and leaves value untouched (null from the caller) for a null node or a JSON
    /// null. Returns false when a value is present but does not convert. Throws for a data type it
    /// has no case for.
    /// </summary>
    private bool TryGetValueByDataType(JsonValue jsonValue,
        CustomPropertyDataType datatType, ref object? value)
    {
        if (jsonValue == null)
        {
            return true;
        }
        
        var valueKind = jsonValue.GetValueKind();
        if (valueKind == JsonValueKind.Null)
        {
            return true;
        }

        switch (datatType)
        {
            case CustomPropertyDataType.Text:
                        
                // Reading as string succeeds only for JSON strings, so a number stored for a Text
                // property falls back to the raw text.
                if (jsonValue.TryGetValue(out string? str))
                {
                    value = str;
                    return true;
                }
                break;

            case CustomPropertyDataType.Boolean:
                if (TryGetBoolean(jsonValue, valueKind, out bool asBool))
                {
                    value = asBool;
                    return true;   
                }
                break;

            case CustomPropertyDataType.Integer:
                // Only values that fit an int are accepted; 3000000000 or 1.5 fails, and the raw
                // text is shown instead.
                if (jsonValue.TryGetValue(out int asInt))
                {
                    value = asInt;
                    return true;
                }
                break;

            case CustomPropertyDataType.Amount:
                if (TryGetDouble(jsonValue, out double asDbl)) // NOTE: JSON does not differentiate between double and decimal numbers
                {
                    value = asDbl;
                    return true;
                }
                break;

            case CustomPropertyDataType.DateTime:
                if (TryGetDateTime(jsonValue, out DateTime asDateTime))
                {
                    value = asDateTime;
                    return true;
                }
                break;

            default:
                // The exception leaves the action uncaught, because the call sits outside the
                // formatting try block.
                throw ElrivioNotSupportedException.Create(datatType);
        }

        return false;
    }


    /// <summary>
    /// The True and False kinds cover JSON literals; the final TryGetValue handles any value whose
    /// kind is neither.
    /// </summary>
    private bool TryGetBoolean(JsonValue jsonValue, JsonValueKind valueKind, out bool value)
    {
        if (valueKind == JsonValueKind.True)
        {
            value = true;
            return true;
        }
        else if (valueKind == JsonValueKind.False)
        {
            value = false;
            return true;
        }
        else if (jsonValue.TryGetValue(out bool asBool))
        {
            value = asBool;
            return true;
        }

        value = false;
        return false;
    }


    private bool TryGetDateTime(JsonValue jsonValue, out DateTime value)
    {
        if (jsonValue.TryGetValue(out DateTime asDateTime))
        {
            value = asDateTime;
            return true;
        }
        else if (jsonValue.TryGetValue(out string? asString) && DateTime.TryParse(asString, out DateTime dateValue))
        {
            value = dateValue;
            return true;
        }

        value = DateTime.MinValue;
        return false;
    }


    private bool TryGetDecimal(JsonValue jsonValue, out decimal value)
    {
        // The double branch is tried first, so numbers go through Convert.ToDecimal(double), which
        // rounds to 15 significant digits and throws for values outside the decimal range.
        if (jsonValue.TryGetValue(out double asDouble))
        {
            value = Convert.ToDecimal(asDouble);
            return true;
        }
        else if (jsonValue.TryGetValue(out int asInt))
        {
            value = Convert.ToDecimal(asInt);
            return true;
        }
        else if (jsonValue.TryGetValue(out decimal asDecimal))
        {
            value = asDecimal;
            return true;
        }

        value = default;
        return false;
    }


    private bool TryGetDouble(JsonValue jsonValue, out double value)
    {
        // The order is double, then int, then decimal; the later branches only run for values that
        // the double read rejects.
        if (jsonValue.TryGetValue(out double asDouble))
        {
            value = asDouble;
            return true;
        }
        else if (jsonValue.TryGetValue(out int asInt))
        {
            value = Convert.ToDouble(asInt);
            return true;
        }
        else if (jsonValue.TryGetValue(out decimal asDecimal))
        {
            value = Convert.ToDouble(asDecimal);
            return true;
        }

        value = 0.0;
        return false;
    }


    /// <summary>
    /// Attempts to resolve a type from an fully qualified or simple name.
    /// </summary>       
    /// <returns>the resolved type or null.</returns>
    private ElrivioTypeInfo? ResolveType(string typeName)
    {
        // The factory-aware name lookup runs first; the type-info lookup is tried only when it
        // returns null.
        ElrivioTypeInfo? result = XpoCache.FindTypeByName(typeName, UnitOfWorkFactory);
        if (result == null)
        {
            // fallback...
            result = XpoCache.FindTypeInfo(typeName, false);
        }
        return result;
    }
}
