// Stand-in for MQTTnet's topic filter comparison on .NET Framework (no MQTTnet is served for net48).
// Written from this project's net48 callers only (036 Mqtt4Xaf.ProcessMessageAsync): a topic against
// a filter by the MQTT rules ('+' one level, '#' the rest as the last level, '$' topics only by
// filters that name them), telling an invalid topic from an invalid filter.
namespace MQTTnet;

public enum MqttTopicFilterCompareResult
{
    NoMatch,
    IsMatch,
    FilterInvalid,
    TopicInvalid,
}

public static class MqttTopicFilterComparer
{
    public static MqttTopicFilterCompareResult Compare(string topic, string filter)
    {
        if (!MqttTopicValidation.IsValidTopic(topic))
        {
            return MqttTopicFilterCompareResult.TopicInvalid;
        }
        if (!MqttTopicValidation.IsValidFilter(filter))
        {
            return MqttTopicFilterCompareResult.FilterInvalid;
        }
        if (topic[0] == '$' && (filter[0] == '+' || filter[0] == '#'))
        {
            return MqttTopicFilterCompareResult.NoMatch;
        }

        var topicLevels = topic.Split('/');
        var filterLevels = filter.Split('/');
        for (var i = 0; i < filterLevels.Length; i++)
        {
            if (filterLevels[i] == "#")
            {
                return MqttTopicFilterCompareResult.IsMatch;
            }
            if (i >= topicLevels.Length || (filterLevels[i] != "+" && filterLevels[i] != topicLevels[i]))
            {
                return MqttTopicFilterCompareResult.NoMatch;
            }
        }
        return topicLevels.Length == filterLevels.Length ? MqttTopicFilterCompareResult.IsMatch : MqttTopicFilterCompareResult.NoMatch;
    }
}

/// <summary>The MQTT rules for topic names (no wildcards) and topic filters (whole-level wildcards).</summary>
internal static class MqttTopicValidation
{
    public static bool IsValidTopic(string topic) =>
        !string.IsNullOrEmpty(topic) && topic.IndexOf('+') < 0 && topic.IndexOf('#') < 0;

    public static bool IsValidFilter(string filter)
    {
        if (string.IsNullOrEmpty(filter))
        {
            return false;
        }
        var levels = filter.Split('/');
        for (var i = 0; i < levels.Length; i++)
        {
            var level = levels[i];
            if ((level.IndexOf('+') >= 0 && level != "+") || (level.IndexOf('#') >= 0 && (level != "#" || i != levels.Length - 1)))
            {
                return false;
            }
        }
        return true;
    }

    public static void ThrowIfInvalidTopic(string topic)
    {
        if (!IsValidTopic(topic))
        {
            throw new ArgumentException($"The MQTT topic [{topic}] is empty or holds a wildcard.", nameof(topic));
        }
    }

    public static void ThrowIfInvalidFilter(string filter)
    {
        if (!IsValidFilter(filter))
        {
            throw new ArgumentException($"The MQTT topic filter [{filter}] is empty or holds a misplaced wildcard.", nameof(filter));
        }
    }
}
