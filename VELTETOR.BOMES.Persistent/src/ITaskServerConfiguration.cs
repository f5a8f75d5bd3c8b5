namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Settings of the task server; the windows and frequencies are stored in hours.
/// </summary>
public interface ITaskServerConfiguration
{
    double FastRemoveDuplicitiesWindow { get; set; }

    TimeSpan FastRemoveDuplicitiesWindowAsTimeSpan();

    void SetFastRemoveDuplicitiesWindow(TimeSpan value);

    bool IsMqttEnabled { get; set; }

    double? LastProcessingSavingFrequency { get; set; }

    TimeSpan? LastProcessingSavingFrequencyAsTimeSpan();

    void SetLastProcessingSavingFrequency(TimeSpan? value);

    string MqttBrokerHost { get; set; }

    int MqttBrokerPort { get; set; }
}
