/*
 * Converts persisted objects to and from flat JSON objects. A referenced object is written as its
 * Code under one key, and its other values go under dotted keys such as "StoredFunction.Name". The
 * readers take the code back and look the object up with FindObjectInTransaction. The Load
 * variants create a new object in the same session when the match is missing or deleted, while
 * FindDataSourceByCode never creates one.
 */
using System.Linq.Expressions;
using System.Text.Json;
using System.Text.Json.Nodes;
using DevExpress.Data.Filtering;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;

namespace VELTETOR.BOMES;

public static class JsonExportHelper
{
    public const string REMOVED_SENSITIVE_INFORMATION_PLACEHOLDER = "***removed***";

    public static bool AddDataSourceToJsonObject(this JsonObject jsonObject, DataSource dataSource, string propertyPrefix)
    {
        // For a null or deleted source nothing is written and false is returned. With the prefix
        // "ZapsiDevice" the keys are "ZapsiDevice", "ZapsiDevice.Description" and
        // "ZapsiDevice.Name".
        if (!dataSource.IsNullOrDeleted())
        {
            jsonObject[propertyPrefix] = (JsonNode)dataSource.Code;
            jsonObject[propertyPrefix + ".Description"] = (JsonNode)dataSource.Description;
            jsonObject[propertyPrefix + ".Name"] = (JsonNode)dataSource.Name;

            return true;
        }

        return false;
    }

    public static T FindDataSourceByCode<T>(this IElrivioSession elrivioSession, JsonNode jsonNode, string dataSourcePropertyName) where T : ElrivioBaseObject, ICodeIdentifiedObject
    {
        T? res = default;
        // A missing key gives null and no lookup is made. A value that is not a JSON string makes
        // GetValue<string> throw.
        string? code = jsonNode[dataSourcePropertyName]?.GetValue<string>();

        if (code != null)
            res = elrivioSession.FindObjectInTransaction<T>(i => i.Code == code, new object[] { code });

        return res;
    }

    public static T? LoadDataSourceFromJsonObject<T>(this IElrivioSession elrivioSession, JsonNode jsonNode, string dataSourcePropertyName)
        where T : DataSource
    {
        T? res = default;
        string? code = jsonNode[dataSourcePropertyName]?.GetValue<string>();

        if (code != null)
        {
            res = elrivioSession.FindObjectInTransaction<T>(i => i.Code == code, new object[] { code });
            // A deleted match is treated like no match, so a fresh T replaces it and only its Code
            // is set. T needs a public constructor that takes the session, or Activator throws.
            if (res.IsNullOrDeleted())
            {
                res = (T)Activator.CreateInstance(typeof(T), new object[] { elrivioSession.Session })!;
                res.Code = code;
            }
        }

        return res;
    }

    public static Resource? LoadResourceFromJsonObject(this IElrivioSession elrivioSession, JsonNode jsonNode, string resourcePropertyName)
    {
        Resource res = null;
        string? code = jsonNode[resourcePropertyName]?.GetValue<string>();
        if (code != null)
        {
            res = elrivioSession.FindObjectInTransaction<Resource>(i => i.Code == code, new object[] { code });
            if (res.IsNullOrDeleted())
            {
                res = new Resource(elrivioSession.Session);
                res.Code = code;
            }
        }

        return res;
    }

    public static void AddScriptHolderToJsonObject(this JsonObject jsonObject, IScriptHolder obj)
    {
        // The mode is written as its enum name, which LoadScriptHolderFromJsonObject converts
        // back.
        jsonObject["ComputationMode"] = (JsonNode)obj.ComputationMode.ToString();
        jsonObject["CustomScript"] = (JsonNode)obj.CustomScript;

        if (!obj.StoredFunction.IsNullOrDeleted())
        {
            jsonObject["StoredFunction"] = (JsonNode)obj.StoredFunction.Code;
            jsonObject["StoredFunction.Description"] = (JsonNode)obj.StoredFunction.Description!;
            jsonObject["StoredFunction.Name"] = (JsonNode)obj.StoredFunction.Name!;
            jsonObject["StoredFunction.Script"] = (JsonNode)obj.StoredFunction.Script!;
        }
    }

    public static void LoadScriptHolderFromJsonObject(this IScriptHolder obj, JsonNode jsonNode)
    {
        var elrivioSession = obj.ElrivioSession;

        // When the ComputationMode key is missing, the mode falls back to CustomScript by name.
        obj.ComputationMode = DefaultConverter.ConvertToTypeFromNotNull<ComputationMode>(
            jsonNode["ComputationMode"]?.GetValue<string>() ?? ComputationMode.CustomScript.ToString());
        obj.CustomScript = jsonNode["CustomScript"]?.GetValue<string>();

        // Without a StoredFunction key, the current StoredFunction is left as it is, not cleared.
        string? code = jsonNode["StoredFunction"]?.GetValue<string>();

        if (code != null)
        {
            obj.StoredFunction = elrivioSession.FindObjectInTransaction<StoredFunction>(i => i.Code == code, new object[] { code });
            // A function that is found keeps its own description, name and script. Only a newly
            // created function takes them from the JSON.
            if (obj.StoredFunction.IsNullOrDeleted())
            {
                obj.StoredFunction = new StoredFunction(elrivioSession.Session);
                obj.StoredFunction.Code = code;
                obj.StoredFunction.Description = jsonNode["StoredFunction.Description"]?.GetValue<string>();
                obj.StoredFunction.Name = jsonNode["StoredFunction.Name"]?.GetValue<string>();
                obj.StoredFunction.Script = jsonNode["StoredFunction.Script"]?.GetValue<string>();
            }
        }
    }
}
