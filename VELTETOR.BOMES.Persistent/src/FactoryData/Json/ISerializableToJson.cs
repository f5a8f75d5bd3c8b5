/*
 * Round-trip contract: load state from a JsonNode and emit a JsonObject.
 */
using System.Text.Json.Nodes;

namespace VELTETOR.BOMES.Persistent.FactoryData.Json;

public interface ISerializableToJson
{
    void LoadFromJsonNode(JsonNode jsonNode);

    JsonObject ToJsonObject();
}
