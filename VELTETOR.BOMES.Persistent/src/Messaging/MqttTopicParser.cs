/*
 * Wraps a non-null topic string and returns the segment at a zero-based level, re-splitting the
 * topic on '/' on every call.
 */
namespace VELTETOR.BOMES.Persistent.Messaging;

public class MqttTopicParser
{
    private readonly char[] _delimiter = ['/'];
    
    public string Topic { get; }

    public MqttTopicParser(string topic)
    {
        Topic = topic ?? throw new ArgumentNullException(nameof(topic));
    }

    public string GetValueAtLevel(int level)
    {
        if (level < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(level), "Level must be a non-negative number.");
        }

        // Empty entries are dropped, so "/a//b/" yields ["a","b"] and level 1 is "b"; leading,
        // trailing or doubled slashes never shift the levels.
        var components = Topic.Split(_delimiter, StringSplitOptions.RemoveEmptyEntries);

        if (level >= components.Length)
        {
            throw new ArgumentOutOfRangeException(nameof(level), "Specified level exceeds the topic length.");
        }

        return components[level];
    }
}
