namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Settings of signal metering; the diagnostic clean interval is stored in hours.
/// </summary>
public interface IMeteringConfiguration
{
    bool IsAutoCreateSignalEnabled { get; set; }

    int OutdatedDataCleanerBatchSize { get; set; }

    double DiagnosticDataCleanInterval { get; set; }

    TimeSpan DiagnosticDataCleanIntervalAsTimeSpan();

    void SetDiagnosticDataCleanInterval(TimeSpan value);

    Resource UnassignedSignalBox { get; set; }

    MonitoringService DefaultMonitoringService { get; set; }
}
