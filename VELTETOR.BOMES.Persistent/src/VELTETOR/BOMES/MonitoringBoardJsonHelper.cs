/*
 * Converts monitoring boards and related persistent objects to and from JSON, using an
 * IElrivioSession to create or look up objects. A board is restored by parsing the text and
 * creating the root object; that object's LoadFromJsonNode then does the rest of the work. The
 * board's Guid is written back into the root node before loading, so GetMonitoringBoardGuid called
 * on any descendant node returns the new board's Guid. Code is the lookup key that
 * EnsurePersistentObjectFromJsonNode uses to reuse an existing object. Code and Name are also the
 * identity fields that CreateJsonObject writes.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using DevExpress.Data.Filtering;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Json;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.BOMES;

public static class MonitoringBoardJsonHelper
{
    /// <summary>
    /// Only the presence of the key matters; its value is never read.
    /// </summary>
    public static bool IsLinkToNode(this JsonObject jsonObject)
    {
        return jsonObject.ContainsKey("LinkToNode");
    }

    /// <summary>
    /// Reads the type name stored under typeKey and resolves it through XpoCache; returns null when
    /// no cached type matches.
    /// </summary>
    public static Type? GetObjectTypeFromJsonNode(this JsonNode jsonNode, IUnitOfWorkFactory unitOfWorkFactory, string typeKey)
    {
        return
            XpoCache.FindTypeByName(jsonNode.GetStringOrDefault(typeKey), unitOfWorkFactory)
            ?.Type;
    }

    public static MonitoringBoard RestoreMonitoringBoardFromJson(this IElrivioSession elrivioSession, string jsonString, string? newBoardName = null)
    {
        var boardJsonNode = JsonNode.Parse(jsonString);
        var board = (MonitoringBoard)CreatePersistentObjectFromJsonNode(elrivioSession, boardJsonNode, typeof(MonitoringBoard))!;
        // The board is named during creation, so this override replaces that name only when a
        // non-blank name is given.
        if (!string.IsNullOrWhiteSpace(newBoardName)) board.Name = newBoardName;

        return board;
    }

    public static Guid GetMonitoringBoardGuid(this JsonNode jsonNode)
    {
        // Reads from the document root, so it works from any nested node once the root carries the
        // board's Guid.
        var root = jsonNode.Root ?? throw new InvalidOperationException($"No root node found for JSON node: {jsonNode}");
        return root["Guid"].GetValue<Guid>();
    }

    public static JsonObject CreateJsonObject(this ISerializableToJson obj)
    {
        JsonObject jsonObject = new JsonObject();

        if (obj is ICodeIdentifiedObject codeIdObj)
            jsonObject["Code"] = (JsonNode)codeIdObj.Code;

        if (obj is ITitleProvider titleProvider)
            jsonObject["Name"] = (JsonNode)titleProvider.Name;

        // When an object implements both interfaces, this assignment overwrites the ITitleProvider
        // name.
        if (obj is INamingSupported namingSupportedObj)
            jsonObject["Name"] = (JsonNode)namingSupportedObj.Name;

        return jsonObject;
    }

    /// <summary>
    /// Returns null when the node has no Code, and creates nothing in that case.
    /// </summary>
    public static ISerializableToJson? EnsurePersistentObjectFromJsonNode(this IElrivioSession elrivioSession, JsonNode jsonNode, Type targetType)
    {
        const string findCriteriaPropertyName = "Code";
        var findCriteriaValue = jsonNode[findCriteriaPropertyName]?.GetValue<string>();

        if (findCriteriaValue is null)
            return null;

        // Objects already held by the session are checked before the database is queried. Only
        // when both lookups miss is a new object built from the node.
        var res = elrivioSession.FindObjectInMemory(targetType, new BinaryOperator(findCriteriaPropertyName, findCriteriaValue), false);

        if (res is null)
        {
            res = elrivioSession.FindObject(targetType, new BinaryOperator(findCriteriaPropertyName, findCriteriaValue), false);
            if (res is null)
                return (ISerializableToJson)CreatePersistentObjectFromJsonNode(elrivioSession, jsonNode, targetType);
        }

        return (ISerializableToJson)res;
    }

    public static ISerializableToJson CreatePersistentObjectFromJsonNode(this IElrivioSession elrivioSession, JsonNode jsonNode, Type targetType)
    {
        if (targetType == null) throw new Exception($"No target type found for object with node: {jsonNode}");

        // The target type must have a constructor that takes the session.
        var res = (ISerializableToJson)Activator.CreateInstance(targetType, new object[] { elrivioSession.Session })!;

        if (res is ICodeIdentifiedEditableObject codeIdObj)
            codeIdObj.Code = jsonNode["Code"].GetValue<string>();

        if (res is ITitleProvider titleProvider)
            titleProvider.Name = jsonNode["Name"].GetValue<string>();

        if (res is MonitoringBoard board)
        {
            if (jsonNode["Name"] == null)
                board.Name = "New Board (" + Guid.NewGuid().ToSmallGuid() + ")";
            else
                board.Name = jsonNode["Name"].GetValue<string>();

            // Mutates the input JSON so that nested objects loaded next can find the board Guid
            // through GetMonitoringBoardGuid; this must happen before LoadFromJsonNode.
            jsonNode["Guid"] = (JsonNode)board.Guid;
        }

        res.LoadFromJsonNode(jsonNode);
        return res;
    }

    public static string ToJsonString(this ISerializableToJson obj)
    {
        return obj.ToJsonObject().ToJsonString(new JsonSerializerOptions() { WriteIndented = true });
    }
}
