/*
 * Holds one parsed property path with its parse errors; it is valid only when error-free and the
 * path exists.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData.Mqtt;

public class MqttJsonProperty
{
    public List<string> ErrorMessages { get; } = new List<string>();
    public bool IsValid => ErrorMessages.Count == 0 && Path != null;

    public MqttJsonPath Path { get; set; }
    public string OriginalText { get; }

    public MqttJsonProperty(string originalText)
    {
        OriginalText = originalText;
    }
}
