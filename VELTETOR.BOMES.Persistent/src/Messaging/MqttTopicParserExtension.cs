/*
 * Reads typed values from fixed topic levels: an integer board id at level 3 by default, and an
 * operation name at level 4, which is either parsed into MonitoringBoardOperation or matched
 * against the two diagnostic names. A missing level surfaces as ArgumentOutOfRangeException from
 * GetValueAtLevel, and a value that cannot be parsed or matched surfaces as
 * InvalidOperationException, so no method returns a fallback value.
 */
namespace VELTETOR.BOMES.Persistent.Messaging;

public static class MqttTopicParserExtension
{
    public static int GetMonitoringBoardId(this MqttTopicParser topicParser, int level = 3)
    {
        return topicParser.GetInteger(level);
    }
    
    public static int GetInteger(this MqttTopicParser topicParser, int level = 3)
    {
        if (!int.TryParse(topicParser.GetValueAtLevel(level), out var integerValue))
        {
            throw new InvalidOperationException($"Unable to parse integer from MQTT topic: {topicParser.Topic}. Level: {level}");
        }
        
        return integerValue;
    }
    
    public static MonitoringBoardOperation GetMonitoringBoardOperation(this MqttTopicParser topicParser)
    {
        // Enum.TryParse here is case-sensitive and also accepts numeric text, so a segment such as
        // "7" succeeds even when no named member has that value.
        if (!Enum.TryParse<MonitoringBoardOperation>(topicParser.GetValueAtLevel(4), out var operation))
        {
            throw new InvalidOperationException($"Unable to parse operation name from MQTT topic: {topicParser.Topic}.");
        }
        return operation;
    }

    public static bool IsDiagnosticEnabled(this MqttTopicParser topicParser)
    {
        var operation = topicParser.GetValueAtLevel(4);
        // The match is exact and case-sensitive against the member names, so "enablediagnostic"
        // throws instead of returning true.
        return operation switch
        {
            nameof(MonitoringBoardOperation.EnableDiagnostic) => true,
            nameof(MonitoringBoardOperation.DisableDiagnostic) => false,
            _ => throw new InvalidOperationException($"Only {nameof(MonitoringBoardOperation.EnableDiagnostic)} or {nameof(MonitoringBoardOperation.DisableDiagnostic)} values are accepted! Current value: {operation}, Topic: {topicParser.Topic}")
        };
    }
}
