using System.Text.Json.Nodes;

namespace VELTETOR.Utils.Json;

/// <summary>
/// What a JsonPoke line does with the node at its path.
/// </summary>
public enum JsonPokeValueType
{
    /// <summary>
    /// Sets the node to <see cref="JsonPokeValue.JsonValue"/>.
    /// </summary>
    JsonValue = 0,
    /// <summary>
    /// Removes the node.
    /// </summary>
    DeleteNode = 1,
}

/// <summary>
/// Value of one JsonPoke line (see JsonPokeExtension): a JSON value to set, or the removal of the node.
/// </summary>
public sealed class JsonPokeValue
{
    public JsonPokeValueType Type { get; }

    /// <summary>
    /// The value to set; null for <see cref="JsonPokeValueType.DeleteNode"/> and for a JSON null.
    /// </summary>
    public JsonValue? JsonValue { get; }

    private JsonPokeValue(JsonPokeValueType type, JsonValue? jsonValue)
    {
        Type = type;
        JsonValue = jsonValue;
    }

    public static JsonPokeValue Create(JsonValue? jsonValue) => new(JsonPokeValueType.JsonValue, jsonValue);

    public static JsonPokeValue CreateDeleteNode() => new(JsonPokeValueType.DeleteNode, null);
}
